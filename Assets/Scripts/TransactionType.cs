// Why wealth changed; written into transaction logs by name.
public enum TransactionType
{
    PurchaseRubies,
    ConvertRubies,
    ConvertRubiesWithBonus,
    UpgradeUnit,
    UpgradeBuilding,
    UpgradeSpell,
    UpgradeArtifact,
    RepairArtifact,
    Resurrect,
    PurchaseLives,
    PurchaseStars,
    SpendLife,
    ReturnLife,
    LifeIncomeByTimer,
}
