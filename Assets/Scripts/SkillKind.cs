// Hero skills; names are save and localisation keys. Locked marks a skill not open yet.
public enum SkillKind
{
    Locked,
    Physical,
    MaxHp,
    Armor,
    AutoHealSpeed,
    MaxEnergy,
    EnergyRegenSpeed,
    MaxBullets,
    ReloadSpeed,
    ShotPerMinute,
    Speed,
    Vision,
    Wisdom,
    Luck,
    UpgradeChance,
}
