/*
 * Builds and runs the in-match HUD on top of NGUI. ManualStart sets up the UI root, the resize
 * hook, the aim marker, the cinematic, the bottom panel and the in-game menu. Small upgrade
 * buttons on the minimap panel and small build panels on each spawn are made by factory methods
 * and kept in two lists, so resize, hide/show and resource notices reach all of them. Tutorial
 * highlights form a stack in which only the top arrow is visible, and blocker entries add a dim
 * backfade. Update moves the aim marker, and the spin buttons step the camera between buildings
 * and free slots.
 */
using System.Collections.Generic;
using System;
using System.Text;
using UnityEngine;
public class GameGUI : Script
{
    public Cinematic cinematicPrefab;
    internal Cinematic cinematic;
    public WinScreenNew WinScreenNewPrefab;
    public PreloseScreen PreloseScreenPrefab;
    public SmallUpgradeButton SmallUpgradeButtonPrefab;
    public SmallBuildPanel SmallBuildPanelPrefab;
    public IngameMenu IngameMenuPrefab;
    /// <summary>
    /// Kept sorted by spawn world x through SortUpgradeButtons; the list index becomes each
    /// button's buttonIndex in ReorderUpgradebuttons.
    /// </summary>
    internal List<SmallUpgradeButton> smallUpgradeButtons = new List<SmallUpgradeButton>();
    internal List<SmallBuildPanel> smallBuildPanels = new List<SmallBuildPanel>();
    public GameObject LevelUpParticlesMeshPrefab;
    /// <summary>
    /// Static, so one level-up effect exists at a time across instances; ShowLevelUpParticles
    /// destroys the previous one before creating another.
    /// </summary>
    internal static GameObject levelUpParticles;
    internal bool ShowBuildingsUpgradesButtons;
    public BottomPanel BottomPanelPrefab;
    internal IngameMenu ingameMenu;
    protected Transform priceCostPrefab;
    private UILabel userCrystalResource;
    private UISprite userPauseSprite;
    private UILabel userWoodResource;
    private UILabel userGoldResource;
    internal Dictionary<ResourceType, Vector2> resourcePositions = new Dictionary<ResourceType, Vector2>();
    /// <summary>
    /// Per resource type, the listeners refreshed by DrawResources; AnimateResource points its
    /// arrow at the first listener registered for a type.
    /// </summary>
    internal Dictionary<ResourceType, List<IResourcesListener>> resourceListeners = new Dictionary<ResourceType, List<IResourcesListener>>();
    internal LogButton logButton;
    internal GameObject buttonBuild;
    private GameLogic logic;
    /// <summary>
    /// Status saved by HideGameGUI and restored by ShowGameGUI. It starts at Normal, so a
    /// ShowGameGUI with no earlier hide sets Normal; after a restore it is reset to Null.
    /// </summary>
    private UIStatus prevStatus = UIStatus.Normal;
    private Transform aimPoint;
    /// <summary>
    /// Tutorial highlight stack: the last entry is the one whose arrow is shown, and earlier arrows
    /// are hidden until the entries above them are removed.
    /// </summary>
    private List<TutorialAnimateObject> AnimatedObjects = new List<TutorialAnimateObject>();
    /// <summary>
    /// True while any entry in AnimatedObjects was added as a blocker; it is recomputed from the
    /// remaining entries each time one is removed.
    /// </summary>
    internal bool inputBlockedByTutorial;
    internal HPListener hpListener;
    internal EnergyListener energyListener;
    internal Transform fullscreenButton;
    internal void ManualStart()
    {
        // The resize hook is registered and fired at once, before the menu and cinematic exist and
        // before logic is assigned, so ResizeScreen must tolerate those being null on this first
        // call.
        GuiBase.CheckOrAddUIRoot();
        ScreenManager resizeManager = The.gameLogic.GetComponent<ScreenManager>();
        resizeManager.onScreenSizeChanged = ResizeScreen;
        resizeManager.ResizeScreen();
        // Loaded once here and cloned for every AnimatePrice popup.
        priceCostPrefab = Resources.Load("PriceCost", typeof(Transform)) as Transform;

        // The aim marker is created inactive; Update switches it on only while the local hero is
        // alive and has a target.
        aimPoint = Instantiate(Resources.Load("AimPoint/AimPoint", typeof(Transform))) as Transform;
        aimPoint.gameObject.SetActive(false);
  
        logic = The.gameLogic;
        if (logic != null)
        {
            // Computed once at start from the current spawns and slots, so it does not follow
            // later changes unless recomputed by the caller.
            ShowBuildingsUpgradesButtons = GetShowBuildingsAndUpgradesButton();
            AddInGameObjects();
        }
        // Menu creation runs even when no game logic exists, so ToggleIngameMenu can still use
        // ingameMenu.
        CreateMenu();
    }
    private void CreateMenu()
    {
        // Added under the popup panel and kept inactive until ToggleIngameMenu opens it.
        ingameMenu = NGUITools.AddChild(GuiBase.PopupPanel, IngameMenuPrefab.gameObject).GetComponent<IngameMenu>();
        ingameMenu.gameObject.SetActive(false);
    }
    internal bool GetShowBuildingsAndUpgradesButton()
    {
        // Result is true as soon as one spawn qualifies: either its building belongs to the local
        // player and may upgrade, or it holds a building and the local player may build there.
        // Allowed buildings from slots also turn it on.
        bool show = false;
        foreach (BuildingSpawn spawn in The.gameLogic.buildingSpawns)
        {
            Building building = spawn.building;
            if (building != null && building.attackable.player == The.Players.Local && building.IsAllowedToUpgrade())
            {
                show = true;
                break;
            }
            if (building != null && spawn.IsAllowedToBuid(The.Players.Local))
            {
                show = true;
                break;
            }
        }
        var slotsExists = The.gameLogic.GetAllowedBuildingsFromSlots().Count > 0;
        if (The.gameLogic != null && slotsExists)
        {
            show = true;
        }
        return show;
    }

