// The scenes outside a match: the platform loader and the store builds' loaders, Loader/LoaderNoComix
// and the intro comic's page scenes, the main menu and its additive scene, Loading, UpgradeScreen,
// Multiplayer, the comics.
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
            Service();
        });
        // The store builds' first scenes, each with its build's ProjectConfig: the stores with a
        // sign-in loader of their own, and those whose payment service signs in (the platform loader).
        Store("UCLoader", PartnerKind.UC, go => Add<UCLoader>(go, l =>
        {
            l.initialBack = Kid(l, "initialBack", C<UITexture>());
            l.loginBack = Kid(l, "loginBack", C<UITexture>(), Off);
            l.leftPicture = Kid(l, "leftPicture", C<UITexture>(), Off);
            l.rightPicture = Kid(l, "rightPicture", C<UITexture>(), Off);
        }));
        Store("NetDragonLoader", PartnerKind.NetDragon, C<NetDragonLoader>());
        Store("QihoLoader", PartnerKind.Bririrel, C<QihoLoader>());
        foreach (PartnerKind partner in new[] { PartnerKind.Nopay, PartnerKind.Samsung, PartnerKind.WildTangent, PartnerKind.Wandoujia, PartnerKind.WeChat, PartnerKind.OkAndroid, PartnerKind.SoomlaChinese })
            Store(partner + "PlatformLoader", partner, C<DefaultPlatformLoader>(l => l.ProjectConfig = Config));
        Engine.RegisterScene("Loader", () => Loader(typeof(InitialComixPaged), 1, 9));
        Engine.RegisterScene("LoaderNoComix", () => Loader(null, 0, 0));
        Engine.RegisterScene("StarringComixScene", () => Loader(typeof(StarringComix), 18, 18));
        Engine.RegisterScene("Loading", () => Loading<LoadingCommon>(Interface()));
        // The campaigns' comics: pages, frames, speech bubbles; Session plays them.
        Engine.RegisterScene("Level01Comix", () => Comic(Interface(), typeof(Level01Comixx), 3, 10, 10));
        Engine.RegisterScene("Level21Comix", () => Comic(Interface(), typeof(Level21ComixScript), 2, 9, 10));
        Engine.RegisterScene("HumanFinishComix", () => Comic(Interface(), typeof(HumanFinishComixScript), 2, 7, 10));
        Engine.RegisterScene("FinalScreen", () => Obj("FinalScreen", (GameObject)null, C<FinalScreen>(f => f.winScreenPrefab = Pf<GameObject>("Prefabs/WinScreen")), go => Interface()));
        for (int i = 1; i <= 8; i++)
        {
            int page = i;
            Engine.RegisterScene("InitialComix" + page, () => ComixPage(null, "Page" + page, Off));
        }
        Engine.RegisterScene("MainMenu", MainMenuScene);
        // Multiplayer also has the integration service (a second one removes itself): the maps
        // redirect a start there (RedirectToMultiplayer).
        Engine.RegisterScene("Multiplayer", () =>
        {
            MainMenuScene();
            Service();
        });
        Engine.RegisterScene("UpgradeScreen", UpgradeScreenScene);
        foreach (Campaign campaign in new[] { Campaign.HumanCampaign, Campaign.NatureCampaign })
        {
            int levels = CampaignSetup.Campaigns[campaign].Levels.Count;
            Prefab("Prefabs/" + campaign + "Map", () => Map(levels));
        }
        Engine.RegisterScene("MainMenuAdditive", () => Obj("MainMenuBackground", (GameObject)null, C<UITexture>()));
    }

    static ProjectConfig Config { get { return Pf<ProjectConfig>("ProjectConfig"); } }

    // A store build's first scene: its "ProjectConfig" resource (the partner, and the China server
    // for the Chinese store's build), the localisation, its loader and the integration service.
    static void Store(string scene, PartnerKind partner, Action<GameObject> loader)
    {
        Engine.RegisterScene(scene, () =>
        {
            Prefab("ProjectConfig", () => Obj("ProjectConfig", (GameObject)null, C<ProjectConfig>(p =>
            {
                p.Partner = partner;
                p.Flags = partner == PartnerKind.SoomlaChinese ? BuildFlags.ChinaServer : BuildFlags.None;
            })));
            Localization();
            Obj(scene, (GameObject)null, loader);
            Service();
        });
    }

    static void Service()
    {
        Obj("IntegrationService", (GameObject)null, C<IntegrationService>(i => i.MergeDialog = Pf<GameObject>("Prefabs/MergeDialog")));
    }

    static void Localization()
    {
        Obj("Localization", (GameObject)null, C<CustomLocalization>(l =>
        {
            l.ProjectConfig = Config;
            l.languages = new[] { Resources.Load<TextAsset>("English"), Resources.Load<TextAsset>("Russian"), Resources.Load<TextAsset>("Spanish") };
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

    // Loader: the loading screen, with the intro comic when given one (its pages here; the paged
    // intro's pages 1-8 come from InitialComix1-8).
    static void Loader(Type comix, int pages, int frames)
    {
        GameObject center = Interface();
        Comix comic = comix == null ? null : Comic(center, comix, pages, frames, comix == typeof(InitialComixPaged) ? 1 : 0);
        // The language list of the first screens, before the main menu has its language button.
        Obj("LanguageSelection", center, C<BoxCollider>(), C<UIPopupList>(p => p.textLabel = Add<UILabel>(Obj("Label", p))), C<CustomLanguageSelection>());
        Loading<LoaderUI>(center, l =>
        {
            l.ProjectConfig = Config;
            l.SkipButton = Kid(l, "SkipButton", Button("Skip", comic, "Finish"));
            l.SkipStepButton = Kid(l, "SkipStepButton", Button("Next", comic, "SkipComixStep"));
        });
    }

    // The loading screen's spinner, captions, progress bar and background.
    static T Loading<T>(GameObject parent, Action<T> set = null) where T : LoadingCommon
    {
        return Add<T>(Obj(typeof(T).Name, parent), l =>
        {
            l.Background = Add<UISprite>(Kid(l, "Background"));
            l.Loading = Add<UISprite>(Kid(l, "Loading"));
            l.Progress = Add<UISlider>(Kid(l, "Progress"));
            l.DownloadingLabel = Kid(l, "DownloadingLabel", Label("Downloading"));
            l.LoadingLabel = Kid(l, "LoadingLabel", Label("Loading"));
            if (set != null)
                set(l);
        });
    }

    // A comic: its pages (panels), and its frames and speech bubbles (each with the "Label" it
    // types into) kept beside the pages so their tweens run whatever page shows.
    static Comix Comic(GameObject parent, Type type, int pages, int frames, int bubbles)
    {
        Comix comic = (Comix)Obj(type.Name, parent).AddComponent(type);
        comic.comixPages = Many(pages, i => Obj("Page" + i, comic, C<UIPanel>()));
        comic.comixFrames = Many(frames, i => (UIWidget)Add<UITexture>(Obj("Frame" + i, comic, go => Obj("Label", go, C<UILabel>())))).ToArray();
        comic.comixFramesPanels = Many(Math.Max(pages, frames), i => i < pages ? comic.comixPages[i].GetComponent<UIPanel>() : null);
        comic.dialogBaloons = Many(bubbles, i => Obj("Baloon" + i, comic, C<UIPanel>(), go => Obj("Label", go, C<UILabel>())));
        if (comic is StarringComix)
            ((StarringComix)comic).prefabConfig = new List<PrefabConfig>();
        return comic;
    }

    // A page of the paged intro comic, found by name: its panel and its speech bubble.
    static GameObject ComixPage(GameObject parent, string name, params Action<GameObject>[] parts)
    {
        GameObject page = Obj(name, parent, C<UIPanel>());
        Add<ComixPage>(page).Baloon = Obj("Baloon", page, C<UIPanel>(), go => Obj("Label", go, C<UILabel>()));
        foreach (Action<GameObject> part in parts)
            part(page);
        return page;
    }

    // Between campaign levels: the unlock panels and the campaign map with its overlay.
    static void UpgradeScreenScene()
    {
        Interface();
        WindowPanelUnlock window = Add<WindowPanelUnlock>(Obj("WindowPanelUnlock", (GameObject)null));
        Wire(window);
        window.UnitScroll.transform.parent = window.PanelContentsUnlocksScreen.transform;
        window.SpellScroll.transform.parent = window.PanelContentsEquipmentScreen.transform;
        window.BuildScroll.transform.parent = window.PanelContentsBuildScreen.transform;
        Obj("UpgradeScreen", (GameObject)null, C<UpgradeScreen>(u => u.windowPanelUnlock = window));
        WorldMap map = Add<WorldMap>(Obj("WorldMap", (GameObject)null), m =>
        {
            m.HumanMap = Pf<GameObject>("Prefabs/HumanCampaignMap");
            m.NatureMap = Pf<GameObject>("Prefabs/NatureCampaignMap");
        });
        Wire(map);
        map.draggablePanel.movement = UIScrollView.Movement.Vertical;
        map.draggablePanel.panel.clipping = UIDrawCall.Clipping.SoftClip;
        Wire(Add<WorldMapOver>(Obj("WorldMapOver", (GameObject)null)));
    }

    // A campaign map: its picture and one button for each level.
    static GameObject Map(int levels)
    {
        GameObject map = Obj("Map", (GameObject)null, go => Obj("Texture", go, C<UITexture>()));
        GameObject buttons = Obj("LevelButtons", map);
        for (int i = 1; i <= levels; i++)
        {
            int index = i;
            Wire(Add<LevelButtonNew>(Obj("Level" + index, buttons, C<BoxCollider>(), At(0f, 40f * index)), b =>
            {
                b.levelIndex = index;
                b.stars = Many(4, s => Add<UISprite>(Obj("Star" + s, b)));
            }));
        }
        return map;
    }

    static void MainMenuScene()
    {
        Interface();
        Obj("MainMenu", (GameObject)null, C<AudioSource>(), C<ScreenManager>(), C<MainMenu>(m =>
        {
            m.ProjectConfig = Config;
            m.StartLogo = Pf<GameObject>("Prefabs/StartLogo");
            m.DefaultSkin = Skin();
            m.prefabConfig = new List<PrefabConfig>();
            m.AllowedRaces = new List<Race> { Race.Human, Race.Nature };
            m.AllowedRacesString = new[] { "Human", "Nature" };
            Wire(m);
        }));
        Obj("MultiplayerService", (GameObject)null, C<NetworkView>(), C<Multiplayer>());
        Obj("Ping", (GameObject)null, C<NetworkView>(), C<Ping>());
    }
}
