// The scenes outside a match: the platform loader, Loader/LoaderNoComix and the intro comic's page
// scenes, the main menu and its additive scene, Loading, UpgradeScreen, Multiplayer, the comics.
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class HostTables
{
    static void MenuScenes()
    {
        Engine.RegisterScene("DefaultPlatformLoader", () =>
        {
            Localization();
            Obj("DefaultPlatformLoader", (GameObject)null, C<DefaultPlatformLoader>(l => l.ProjectConfig = Config));
            Obj("IntegrationService", (GameObject)null, C<IntegrationService>());
        });
        Engine.RegisterScene("Loader", () => Loader(true));
        Engine.RegisterScene("LoaderNoComix", () => Loader(false));
        for (int i = 1; i <= 8; i++)
        {
            int page = i;
            Engine.RegisterScene("InitialComix" + page, () => ComixPage(null, "Page" + page, Off));
        }
        Engine.RegisterScene("MainMenu", MainMenuScene);
        Engine.RegisterScene("MainMenuAdditive", () => Obj("MainMenuBackground", (GameObject)null, C<UITexture>()));
    }

    static ProjectConfig Config { get { return Pf<ProjectConfig>("ProjectConfig"); } }

    static void Localization()
    {
        Obj("Localization", (GameObject)null, C<CustomLocalization>(l =>
        {
            l.ProjectConfig = Config;
            l.languages = new[] { Resources.Load<TextAsset>("English"), Resources.Load<TextAsset>("Russian") };
        }));
    }

    // The 2D interface every screen has: the root, its camera, the centre and popup panels and
    // the holder of the interface prefabs (GuiBase.GuiPrefabs). Returns the centre panel.
    static GameObject Interface()
    {
        Localization();
        GameObject root = Obj("UIRoot", (GameObject)null, C<UIRoot>());
        Camera camera = Add<Camera>(Obj("Camera", root, C<UICamera>()), c => c.orthographic = true);
        GameObject center = Obj("PanelCenter", camera, C<UIPanel>());
        GameObject popups = Obj("PopupPanel", camera, C<UIPanel>(p => p.depth = 100));
        GameObject root3D = Obj("UIRoot3D", (GameObject)null, C<UIRoot>(), Off);
        Obj("PanelCenter3D", root3D, C<UIPanel>());
        GuiFontsForLanguages fonts = new GuiFontsForLanguages
        {
            GameUIAtlas = Pf<UIAtlas>("Prefabs/Atlas"),
            StandartFont = Pf<UIFont>("Prefabs/Font"), StandartBoldFont = Pf<UIFont>("Prefabs/Font"),
            HeaderFont = Pf<UIFont>("Prefabs/Font"), ComixFont = Pf<UIFont>("Prefabs/Font"), DigitsFont = Pf<UIFont>("Prefabs/Font")
        };
        Obj("GuiPrefabs", root, C<GuiBasePrefabs>(g =>
        {
            g.ReferenceAssets = g.EnglishAssets = g.LatvianAssets = g.RussianAssets = g.SpanishAssets = fonts;
            g.PanelCenter = g.PanelCenterNoResize = center;
            g.PopupPanel = g.PopupPanelNoResize = popups;
            g.GuiCamera = camera;
            g.uiRoot2D = root.GetComponent<UIRoot>();
            g.uiRoot3D = root3D.GetComponent<UIRoot>();
            g.MessageBoxPrefab = Pf<IngamePopup>("Prefabs/MessageBox");
            g.cursor = Pf<UICursor>(PrefabPath(typeof(UICursor)));
            g.tooltip = Pf<UITooltip>(PrefabPath(typeof(UITooltip)));
            Wire(g);
        }));
        return center;
    }

    // Loader: the loading screen; with the intro comic (page 0 here, pages 1-8 in InitialComix1-8).
    static void Loader(bool comix)
    {
        GameObject center = Interface();
        InitialComixPaged intro = null;
        if (comix)
        {
            GameObject page = ComixPage(center, "Page0");
            intro = Add<InitialComixPaged>(Obj("Comix", center), c =>
            {
                c.comixPages = new List<GameObject> { page };
                c.comixFrames = new UIWidget[9];
                c.comixFramesPanels = new List<UIPanel> { page.GetComponent<UIPanel>() };
                c.dialogBaloons = new List<GameObject> { page.GetComponent<ComixPage>().Baloon };
            });
            page.transform.parent = intro.transform;
        }
        Obj("LoaderUI", center, C<LoaderUI>(l =>
        {
            l.ProjectConfig = Config;
            l.Background = Add<UISprite>(Kid(l, "Background"));
            l.Loading = Add<UISprite>(Kid(l, "Loading"));
            l.Progress = Add<UISlider>(Kid(l, "Progress"));
            l.DownloadingLabel = Kid(l, "DownloadingLabel", Label("Downloading"));
            l.LoadingLabel = Kid(l, "LoadingLabel", Label("Loading"));
            l.SkipButton = Kid(l, "SkipButton", Button("Skip", intro, "Finish"));
            l.SkipStepButton = Kid(l, "SkipStepButton", Button("Next", intro, "SkipComixStep"));
        }));
    }

    // A comic page: its panel, and its speech bubble with the "Label" the comic types into.
    static GameObject ComixPage(GameObject parent, string name, params Action<GameObject>[] parts)
    {
        GameObject page = Obj(name, parent, C<UIPanel>(), C<ComixPage>());
        Add<ComixPage>(page).Baloon = Obj("Baloon", page, C<UIPanel>());
        Obj("Label", page.GetComponent<ComixPage>().Baloon, C<UILabel>());
        foreach (Action<GameObject> part in parts)
            part(page);
        return page;
    }

    static void MainMenuScene()
    {
        GameObject center = Interface();
        Obj("MainMenu", (GameObject)null, C<AudioSource>(), C<ScreenManager>(), C<MainMenu>(m =>
        {
            m.ProjectConfig = Config;
            m.StartLogo = Pf<GameObject>("Prefabs/StartLogo");
            m.DefaultSkin = new GUISkin();
            m.campaignSelectionScreenPrefab = Pf<GameObject>("Prefabs/CampaignSelectionScreen");
            m.prefabConfig = new List<PrefabConfig>();
            m.AllowedRaces = new List<Race> { Race.Human, Race.Nature };
            Wire(m);
        }));
    }
}
