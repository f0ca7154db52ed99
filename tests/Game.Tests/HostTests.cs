// The host's tables: its first scene, the platform loader, goes on through the game's own
// DefaultPlatformLoader, Session and LoaderUI (and the intro comic) to the main menu's buttons.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class HostTests : IDisposable
{
    public HostTests()
    {
        GameStatics.Reset();
        Engine.PrefsFolder = Path.Combine(Path.GetTempPath(), "host-tests-" + Guid.NewGuid().ToString("N"));
    }

    public void Dispose()
    {
        Engine.Reset();
    }

    [Fact]
    public void FirstSceneGoesThroughTheLoaderToTheMainMenu()
    {
        HostTables.Register();
        Engine.LoadFirstScene(HostTables.FirstScene);

        Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "Loader", 5f));
        Assert.True(Engine.RunUntil(() => MenuButton("Skirmish") != null, 300f));
        Assert.Equal("MainMenu", Application.loadedLevelName);
        Assert.NotNull(MainMenu.GetInstance());
        Assert.NotNull(MenuButton("Campaign"));
    }

    // A main menu button by its caption.
    private static GameObject MenuButton(string caption)
    {
        foreach (UILabel label in UnityEngine.Object.FindObjectsOfType(typeof(UILabel)))
        {
            UIButton button = NGUITools.FindInParents<UIButton>(label.gameObject);
            if (label.text == caption && button != null && NGUITools.FindInParents<MainMenuButtonPanel>(button.gameObject) != null)
            {
                return button.gameObject;
            }
        }
        return null;
    }
}
