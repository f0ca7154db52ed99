// Trains a unit for the player: costs the unit's price, takes its build time, then the unit
// comes out at the player's spawn.
public class UnitBuildSpell : Spell
{
    internal MonsterKind monsterKind;

    internal override GameResources CastCost
    {
        get { return MonstersSetup.GetMonsterConfig(monsterKind).BuyCost; }
    }

    public override float CastTime
    {
        get { return MonstersSetup.GetMonsterConfig(monsterKind).BuildTime; }
    }

    protected override float CooldownDelay
    {
        get { return MonstersSetup.GetMonsterConfig(monsterKind).BuildCooldown; }
    }

    public override bool WantsTarget
    {
        get { return false; }
    }

    protected override void DoAction()
    {
        The.gameLogic.SpawnMonster(monsterKind, player, null, false, null, true);
    }
}
