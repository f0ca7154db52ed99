// Screens: the host's UpgradeScreen scene with a new profile, popups opened through GuiBase as the
// game opens them from the host's popup prefabs, their buttons clicked as NGUI delivers a click, and
// the profile checked afterwards.
using System;
using UnityEngine;
using Xunit;

public class ScreensTests : IDisposable
{
    private readonly SessionPlayer player;

    public ScreensTests()
    {
        GameStatics.Reset();
        HostTables.Register();
        GlobalSetup.SetProjectConfig(Resources.Load("ProjectConfig", typeof(ProjectConfig)) as ProjectConfig);
        player = SessionPlayer.CreateDefaultSave(Campaign.HumanCampaign);
        Session.sessionPlayer = player;
        Session.LoadScene("UpgradeScreen", false);
        Engine.Run(1f);
        Assert.Equal("UpgradeScreen", Application.loadedLevelName);
    }

    public void Dispose()
    {
        GameStatics.Cleanup();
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

    private ArtifactInShop ShopItemForRace()
    {
        foreach (var pair in ArtifactsSetup.Artifacts)
        {
            Artifact probe = new Artifact(pair.Key, 1, 0);
            if (pair.Value.BuyPriceGold != null && player.IsArtifactsFitsRace(probe))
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

    // Without the price the purchase is refused and gold is offered; with it the price is taken.
    [Fact]
    public void ShopPurchaseIsRefusedWithoutGoldAndTakesThePriceWithIt()
    {
        ArtifactInShop item = ShopItemForRace();
        int price = item.GetPrice();
        player.WithdrawGold(Gold);
        int owned = player.GetArtifactList().Count;

        GuiBase.ShowArtifactBuyPopup(item, null);
        Engine.Run(0.5f);
        ArtifactBuyPopup popup = Find<ArtifactBuyPopup>();
        Assert.True(UICamera.HostClick(popup.BuyButton.gameObject));
        Engine.Run(0.5f);
        Assert.Equal(owned, player.GetArtifactList().Count);
        Assert.NotNull(Find<BuyGoldScreenNew>());
        Assert.NotNull(Find<ArtifactBuyPopup>());

        player.AddGold(price + 10);
        Assert.True(UICamera.HostClick(popup.BuyButton.gameObject));
        Engine.Run(0.5f);
        Assert.Equal(10, Gold);
        Assert.Equal(owned + 1, player.GetArtifactList().Count);
        Assert.True(player.HasArtifact(item.ArtifactKind));
        Assert.Null(Find<ArtifactBuyPopup>());
    }

    // The ruby shop keeps its pack template: the second opening lists the packs as the first.
    [Fact]
    public void RubyShopListsItsPacksEachTimeItOpens()
    {
        new GameObject("IntegrationService").AddComponent<IntegrationService>();
        Engine.Step();
        for (int i = 0; i < 2; i++)
        {
            GuiBase.OpenPaymentWindow(null);
            Engine.Run(0.5f);
            BuyScreenNew shop = Find<BuyScreenNew>();
            Assert.Equal(6, shop.Grid.GetComponentsInChildren<UIButton>().Length);
            shop.Close();
            Engine.Run(1f);
        }
    }

    // Each panel shows its own list and hides the others'; the left arrow on the first panel, Units,
    // stays there.
    [Fact]
    public void EachUpgradePanelShowsOnlyItsOwnList()
    {
        WindowPanelUnlock window = Find<WindowPanelUnlock>();
        window.GoToPanel(WindowPanelUnlock.PanelType.Build);
        window.GoToPanel(WindowPanelUnlock.PanelType.Units);
        Input.HostPressKey(KeyCode.LeftArrow);
        Engine.Run(0.5f);
        Assert.True(window.UnitScroll.gameObject.activeInHierarchy);
        Assert.False(window.SpellScroll.gameObject.activeInHierarchy);
        window.GoToPanel(WindowPanelUnlock.PanelType.Spells);
        Engine.Run(0.5f);
        Assert.True(window.SpellScroll.gameObject.activeInHierarchy);
        Assert.False(window.UnitScroll.gameObject.activeInHierarchy);
        Assert.False(window.BuildScroll.gameObject.activeInHierarchy);
    }

    [Fact]
    public void SkillPointsButtonOpensTheSkillChoice()
    {
        player.SkillPoints[player.HeroMonster] = 1;
        Find<WindowPanelUnlock>().GoToPanel(WindowPanelUnlock.PanelType.Skills);
        Engine.Run(0.5f);
        Assert.True(UICamera.HostClick(Find<SkillInfoScreen>().SkillPointsButton.gameObject));
        Engine.Run(0.5f);
        Assert.NotNull(Find<SkillPickPanel>());
    }

    // A broken item's menu offers its repair; without the gold for it, the gold window.
    [Fact]
    public void ItemMenuRepairAsksForGoldWhenShort()
    {
        Artifact artifact = GiveSellableArtifact();
        artifact.Durability = 0f;
        player.WithdrawGold(Gold);

        GuiBase.ShowArtifactMenuPopup(artifact);
        Engine.Run(0.5f);
        ArtifactMenuPopup menu = Find<ArtifactMenuPopup>();
        Assert.Equal(Localization.Get(artifact.ArtifactKind.ToString()), menu.ArtifactName.text);
        Assert.True(UICamera.HostClick(menu.RepairButton.gameObject));
        Engine.Run(0.5f);
        Assert.True(UICamera.HostClick(Find<RepairPopup>().RepairGoldButton.gameObject));
        Engine.Run(0.5f);
        Assert.NotNull(Find<BuyGoldScreenNew>());
        Assert.Equal(0f, artifact.Durability);
    }

    // A sharpening sure to succeed (the hero's upgrade chance raised) shows its result.
    [Fact]
    public void SharpenSuccessShowsItsResult()
    {
        Artifact artifact = GiveSellableArtifact();
        player.SkillPoints[player.HeroMonster] = 5;
        for (int i = 0; i < 5; i++)
        {
            player.UpgradeSkill(SkillKind.UpgradeChance);
        }
        player.AddGold(artifact.GetUpgradeCost());

        GuiBase.ShowSharpenPopup(artifact, null);
        Engine.Run(0.5f);
        Assert.True(UICamera.HostClick(Find<SharpenPopup>().sharpenButtonGold.gameObject));
        Engine.Run(5f);
        Assert.Equal(2, (int)artifact.Level);
        Assert.NotNull(Find<ArtifactPopup>());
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

    // A label's icon markup is one of the font's symbols: it is drawn as its atlas sprite, a quad;
    // a bracket the font has no symbol for stays text.
    [Fact]
    public void IconMarkupInALabelIsDrawnAsTheFontsIcon()
    {
        XmlAtlas.lastAtlas = Resources.Load("Prefabs/XmlAtlas", typeof(XmlAtlas)) as XmlAtlas;
        GameObject go = new GameObject("Price");
        go.AddComponent<MeshRenderer>();
        XmlLabel label = go.AddComponent<XmlLabel>();

        label.text = "-80 [wood] [ffff00]5[-] [life] [nothing]";
        Assert.DoesNotContain("[wood]", label.textMesh.text);
        Assert.DoesNotContain("[life]", label.textMesh.text);
        Assert.Equal(2, label.textMesh.text.Split("<quad").Length - 1);
        Assert.Contains("[nothing]", label.textMesh.text);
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
        // The unit's stats: each localised name with its value.
        Assert.Matches(Localization.Get("MaxHp") + @": \d+", popup.description1.text + popup.description2.text);
        Assert.True(UICamera.HostClick(popup.buttonUpgrade));
        Engine.Run(0.5f);
        Assert.Equal(level, player.GetMonsterLevel(unit));
        Assert.NotNull(Find<BuyGoldScreenNew>());
        // Why, in the language file's words.
        Assert.Equal("Not enough gold. Buy it for rubies?", Find<BuyGoldScreenNew>().DescrLabel.text);
        // The gold window's cross, over the popup's own, closes the gold window only.
        Assert.True(HostScreen.Click("CloseCross"));
        Engine.Run(1f);
        Assert.Null(Find<BuyGoldScreenNew>());
        Assert.NotNull(Find<SmallUnitPopup>());

        player.AddGold(cost);
        Assert.True(UICamera.HostClick(popup.buttonUpgrade));
        Engine.Run(0.5f);
        Assert.Equal(level + 1, player.GetMonsterLevel(unit));
        Assert.Equal(0, Gold);
    }

    // The map's Play button offers the next level at a difficulty chosen next (a profile loaded from
    // its save has none), then plays its comic and the level itself.
    [Fact]
    public void CampaignMapPlayButtonPlaysTheNextLevelAtTheChosenDifficultyAfterItsComic()
    {
        LevelConfig next = player.DetectNextUnlockedLevel();
        Assert.True(UnityEngine.Object.FindObjectsOfType(typeof(LevelButtonNew)).Length > 1);
        new GameObject("IntegrationService").AddComponent<IntegrationService>();
        Session.SoftSave();
        Session.Save = null;
        Assert.Equal(DifficultyLevel.None, Session.LoadSave().DifficultyLevel);

        Assert.True(UICamera.HostClick(WorldMapOver.GetInstance().PlayButton.gameObject));
        Assert.True(HostScreen.Click("Hard"));
        Assert.True(Engine.RunUntil(() => Application.loadedLevelName == next.Comix, 5f));
        Assert.True(Engine.RunUntil(() => Application.loadedLevelName == next.Scene, 300f));

        Assert.Equal(GameType.Campaign, Session.GameType);
        Assert.Same(next, Session.CurrentLevel);
        Assert.Equal(DifficultyLevel.Hard, Session.sessionPlayer.DifficultyLevel);
    }
}
