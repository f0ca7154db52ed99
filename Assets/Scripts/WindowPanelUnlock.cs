/*
 * Drives a paged upgrade panel with seven screens (units, spells, buildings, hero, shop, skills
 * and a level map) that the player steps through with previous/next buttons or the arrow keys.
 * Each page is entered through GoToPanel, which calls that page's own Update, Show or Open method.
 * That method first calls CreatePanelHeader to switch the visible container, the footer, the
 * world-map fading and the button wiring, then builds the page's content the first time it is
 * shown and reuses it afterwards. Update polls input every frame, and NotifyResources and
 * RefreshSkillPoints push player-state changes into the buttons and the top menu.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using ProgressBar = UIProgressBar;

public class WindowPanelUnlock : MonoBehaviour
{
    /// <summary>
    /// Page identifiers; CreatePanelHeader's previous/next wiring chains them Units, Spells, Build,
    /// Hero, Shop, Skills, Levels, the same order as their values.
    /// </summary>
    public enum PanelType
    {
        Units = 0,
        Spells = 1,
        Build = 2,
        Hero = 3,
        Shop = 4,
        Skills = 5,
        Levels = 6
    }

    public TopMenu topMenu;
    public UnlockScreenMenu UnlockScreenMenuPrefab;
    internal UnlockScreenMenu unlockScreenMenu;

    public BuildingUnlockButton BuildingUnlockButtonPrefab;
    public SpellUnlockButton SpellUnlockButtonPrefab;
    public UnitUnlockButton UnitUnlockButtonPrefab;
    public Transform FooterPanel;

    public GameObject PanelContentsHeroScreen;
    public GameObject PanelContentsBuildScreen;
    public GameObject PanelContentsUnlocksScreen;
    public GameObject PanelContentsEquipmentScreen;
    public GameObject PanelContentsShopScreen;
    public GameObject PanelContentsSkillsScreen;

    public UIScrollView BuildScroll;
    public UIScrollView UnitScroll;
    public UIScrollView SpellScroll;

    /// <summary>
    /// One-time build flags: each is set when its page's content is first created, so repeated
    /// visits only refresh or reposition it. The Spells page uses
    /// panelContentsEquipmentScreenShown, and panelContentsHeroScreenShown is also cleared whenever
    /// equipScreen is null.
    /// </summary>
    private bool panelContentsHeroScreenShown = false;
    private bool panelContentsBuildScreenShown = false;
    private bool panelContentsUnlocksScreenShown = false;
    private bool panelContentsEquipmentScreenShown = false;

    private void Start()
    {
        // The settings menu is created once under the shared popup panel and kept hidden until
        // OpenSettings starts its animation.
        unlockScreenMenu =
            NGUITools.AddChild(GuiBase.PopupPanel, UnlockScreenMenuPrefab.gameObject).GetComponent<UnlockScreenMenu>();
        unlockScreenMenu.gameObject.SetActive(false);
        NotifyResources();
        RefreshSkillPoints();
        // On non-phone layouts the three button lists are shown without scrolling.
        if (!UI.IsPhone)
        {
            DisableScrollBar(SpellScroll);
            DisableScrollBar(UnitScroll);
            DisableScrollBar(BuildScroll);
        }
    }

    /// <summary>
    /// Turns a scroll view into a static list: it disables dragging, hides the vertical scroll bar,
    /// removes panel clipping so items outside the old clip area stay visible, and moves the view
    /// to a fixed local offset of (0, 64, 0).
    /// </summary>
    private void DisableScrollBar(UIScrollView scrollPanel)
    {
        scrollPanel.GetComponent<UIScrollView>().enabled = false;
        NGUITools.SetActive(scrollPanel.GetComponent<UIScrollView>().verticalScrollBar.gameObject, false);
        scrollPanel.GetComponent<UIPanel>().clipping = UIDrawCall.Clipping.None;
        scrollPanel.transform.localPosition = new Vector3(0, 64, 0);
    }

    public void OpenSettings()
    {
        unlockScreenMenu.StartAnimation();
    }

    public void OpenSkills()
    {
        // CreatePanelHeader activates PanelContentsSkillsScreen, so the screen created below is
        // added to the visible container.
        CreatePanelHeader(PanelType.Skills);
        if (skillsScreen == null)
        {
            // The skills screen is created once and given a reference back to this panel; later
            // visits only reset its buttons.
            skillsScreen =
                NGUITools.AddChild(PanelContentsSkillsScreen.gameObject, SkillsScreenPrefab.gameObject).
                    GetComponent<SkillInfoScreen>();
            skillsScreen.windowPanelUnlock = this;
        }

        skillsScreen.ResetButtons();
        return;
    }

    /// <summary>
    /// The top menu's free skill point badge is shown with the count only when a session player
    /// exists and has more than zero points; with no player or 0 points it is hidden. The refresh
    /// is forwarded to the skills screen only after that screen has been created.
    /// </summary>
    internal void RefreshSkillPoints()
    {
        var player = Session.sessionPlayer;
        if (player != null && player.CurrentSkillPoints > 0)
        {
            NGUITools.SetActive(topMenu.freeSkillPoints.gameObject, true);
            topMenu.freeSkillPoints.text = player.CurrentSkillPoints.ToString();
        }
        else
        {
            NGUITools.SetActive(topMenu.freeSkillPoints.gameObject, false);
        }

        if (skillsScreen != null)
        {
            skillsScreen.RefreshSkillPoints();
        }
    }

    public void OpenNetwork()
    {
        GuiBase.ShowMultiplayerMenuPopup();
    }

    /// <summary>
    /// Page shown last; CreatePanelHeader reads it before overwriting it, to tell whether Levels is
    /// being entered from another page.
    /// </summary>
    private PanelType currentPanelType = PanelType.Units;

    public ShopScreen ShopScreenPrefab;
    private ShopScreen shopScreen;
    public SkillInfoScreen SkillsScreenPrefab;
    private SkillInfoScreen skillsScreen;

    public EquipmentScreen EquipScreenPrefab;
    private EquipmentScreen equipScreen;

    /// <summary>
    /// Common entry for every page: it records the open for statistics, highlights the top menu
    /// entry, sets footer and world-map visibility, shows at most one content container, and
    /// rebinds the previous/next buttons to the neighbouring pages.
    /// </summary>
    public void CreatePanelHeader(PanelType panelType, Dictionary<int, List<SpellKind>> spells = null,
        Dictionary<int, List<MonsterKind>> monsters = null)
    {
        StatisticCollector.PanelOpened(panelType);

        topMenu.ActivateMenu(panelType);

        // The footer is hidden on the Levels page and whenever ScreenSideAspect is below 1.49; for
        // example, a value of 1.33 hides it and 1.78 shows it.
        if (panelType == PanelType.Levels || UI.ScreenSideAspect < 1.49f)
        {
            NGUITools.SetActive(FooterPanel.gameObject, false);
        }
        else
        {
            NGUITools.SetActive(FooterPanel.gameObject, true);
        }

        // Levels fades the map layers in, and hides Back-to-world only when arriving from another
        // page, because currentPanelType still holds the previous page at this point. Every other
        // page shows Back-to-world, and fades the map layers out only while an UpgradeScreen
        // instance exists.
        if (panelType == PanelType.Levels)
        {
            if (WorldMap.GetInstance() != null)
            {
                WorldMap.GetInstance().FadeIn();
            }
            if (WorldMapOver.GetInstance() != null)
            {
                WorldMapOver.GetInstance().FadeIn();
            }
            if (currentPanelType != PanelType.Levels)
            {
                topMenu.HideBackToWorld();
            }
        }
        else
        {
            topMenu.ShowBackToWorld();
            if (UpgradeScreen.GetInstance() != null)
            {
                if (WorldMap.GetInstance() != null)
                {
                    WorldMap.GetInstance().FadeOut();
                }
                if (WorldMapOver.GetInstance() != null)
                {
                    WorldMapOver.GetInstance().FadeOut();
                }
            }
        }


        // Each case activates one of the six containers and deactivates the rest; Levels
        // deactivates all of them, and Spells uses the equipment container.
        switch (panelType)
        {
            case PanelType.Levels:
                NGUITools.SetActive(PanelContentsBuildScreen.gameObject, false);
                NGUITools.SetActive(PanelContentsEquipmentScreen.gameObject, false);
                NGUITools.SetActive(PanelContentsShopScreen.gameObject, false);
                NGUITools.SetActive(PanelContentsSkillsScreen.gameObject, false);
                NGUITools.SetActive(PanelContentsHeroScreen.gameObject, false);
                NGUITools.SetActive(PanelContentsUnlocksScreen.gameObject, false);
                break;
            case PanelType.Hero:
                NGUITools.SetActive(PanelContentsBuildScreen.gameObject, false);
                NGUITools.SetActive(PanelContentsEquipmentScreen.gameObject, false);
                NGUITools.SetActive(PanelContentsSkillsScreen.gameObject, false);
                NGUITools.SetActive(PanelContentsShopScreen.gameObject, false);
                NGUITools.SetActive(PanelContentsHeroScreen.gameObject, true);
                NGUITools.SetActive(PanelContentsUnlocksScreen.gameObject, false);
                break;
            case PanelType.Shop:
                NGUITools.SetActive(PanelContentsBuildScreen.gameObject, false);
                NGUITools.SetActive(PanelContentsEquipmentScreen.gameObject, false);
                NGUITools.SetActive(PanelContentsSkillsScreen.gameObject, false);
                NGUITools.SetActive(PanelContentsShopScreen.gameObject, true);
                NGUITools.SetActive(PanelContentsHeroScreen.gameObject, false);
                NGUITools.SetActive(PanelContentsUnlocksScreen.gameObject, false);
                break;
            case PanelType.Build:
                NGUITools.SetActive(PanelContentsBuildScreen.gameObject, true);
                NGUITools.SetActive(PanelContentsEquipmentScreen.gameObject, false);
                NGUITools.SetActive(PanelContentsSkillsScreen.gameObject, false);
                NGUITools.SetActive(PanelContentsShopScreen.gameObject, false);
                NGUITools.SetActive(PanelContentsHeroScreen.gameObject, false);
                NGUITools.SetActive(PanelContentsUnlocksScreen.gameObject, false);
                break;
            case PanelType.Spells:
                NGUITools.SetActive(PanelContentsBuildScreen.gameObject, false);
                NGUITools.SetActive(PanelContentsEquipmentScreen.gameObject, true);
                NGUITools.SetActive(PanelContentsSkillsScreen.gameObject, false);
                NGUITools.SetActive(PanelContentsShopScreen.gameObject, false);
                NGUITools.SetActive(PanelContentsHeroScreen.gameObject, false);
                NGUITools.SetActive(PanelContentsUnlocksScreen.gameObject, false);
                break;
            case PanelType.Units:
                NGUITools.SetActive(PanelContentsBuildScreen.gameObject, false);
                NGUITools.SetActive(PanelContentsEquipmentScreen.gameObject, false);
                NGUITools.SetActive(PanelContentsSkillsScreen.gameObject, false);
                NGUITools.SetActive(PanelContentsShopScreen.gameObject, false);
                NGUITools.SetActive(PanelContentsHeroScreen.gameObject, false);
                NGUITools.SetActive(PanelContentsUnlocksScreen.gameObject, true);
                break;
            case PanelType.Skills:
                NGUITools.SetActive(PanelContentsBuildScreen.gameObject, false);
                NGUITools.SetActive(PanelContentsEquipmentScreen.gameObject, false);
                NGUITools.SetActive(PanelContentsSkillsScreen.gameObject, true);
                NGUITools.SetActive(PanelContentsShopScreen.gameObject, false);
                NGUITools.SetActive(PanelContentsHeroScreen.gameObject, false);
                NGUITools.SetActive(PanelContentsUnlocksScreen.gameObject, false);
                break;
        }


        // Previous is re-enabled first so that leaving Units, the only page that hides it, brings
        // it back. Each case assigns the onClick delegates rather than adding to them, so earlier
        // bindings do not accumulate.
        NGUITools.SetActive(prevButton.gameObject, true);
        switch (panelType)
        {
            case PanelType.Units:
                NGUITools.SetActive(prevButton.gameObject, false);
                UIEventListener.Get(nextButton.gameObject).onClick = (a) => { GoToPanel(PanelType.Spells); };
                break;
            case PanelType.Spells:
                UIEventListener.Get(prevButton.gameObject).onClick = (a) => { GoToPanel(PanelType.Units); };
                UIEventListener.Get(nextButton.gameObject).onClick = (a) => { GoToPanel(PanelType.Build); };
                break;
            case PanelType.Build:
                UIEventListener.Get(prevButton.gameObject).onClick = (a) => { GoToPanel(PanelType.Spells); };
                UIEventListener.Get(nextButton.gameObject).onClick = (a) => { GoToPanel(PanelType.Hero); };
                break;
            case PanelType.Hero:
                UIEventListener.Get(prevButton.gameObject).onClick = (a) => { GoToPanel(PanelType.Build); };
                UIEventListener.Get(nextButton.gameObject).onClick = (a) => { GoToPanel(PanelType.Shop); };
                break;
            case PanelType.Shop:
                UIEventListener.Get(prevButton.gameObject).onClick = (a) => { GoToPanel(PanelType.Hero); };
                UIEventListener.Get(nextButton.gameObject).onClick = (a) => { GoToPanel(PanelType.Skills); };
                break;
            case PanelType.Skills:
                UIEventListener.Get(prevButton.gameObject).onClick = (a) => { GoToPanel(PanelType.Shop); };
                UIEventListener.Get(nextButton.gameObject).onClick = (a) => { GoToPanel(PanelType.Levels); };
                break;
            // Levels ends the chain: its next button loads the next unlocked level instead of
            // changing pages.
            case PanelType.Levels:
                UIEventListener.Get(prevButton.gameObject).onClick = (a) => { GoToPanel(PanelType.Skills); };
                UIEventListener.Get(nextButton.gameObject).onClick = (a) =>
                {
                    Debug.Log("Dolzhna bitj zagruzka novogo urovnja!");
                    Session.LoadNextUnlockedLevel();
                };
                break;
        }

        currentPanelType = panelType;
    }

    /// <summary>
    /// Routes to each page's own method, which calls CreatePanelHeader itself and then builds or
    /// refreshes content; calling CreatePanelHeader directly would switch containers without
    /// populating them.
    /// </summary>
    internal void GoToPanel(PanelType panelType)
    {
        switch (panelType)
        {
            case PanelType.Units:
                UpdateUnlockUnitsScreenButtons();
                break;
            case PanelType.Spells:
                UpdateUnlockSpellsScreenButtons();
                break;
            case PanelType.Build:
                UpdateBuildScreenButtons();
                break;
            case PanelType.Hero:
                UpdateHeroScreenButtons();
                break;
            case PanelType.Shop:
                ShowShopPanel();
                break;
            case PanelType.Skills:
                OpenSkills();
                break;
            case PanelType.Levels:
                UpdateLevelsScreenButtons();
                break;
        }
    }

    public UIButton nextButton;
    public UIButton prevButton;

    /// <summary>
    /// When no equipment screen exists, the build flag is cleared so the screen is created below;
    /// when one exists, artifacts are synced before the page is shown again.
    /// </summary>
    public void UpdateHeroScreenButtons()
    {
        CreatePanelHeader(PanelType.Hero);

        if (equipScreen == null)
        {
            panelContentsHeroScreenShown = false;
        }
        else
        {
            ArtifactItemSlots.SyncAllArtifacts();
        }

        if (!panelContentsHeroScreenShown)
        {
            panelContentsHeroScreenShown = true;

            if (equipScreen == null)
            {
                equipScreen =
                    NGUITools.AddChild(PanelContentsHeroScreen.gameObject, EquipScreenPrefab.gameObject).
                        GetComponent<EquipmentScreen>();
            }
        }
    }

    /// <summary>
    /// Building buttons are added once. Roles None and Main are skipped, as is any role whose
    /// building's unit config belongs to another race. i counts only added buttons, so positions
    /// stay contiguous: if the third role is skipped, the fourth gets index 2. The scroll position
    /// is reset on every visit.
    /// </summary>
    public void UpdateBuildScreenButtons()
    {
        CreatePanelHeader(PanelType.Build);

        if (!panelContentsBuildScreenShown)
        {
            panelContentsBuildScreenShown = true;

            int i = 0;

            foreach (BuildingRole buildingRole in Enum.GetValues(typeof (BuildingRole)))
            {
                if (buildingRole != BuildingRole.None && buildingRole != BuildingRole.Main)
                {
                    var buildingKind = BuildingsSetup.GetBuildingKind(Session.sessionPlayer.Race, buildingRole);
                    var buildingConfig = BuildingsSetup.GetBuildingConfig(buildingKind);
                    if (buildingConfig.UnitConfig.Race == Session.sessionPlayer.Race)
                    {
                        BuildingUnlockButton slot =
                            NGUITools.AddChild(BuildScroll.gameObject,
                                BuildingUnlockButtonPrefab.gameObject).GetComponent<BuildingUnlockButton>();
                        slot.SetPositionIndex(i);
                        slot.SetBuildingRole(buildingRole);
                        i++;
                    }
                }
            }
        }

        BuildScroll.ResetPosition();
    }

    /// <summary>
    /// Called from Update each frame; it does nothing while any ingame popup is open. The arrow
    /// keys invoke the same onClick delegate that CreatePanelHeader bound to each button, so
    /// keyboard and mouse navigation follow the same chain.
    /// </summary>
    internal void ProcessInput()
    {
        if (IngamePopup.PopupsShown())
        {
        }
        else
        {
            if (Utils.GetKeyDown(KeyCode.RightArrow))
            {
                if (nextButton.isEnabled)
                {
                    nextButton.GetComponent<UIEventListener>().onClick(nextButton.gameObject);
                }
            }

            if (Utils.GetKeyDown(KeyCode.LeftArrow))
            {
                // Previous also needs the active check because the Units page hides that button
                // rather than disabling it.
                if (prevButton.isEnabled && prevButton.gameObject.activeSelf)
                {
                    prevButton.GetComponent<UIEventListener>().onClick(prevButton.gameObject);
                }
            }

            if (Utils.BackButtonWasPressed())
            {
                topMenu.onEscape();
            }
        }
    }

    /// <summary>
    /// The header is set first, so the map layers fade in and all containers are hidden. WorldMap
    /// then resizes, scrolls to the highest unlocked level and places friend markers; this expects
    /// a WorldMap instance to exist.
    /// </summary>
    public void UpdateLevelsScreenButtons()
    {
        CreatePanelHeader(PanelType.Levels);

        WorldMap.GetInstance().ManualStart();
    }

    /// <summary>
    /// Tier tables are looked up by the player's race on every visit, but spell buttons are created
    /// only once. i runs across all tiers instead of restarting per tier: with three spells in the
    /// first tier enumerated, the first spell of the next tier gets index 3. Each button also keeps
    /// its tier key.
    /// </summary>
    public void UpdateUnlockSpellsScreenButtons()
    {
        var tierSpells = TiersSetup.Spells[Session.sessionPlayer.Race];
        var tierMonsters = TiersSetup.Monsters[Session.sessionPlayer.Race];

        CreatePanelHeader(PanelType.Spells, tierSpells, tierMonsters);

        if (!panelContentsEquipmentScreenShown)
        {
            panelContentsEquipmentScreenShown = true;

            int i = 0;
            foreach (var pair in tierSpells)
            {
                foreach (var spellKind in pair.Value)
                {
                    var slot =
                        NGUITools.AddChild(SpellScroll.gameObject, SpellUnlockButtonPrefab.gameObject).GetComponent<SpellUnlockButton>();
                    slot.tierNr = pair.Key;
                    slot.SetPositionIndex(i);
                    slot.SetSpellKind(spellKind);
                    i++;
                }
            }
        }

        SpellScroll.ResetPosition();
    }

    /// <summary>
    /// The shop screen is instantiated into its container on the first visit and reused afterwards.
    /// </summary>
    public void ShowShopPanel()
    {
        CreatePanelHeader(PanelType.Shop);

        if (shopScreen == null)
        {
            shopScreen =
                NGUITools.AddChild(PanelContentsShopScreen.gameObject, ShopScreenPrefab.gameObject).
                    GetComponent<ShopScreen>();
        }
    }

    /// <summary>
    /// Follows the spells page's pattern with the race's monster tiers: one button per monster,
    /// created once, with a position index that continues across tiers.
    /// </summary>
    public void UpdateUnlockUnitsScreenButtons()
    {
        var tierSpells = TiersSetup.Spells[Session.sessionPlayer.Race];
        var tierMonsters = TiersSetup.Monsters[Session.sessionPlayer.Race];

        CreatePanelHeader(PanelType.Units, tierSpells, tierMonsters);

        if (!panelContentsUnlocksScreenShown)
        {
            panelContentsUnlocksScreenShown = true;

            int i = 0;
            foreach (var pair in tierMonsters)
            {
                foreach (var monster in pair.Value)
                {
                    UnitUnlockButton slot =
                        NGUITools.AddChild(UnitScroll.gameObject, UnitUnlockButtonPrefab.gameObject).
                            GetComponent<UnitUnlockButton>();
                    slot.tierNr = pair.Key;
                    slot.SetPositionIndex(i);
                    slot.SetMonsterKind(monster);
                    i++;
                }
            }
        }

        UnitScroll.ResetPosition();
    }

    public void MainHeroPopup()
    {
        GuiBase.ShowSmallUnitPopup(Session.sessionPlayer.HeroMonster, Session.sessionPlayer);
    }

    private void Update()
    {
        ProcessInput();
    }

    /// <summary>
    /// Unity's overloaded == treats a destroyed component as null, so calls that arrive after
    /// destruction return early. Otherwise every active DefaultUnlockButton in the scene, not only
    /// this panel's, recomputes its state. FindObjectsOfType returns only active objects, so
    /// buttons in hidden containers are not reached by this call.
    /// </summary>
    public void NotifyResources()
    {
        if (this == null)
        {
            return;
        }
        var unlockButtons = FindObjectsOfType(typeof (DefaultUnlockButton)) as DefaultUnlockButton[];
        foreach (var unlockButton in unlockButtons)
        {
            unlockButton.GetNewState();
        }
    }

    /// <summary>
    /// The settings menu is resized only once Start has created it.
    /// </summary>
    public void Resize()
    {
        if (unlockScreenMenu != null)
        {
            unlockScreenMenu.SyncFullScreen();
        }
    }
}
