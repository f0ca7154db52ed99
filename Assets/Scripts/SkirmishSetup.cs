// Skirmish computer hero: how many shots its aim may miss by, by its level.
public static class SkirmishSetup
{
    public static readonly lfloat DefaultAttackNeedeShotCalcError = new lfloat(2);
}
