// MP: the multiplayer popups and Multiplayer on the engine's networking: joining by address and port
// gives the Play button back when the attempt fails.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

public class MultiplayerTests : IDisposable
{
    private ConnectIpPopup popup;

    // Lets this test's integration service be the one again after the engine's Reset.
    private class Singletons : SingletonScript
    {
        public static void Forget(Type type) { singletons.Remove(type); }
    }

    public MultiplayerTests()
    {
        GameStatics.Reset();
        Engine.PrefsFolder = Path.Combine(Path.GetTempPath(), "mp-tests-" + Guid.NewGuid().ToString("N"));
        Engine.RegisterPrefab("Popups/ConfirmPopup", () =>
        {
            GameObject confirm = new GameObject("ConfirmPopup");
            confirm.AddComponent<UIPanel>();
            confirm.AddComponent<ConfirmPopup>();
            return confirm;
        });
        Singletons.Forget(typeof(IntegrationService));
        Engine.RegisterScene("Multiplayer", () =>
        {
            Interface();
            Session.IntegrationService = new GameObject("IntegrationService").AddComponent<IntegrationService>();
            new GameObject("Multiplayer").AddComponent<Multiplayer>();
            GameObject connectIp = new GameObject("ConnectIpPopup");
            connectIp.AddComponent<UIPanel>();
            popup = connectIp.AddComponent<ConnectIpPopup>();
            popup.myRace = new GameObject("Race").AddComponent<RaceSelector>();
            popup.myRace.raceIcons = new List<RaceIcon>();
            popup.loadingObject = new GameObject("Loading");
            popup.loadingObject.transform.parent = popup.transform;
            GameObject play = new GameObject("Play");
            play.transform.parent = popup.transform;
            play.AddComponent<BoxCollider>();
            popup.playButton = play.AddComponent<UIButton>();
        });
        The.Multiplayer = null;
        Engine.LoadFirstScene("Multiplayer");
        Engine.Step();
    }

    // The interface root with its popup panel, which the confirmation popups go in.
    private static void Interface()
    {
        GameObject root = new GameObject("UIRoot");
        GameObject popups = new GameObject("PopupPanel");
        popups.transform.parent = root.transform;
        popups.AddComponent<UIPanel>();
        GuiFontsForLanguages fonts = new GuiFontsForLanguages
        {
            GameUIAtlas = new GameObject("Atlas").AddComponent<UIAtlas>(),
            StandartFont = new GameObject("Font").AddComponent<UIFont>(),
            StandartBoldFont = new GameObject("BoldFont").AddComponent<UIFont>(),
            HeaderFont = new GameObject("HeaderFont").AddComponent<UIFont>(),
            ComixFont = new GameObject("ComixFont").AddComponent<UIFont>(),
            DigitsFont = new GameObject("DigitsFont").AddComponent<UIFont>()
        };
        GameObject holder = new GameObject("GuiPrefabs");
        holder.SetActive(false);
        GuiBasePrefabs prefabs = holder.AddComponent<GuiBasePrefabs>();
        prefabs.ReferenceAssets = prefabs.EnglishAssets = prefabs.LatvianAssets = prefabs.RussianAssets = prefabs.SpanishAssets = fonts;
        prefabs.PanelCenter = prefabs.PanelCenterNoResize = prefabs.PopupPanel = prefabs.PopupPanelNoResize = popups;
        prefabs.uiRoot2D = root.AddComponent<UIRoot>();
        prefabs.uiRoot3D = new GameObject("UIRoot3D").AddComponent<UIRoot>();
        prefabs.uiRoot3D.gameObject.SetActive(false);
        holder.SetActive(true);
    }

    private static string Confirmation()
    {
        ConfirmPopup confirm = (ConfirmPopup)UnityEngine.Object.FindObjectOfType(typeof(ConfirmPopup));
        return confirm != null ? confirm.Message.text : null;
    }

    public void Dispose()
    {
        Session.IntegrationService = null;
        Singletons.Forget(typeof(IntegrationService));
        The.Multiplayer = null;
        The.OnGameEnd();
        Engine.Reset();
    }

    private void Play(string ip, string port)
    {
        popup.serverIp.input.value = ip;
        popup.serverPort.input.value = port;
        popup.Play();
    }

    [Fact]
    public void AFailedConnectionGivesThePlayButtonBack()
    {
        TcpListener l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int closedPort = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        Play("localhost", closedPort.ToString());
        Assert.False(popup.playButton.isEnabled);
        Assert.True(popup.loadingObject.activeSelf);
        Engine.Step();
        Engine.Step();
        Assert.Equal(NetworkPeerType.Disconnected, Network.peerType);
        Assert.True(popup.playButton.isEnabled);
        Assert.False(popup.loadingObject.activeSelf);
        Assert.Equal(Localization.Get("NetworkConnectionErrorConnectionFailed"), Confirmation());
    }

    [Fact]
    public void AWrongPortGivesThePlayButtonBack()
    {
        Play("localhost", "port");
        Assert.True(popup.playButton.isEnabled);
        Assert.False(popup.loadingObject.activeSelf);
        Assert.Equal("Wrong port port", Confirmation());
    }
}
