// Building kinds per race; names are save and localisation keys.
public enum BuildingKind
{
    None,
    HumanMain,
    Lumbermill,
    CrystalMine,
    Boiler,
    Bastion,
    NatureMain,
    BloomingWood,
    CrystalTemple,
    PredatorFlower,
    ElfCamp,
    InvadersMain,
    WoodPowerStation,
    PrismaticEnergiser,
    PrismaticTower,
    WarpGate,
    Cage,
}
