// The host's tables: its first scene, the platform loader, goes on through the game's own
// DefaultPlatformLoader, Session and LoaderUI (and the intro comic) to the main menu's buttons, which
// the host clicks as its `click` command does (HostScreen.Click): a new campaign, a skirmish.
using System;
using UnityEngine;
using Xunit;

public class HostTests : IDisposable
{
    public HostTests()
    {
        GameStatics.Reset();
        GameStatics.ToMainMenu();
    }

    public void Dispose()
    {
        GameStatics.Cleanup();
    }

    [Fact]
    public void FirstSceneGoesThroughTheLoaderToTheMainMenu()
    {
        Assert.Equal("MainMenu", Application.loadedLevelName);
        Assert.NotNull(MainMenu.GetInstance());
        Assert.NotNull(HostScreen.Find("Campaign"));
    }

    // A new install has no profile: choosing a campaign makes one and opens its map, where the first
    // level is offered at a difficulty chosen next, then played from its comic.
    [Fact]
    public void CampaignChoiceMakesTheProfileAndPlaysItsFirstLevelAtTheChosenDifficulty()
    {
        Assert.Null(Session.sessionPlayer);
        Assert.True(HostScreen.Click("Campaign"));
        Engine.Run(1f);
        Assert.True(HostScreen.Click("HumanCampaign"));
        Engine.Run(2f);

        Assert.NotNull(Session.sessionPlayer);
        Assert.Equal(Campaign.HumanCampaign, Session.sessionPlayer.CurrentCampaign);
        Assert.Equal(GameType.Campaign, Session.GameType);
        Assert.Equal("UpgradeScreen", Application.loadedLevelName);
        Assert.True(HostScreen.Click("Level1"));
        Assert.NotNull(UnityEngine.Object.FindObjectOfType(typeof(DifficultySelector)));

        Assert.True(HostScreen.Click("Easy"));
        Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "Level01Comix", 5f));
        Assert.Equal(DifficultyLevel.Easy, Session.sessionPlayer.DifficultyLevel);
    }

    // A campaign mission takes a life as it starts and a win gives it back; with none left, the map's
    // Play button opens the lives popup, whose purchase (no rubies) opens the store, which answers unpaid.
    [Fact]
    public void AMissionTakesALifeAWinGivesItBackAndWithNoneLeftTheLivesPopupOpens()
    {
        IntegrationService service = Session.IntegrationService;
        Assert.True(HostScreen.Click("Campaign"));
        Engine.Run(1f);
        Assert.True(HostScreen.Click("HumanCampaign"));
        Engine.Run(2f);
        service.Set(WealthType.LIVES, 1);
        for (int mission = 1; mission <= 2; mission++)
        {
            Assert.True(HostScreen.Click("PlayButton"));
            Assert.True(HostScreen.Click("Easy"));
            Assert.True(Engine.RunUntil(() => The.gameLogic != null && The.gameLogic.GameStarted, 300f));
            Assert.Equal(0, service.Get(WealthType.LIVES));
            if (mission == 1)
            {
                The.gameLogic.Win();
                Assert.Equal(1, service.Get(WealthType.LIVES));
            }
            Session.LoadScene("UpgradeScreen", false);
            Engine.Run(2f);
        }

        Assert.True(HostScreen.Click("PlayButton"));
        Engine.Run(1f);
        Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(DifficultySelector)));
        Assert.NotNull(UnityEngine.Object.FindObjectOfType(typeof(LifePopup)));
        Assert.True(HostScreen.Click("LiveButton"));
        Engine.Run(1f);
        Assert.True(HostScreen.Click("purchase_25_rubies"));
        Engine.Run(2f);
        Assert.Equal(0, service.Get(WealthType.RUBIES));
        Assert.Equal(0, service.Get(WealthType.LIVES));
    }

    [Fact]
    public void SkirmishPopupOfTheMainMenuStartsTheSkirmishMap()
    {
        Assert.True(HostScreen.Click("Skirmish"));
        Engine.Run(1f);
        Assert.True(HostScreen.Click("Play"));

        Assert.True(Engine.RunUntil(() => The.gameLogic != null && The.gameLogic.GameStarted, 10f));
        Assert.Equal("Skirmish01", Application.loadedLevelName);
        Assert.Equal(GameType.Skirmish, Session.GameType);

        // Left alone, the player's side falls to the computer's: the outcome is shown, then the menu.
        Assert.True(Engine.RunUntil(() => The.gameLogic.GameEnded, 600f));
        Engine.Run(1f);
        Assert.Contains("Label: " + Localization.Get("Defeat"), GUI.HostDrawn);
        Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "MainMenu", 5f));
    }
}