    internal void NotifyResearchedTier()
    {
        BottomPanel.GetInstance().NotifyResearchedTier();
    }
    public void SetLogText(string message)
    {
        if (logButton != null)
        {
            logButton.SetLogText(message);
        }
    }
    internal void ToggleIngameMenu()
    {
        // Any cinematic fast-forward is cancelled before the menu opens or closes.
        if (cinematic != null)
        {
            cinematic.CancelFastForward(true);
        }

        if (ingameMenu.IsActive())
        {
            ingameMenu.Close();
        }
        else
        {
            // Opening also tells the payment service about the pause, but only when an integration
            // service is present; closing sends nothing.
            ingameMenu.StartAnimation();

            if (Session.IntegrationServiceExists())
                Session.IntegrationService.paymentService.OnPause();
        }
    }

    /// <summary>
    /// Initialize game GUI objects and set up references. Should be called after game objects were created.
    /// </summary>
    private void AddInGameObjects()
    {
        // The cinematic is created once and reused; z = -30 places it in front of the bottom panel
        // layer, and it starts inactive.
        if (cinematic == null)
        {
            cinematic = NGUITools.AddChild(GuiBase.PanelCenter, cinematicPrefab.gameObject).GetComponent<Cinematic>();
            cinematic.transform.localPosition = new Vector3(0, 0, -30);
            NGUITools.SetActive(cinematic.gameObject, false);
        }

        // The new panel is reached afterwards through BottomPanel.GetInstance, and its ManualStart
        // must run after it has been added.
        NGUITools.AddChild(GuiBase.PanelCenter, BottomPanelPrefab.gameObject).GetComponent<BottomPanel>();

        BottomPanel.GetInstance().ManualStart();
    }

    internal void ShowRessurectScreen()
    {
        // The resurrect mode is reset before the prelose screen appears; the screen sits at z =
        // -40, in front of the cinematic at -30.
        Session.RessurectMode = DefeatMode.None;
        PreloseScreen preloseScreen = NGUITools.AddChild(GuiBase.PanelCenter, PreloseScreenPrefab.gameObject).GetComponent<PreloseScreen>();
        preloseScreen.transform.localPosition = new Vector3(0, 0, -40);
        preloseScreen.StartAnimation();
    }

    /// <summary>
    /// Static, so the prefab comes in as a parameter. The win screen is filled from the player's
    /// gameInfo, and onClose is handed to the screen to run when it closes.
    /// </summary>
    internal static void ShowCampaignVictory(Action onClose, WinScreenNew WinScreenNewPrefab)
    {
        SessionPlayer player = Session.GetPlayer();
        GameInfo gInfo = player.gameInfo;
        WinScreenNew winScreen = NGUITools.AddChild(GuiBase.PanelCenter, WinScreenNewPrefab.gameObject).GetComponent<WinScreenNew>();
        winScreen.transform.localPosition = new Vector3(0, 0, -40);
        winScreen.SetDifficulty(player.DifficultyLevel);
        winScreen.SetStars(gInfo.RewardStars, gInfo.RewardStarsOld);
        winScreen.SetBuildings(gInfo.NewBuildings);
        winScreen.SetUnits(gInfo.NewMonsters);
        winScreen.SetSpells(gInfo.NewSpells);
        winScreen.SetArtifacts(gInfo.CollectedArtifacts);
        winScreen.SetBrokenArtifacts(gInfo.BrokenArtifacts);
        winScreen.SetGold(gInfo.TotalGold);
        winScreen.SetAction(onClose);
        winScreen.StartAnimation();
    }

