// Events the player may share.
public enum ShareActionTypes
{
    /// <summary>
    /// No values are given, so each member's number is its position; Win is zero.
    /// </summary>
    Win,
    LevelUp,
    UnlockBuilding,
    UnlockMonster,
    UnlockSpell,
    UpgradeBuilding,
    UpgradeMonster,
    UpgradeSpell,
    CollectArtifact,
    BuyItem,
    BuyVip,
    BonusDaily,
    BonusOneTime,
    BonusPerDay,
    BonusReferral,
    BonusVip,
}
