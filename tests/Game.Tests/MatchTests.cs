// The match: a campaign mission scene from the host's tables (one lane of nodes, building spawns
// with both main buildings, GameLogic, the interface, the mission's scenario), played to its end by
// the units: the side whose main building falls loses.
using System;
using UnityEngine;
using Xunit;

public class MatchTests : IDisposable
{
    private readonly SessionPlayer player;
    private readonly LevelConfig level = CampaignSetup.Campaigns[Campaign.HumanCampaign].Levels[12];

    public MatchTests()
    {
        GameStatics.Reset();
        player = GameStatics.StartLevel(Campaign.HumanCampaign, 12);
        // The hero's fall and level-ups are left out (no resurrect window, no skill choice, which
        // would pause the match for the player): the units decide.
        The.gameLogic.AllowRessurect = false;
        The.gameLogic.DisableExpGain();
    }

    public void Dispose()
    {
        GameStatics.Cleanup();
    }

    [Fact]
    public void MissionIsWonWhenTheUnitsTakeTheEnemyMainBuilding()
    {
        PlayerClass human = The.Players.Human;
        Building enemyMain = The.Players.Computer.Main;
        // The player's units, upgraded in the profile, and the helper AI training them from a full purse.
        foreach (MonsterKind kind in TiersSetup.GetMonsters(Race.Human, 4))
            player.UnlockMonsterRaw(kind, 10);
        human.UpdateUnlocked();
        human.Increase(ResourceType.Wood, 20000);
        human.Increase(ResourceType.Crystal, 20000);
        // An item worn almost through (a few seconds of its life left) breaks in the match.
        Artifact worn = player.CreateArtifact(ArtifactKind.SteamTurbineAccelerator, 1);
        worn.Durability = 0.002f;
        Assert.True(player.CollectArtifactRaw(worn, true) && player.EquipArtifact(worn));
        The.gameLogic.TogleSkirmishAI();

        Assert.True(Engine.RunUntil(() => The.gameLogic == null || The.gameLogic.GameEnded, 1200f));

        Assert.False(Building.IsAlive(enemyMain));
        Assert.True(player.IsLevelCompleted(level.GetLevelName()));
        // It came off and is listed for the victory screen's broken-items step.
        Assert.False(player.IsEquipped(worn));
        Assert.Equal(new[] { worn }, player.gameInfo.BrokenArtifacts);
        // The victory screen: its reward taken, then each popup it shows and the screen itself closed,
        // the campaign map follows.
        Assert.True(Engine.RunUntil(() => HostScreen.Click("rewardButtonSmall"), 10f));
        for (int popup = 0; popup < 5 && Application.loadedLevelName != "UpgradeScreen"; popup++)
        {
            Engine.Run(1f);
            if (!HostScreen.Click("CloseButton"))
                HostScreen.Click("CloseCross");
        }
        Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "UpgradeScreen", 5f));
    }

    // Missions 12-14 on the host's maps: each intro plays out (Level12's walks the hero to the
    // soldier and waits for it there) and hands the match over with the hero unhurt.
    [Theory]
    [InlineData(11)]
    [InlineData(12)]
    [InlineData(13)]
    public void AMissionsIntroEndsWithTheHeroUnhurt(int index)
    {
        GameStatics.Reset();
        GameStatics.StartLevel(Campaign.HumanCampaign, index);
        Assert.True(The.ui.CinematicMode);

        Assert.True(Engine.RunUntil(() => !The.ui.CinematicMode, 30f));
        Assert.Equal(1f, The.Players.Local.Hero.attackable.HpPercent);
    }

    [Fact]
    public void MissionIsLostWhenTheEnemyUnitsTakeTheMainBuilding()
    {
        Building main = The.Players.Human.Main;
        Assert.True(Building.IsAlive(main));

        Assert.True(Engine.RunUntil(() => The.gameLogic == null || The.gameLogic.GameEnded, 1200f));

        Assert.False(Building.IsAlive(main));
        Assert.False(player.IsLevelCompleted(level.GetLevelName()));
    }

    // The next match after a long one: the units the pool made ready for it are all put away
    // hidden, none stands idle at the lane's start.
    [Fact]
    public void TheNextMatchStartsWithNoUnitLeftStandingByThePool()
    {
        Engine.Run(120f);
        Session.LoadLevel(CampaignSetup.Campaigns[Campaign.HumanCampaign].Levels[13]);
        Assert.True(Engine.RunUntil(() => The.gameLogic != null && The.gameLogic.GameStarted, 10f));

        foreach (Attackable unit in UnityEngine.Object.FindObjectsOfType<Attackable>())
            Assert.False(unit.IsAlive() && !unit.name.StartsWith("Pool") && unit.player == null, unit.name + " stands idle");
    }
}