    /// <summary>
    /// Resize every element of screen, call it at start and each resize event of screen.
    /// </summary>
    public void ResizeScreen(Vector2 newScreenSize, bool isFullscreen)
    {
        // The resize factor is recomputed first, because every element below reads the new factor
        // while laying itself out.
        GuiBase.UpdateResizeKoef(true);

        // Ingame menu
        if (ingameMenu != null)
        {
            ingameMenu.SyncFullScreen();
        }

        // Cinematic lines
        if (cinematic != null)
        {
            cinematic.ResizeLines();
        }

        // Upgrade Panel
        if (BottomPanel.GetInstance() != null)
        {
            BottomPanel.GetInstance().ResizeScreen();
        }

        if (The.ui.minimap != null)
        {
            The.ui.minimap.ResizeScreen();
        }

        if (The.ui.minimapPanel != null)
        {
            The.ui.minimapPanel.Resize();
        }

        if (logic != null)
        {
            // The general UI resize runs only once logic has been assigned in ManualStart, so the
            // first call from ManualStart skips it.
            The.ui.OnResizeScreen();
        }

        if (hpListener != null)
        {
            hpListener.Resize();
        }

        // Each small build panel recomputes its own position and size from the new screen values.
        foreach (SmallBuildPanel panel in smallBuildPanels)
        {
            panel.SetPanelPositionAndSize();
        }
    }
    /// <summary>
    /// Hides specific game GUI parts like tutorial hint, upgrade buttons, wood, crystal and gold amount.
    /// </summary>
    public void HideGameGUI()
    {
        BottomPanel.GetInstance().HideGameGUI();
        // Panels are disabled here and re-enabled one by one in ShowGameGUI.
        foreach (SmallBuildPanel panel in smallBuildPanels)
        {
            panel.DisablePanel();
        }
        // The status is saved only when it is not already RemovedGameGui, so a second hide in a
        // row does not overwrite the real backup with RemovedGameGui.
        if (The.ui.uiStatus != UIStatus.RemovedGameGui)
        {
            prevStatus = The.ui.uiStatus;
            The.ui.uiStatus = UIStatus.RemovedGameGui;
        }
        // Turns off immediate-mode GUI controls such as the spin buttons drawn with GUI.Button.
        GUI.enabled = false;
    }
    /// <summary>
    /// Shows specific game GUI parts after being hidden by HideGameGUI method.
    /// </summary>
    public void ShowGameGUI()
    {
        // While a cinematic is playing the HUD stays hidden, and the saved status is left for a
        // later call.
        if (cinematic != null && cinematic.cinematicEnabled)
            return;
            
        BottomPanel.GetInstance().ShowGameGUI();
        foreach (SmallBuildPanel panel in smallBuildPanels)
        {
            panel.EnablePanel();
        }
        // Restores the status saved by HideGameGUI and clears the backup. With no backup and a
        // Null status, the UI falls back to Normal; otherwise the current status is kept.
        if (prevStatus != UIStatus.Null)
        {
            The.ui.uiStatus = prevStatus;
            prevStatus = UIStatus.Null;
        }
        else if (The.ui.uiStatus == UIStatus.Null)
        {
            The.ui.uiStatus = UIStatus.Normal;
            Debug.LogWarning("Status and prevStatus was NULL");
        }
        else
        {
            Debug.Log("No backup status found!");
        }
    }

    public void ResearchWindowTiers()
    {
    }

    internal Slot GetBuildingSlotForBuildingKind(BuildingRole buildingRole)
    {
        // Every spawn is checked, and a later match overwrites an earlier one, so the last
        // enabled, buildable and visible slot in buildingSpawns order is returned, or null if none
        // qualifies.
        Slot slot = null;
        foreach (BuildingSpawn spawn in The.gameLogic.buildingSpawns)
        {
            if (spawn.slot.Enabled && spawn.IsAllowedToBuid(The.Players.Local) && spawn.IsAllowedToBuidNow(buildingRole, The.Players.Local)
                    && The.Players.Local.Vision.IsVisible(spawn.transform.position))
            {
                slot = spawn.slot;
            }
        }
        return slot;
    }

    void Update()
    {
        // Nothing runs until the match has started.
        if (!The.gameLogic.GameStarted)
        {
            return;
        }
        if (The.Players.Local.Hero.IsAlive() && The.Players.Local.Hero.CurrentTarget != null)
        {
            // The marker sits at the target's hit point plus its damage-zone offset and is moved
            // every frame while a target exists.
            aimPoint.transform.position = The.Players.Local.Hero.CurrentTarget.hitTarget.transform.position + The.Players.Local.Hero.CurrentTarget.damageZoneOffset;
            // The start animation plays only on the frame the marker becomes active, and the
            // looping animation is queued after it.
            if (!aimPoint.gameObject.activeInHierarchy)
            {
                aimPoint.gameObject.SetActive(true);
                aimPoint.animation.Play("AimPointStartAnimation");
                aimPoint.animation.PlayQueued("AimPointAnimation");
            }
        }
        else
        {
            aimPoint.gameObject.SetActive(false);
        }
        // The bottom panel gets its manual update only while it is not shown.
        if (BottomPanel.GetInstance() != null && !BottomPanel.GetInstance().panelShown)
            BottomPanel.GetInstance().ManualUpdate();
    }
    public void DrawResources()
    {
        // Every listener of every resource type refreshes its display.
        foreach (var kv in resourceListeners)
        {
            foreach (IResourcesListener listener in kv.Value)
            {
                listener.UpdateResources();
            }
        }
    }

    internal Vector3 WorldToScreenPoint(Vector3 worldPoint)
    {
        // The camera's screen point is multiplied by CameraScale, so the result is in the scaled
        // UI space that is compared against GuiBase.ScreenWidthDiv2Float.
        return The.camera.WorldToScreenPoint(worldPoint) * The.ui.CameraScale;
    }

    internal Vector3 ScreenToWorldPoint(Vector3 screenPoint)
    {
        return The.camera.ScreenToWorldPoint(screenPoint);
    }

    internal void GoToClosestAny(Transform closestBuilding = null)
    {
        // A null target does nothing; otherwise the camera follows the transform and it becomes
        // the selected building, which the next search then excludes.
        if (closestBuilding != null)
        {
            The.ui.CameraFollow(closestBuilding, 1, 2);
            The.ui.CurrentSelectedBuilding = closestBuilding;
        }
    }

