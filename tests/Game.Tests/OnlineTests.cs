// ONLINE: the game's online services against the lobby stand-in (stubs/Server, started here on a
// loopback port of the system's choice), through IntegrationService as the platform loader starts
// it with the default build's store (Soomla): sign-in, a save uploaded and read back on a new
// install, a gift sent and received, a store purchase refused as unpaid, registration and logout.
using System;
using Microsoft.AspNetCore.Builder;
using UnityEngine;
using Xunit;

public class OnlineTests : IDisposable
{
    private readonly WebApplication lobby;
    private readonly IntegrationService service;
    private readonly Loader loader = new Loader();

    // The platform loader's side of the integration service.
    private class Loader : IntegrationCallback
    {
        public int SaveReady;
        public string Failed;
        public void OnLoginFailed(string message) { Failed = message; }
        public void OnConnectionFailed(string errorMessage) { Failed = errorMessage; }
        public void OnAuthorizationSuccessSaveReady() { SaveReady++; }
        public void OnRubiesChanged() { }
        public void OnLoadFromBackup() { }
        public void OnFriendsReceived() { }
        public void OnPaymentSystemInit() { }
    }

    public OnlineTests()
    {
        GameStatics.Reset();
        lobby = GameStatics.StartServer();
        GlobalSetup.SetProjectConfig(new GameObject("ProjectConfig").AddComponent<ProjectConfig>());
        service = new GameObject("IntegrationService").AddComponent<IntegrationService>();
        Engine.Step();
        service.StartSystem(loader);
        bool answered = Engine.RunUntil(() => loader.SaveReady > 0 || loader.Failed != null, 30f);
        if (!answered)
        {
            Dispose();
        }
        Assert.True(answered, "no sign-in");
    }

    public void Dispose()
    {
        GameStatics.Cleanup();
        lobby.StopAsync().Wait();
    }

    // The benchmark scene (loaded by name) runs its scenes and sends its mark to the benchmark
    // server, whose answer the closing dialog shows.
    [Fact]
    public void TheBenchmarkSendsItsMarkToTheBenchmarkServer()
    {
        HostTables.Register();
        Application.LoadLevel("Benchmark2");
        Assert.True(Engine.RunUntil(() => The.gameLogic != null && The.gameLogic.GameStarted, 20f));
        Assert.Same(The.Players.Human, The.Players.Human.sessionPlayer.player);

        Assert.True(Engine.RunUntil(() => Array.Exists(UnityEngine.Object.FindObjectsOfType<UILabel>(), l => l.text.StartsWith("Result 1 saved: mark ")), 400f));
    }

    // Signs in again as another player of the store (as a new install of theirs would).
    private void SignInAs(string uid)
    {
        int ready = loader.SaveReady;
        service.ReInitPayments(uid);
        Assert.True(Engine.RunUntil(() => loader.SaveReady > ready, 30f), "no sign-in as " + uid);
        Assert.Equal(uid, service.LoginData.data);
    }

    [Fact]
    public void DeviceSignsInToTheLobby()
    {
        Assert.Null(loader.Failed);
        Assert.True(service.IsAuthorized());
        Assert.Equal(GlobalSetup.DeviceID, service.LoginData.data);
        Assert.Equal("SOOMLA", service.PaymentService.GetPartnerName());
    }

    [Fact]
    public void SaveIsUploadedAndReadBackOnANewInstall()
    {
        SignInAs("saver");
        SessionPlayer player = SessionPlayer.CreateDefaultSave(Campaign.HumanCampaign);
        player.Gold[Campaign.HumanCampaign] = 777;
        Session.Save = player;
        player.SaveProgress(true);
        Engine.Run(1f);

        GameStatics.NewInstall();
        Session.Save = null;
        SignInAs("saver");
        Assert.NotNull(Session.Save);
        Assert.NotSame(player, Session.Save);
        Assert.Equal(777, Session.Save.CurrentGold);
    }

