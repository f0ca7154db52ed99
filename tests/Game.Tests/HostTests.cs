// The host's tables: its first scene, the platform loader, goes on through the game's own
// DefaultPlatformLoader, Session and LoaderUI (and the intro comic) to the main menu's buttons, which
// the host clicks as its `click` command does (HostScreen.Click): a new campaign, a skirmish.
using System;
using System.IO;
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

    // The Main page's Options button opens the Options page; the developer pages (Keys, Tests) come
    // with the tenth visit; Keys opens the key bindings, a Tests entry loads its scene.
    [Fact]
    public void OptionsPageOpensFromTheMainPageWithItsDeveloperPagesOnTheTenthVisit()
    {
        for (int visit = 1; visit < 10; visit++)
        {
            Assert.True(HostScreen.Click("Options"));
            Engine.Run(1f);
            Assert.NotNull(HostScreen.Find("Quality"));
            Assert.Null(HostScreen.Find("Tests"));
            Assert.True(HostScreen.Click("Back"));
            Engine.Run(1f);
        }
        Assert.True(HostScreen.Click("Options"));
        Engine.Run(1f);
        Assert.True(HostScreen.Click("Keys"));
        Assert.NotNull(UnityEngine.Object.FindObjectOfType(typeof(KeyboardSettingsPopup)));
        Assert.True(HostScreen.Click("Tests"));
        Engine.Run(1f);
        Assert.True(HostScreen.Click("Stability test"));
        Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "StabilityTest", 10f));
    }

    // The quit question asks about the game; its Exit ends the game, its close keeps it running.
    [Fact]
    public void QuitAsksToQuitTheGameAndEndsItOnExit()
    {
        Assert.True(HostScreen.Click("Quit"));
        Engine.Run(1f);
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<UILabel>(), l => l.text == "Quit the game?");
        Assert.True(HostScreen.Click("CloseButton"));
        Engine.Run(1f);
        Assert.False(Engine.QuitRequested);

        Assert.True(HostScreen.Click("Quit"));
        Engine.Run(1f);
        Assert.True(HostScreen.Click("ConfirmButton"));
        Assert.True(Engine.QuitRequested);
    }

    // With a profile saved, the next start goes to the loader without the intro comic, with the sound
    // as the player left it (turned off).
    [Fact]
    public void SavedProfileStartsWithoutTheIntroComicAndWithItsSoundSetting()
    {
        UIUtils.ToggleSound();
        ChooseHumanCampaign();

        string prefs = Engine.PrefsFolder;
        GameStatics.Reset();
        Engine.PrefsFolder = prefs;
        HostTables.Register();
        Engine.LoadFirstScene(HostTables.FirstScene);
        Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "LoaderNoComix", 5f));
        Engine.Step();
        Assert.Equal(0f, AudioListener.volume);
        Assert.Equal(0f, NGUITools.soundVolume);
    }

    // The language button offers the three languages of the build; Spanish turns the menu Spanish.
    [Fact]
    public void LanguagePickerOffersThreeLanguagesAndSwitchesToTheChosenOne()
    {
        Assert.True(HostScreen.Click("languageButton"));
        Engine.Run(1f);
        Assert.Equal(3, UnityEngine.Object.FindObjectsOfType<LanguageButton>().Length);
        Assert.True(HostScreen.Click("Spanish"));
        Engine.Run(1f);

        Assert.Equal(Language.Spanish, Session.CurrentLanguage);
        Assert.NotNull(HostScreen.Find("Opciones"));
    }

    // The host's end of input ends the game as the player does: the language chosen on the loader's
    // list (a pref set without a save) is kept for the next start.
    [Fact]
    public void HostEndOfInputKeepsTheLanguageChosenOnTheLoader()
    {
        GameStatics.Reset();
        string prefs = Engine.PrefsFolder;
        string input = Path.Combine(prefs + "-data", "input.txt");
        Directory.CreateDirectory(prefs + "-data");
        File.WriteAllText(input, "wait 1\nclick LanguageSelection\nclick Russian\n");

        Assert.Equal(0, Program.Main(new[] { "--prefs", prefs, "--input", input }));

        Assert.Contains("Language\tRussian", File.ReadAllText(Path.Combine(prefs, "playerprefs.txt")));
    }

    // The main menu's Campaign, then the human campaign: its map opens.
    private static void ChooseHumanCampaign()
    {
        Assert.True(HostScreen.Click("Campaign"));
        Engine.Run(1f);
        Assert.True(HostScreen.Click("HumanCampaign"));
        Engine.Run(2f);
    }

    // A new install has no profile: choosing a campaign makes one and opens its map, where the first
    // level is offered at a difficulty chosen next, then played from its comic.
    [Fact]
    public void CampaignChoiceMakesTheProfileAndPlaysItsFirstLevelAtTheChosenDifficulty()
    {
        Assert.Null(Session.sessionPlayer);
        ChooseHumanCampaign();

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

        ChooseHumanCampaign();

        Assert.Equal(gold + 100, (int)Session.sessionPlayer.Gold[Campaign.HumanCampaign]);
        Assert.False(Session.sessionPlayer.ApplyGoldBonus());
    }

    // A player who wins each mission on Easy (one star) meets the star gate at the fifth: its selector
    // offers stars for rubies instead of the difficulties, and without the rubies the payment window.
    [Fact]
    public void StarGateStopsAPlayerOfEasyWinsAtTheFifthMission()
    {
        ChooseHumanCampaign();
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

    // A campaign mission takes a life as it starts and a win gives back the life it took; with none left, the map's
    // Play button opens the lives popup, whose purchase (no rubies) opens the store, which answers unpaid.
    [Fact]
    public void AMissionTakesALifeAWinGivesItBackAndWithNoneLeftTheLivesPopupOpens()
    {
        IntegrationService service = Session.IntegrationService;
        ChooseHumanCampaign();
        service.Set(WealthType.LIVES, 1);
        for (int mission = 1; mission <= 2; mission++)
        {
            Assert.True(HostScreen.Click("PlayButton"));
            Assert.True(HostScreen.Click("Easy"));
            Assert.True(Engine.RunUntil(() => The.gameLogic != null && The.gameLogic.GameStarted, 300f));
            Assert.Equal(0, service.Get(WealthType.LIVES));
            if (mission == 2)
            {
                // The match menu's Restart with no life left: the start takes none, so a win gives none.
                GameLogic first = The.gameLogic;
                Assert.True(HostScreen.Click("ConfigButton"));
                Assert.True(HostScreen.Click("RestartButton"));
                Assert.True(Engine.RunUntil(() => The.gameLogic != null && The.gameLogic != first && The.gameLogic.GameStarted, 300f));
            }
            The.gameLogic.Win();
            Assert.Equal(2 - mission, service.Get(WealthType.LIVES));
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