    internal void FindClosestBuildingAndSlot()
    {
        // The search runs only in building mode and clears the three results first, so stale
        // targets from earlier frames are not kept.
        if (The.ui.uiStatus == UIStatus.BuildingMode)
        {
            The.ui.closestBuildingOrSlotLeft = null;
            The.ui.closestBuildingOrSlotRight = null;
            The.ui.firstBuildingOrSlot = null;
            foreach (BuildingSpawn spawn in The.gameLogic.buildingSpawns)
            {
                Building building = spawn.building;
                // Only the local player's visible non-Main buildings are candidates, together with
                // empty slots that can be built on further down.
                if (building != null && building.buildingRole != BuildingRole.Main && building.attackable.player == The.Players.Local && The.Players.Local.Vision.IsVisible(spawn.slot.transform.position))
                {
                    Vector3 screenPos = WorldToScreenPoint(building.transform.position + building.healthBar.attackable.config.HealthBarOffset);
                    screenPos.y = GuiBase.screenHeight - screenPos.y;
                    // The screen half decides the side, but the nearest candidate is chosen by
                    // world x: on the right the smallest world x wins, on the left the largest. A
                    // point exactly at the screen centre goes to neither side. The selected
                    // building is skipped.
                    if (The.ui.CurrentSelectedBuilding != building.transform && screenPos.x > GuiBase.ScreenWidthDiv2Float)
                    {
                        if (The.ui.closestBuildingOrSlotRight == null)
                        {
                            The.ui.closestBuildingOrSlotRight = building.transform;
                        }
                        else if (The.ui.closestBuildingOrSlotRight.position.x > building.transform.position.x)
                        {
                            The.ui.closestBuildingOrSlotRight = building.transform;
                        }
                    }
                    if (The.ui.CurrentSelectedBuilding != building.transform && screenPos.x < GuiBase.ScreenWidthDiv2Float)
                    {
                        if (The.ui.closestBuildingOrSlotLeft == null)
                        {
                            The.ui.closestBuildingOrSlotLeft = building.transform;
                        }
                        else if (The.ui.closestBuildingOrSlotLeft.position.x < building.transform.position.x)
                        {
                            The.ui.closestBuildingOrSlotLeft = building.transform;
                        }
                    }

                    // firstBuildingOrSlot is the candidate furthest back along the player's
                    // default direction: the smallest x when moving Right, the largest x when
                    // moving Left.
                    switch (The.Players.Local.DefaultDirection)
                    {
                        case GraphDirection.Right:
                            if (The.ui.firstBuildingOrSlot == null || The.ui.firstBuildingOrSlot.position.x > building.transform.position.x)
                            {
                                The.ui.firstBuildingOrSlot = building.transform;
                            }
                            break;
                        case GraphDirection.Left:
                            if (The.ui.firstBuildingOrSlot == null || The.ui.firstBuildingOrSlot.position.x < building.transform.position.x)
                            {
                                The.ui.firstBuildingOrSlot = building.transform;
                            }
                            break;
                    }
                }

                // Empty slots compete in the same three results. Positions are read from the spawn
                // transform, but the slot's transform is what gets stored.
                if (building == null && spawn.slot.CanBuildOnSlotAny())
                {
                    Vector3 screenPos = WorldToScreenPoint(spawn.transform.position);
                    screenPos.y = GuiBase.screenHeight - screenPos.y;
                    if (The.ui.CurrentSelectedBuilding != spawn.transform)
                {
                        if (screenPos.x > GuiBase.ScreenWidthDiv2Float)
                        {
                            if (The.ui.closestBuildingOrSlotRight == null || The.ui.closestBuildingOrSlotRight.position.x > spawn.transform.position.x)
                            {
                                The.ui.closestBuildingOrSlotRight = spawn.slot.transform;
                            }
                        }
                        if (screenPos.x < GuiBase.ScreenWidthDiv2Float)
                        {
                            if (The.ui.closestBuildingOrSlotLeft == null || The.ui.closestBuildingOrSlotLeft.position.x < spawn.transform.position.x)
                            {
                                The.ui.closestBuildingOrSlotLeft = spawn.slot.transform;
                            }
                        }



                        switch (The.Players.Local.DefaultDirection)
                        {
                            case GraphDirection.Right:
                                if (The.ui.firstBuildingOrSlot == null || The.ui.firstBuildingOrSlot.position.x > spawn.transform.position.x)
                                {
                                    The.ui.firstBuildingOrSlot = spawn.slot.transform;
                                }
                                break;
                            case GraphDirection.Left:
                                if (The.ui.firstBuildingOrSlot == null || The.ui.firstBuildingOrSlot.position.x < spawn.transform.position.x)
                                {
                                    The.ui.firstBuildingOrSlot = spawn.slot.transform;
                                }
                                break;
                        }

                    }
                }
            }
        }
    }
    internal void DrawBuildingOrUpgradesSpinButtons()
    {
        // The targets are recomputed on each draw. This uses GUI.Button, so it must be called from
        // an OnGUI pass.
        FindClosestBuildingAndSlot();
        GUIStyle styleWhitFace = GUI.skin.GetStyle("transparentbutton");
        if (The.ui.closestBuildingOrSlotLeft != null)
        {
            // The 70x220 button is sized in unscaled units and centred vertically: y = half height
            // / factor - 110. For example, a height of 768 with factor 1 gives y = 274.
            if (GUI.Button(new Rect(80 * GuiBase.resizeKoef, GuiBase.ScreenHeightDiv2Float / GuiBase.resizeKoef - 110, 70, 220), PrefabLibrary.GetFace("left"), styleWhitFace))
            {
                GoToClosestAny(The.ui.closestBuildingOrSlotLeft.transform);
            }
        }
        if (The.ui.closestBuildingOrSlotRight != null)
        {
            // Mirrors the left button from the right edge: x = width / factor - 70 - 80·factor.
            // For example, a width of 1024 with factor 1 gives x = 874.
            if (GUI.Button(new Rect((GuiBase.screenWidth / GuiBase.resizeKoef) - 70 - 80 * GuiBase.resizeKoef, GuiBase.ScreenHeightDiv2Float / GuiBase.resizeKoef - 110, 70, 220), PrefabLibrary.GetFace("right"), styleWhitFace))
            {
                GoToClosestAny(The.ui.closestBuildingOrSlotRight.transform);
            }
        }
    }

