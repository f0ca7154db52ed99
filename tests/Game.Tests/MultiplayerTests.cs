// Multiplayer through the host's main menu, as two host processes play it (host/mp-create.txt,
// mp-join.txt) signed in to the server stand-in: Multiplayer, then "Create game" on one peer and
// "Connect to IP" on the other. The
// second peer is a whole host of its own: the engine, the game, the host's tables and these tests
// loaded again in an assembly load context of their own, so no static state is shared.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;
using Microsoft.AspNetCore.Builder;
using UnityEngine;
using Xunit;

public class MultiplayerTests : IDisposable
{
    private readonly WebApplication server;

    public MultiplayerTests()
    {
        GameStatics.Reset();
        server = GameStatics.StartServer();
    }

    public void Dispose()
    {
        GameStatics.Cleanup();
        server.StopAsync().Wait();
    }

    private static T Find<T>() where T : Component
    {
        return UnityEngine.Object.FindObjectOfType(typeof(T)) as T;
    }

    // The main menu's Multiplayer, then Connect to IP: the popup, with its address and port typed in.
    private static ConnectIpPopup ConnectIp()
    {
        GameStatics.ToMainMenu();
        Assert.True(HostScreen.Click("Multiplayer"));
        Engine.Run(1f);
        Assert.True(HostScreen.Click("ConnectToIP"));
        Engine.Run(1f);
        return Find<ConnectIpPopup>();
    }

    private static void Play(ConnectIpPopup popup, string ip, string port)
    {
        popup.serverIp.input.value = ip;
        popup.serverPort.input.value = port;
        Assert.True(HostScreen.Click("playButton"));
    }

    // The messages of the confirmation popups open.
    private static List<string> Confirmations()
    {
        List<string> texts = new List<string>();
        foreach (ConfirmPopup confirm in UnityEngine.Object.FindObjectsOfType(typeof(ConfirmPopup)))
        {
            texts.Add(confirm.Message.text);
        }
        return texts;
    }

    // A host that can't be reached and a port that isn't a number each give the Play button back,
    // with the reason.
    [Fact]
    public void AFailedConnectionOrAWrongPortGivesThePlayButtonBack()
    {
        ConnectIpPopup popup = ConnectIp();
        Play(popup, "unmapped.example", "7100");
        Assert.False(popup.playButton.isEnabled);
        Assert.True(popup.loadingObject.activeSelf);
        Engine.Step();
        Engine.Step();
        Assert.Equal(NetworkPeerType.Disconnected, Network.peerType);
        Assert.True(popup.playButton.isEnabled);
        Assert.False(popup.loadingObject.activeSelf);
        Assert.Equal(new[] { Localization.Get("NetworkConnectionErrorConnectionFailed") }, Confirmations());

        Play(popup, "localhost", "port");
        Assert.True(popup.playButton.isEnabled);
        Assert.False(popup.loadingObject.activeSelf);
        Assert.Contains("Wrong port port", Confirmations());
    }

    private static void SignInAs(IntegrationService service, string uid)
    {
        service.ReInitPayments(uid);
        Assert.True(Engine.RunUntil(() => service.LoginData != null && service.LoginData.data == uid, 30f), "no sign-in as " + uid);
    }

