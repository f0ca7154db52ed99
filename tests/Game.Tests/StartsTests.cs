// The host's other first scenes (its --scene option): each store build's loader scene with its own
// ProjectConfig goes on to the main menu with its partner's payment service, whose purchase the Java
// stand-in answers unpaid; the China server build's gift card; the developers' scenes; a map started
// on its own is sent to the Multiplayer scene.
using System;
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

    [Theory]
    [InlineData("UCLoader", PartnerKind.UC)]
    [InlineData("NetDragonLoader", PartnerKind.NetDragon)]
    [InlineData("QihoLoader", PartnerKind.Bririrel)]
    public void EachStoreLoaderSignsInToTheMainMenuOfItsBuild(string scene, PartnerKind partner)
    {
        ToMainMenu(scene);
        Assert.Equal(partner, PartnerSetup.Partner);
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

    [Fact]
    public void MapStartedOnItsOwnIsSentToMultiplayer()
    {
        Engine.LoadFirstScene("Skirmish01");
        Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "Multiplayer" && HostScreen.Find("Skirmish") != null, 30f));
    }
}