    /// <summary>
    /// SwitchPause (red) sprite.
    /// </summary>
    public void OnPause()
    {
        // Does nothing when no pause sprite is assigned; OnUnpause turns the sprite back to white.
        if (userPauseSprite != null)
        {
            userPauseSprite.color = new Color(255f, 0f, 0f);
        }
    }

    public void OnUnpause()
    {
        if (userPauseSprite != null)
        {
            userPauseSprite.color = new Color(255f, 255f, 255f);
        }
    }

    /// <summary>
    /// Call when resources are gained.
    /// </summary>
    public void NotifyResourcesGathered()
    {
        // Resource gains are passed to the bottom panel, every small upgrade button and every
        // small build panel, and then the resource displays are refreshed.
        BottomPanel.GetInstance().NotifyResourcesGathered();
        foreach (SmallUpgradeButton button in smallUpgradeButtons)
        {
            button.NotifyResourcesGathered();
        }
        foreach (SmallBuildPanel panel in smallBuildPanels)
        {
            panel.NotifyResourcesGathered();
        }
        DrawResources();
    }

    /// <summary>
    /// Animate tier button
    /// </summary>
    public void AnimateTierUI(bool start, bool blocker = false)
    {
        // The arrow sits on the tier button with no rotation and no offset.
        TutorialAnimateObject(start, new Vector3(0, 0, 0), BottomPanel.GetInstance().tierButton.gameObject, Vector2.zero, blocker);
    }

    public void AnimateMonsterUI(MonsterKind monster, bool start, bool blocker = false)
    {
        AbilityButtonXml abilityButton = BottomPanel.GetInstance().GetMatchMonsterKindButton(monster);
        // Nothing is animated when the bottom panel has no button for this monster; AnimateSpellUI
        // does the same for spells.
        if (abilityButton)
        {
            AnimateAbilityButton(start, abilityButton, blocker);
        }
    }

    public void AnimateSpellUI(SpellKind spell, bool start, bool blocker = false)
    {
        AbilityButtonXml abilityButton = BottomPanel.GetInstance().GetMatchSpellKindButton(spell);
        if (abilityButton)
        {
            AnimateAbilityButton(start, abilityButton, blocker);
        }
    }

    private void AnimateAbilityButton(bool start, AbilityButtonXml abilityButton, bool blocker)
    {
        GameObject animateObject = abilityButton.gameObject;
        TutorialAnimateObject(start, new Vector3(0, 0, 0), animateObject, Vector2.zero, blocker);
    }
    /// <summary>
    /// Animate build button/window
    /// </summary>
    public void AnimateBuildIcon(bool show, bool blocker = false)
    {
        GameObject animateObject = buttonBuild;
        // Rotated 90° and offset by (-80, -60) from the build button's centre.
        TutorialAnimateObject(show, new Vector3(0, 0, 90), animateObject, new Vector2(-80, -60), blocker);
    }
    /// <summary>
    /// Animate resourceLabel/resourceIcon
    /// </summary>
    public void AnimateResource(ResourceType resourceType, bool show, bool blocker)
    {
        Vector2 position = Vector2.zero;
        Vector3 arrowAngle = new Vector3(0, 0, 270);
        // Wood and Crystal keep a zero offset and a 270° arrow; Gold moves the arrow 280 units
        // left and turns it to 90°.
        switch (resourceType)
        {
            case ResourceType.Wood:
                break;
            case ResourceType.Crystal:
                break;
            case ResourceType.Gold:
                position = new Vector2(-280, 0);
                arrowAngle = new Vector3(0, 0, 90);
                break;
        }
        // Needs at least one listener registered for the type: a missing key or an empty list
        // throws instead of logging.
        IResourcesListener listener = resourceListeners[resourceType][0];
        TutorialAnimateObject(show, arrowAngle, listener.GetGameObject(), position, blocker);
    }

