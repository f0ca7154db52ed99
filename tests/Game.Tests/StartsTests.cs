// The host's other first scenes (its --scene option): each store build's loader scene with its own
// ProjectConfig goes on to the main menu with its partner's payment service, whose purchase the Java
// stand-in answers unpaid; the China server build's gift card; the developers' scenes; a map started
// on its own is sent to the Multiplayer scene.
using System;
using System.IO;
using GameServer;
using Microsoft.AspNetCore.Builder;
using UnityEngine;
using Xunit;

public class StartsTests : IDisposable
{
    private readonly LobbyState lobby = new LobbyState();
    private readonly WebApplication server;

    public StartsTests()
    {
        GameStatics.Reset();
        server = GameServer.Program.Start(0, lobby);
        GameStatics.MapHosts("127.0.0.1:" + GameServer.Program.Port(server));
        HostTables.Register();
    }

    public void Dispose()
    {
        GameStatics.Cleanup();
        server.StopAsync().Wait();
    }

    private void ToMainMenu(string scene)
    {
        Engine.LoadFirstScene(scene);
        Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "Loader", 10f), scene + " did not sign in");
        Assert.True(Engine.RunUntil(() => HostScreen.Find("Skirmish") != null && (Session.IntegrationService.IsAuthorized() || PartnerSetup.CurrentPartnerConfig.AuthDisabled), 300f));
    }

    // A ruby pack bought from the ruby shop as the player buys it: the store's answer is unpaid.
    [Theory]
    [InlineData("UCLoader", PartnerKind.UC, "UCPaymentService", null)]
    [InlineData("NetDragonLoader", PartnerKind.NetDragon, "NetdragonPaymentService", null)]
    [InlineData("QihoLoader", PartnerKind.Bririrel, "BririrelAndroidServiceChinaMobile", null)]
    [InlineData("SamsungPlatformLoader", PartnerKind.Samsung, "SamsungPaymentService", null)]
    [InlineData("WildTangentPlatformLoader", PartnerKind.WildTangent, "WildTangentPaymentService", null)]
    [InlineData("WandoujiaPlatformLoader", PartnerKind.Wandoujia, "WdPaymentService", null)]
    [InlineData("WeChatPlatformLoader", PartnerKind.WeChat, "WeChatPaymentService", null)]
    [InlineData("OkAndroidPlatformLoader", PartnerKind.OkAndroid, "OkAndroidPaymentService", "PaymentErrorPopup")]
    [InlineData("SoomlaChinesePlatformLoader", PartnerKind.SoomlaChinese, "SoomlaChinesePurchaseService", "PaymentErrorPopup")]
    [InlineData("NopayPlatformLoader", PartnerKind.Nopay, "NopayPaymentService", "NotEnoughGoldPopup")]
    public void EachStoreBuildStartsWithItsPaymentServiceAndAPurchaseEndsUnpaid(string scene, PartnerKind partner, string service, string error)
    {
        ToMainMenu(scene);
        Assert.Equal(partner, PartnerSetup.Partner);
        Assert.Equal(service, Session.IntegrationService.PaymentService.GetType().Name);
        if (partner == PartnerKind.Nopay)
        {
            Session.sessionPlayer = SessionPlayer.CreateDefaultSave(Campaign.HumanCampaign);
        }
        int rubies = Session.IntegrationService.Get(WealthType.RUBIES);

        GuiBase.OpenPaymentWindow(null);
        Engine.Step();
        Assert.True(HostScreen.Click("purchase_25_rubies"));
        Engine.Run(3f);

        Assert.Equal(rubies, Session.IntegrationService.Get(WealthType.RUBIES));
        Assert.NotNull(UnityEngine.Object.FindObjectOfType(typeof(WaitingRubyPopup)));
        if (error != null)
        {
            Assert.NotNull(HostScreen.Find("UIRoot/Camera/PopupPanel/" + error + "(Clone)"));
        }
    }

    // A store build chooses the intro comic once its sign-in gives the uid the saves are kept under
    // (UC's from the lobby, Wandoujia's and Odnoklassniki's from their login): with a profile saved,
    // the next start skips it.
    [Theory]
    [InlineData("UCLoader")]
    [InlineData("WandoujiaPlatformLoader")]
    [InlineData("OkAndroidPlatformLoader")]
    public void StoreBuildWithASavedProfileStartsWithoutTheIntroComic(string scene)
    {
        ToMainMenu(scene);
        Assert.True(HostScreen.Click("Campaign"));
        Engine.Run(1f);
        Assert.True(HostScreen.Click("HumanCampaign"));
        Engine.Run(2f);

        string prefs = Engine.PrefsFolder;
        GameStatics.Reset();
        Engine.PrefsFolder = prefs;
        GameStatics.MapHosts("127.0.0.1:" + GameServer.Program.Port(server));
        HostTables.Register();
        Engine.LoadFirstScene(scene);
        Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "LoaderNoComix", 10f));
        Engine.Run(1f);
    }

    // Odnoklassniki's login gives the player's friends: those who play become friends through the
    // lobby.
    [Fact]
    public void OdnoklassnikiSignInBringsTheFriendsWhoPlay()
    {
        JavaStores.UserId = "ok-friend";
        ToMainMenu("OkAndroidPlatformLoader");

        GameStatics.Reset();
        GameStatics.MapHosts("127.0.0.1:" + GameServer.Program.Port(server));
        HostTables.Register();
        JavaStores.UserId = "ok-me";
        JavaStores.Friends.AddRange(new[] { "ok-friend", "ok-stranger" });
        ToMainMenu("OkAndroidPlatformLoader");
        Assert.True(Engine.RunUntil(() => Session.IntegrationService.GetFriendsCount() > 0, 10f), "no friend");
        Assert.Equal("ok-friend", Assert.Single(Session.IntegrationService.GetFriends()).uid);
    }

    // The stores sharing through WeChat share the day's bonus on their own (the Java side logs it).
    [Fact]
    public void UcBuildSharesTheDailyBonusThroughWeChat()
    {
        StringWriter log = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(log);
        try
        {
            ToMainMenu("UCLoader");
            Engine.Run(1f);
        }
        finally
        {
            Console.SetOut(console);
        }
        Assert.NotNull(UnityEngine.Object.FindObjectOfType(typeof(DailyBonusPopup)));
        Assert.Contains("WeixinShareAdapter.share(", log.ToString());
    }

    // The China server build's menu offers the gift card: a wrong code is refused, a good one
    // gives its reward once, and the balance shown has it at once.
    [Fact]
    public void GiftCardOfTheChinaServerBuildGivesItsRewardOnce()
    {
        lobby.AddGiftCard("CARD7=RUBIES:50");
        ToMainMenu("SoomlaChinesePlatformLoader");
        Assert.NotNull(HostScreen.Find("Quick charge"));
        string uid = Session.IntegrationService.LoginData.data;

        foreach (string code in new[] { "WRONG", "CARD7", "CARD7" })
        {
            Assert.True(HostScreen.Click("Gift card"));
            Engine.Step();
            Assert.True(HostScreen.Click("UIRoot/Camera/PopupPanel/GiftCardPopup(Clone)/message"));
            HostScreen.Type(code);
            Assert.True(HostScreen.Click("ActivateButton"));
            Engine.Run(2f);
        }

        Assert.Single(UnityEngine.Object.FindObjectsOfType<BonusPopupRuby>());
        Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<ConfirmPopup>().Length);
        Assert.Equal(50, lobby.Find(uid).Wealth["RUBIES"]);
        Assert.Equal(50, Session.IntegrationService.Get(WealthType.RUBIES));
    }

    [Theory]
    [InlineData("Empty")]
    [InlineData("BotWars")]
    [InlineData("Ralrizo")]
    public void DeveloperSceneStartsItsScenario(string scene)
    {
        Engine.LoadFirstScene(scene);
        Assert.True(Engine.RunUntil(() => The.gameLogic != null && The.gameLogic.GameStarted, 10f));
        Engine.Run(5f);
        Assert.True(UnityEngine.Object.FindObjectsOfType<Attackable>().Length > 2);
    }

    // BotWars2 shares out resources by what each side has on the field: both sides train.
    [Fact]
    public void BotWars2BothSidesTrain()
    {
        Engine.LoadFirstScene("BotWars2");
        Engine.Run(20f);
        foreach (PlayerClass side in new[] { The.Players.Human, The.Players.Computer })
            Assert.Contains(The.Cells.GetAllUnitsForPlayer(side), a => a.monster != null && !a.IsHero());
    }

    // The stability test's line-up of every unit kind passes without harming the human main.
    [Fact]
    public void StabilityTestPassesWithTheMainStanding()
    {
        Engine.LoadFirstScene("StabilityTest");
        Assert.True(Engine.RunUntil(() => HostScreen.Find("Test passed") != null, 60f));
        Assert.True(Building.IsAlive(The.Players.Human.Main));
    }

    [Fact]
    public void MapStartedOnItsOwnIsSentToMultiplayer()
    {
        Engine.LoadFirstScene("Skirmish01");
        Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "Multiplayer" && HostScreen.Find("Skirmish") != null, 30f));
    }
}
