// One thing the player can unlock or upgrade: a building, a unit or a spell (the other two None).
public struct SomeKind
{
    public BuildingKind buildingKind;
    public MonsterKind monsterKind;
    public SpellKind spellKind;

    public SomeKind(BuildingKind kind) : this()
    {
        buildingKind = kind;
    }

    public SomeKind(MonsterKind kind) : this()
    {
        monsterKind = kind;
    }

    public SomeKind(SpellKind kind) : this()
    {
        spellKind = kind;
    }

    public override string ToString()
    {
        return buildingKind != BuildingKind.None ? buildingKind.ToString()
            : monsterKind != MonsterKind.None ? monsterKind.ToString() : spellKind.ToString();
    }
}
