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
        Engine.Reset();
        Engine.PrefsFolder = Path.Combine(Path.GetTempPath(), "screens-tests-" + Guid.NewGuid().ToString("N"));
        Engine.RegisterScene("ScreensTest", BuildInterface);
        foreach (Type popup in new[] { typeof(SellPopup), typeof(ArtifactBuyPopup), typeof(BuyGoldScreenNew), typeof(ArtifactPopup), typeof(CollectArtifactPopup), typeof(SmallUnitPopup), typeof(SmallPopup) })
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
}