    public void AnimateSpawnButton(BuildingSpawn buildingSpawn, BuildingRole role, bool show, bool blocker)
    {
        foreach (SmallBuildPanel panel in smallBuildPanels)
        {
            // Only the first panel for the spawn is used. If the panel has no button for the role,
            // GetSmallBuildButton's result is dereferenced as is.
            if (panel.BuildingSpawn == buildingSpawn)
            {
                TutorialAnimateObject(show, new Vector3(0, 0, 180), panel.GetSmallBuildButton(role).gameObject, Vector3.zero, blocker);
                return;
            }
        }
        Debug.LogWarning("No button found " + role);
    }

    public void AnimateSpawnDestroyButton(BuildingSpawn buildingSpawn, bool show, bool blocker)
    {
        foreach (SmallBuildPanel panel in smallBuildPanels)
        {
            if (panel.BuildingSpawn == buildingSpawn)
            {
                TutorialAnimateObject(show, new Vector3(0, 0, 180), panel.destroyButton.gameObject, Vector3.zero, blocker);
                return;
            }
        }
        Debug.LogWarning("No button found " + buildingSpawn);
    }

    public void AnimateUpgradeIcon(BuildingSpawn spawn, bool start, bool blocker = false)
    {
        foreach (SmallUpgradeButton button in smallUpgradeButtons)
        {
            // When starting, only the first matching button is highlighted. When stopping, every
            // matching button gets a removal call, and each call without an entry logs an error.
            if (button.buildingSpawn == spawn)
            {
                TutorialAnimateObject(start, new Vector3(0, 0, 180), button.gameObject, Vector2.zero, blocker);
                if (start)
                {
                    return;
                }
            }
        }
    }

    public bool IsSomethingAnimated()
    {
        // True while any tutorial highlight, blocker or not, is still on the stack.
        return AnimatedObjects.Count > 0;
    }

    private void TutorialAnimateObject(bool show, Vector3 arrowAngle, GameObject animateObject, Vector2 offset, bool blocker = true)
    {
        if (show)
        {
            if (animateObject == null)
            {
                Debug.LogError("animateObject == null");
                return;
            }
            // At most eleven entries can be stacked: the check refuses a new one once more than
            // ten exist.
            if (AnimatedObjects.Count > 10)
            {
                Debug.LogError("Too many animated objects");
                return;
            }
            // A non-blocker pushed over a blocker is still added after the error; the blocker
            // state stays true because it is set only by blockers.
            if (inputBlockedByTutorial && !blocker)
            {
                Debug.LogError("Non blocker animated objects over blocker");
            }
            if (AnimatedObjects.Count > 0)
            {
                // The previous top's arrow is hidden, not destroyed, so it can reappear when this
                // entry is removed.
                HideAnimatedObject(AnimatedObjects[AnimatedObjects.Count - 1].Arrow);
            }
            TutorialAnimateObject tao = new TutorialAnimateObject();
            tao.animateObject = animateObject;
            tao.inputBlocked = blocker;
            if (blocker)
            {
                inputBlockedByTutorial = true;
            }

            tao.Arrow = CreateAnimatedArrow(arrowAngle, animateObject, offset, blocker);
            AnimatedObjects.Add(tao);
            return;
        }
        else
        {
            if (AnimatedObjects.Count == 0)
            {
                Debug.LogError("No animated objects " + animateObject);
                return;
            }
            // With a target given, the first entry for that object is removed. With null, the top
            // entry is popped, and its object becomes the one whose arrow is destroyed.
            if (animateObject != null)
            {
                bool removed = false;
                foreach (TutorialAnimateObject entry in AnimatedObjects)
                {
                    if (entry.animateObject == animateObject)
                    {
                        AnimatedObjects.Remove(entry);
                        removed = true;
                        break;
                    }
                }
                if (!removed)
                {
                    Debug.LogError("Cannot remove animated objects " + animateObject);
                }
            }
            else
            {
                TutorialAnimateObject tao = AnimatedObjects[AnimatedObjects.Count - 1];
                AnimatedObjects.RemoveAt(AnimatedObjects.Count - 1);
                animateObject = tao.animateObject;
            }
            // The blocker state is rebuilt from the remaining entries. For example, popping a
            // blocker over a non-blocker leaves the flag false.
            inputBlockedByTutorial = false;
            bool keepFade = false;
            foreach (TutorialAnimateObject tao in AnimatedObjects)
            {
                inputBlockedByTutorial |= tao.inputBlocked;
                keepFade |= tao.inputBlocked && tao.animateObject == animateObject;
            }
            // The backfade under this target is removed unless a blocker entry on the same target
            // remains. Other blockers keep their own dim layers under their own targets.
            DestroyAnimatedArrow(animateObject, !keepFade);
            // The new top's arrow, hidden when a later entry was pushed, is shown again.
            if (AnimatedObjects.Count > 0)
            {
                ShowAnimatedObject(AnimatedObjects[AnimatedObjects.Count - 1].Arrow);
            }
        }

    }

    private void ShowAnimatedObject(GameObject arrow)
    {
        NGUITools.SetActive(arrow, true);
    }

    private void HideAnimatedObject(GameObject animatedObject)
    {
        NGUITools.SetActive(animatedObject, false);
    }