    // A change kept on this device while another device of the same player saved on the server: the
    // sync state outlives the sign-in, so the merge dialog asks; each button keeps the save it names.
    [Theory]
    [InlineData("Button1", 150)]
    [InlineData("Button2", 200)]
    public void LocalChangeAgainstANewerServerSaveAsksWhichToKeep(string button, int gold)
    {
        HostTables.Register();
        service.MergeDialog = Resources.Load("Prefabs/MergeDialog", typeof(GameObject)) as GameObject;
        SignInAs("merger");
        SessionPlayer player = SessionPlayer.CreateDefaultSave(Campaign.HumanCampaign);
        Session.Save = player;
        player.Gold[Campaign.HumanCampaign] = 100;
        player.SaveProgress(true);
        Engine.Run(1f);
        player.Gold[Campaign.HumanCampaign] = 150;
        player.SaveProgress();
        PlayerPrefs.Save();
        string first = Engine.PrefsFolder;

        GameStatics.NewInstall();
        Session.Save = null;
        SignInAs("merger");
        Session.Save.Gold[Campaign.HumanCampaign] = 200;
        Session.Save.SaveProgress(true);
        Engine.Run(1f);
        PlayerPrefs.Save();

        Engine.PrefsFolder = first;
        Session.Save = null;
        service.ReInitPayments("merger");
        Assert.True(Engine.RunUntil(() => HostScreen.Find(button) != null, 30f), "no merge dialog");
        Engine.Run(1f);
        Assert.True(HostScreen.Click(button));
        Engine.Run(1f);
        Assert.Equal(gold, Session.Save.CurrentGold);
    }

    [Fact]
    public void GiftIsSentToAFriendAndReceived()
    {
        SignInAs("receiver");
        SignInAs("giver");
        service.PaymentService.SyncFriends("[{\"uid\":\"receiver\",\"name\":\"Bea\"}]");
        Assert.True(Engine.RunUntil(() => service.GetFriendsCount() == 1, 10f), "no friend");
        service.GiveGiftRequest(service.GetFriends(), GiftType.LIFE);
        Assert.False(service.LoginData.CanGiftsBeSentNow);

        SignInAs("receiver");
        GiftResponse gift = Assert.Single(service.CurrentGifts);
        Assert.Equal("giver", gift.uid);
        Assert.Equal(GiftType.LIFE, gift.giftType);
    }

    // The main menu's Facebook sign-in over the store: the player's friends from the sign-in who
    // play become friends through the lobby.
    [Fact]
    public void FacebookSignInBringsTheFriendsWhoPlay()
    {
        SignInAs("fb-friend");
        Session.Save = SessionPlayer.CreateDefaultSave(Campaign.HumanCampaign);
        Assert.True(service.CanLoginWithFacebook());
        JavaStores.UserId = "fb-me";
        JavaStores.Friends.AddRange(new[] { "fb-friend", "fb-stranger" });
        service.SwitchPaymentSystem(PartnerKind.Facebook);
        Assert.True(Engine.RunUntil(() => service.GetFriendsCount() > 0, 10f), "no friend");
        Assert.Equal("fb-me", service.LoginData.data);
        Assert.Equal("fb-friend", Assert.Single(service.GetFriends()).uid);
        Assert.False(service.CanLoginWithFacebook());
    }

    // Refused as the store answers; only once this test has the store take payment do rubies come,
    // and the lobby's ledger keeps them.
    [Fact]
    public void StorePurchaseIsRefusedAsUnpaid()
    {
        int rubies = service.Get(WealthType.RUBIES);
        service.PaymentService.Purchase(ItemType.purchase_25_rubies);
        service.PaymentService.Purchase(ItemType.premium_account);
        Engine.Run(2f);
        Assert.Equal(rubies, service.Get(WealthType.RUBIES));
        Assert.False(service.IsPremiumAccount());

        JavaStores.PayPurchasesInThisTest();
        service.PaymentService.Purchase(ItemType.purchase_25_rubies);
        Engine.Run(2f);
        int bought = rubies + IntegrationService.GetItemValue(ItemType.purchase_25_rubies);
        Assert.True(bought > rubies);
        Assert.Equal(bought, service.Get(WealthType.RUBIES));
        SignInAs(GlobalSetup.DeviceID);
        Assert.Equal(bought, service.Get(WealthType.RUBIES));
    }

    // A login another player holds is refused, and the register menu is told so.
    [Fact]
    public void RegisteringALoginAnotherPlayerHoldsFails()
    {
        bool registered = false;
        string failure = null;
        SignInAs("first");
        service.Register("same@example.com", "secret", () => registered = true, s => failure = s);
        Assert.True(Engine.RunUntil(() => registered, 10f), "not registered");
        GameStatics.NewInstall();
        SignInAs("second");
        service.Register("same@example.com", "secret", () => { }, s => failure = s);
        Assert.True(Engine.RunUntil(() => failure != null, 10f), "no failure");
        Assert.Contains("LoginExists", failure);
    }

    // Signing out of an account that never saved starts a default profile and keeps it on the lobby.
    [Fact]
    public void LogoutKeepsANewDefaultProfileOnTheLobby()
    {
        SignInAs("leaver");
        service.Logout();
        Engine.Run(2f);

        GameStatics.NewInstall();
        Session.Save = null;
        SignInAs("leaver");
        Assert.NotNull(Session.Save);
    }
}
