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

    // Bonus gold that came before a campaign was picked (the daily bonus at sign-in) reaches the purse
    // of the campaign picked next, once.
    [Fact]
    public void BonusGoldFromBeforeTheCampaignIsPickedReachesItsPurse()
    {
        SessionPlayer saved = SessionPlayer.CreateDefaultSave(Campaign.HumanCampaign);
        int gold = saved.Gold[Campaign.HumanCampaign];
        Session.sessionPlayer = saved;
        saved.AddBonusGold(100);
        Session.SoftSave();
        Session.sessionPlayer = null;

        Assert.True(HostScreen.Click("Campaign"));
        Engine.Run(1f);
        Assert.True(HostScreen.Click("HumanCampaign"));
        Engine.Run(2f);

        Assert.Equal(gold + 100, (int)Session.sessionPlayer.Gold[Campaign.HumanCampaign]);
        Assert.False(Session.sessionPlayer.ApplyGoldBonus());
    }

    // A player who wins each mission on Easy (one star) meets the star gate at the fifth: its selector
    // offers stars for rubies instead of the difficulties, and without the rubies the payment window.
    [Fact]
    public void StarGateStopsAPlayerOfEasyWinsAtTheFifthMission()
    {
        Assert.True(HostScreen.Click("Campaign"));
        Engine.Run(1f);
        Assert.True(HostScreen.Click("HumanCampaign"));
        Engine.Run(2f);
        CampaignConfig campaign = CampaignSetup.Campaigns[Campaign.HumanCampaign];
        for (int index = 1; index <= 5; index++)
        {
            Assert.True(GuiBase.ShowDifficultySelectorOrLoadLevel(campaign.GetLevelByIndex(index)));
            DifficultySelector selector = (DifficultySelector)UnityEngine.Object.FindObjectOfType(typeof(DifficultySelector));
            Assert.Equal(index < 5, selector.easyButton.gameObject.activeSelf);
            Assert.Equal(index == 5, selector.buyStarsButton.activeSelf);
            Session.sessionPlayer.CompletedLevels[campaign.GetLevelName(index)] = DifficultyLevel.Easy;
        }

        Assert.True(HostScreen.Click("buyStarsButton"));
        Assert.NotNull(UnityEngine.Object.FindObjectOfType(typeof(BuyScreenNew)));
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
    }
}