    private static void DestroyAnimatedArrow(GameObject animateObject, bool removeBlock)
    {
        if (animateObject == null)
            return;
        // The arrow is renamed before Destroy because Unity destroys at the end of the frame; the
        // new name keeps FindChild in CreateAnimatedArrow from finding the dying clone.
        Transform tutorialArrowAbilities = animateObject.transform.FindChild("TutorialArrowAbilities(Clone)");
        if (tutorialArrowAbilities != null)
        {
            tutorialArrowAbilities.name = "TutorialArrowAbilitiesDestroyed";
            Destroy(tutorialArrowAbilities.gameObject);
        }
        if (removeBlock)
        {
            Transform backfadeTransform = animateObject.transform.FindChild("BackFade(Clone)");
            if (backfadeTransform != null)
            {
                Destroy(backfadeTransform.gameObject);
            }
        }
    }

    private GameObject CreateAnimatedArrow(Vector3 arrowAngle, GameObject animateObject, Vector2 offset, bool blocker)
    {
        // An arrow already on the target is reused and only repositioned. A blocker fade is added
        // only when the arrow is created, so a second entry on the same object adds no new
        // backfade.
        Transform tutorialArrowAbilities = animateObject.transform.FindChild("TutorialArrowAbilities(Clone)");
        if (tutorialArrowAbilities == null)
        {
            GameObject arrowPrefab = Resources.Load("ui/TutorialArrowAbilities") as GameObject;
            if (blocker)
            {
                GameObject blockPrefab = Resources.Load("ui/BackFade") as GameObject;
                // The fade's layer is read from the prefab and set again after AddChild, so the
                // clone keeps the prefab's layer and not the parent's.
                int layer = blockPrefab.gameObject.layer;
                Transform blockTransform = NGUITools.AddChild(animateObject.gameObject, blockPrefab).transform;
                blockTransform.gameObject.layer = layer;
                // The fade is scaled to 5000x5000 around the target, so it spreads far beyond the
                // highlighted control, and depth -10 draws it below the target's widgets.
                blockTransform.localScale = new Vector3(5000, 5000, 1);
                blockTransform.localPosition = new Vector3(0, 0, 1);
                UISprite blockSprite = blockTransform.GetComponent<UISprite>();
                if (blockTransform.GetComponent<UISprite>() != null)
                    blockSprite.depth = -10;
                else
                {
                    XmlSprite blockXSprite = blockTransform.GetComponent<XmlSprite>();
                    if (blockXSprite != null)
                        blockXSprite.depth = -10;
                }
                // The fade tweens its alpha from 0 to 0.5 over one second.
                TweenAlpha.Begin(blockTransform.gameObject, 1, 0.5f).from = 0;
            }

            arrowPrefab.gameObject.layer = animateObject.gameObject.layer;
            Transform ArrowTransform = NGUITools.AddChild(animateObject.gameObject, arrowPrefab).transform;

            ArrowTransform.transform.localEulerAngles = arrowAngle;
            tutorialArrowAbilities = ArrowTransform;
        }
        // The offset replaces the local position, and z -50 then pulls the arrow in front of its
        // target.
        tutorialArrowAbilities.transform.localPosition = offset;

        tutorialArrowAbilities.transform.localPosition += new Vector3(0, 0, -50);
        return tutorialArrowAbilities.gameObject;
    }

    public void AnimatePrice(GameResources cost, int directionY, Vector3 position = default(Vector3))
    {
        // Price popups are skipped below Medium quality.
        if (!QualityDetection.IsAtleast(Quality.Medium))
        {
            return;
        }
        Transform pricePopup = NGUITools.AddChild(GuiBase.PopupPanelNoResize, priceCostPrefab.gameObject).transform;
        // The label's position tween ends at (24, directionY, -20), so directionY sets how far and
        // which way the text drifts vertically.
        pricePopup.FindChild("Label").GetComponent<TweenPosition>().to = new Vector3(24, directionY, -20);
        StringBuilder lines = new StringBuilder(128);
        int started = 0;
        foreach (var resource in cost)
        {
            // One line per non-zero resource other than Energy. For example, a cost of 50 Gold and
            // 20 Wood gives "-50 [gold]" and "-20 [wood]" on separate lines.
            if (resource.Value != 0 && resource.Key != ResourceType.Energy)
            {
                lines.AppendLine("-" + resource.Value + " [" +resource.Key.ToString().ToLower()+ "]");
                started++;
            }
        }
        pricePopup.FindChild("Label").GetComponent<UILabel>().text = lines.ToString();
        // Over three seconds the popup fades from alpha 1 to 0 and is then destroyed.
        TweenAlpha.Begin(pricePopup.gameObject, 3, 0).from = 1;

        // The zero vector means no position was given, so the popup stays where AddChild put it; a
        // real world-origin position cannot be requested.
        if (position != default(Vector3))
        {
            pricePopup.position = position;
        }
        
        Destroy(pricePopup.gameObject, 3);
    }

    public SmallUpgradeButton CreateBuildingSlotButton(BuildingSpawn buildingSpawn)
    {
        SmallUpgradeButton button = NGUITools.AddChild(The.ui.minimapPanel.gameObject, SmallUpgradeButtonPrefab.gameObject).GetComponent<SmallUpgradeButton>();
        // A slot button starts with the generic slot icon, in the unknown state, with no building.
        button.SetIcon("buildingslot-building-icon16");
        button.SetAsUnknown();
        button.ResetCooldown();
        button.SetBuildingSpawn(buildingSpawn, null);
        // Sorting runs before SetInitialPosition and the animated reorder, so buttonIndex matches
        // the spawn's x order.
        SortUpgradeButtons();
        button.SetInitialPosition();
        ReorderUpgradebuttons(false);
        return button;
    }

