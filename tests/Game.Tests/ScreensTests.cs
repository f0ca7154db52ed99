// Screens: popups opened through GuiBase as the game opens them, their buttons clicked as NGUI
// delivers a click, and the profile checked afterwards.
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class ScreensTests : IDisposable
{
    private readonly SessionPlayer player;

    public ScreensTests()
    {
        GameStatics.Reset();
        Engine.PrefsFolder = Path.Combine(Path.GetTempPath(), "screens-tests-" + Guid.NewGuid().ToString("N"));
        Engine.RegisterScene("ScreensTest", BuildInterface);
        foreach (Type popup in new[] { typeof(NewItemsPopup), typeof(SellPopup), typeof(ArtifactBuyPopup), typeof(BuyGoldScreenNew), typeof(ArtifactPopup), typeof(CollectArtifactPopup), typeof(SmallUnitPopup), typeof(SmallPopup) })
        {
            Type type = popup;
            Engine.RegisterPrefab("Popups/" + type.Name, () =>
            {
                GameObject go = new GameObject(type.Name);
                go.AddComponent<UIPanel>();
                Component popup = go.AddComponent(type);
                if (popup is DefaultSmallPopup)
                {
                    // GameObject fields are not filled by the engine: the small popups' gold and ruby
                    // buttons (a sprite with a "ButtonLabel" label) and the header icon.
                    DefaultSmallPopup small = (DefaultSmallPopup)popup;
                    small.buttonUpgrade = PopupButton(go, "buttonUpgrade");
                    small.buttonUpgradeRuby = PopupButton(go, "buttonUpgradeRuby");
                    small.HeaderIconObject = new GameObject("HeaderIconObject");
                    small.HeaderIconObject.transform.parent = go.transform;
                }
                if (popup is NewItemsPopup)
                {
                    ((NewItemsPopup)popup).ButtonPanel = Child(go, "ButtonPanel");
                    ((NewItemsPopup)popup).ButtonPanel.AddComponent<UISprite>();
                    ((NewItemsPopup)popup).shareButton = Button(go, "Share");
                    GameObject item = Child(go, "NewItem");
                    item.AddComponent<UIPanel>();
                    ((NewItemsPopup)popup).newItemPrefab = item.AddComponent<NewItemKind>();
                    ((NewItemsPopup)popup).newItemPrefab.timeoutPanel = Child(item, "Timeout");
                }
                return go;
            });
        }
        Engine.LoadFirstScene("ScreensTest");
        Engine.Step();

        CampaignConfig campaign = null;
        foreach (CampaignConfig config in CampaignSetup.GetUnlockedByDefaultCampaigns())
        {
            campaign = config;
            break;
        }
        player = SessionPlayer.CreateDefaultSave(campaign.Campaign);
        Session.sessionPlayer = player;
    }

    public void Dispose()
    {
        Session.sessionPlayer = null;
        Session.GameType = GameType.None;
        Session.CurrentLevel = null;
        Engine.Reset();
    }

    // The interface root as a scene holds it: the GUI prefabs holder with its panels and fonts.
    private static void BuildInterface()
    {
        GameObject root = new GameObject("UIRoot");
        UIRoot uiRoot = root.AddComponent<UIRoot>();
        GameObject root3D = new GameObject("UIRoot3D");
        root3D.SetActive(false);
        UIRoot uiRoot3D = root3D.AddComponent<UIRoot>();
        GameObject center = new GameObject("PanelCenter");
        center.transform.parent = root.transform;
        center.AddComponent<UIPanel>();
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
        prefabs.PanelCenter = center;
        prefabs.PanelCenterNoResize = center;
        prefabs.PopupPanel = popups;
        prefabs.PopupPanelNoResize = popups;
        prefabs.uiRoot2D = uiRoot;
        prefabs.uiRoot3D = uiRoot3D;
        holder.SetActive(true);
    }

    private static GameObject PopupButton(GameObject parent, string name)
    {
        GameObject button = new GameObject(name);
        button.transform.parent = parent.transform;
        button.AddComponent<UISprite>();
        button.AddComponent<BoxCollider>();
        GameObject label = new GameObject("ButtonLabel");
        label.transform.parent = button.transform;
        label.AddComponent<UILabel>();
        return button;
    }

    private static T Find<T>() where T : Component
    {
        return UnityEngine.Object.FindObjectOfType(typeof(T)) as T;
    }

    private int Gold
    {
        get { return player.Gold[player.CurrentCampaign]; }
    }

    private Artifact GiveSellableArtifact()
    {
        foreach (var pair in ArtifactsSetup.Artifacts)
        {
            if (!pair.Value.CanSell)
            {
                continue;
            }
            Artifact artifact = player.CreateArtifact(pair.Key, 1);
            if (player.IsArtifactsFitsRace(artifact) && player.CollectArtifactRaw(artifact, false))
            {
                return artifact;
            }
        }
        throw new InvalidOperationException("no artifact for the player's race");
    }

    private static ArtifactInShop ShopItemForRace(SessionPlayer owner)
    {
        foreach (var pair in ArtifactsSetup.Artifacts)
        {
            Artifact probe = new Artifact(pair.Key, 1, 0);
            if (pair.Value.BuyPriceGold != null && owner.IsArtifactsFitsRace(probe))
            {
                return new ArtifactInShop { ArtifactKind = pair.Key, Config = pair.Value };
            }
        }
        throw new InvalidOperationException("nothing in the shop for the player's race");
    }

    [Fact]
    public void SellPopupFromGuiBaseSellsTheArtifactForItsPrice()
    {
        Artifact artifact = GiveSellableArtifact();
        int goldBefore = Gold;
        int price = artifact.GetSellPrice();

        GuiBase.OpenSellPopup(artifact, null);
        Engine.Run(0.5f);
        SellPopup popup = Find<SellPopup>();
        Assert.NotNull(popup);
        Assert.Equal(price + " [gold]", popup.PriceLabel.text);

        Assert.True(UICamera.HostClick(popup.SellButton.gameObject));
        Engine.Run(0.5f);

        Assert.Equal(goldBefore + price, Gold);
        Assert.False(artifact.IsOwnedBy(player));
        Assert.Null(Find<SellPopup>());
    }

    [Fact]
    public void ShopPurchaseWithoutGoldIsRefusedAndOffersGold()
    {
        ArtifactInShop item = ShopItemForRace(player);
        player.WithdrawGold(Gold);
        int owned = player.GetArtifactList().Count;

        GuiBase.ShowArtifactBuyPopup(item, null);
        Engine.Run(0.5f);
        ArtifactBuyPopup popup = Find<ArtifactBuyPopup>();
        Assert.True(UICamera.HostClick(popup.BuyButton.gameObject));
        Engine.Run(0.5f);

        Assert.Equal(0, Gold);
        Assert.Equal(owned, player.GetArtifactList().Count);
        Assert.NotNull(Find<BuyGoldScreenNew>());
        Assert.NotNull(Find<ArtifactBuyPopup>());
    }

    [Fact]
    public void ShopPurchaseWithGoldTakesThePriceAndGivesTheItem()
    {
        ArtifactInShop item = ShopItemForRace(player);
        int price = item.GetPrice();
        player.AddGold(price + 10);
        int goldBefore = Gold;
        int owned = player.GetArtifactList().Count;

        GuiBase.ShowArtifactBuyPopup(item, null);
        Engine.Run(0.5f);
        Assert.True(UICamera.HostClick(Find<ArtifactBuyPopup>().BuyButton.gameObject));
        Engine.Run(0.5f);

        Assert.Equal(goldBefore - price, Gold);
        Assert.Equal(owned + 1, player.GetArtifactList().Count);
        Assert.True(player.HasArtifact(item.ArtifactKind));
        Assert.Null(Find<ArtifactBuyPopup>());
    }

    // A unit of the player's race that may be unlocked or upgraded now, given the gold.
    private MonsterKind UpgradableUnit()
    {
        foreach (var tier in TiersSetup.Monsters[Session.CurrentCampaignConfig.InitialHumanPlayer.Race])
        {
            foreach (MonsterKind kind in tier.Value)
            {
                if (MonstersSetup.GetMonsterConfig(kind).Reqs.Fits(player) && player.GetMonsterLevel(kind) < SmallUnitPopup.GetMaxLevel(player, kind))
                {
                    return kind;
                }
            }
        }
        throw new InvalidOperationException("no unit to upgrade");
    }

    [Fact]
    public void UnitPopupUpgradesForGoldAndAsksForGoldWhenShort()
    {
        MonsterKind unit = UpgradableUnit();
        int level = player.GetMonsterLevel(unit);
        int cost = player.GetNextMonsterUpgradeCost(unit);
        player.WithdrawGold(Gold);

        GuiBase.ShowSmallUnitPopup(unit, player);
        Engine.Run(0.5f);
        SmallUnitPopup popup = Find<SmallUnitPopup>();
        Assert.True(UICamera.HostClick(popup.buttonUpgrade));
        Engine.Run(0.5f);
        Assert.Equal(level, player.GetMonsterLevel(unit));
        Assert.NotNull(Find<BuyGoldScreenNew>());

        player.AddGold(cost);
        Assert.True(UICamera.HostClick(popup.buttonUpgrade));
        Engine.Run(0.5f);
        Assert.Equal(level + 1, player.GetMonsterLevel(unit));
        Assert.Equal(0, Gold);
    }

    private static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
        {
            go.transform.parent = parent.transform;
        }
        return go;
    }

    // A clickable button as the prefabs hold it: sprite, collider, caption.
    private static GameObject Button(GameObject parent, string name)
    {
        GameObject button = Child(parent, name);
        button.AddComponent<UISprite>();
        button.AddComponent<BoxCollider>();
        button.AddComponent<UIButton>();
        Child(button, "Label").AddComponent<UILabel>();
        return button;
    }

    private static void RegisterLevelScenes()
    {
        foreach (CampaignConfig config in CampaignSetup.Campaigns.Values)
        {
            foreach (LevelConfig level in config.Levels)
            {
                if (level.Scene != null)
                {
                    Engine.RegisterScene(level.Scene, () => Child(null, "Level"));
                }
            }
        }
    }

    [Fact]
    public void CampaignChoiceMakesTheProfileAndOpensTheFirstLevel()
    {
        Session.sessionPlayer = null;
        Engine.RegisterPrefab("Popups/CampaignSelectionScreen", () =>
        {
            GameObject go = Child(null, "CampaignSelectionScreen");
            go.AddComponent<UIPanel>();
            go.AddComponent<CampaignSelectionScreen>().CampaignButtonPrefab = Button(go, "CampaignButton").GetComponent<UIButton>();
            return go;
        });
        Engine.RegisterPrefab("Popups/DifficultySelector", () =>
        {
            GameObject go = Child(null, "DifficultySelector");
            go.AddComponent<UIPanel>();
            DifficultySelector selector = go.AddComponent<DifficultySelector>();
            selector.buyStarsButton = Button(go, "BuyStars");
            foreach (string name in new[] { "easyButton", "normalButton", "hardButton", "madButton" })
            {
                GameObject difficulty = Button(go, name);
                foreach (string part in new[] { "Check", "RewardLabel" })
                {
                    Child(difficulty, part).AddComponent<UILabel>();
                }
                Child(Child(difficulty, "OneTimeButton"), "RewardLabel").AddComponent<UILabel>();
                typeof(DifficultySelector).GetField(name).SetValue(selector, difficulty.transform);
            }
            return go;
        });
        RegisterLevelScenes();
        Child(null, "IntegrationService").AddComponent<IntegrationService>();
        Engine.Step();

        CampaignSelectionScreen screen = NGUITools.AddChild(GuiBase.PopupPanel, Resources.Load("Popups/CampaignSelectionScreen") as GameObject).GetComponent<CampaignSelectionScreen>();
        screen.StartAnimation();
        screen.CreateProfileAndSelectCampaign();
        Engine.Run(0.5f);
        CampaignConfig first = null;
        foreach (CampaignConfig config in CampaignSetup.GetUnlockedByDefaultCampaigns())
        {
            first = config;
            break;
        }
        GameObject campaignButton = null;
        foreach (UIButton button in screen.GetComponentsInChildren<UIButton>())
        {
            if (button.name == first.Campaign.ToString())
            {
                campaignButton = button.gameObject;
            }
        }
        Assert.True(UICamera.HostClick(campaignButton));
        Engine.Run(0.5f);

        Assert.NotNull(Session.sessionPlayer);
        Assert.Equal(first.Campaign, Session.sessionPlayer.CurrentCampaign);
        Assert.Equal(GameType.Campaign, Session.GameType);
        Assert.NotNull(Find<DifficultySelector>());
    }

    [Fact]
    public void CampaignMapPlayButtonLoadsTheNextLevel()
    {
        Engine.RegisterPrefab("UI/HumanMap", () =>
        {
            GameObject map = Child(null, "HumanMap");
            GameObject buttons = Child(map, "LevelButtons");
            for (int i = 1; i <= 3; i++)
            {
                Button(buttons, "Level" + i).AddComponent<LevelButtonNew>().levelIndex = i;
            }
            Child(map, "Texture").AddComponent<UITexture>();
            return map;
        });
        RegisterLevelScenes();
        Engine.RegisterScene("UpgradeScreen", () =>
        {
            BuildInterface();
            GameObject window = Child(null, "Window");
            WindowPanelUnlock panels = window.AddComponent<WindowPanelUnlock>();
            foreach (string name in new[] { "PanelContentsHeroScreen", "PanelContentsBuildScreen", "PanelContentsUnlocksScreen", "PanelContentsEquipmentScreen", "PanelContentsShopScreen", "PanelContentsSkillsScreen" })
            {
                typeof(WindowPanelUnlock).GetField(name).SetValue(panels, Child(window, name));
            }
            foreach (string name in new[] { "BuildScroll", "UnitScroll", "SpellScroll" })
            {
                GameObject scroll = Child(window, name);
                scroll.AddComponent<UIPanel>();
                UIScrollView view = scroll.AddComponent<UIScrollView>();
                view.verticalScrollBar = Child(scroll, "Bar").AddComponent<UIScrollBar>();
                typeof(WindowPanelUnlock).GetField(name).SetValue(panels, view);
            }
            panels.FooterPanel = Child(window, "Footer").transform;
            panels.nextButton = Button(window, "Next").GetComponent<UIButton>();
            panels.prevButton = Button(window, "Prev").GetComponent<UIButton>();
            GameObject templates = Child(null, "Templates");
            templates.SetActive(false);
            panels.UnlockScreenMenuPrefab = Child(templates, "Menu").AddComponent<UnlockScreenMenu>();
            panels.UnitUnlockButtonPrefab = Child(templates, "Unit").AddComponent<UnitUnlockButton>();
            panels.SpellUnlockButtonPrefab = Child(templates, "Spell").AddComponent<SpellUnlockButton>();
            panels.BuildingUnlockButtonPrefab = Child(templates, "Building").AddComponent<BuildingUnlockButton>();
            Child(null, "UpgradeScreen").AddComponent<UpgradeScreen>().windowPanelUnlock = panels;

            GameObject mapObject = Child(null, "WorldMap");
            WorldMap map = mapObject.AddComponent<WorldMap>();
            map.HumanMap = map.NatureMap = Resources.Load("UI/HumanMap") as GameObject;
            GameObject drag = Child(mapObject, "DraggablePanel");
            drag.AddComponent<UIPanel>();
            map.draggablePanel = drag.AddComponent<UIScrollView>();
            GameObject dragCollider = Child(mapObject, "DragCollider");
            dragCollider.AddComponent<BoxCollider>();
            map.draggableCollider = dragCollider.AddComponent<UIDragScrollView>();
            map.TopAnchor = Child(mapObject, "TopAnchor").transform;

            GameObject overObject = Child(null, "WorldMapOver");
            WorldMapOver over = overObject.AddComponent<WorldMapOver>();
            over.MapOver = Child(overObject, "MapOver").transform;
            over.AnchorTopRight = Child(overObject, "TopRight").transform;
            over.AnchorBottomLeft = Child(overObject, "BottomLeft").transform;
            over.AnchorBottomRight = Child(overObject, "BottomRight").transform;
            over.BackButton = Button(overObject, "Back").GetComponent<UIButton>();
            over.PlayButton = Button(overObject, "Play").GetComponent<UIButton>();
            over.LanguageSelectorPrefab = Child(templates, "Language").AddComponent<LanguageSelectorSmall>();
        });
        LevelConfig next = player.DetectNextUnlockedLevel();

        Session.LoadScene("UpgradeScreen", false);
        Engine.Run(1f);
        Assert.Equal("UpgradeScreen", Application.loadedLevelName);
        Assert.Equal(3, UnityEngine.Object.FindObjectsOfType(typeof(LevelButtonNew)).Length);

        Assert.True(UICamera.HostClick(WorldMapOver.GetInstance().PlayButton.gameObject));
        Engine.Run(1f);

        Assert.Equal(next.Scene, Application.loadedLevelName);
        Assert.Equal(GameType.Campaign, Session.GameType);
        Assert.Same(next, Session.CurrentLevel);
    }
}