    // A duel: a friend invites, the other accepts, the lobby's ping brings the race choice; its Human
    // button hosts the duel's game, and the duel's end moves the rating, which the player's own info
    // shows anew (not the one kept from before).
    [Fact]
    public void AnAcceptedDuelIsHostedFromTheRaceChoiceAndItsEndMovesTheRating()
    {
        GameStatics.ToMainMenu();
        IntegrationService service = Session.IntegrationService;
        SignInAs(service, "bea");
        SignInAs(service, "alex");
        service.PaymentService.SyncFriends("[{\"uid\":\"bea\",\"name\":\"Bea\"}]");
        Assert.True(Engine.RunUntil(() => service.GetFriendsCount() == 1, 10f), "no friend");
        int rating = 0;
        service.GetMyInfo().GetAdditionalData((info, me) => rating = info.rating);
        Assert.True(Engine.RunUntil(() => rating != 0, 10f));
        Assert.Equal(1200, rating);
        service.CreateDuel("bea");
        Engine.Run(1f);
        SignInAs(service, "bea");
        service.AcceptDuelRequest();
        Engine.Run(1f);
        SignInAs(service, "alex");
        Assert.True(Engine.RunUntil(() => HostScreen.Find("HumanButton") != null, 30f), "no race choice");

        Multiplayer.ServerPort = 0;
        Assert.True(HostScreen.Click("HumanButton"));
        Engine.Step();
        Assert.True(Network.isServer);
        service.FinishMultiplayerGame(true);
        Engine.Run(2f);
        rating = 0;
        service.GetMyInfo().GetAdditionalData((info, me) => rating = info.rating);
        Assert.True(Engine.RunUntil(() => rating != 0, 10f));
        Assert.Equal(1216, rating);
    }

    // The second peer's side, called in its own load context.
    public static class Peer
    {
        private static ConnectIpPopup popup;

        public static void Start(string server)
        {
            GameStatics.Reset();
            GameStatics.MapHosts(server);
            popup = ConnectIp();
        }

        public static void Join(int port)
        {
            Play(popup, "localhost", port.ToString());
        }

        public static void Step()
        {
            Engine.Step();
        }

        public static bool Started()
        {
            return The.gameLogic != null && The.gameLogic.GameStarted;
        }

        public static string Level()
        {
            return Application.loadedLevelName;
        }

        public static void Stop()
        {
            GameStatics.Cleanup();
        }
    }

    private class PeerContext : AssemblyLoadContext
    {
        public PeerContext() : base("peer", true)
        {
        }

        protected override Assembly Load(AssemblyName name)
        {
            bool own = Array.IndexOf(new[] { "UnityEngine", "Game", "Host", typeof(Peer).Assembly.GetName().Name }, name.Name) >= 0;
            return own ? LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll")) : null;
        }
    }

    private static object Call(Type peer, string method, params object[] args)
    {
        return peer.GetMethod(method).Invoke(null, args);
    }

    // The port the server listens on (asked for 0, the system's choice). Network.player.port keeps
    // the port asked for, so it is read from the engine's listener.
    // This engine creates a game from the main menu; the peer joins it by address and port. The
    // client's information goes to the server, the level to the client, both load the map, and the
    // server's OnGameStart RPC starts the match on both.
    [Fact]
    public void AGameCreatedFromTheMenuIsJoinedByItsAddressAndStartsOnBothPeers()
    {
        PeerContext context = new PeerContext();
        Type peer = context.LoadFromAssemblyPath(typeof(Peer).Assembly.Location).GetType(typeof(Peer).FullName);
        try
        {
            Call(peer, "Start", Engine.HostMap["master.game.example"]);
            GameStatics.ToMainMenu();
            Multiplayer.ServerPort = 0;
            Assert.True(HostScreen.Click("Multiplayer"));
            Engine.Run(1f);
            Assert.True(HostScreen.Click("CreateGame"));
            Engine.Run(1f);
            Assert.True(HostScreen.Click("PlayButton"));
            Engine.Step();
            Assert.True(Network.isServer);

            Call(peer, "Join", Network.player.port);
            Func<bool> started = () => Peer.Started() && (bool)Call(peer, "Started");
            for (int frame = 0; frame < 600 && !started(); frame++)
            {
                Engine.Step();
                Call(peer, "Step");
            }

            Assert.True(started());
            Assert.Equal(Session.CurrentLevel.Scene, Application.loadedLevelName);
            Assert.Equal(Application.loadedLevelName, Call(peer, "Level"));
            Assert.Equal(GameType.Network, Session.GameType);
        }
        finally
        {
            Call(peer, "Stop");
            context.Unload();
        }
    }
}