    public void RemoveBuildingSlotButton(SmallUpgradeButton button)
    {
        // The button is removed from the list before re-indexing, and its GameObject is destroyed
        // last.
        The.gameLogic.gui.smallUpgradeButtons.Remove(button);
        SortUpgradeButtons();
        ReorderUpgradebuttons(false);
        NGUITools.Destroy(button.gameObject);
    }

    private void SortUpgradeButtons()
    {
        // The comparison truncates the difference times ten to an int, so spawns less than 0.1
        // world units apart compare equal. For example, 3.05 and 3.0 give 0.5, which becomes 0.
        smallUpgradeButtons.Sort((x, y) => (int)(x.buildingSpawn.transform.position.x * 10f - y.buildingSpawn.transform.position.x * 10f));
    }

    public IBuildingStateListener CreateBuildingButtonListener(BuildingKind buildingKind, BuildingSpawn buildingSpawn, Building building)
    {
        // The icon name is the kind's enum name in lower case plus "-building-icon16"; a kind
        // named Tower would give "tower-building-icon16".
        string iconName = buildingKind.ToString().ToLower() + "-building-icon16";
        SmallUpgradeButton button;
        // A Main building uses the bottom panel's tier button instead of a new minimap button, so
        // that button is re-bound here.
        if (building.buildingRole != BuildingRole.Main)
        {
            button = NGUITools.AddChild(The.ui.minimapPanel.gameObject, SmallUpgradeButtonPrefab.gameObject).GetComponent<SmallUpgradeButton>();
        }
        else
        {
            button = BottomPanel.GetInstance().tierButton;
        }
        button.SetIcon(iconName);
        button.ResetCooldown();
        button.SetBuildingSpawn(buildingSpawn, building);
        SortUpgradeButtons();
        button.SetInitialPosition();
        ReorderUpgradebuttons(false);
        return button;
    }

    internal void ReorderUpgradebuttons(bool immidiate = true)
    {
        // The index is the button's position in the sorted list; it is then passed to SetPosition,
        // which moves instantly or animates depending on immidiate.
        for (int i = 0; i < smallUpgradeButtons.Count; i++)
        {
            SmallUpgradeButton button = smallUpgradeButtons[i];
            button.buttonIndex = i;
            button.SetPosition(immidiate);
        }
    }

    public SmallBuildPanel CreateBuildingSpawnListener(BuildingSpawn buildingSpawn)
    {
        // The panel is parented to its spawn at local zero and registered in smallBuildPanels, so
        // resize, hide/show and resource notices reach it.
        SmallBuildPanel panel = NGUITools.AddChild(buildingSpawn.gameObject, SmallBuildPanelPrefab.gameObject).GetComponent<SmallBuildPanel>();
        smallBuildPanels.Add(panel);
        panel.transform.localPosition = Vector3.zero;
        panel.SetBuildingSpawn(buildingSpawn);
        return panel;
    }

    public void UpdateSmallBuildPanels()
    {
        foreach (SmallBuildPanel panel in smallBuildPanels)
        {
            panel.DrawButtons();
        }
    }

    /// <summary>
    /// Animate fullscreen button on systembutton
    /// </summary>
    public void AnimateFullScreen(bool enable)
    {
        // The arrow is a non-blocker, turned 90°, with no offset.
        TutorialAnimateObject(enable, new Vector3(0, 0, 90), fullscreenButton.gameObject, new Vector2(00, 0), false);
    }

    public void AnimateAiButton(bool enable)
    {
        TutorialAnimateObject(enable, new Vector3(0, 0, 90), BottomPanel.GetInstance().ExpBar.facePanel.gameObject, new Vector2(0,0), false);
    }

    public void CancelAllAnimateObject()
    {
        // Each call pops the top entry, so the loop ends once the stack is empty.
        while (AnimatedObjects.Count > 0)
        {
            TutorialAnimateObject(false, Vector3.zero, null, Vector2.zero);
        }
    }

    public UnityEngine.Object GetCurrentAnimatedObject()
    {
        // Reads the top of the stack; on an empty stack the list indexer throws, so check
        // IsSomethingAnimated first.
        return AnimatedObjects[AnimatedObjects.Count - 1].animateObject;
    }

    public void ShowLevelUpParticles()
    {

        // Nothing happens when the local player has no hero.
        if (The.Players.Local.Hero == null)
        {
            return;
        }
        if (levelUpParticles != null)
        {
            Destroy(levelUpParticles);
        }
        // The effect is parented to the hero at local zero, so it follows the hero.
        levelUpParticles = Instantiate(LevelUpParticlesMeshPrefab) as GameObject;
        levelUpParticles.transform.parent = The.Players.Local.Hero.transform;
        levelUpParticles.transform.localPosition = new Vector3(0, 0, 0);
        // The one-shot finish callback destroys whatever levelUpParticles refers to when the scale
        // tween ends.
        EventDelegate.Set(levelUpParticles.GetComponentInChildren<TweenScale>().onFinished, delegate ()
        {
            Destroy(levelUpParticles);
        }, true);
    }
}
