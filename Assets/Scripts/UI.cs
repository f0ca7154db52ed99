/*
 * Runs the in-game interface: each frame ManualUpdate clears the message lists, refreshes the
 * debug console and routes input, and OnGUI draws messages plus either build buttons or
 * spell-target icons depending on uiStatus. Spell casting flows through TryCastSpell and
 * TargetAndCast, which cast at once, start the CastTouchSpell coroutine to wait for a touch, or
 * queue the spell; ProcessInput later dequeues queued spells and tries again.
 * UpdateQualitySettings builds shader replacement maps from name tables and swaps shaders on
 * tagged tiles to suit the quality level. Camera locks and cinematic mode are nested counters, and
 * SetCameraScale can redirect rendering into a smaller render texture. ManualAwake and ManualStart
 * must run before the per-frame methods, since they create the message lists, shader maps, minimap
 * panel and FX camera lookup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

public class UI : Script
{
    /// <summary>
    /// Drawn every OnGUI and cleared at the start of every ManualUpdate; created in ManualStart, so
    /// it is null until then.
    /// </summary>
    internal Messages messages;
    internal Messages consoleMessages;

    /// <summary>
    /// Reused for every console refresh; DrawConsole resets its Length to 0 rather than allocating
    /// a new builder.
    /// </summary>
    private readonly StringBuilder consoleBuilder = new StringBuilder(256);

    private UIStatus _uiStatus = UIStatus.Normal;
    /// <summary>
    /// The setter notifies build buttons and panels only when the value really changes, so
    /// assigning the current status again does nothing.
    /// </summary>
    internal UIStatus uiStatus
    {
        get
        {
            return _uiStatus;
        }
        set
        {
            if (_uiStatus != value)
            {
                _uiStatus = value;
                NotifyBuildingStatusChange();
            }
        }
    }

    /// <summary>
    /// Driven by the cameraLockDepth counter in LockCamera and UnlockCamera; while true, both
    /// camera-follow methods are ignored.
    /// </summary>
    public bool IsCameraLocked { get; private set; }
    /// <summary>
    /// Replaced on every SetCinematicMode call, including nested and ending calls, so the last
    /// caller's skip action wins.
    /// </summary>
    public Action CustomSkipCinematic;
    /// <summary>
    /// Set by CastTouchSpell while waiting for a target, and read by OnGUI's icon drawing and
    /// CastCurrentSpellOnStack during WaitForSpellTarget.
    /// </summary>
    internal Spell currentSpell;
    /// <summary>
    /// A scale of 1 or below means the main camera renders straight to screen; above 1
    /// SetCameraScale renders through a reduced render texture.
    /// </summary>
    internal float CameraScale = 1;

    public MinimapPanel MinimapPanelPrefab;
    public Transform HeroAura;
    public Transform EnemyAura;

    internal bool CinematicMode;
    internal Minimap minimap;
    internal MinimapPanel minimapPanel;
    internal bool MinimapEnabled;
    internal Transform FogOfWar;

    /// <summary>
    /// Assigning Normal here sends no notification, because the backing field already starts as
    /// Normal. The loop then picks the first camera under the main camera whose culling mask
    /// contains the SpriteSheetFX layer; if none does, cameraFX stays null and SetCameraScale skips
    /// it.
    /// </summary>
    public void ManualAwake()
    {
        uiStatus = UIStatus.Normal;

        // Try to find SpriteSheet building FX camera
        childCameras = Camera.main.GetComponentsInChildren<Camera>();
        // A mask with only the FX layer's bit set; the test below needs that bit to be present in
        // a camera's culling mask.
        int fxLayerMask = 1 << LayerMask.NameToLayer("SpriteSheetFX");
        Camera fxCamera = null;
        foreach (Camera childCamera in childCameras)
        {
            if ((childCamera.cullingMask & fxLayerMask) == fxLayerMask)
            {
                fxCamera = childCamera;
                break;
            }
        }

        cameraFX = fxCamera;
    }

    internal Transform CurrentSelectedBuilding = null;
    internal Transform closestBuildingOrSlotLeft;
    internal Transform closestBuildingOrSlotRight;
    internal Transform firstBuildingOrSlot;

    internal Camera cameraFX;

    /// <summary>
    /// Full-screen NGUI texture that displays RenderTexture when the camera scale is above 1;
    /// destroyed and rebuilt by SetCameraScale.
    /// </summary>
    private UITexture halfCameraTexture;
    internal RenderTexture RenderTexture;

    /// <summary>
    /// Screen metrics shared by all UI code and refreshed by RecalculateDpi on start and on every
    /// screen resize.
    /// </summary>
    internal static float ScreenHeightInInches;
    internal static float ScreenSideAspect;
    private Camera[] childCameras;
    internal static float PhoneK;
    internal static bool IsHiDef;
    internal static bool IsPhone;
    internal static float ButtonSizeY;
    internal static float ButtonSizePixels;
    /// <summary>
    /// The floating number that is currently collecting experience; reused until it expires, then
    /// AccumulateExperienceText spawns a new one.
    /// </summary>
    private AccumulatedNumber experienceText;

    /// <summary>
    /// Both message lists take the game style, so The.gameLogic must be ready first. The shader
    /// maps are built and tiles optimized before DPI is measured and the minimap panel is added
    /// under the centre panel.
    /// </summary>
    public void ManualStart()
    {
        messages = new Messages(The.gameLogic.style);
        consoleMessages = new Messages(The.gameLogic.style);

        // Do quality specific stuff
        UpdateQualitySettings();
        RecalculateDpi();

        minimapPanel = NGUITools.AddChild(GuiBase.PanelCenter, MinimapPanelPrefab.gameObject).GetComponent<MinimapPanel>();

        FogOfWar = InstantiatePrefab("FogOfWar");
    }

    /// <summary>
    /// Unknown DPI falls back to 100. Worked example: 1920 pixels high at 480 dpi gives 4 inches,
    /// PhoneK = (7 - 4) / 7 ≈ 0.43, IsHiDef true (dpi over 200 and over 3.5 inches), IsPhone false.
    /// At 10.8 inches PhoneK clamps to 0, and at 7 inches or more it is always 0.
    /// </summary>
    public static void RecalculateDpi()
    {
        float screenDpi = Screen.dpi; // 0 return if unsupported
        if (screenDpi < 0.0001f) screenDpi = 100;
        ScreenHeightInInches = (float) Screen.height / screenDpi;
        ScreenSideAspect = (float) Screen.width / Screen.height;
        PhoneK = Mathf.Clamp01((7 - ScreenHeightInInches) / 7);
        IsHiDef = screenDpi > 200 && ScreenHeightInInches > 3.5f;
        IsPhone = ScreenHeightInInches < 3;
    }

    /// <summary>
    /// While an in-game popup is open, messages are only marked as shown and nothing else is drawn.
    /// skinSet is reset on each pass so SetSkin assigns the GUI skin at most once per OnGUI call.
    /// </summary>
    void OnGUI()
    {
        if (IngamePopup.PopupsShown())
        {
            messages.SetShowed();
            return;
        }

        GuiBase.SetGuiMatrix();

        skinSet = false;

        messages.Draw();

        // Minimap switches are drawn in every status; the switch below adds only the
        // status-specific controls.
        if (The.ui.minimapPanel != null)
            The.ui.minimapPanel.DrawMinimapSwitches();

        switch (uiStatus)
        {
            case UIStatus.BuildingMode:
                SetSkin();
                The.gameLogic.gui.DrawBuildingOrUpgradesSpinButtons();
                break;

            case UIStatus.WaitForSpellTarget:
                SetSkin();
                DrawUnitGroupIcons();
                break;
        }
    }

    /// <summary>
    /// Static, so it is shared by all UI instances; OnGUI clears it before each pass.
    /// </summary>
    private static bool skinSet = false;

    public void SetSkin()
    {
        if (!skinSet)
        {
            skinSet = true;
            GUI.skin = The.gameLogic.DefaultSkin;
        }
    }

    /// <summary>
    /// For every group of each player the current spell may target, gathers the monster kinds with
    /// at least one member the spell can target and can reach and see. One clickable icon per such
    /// kind is drawn in a horizontal row centred above the group. Clicking an icon casts the spell
    /// on that kind's stack. It draws nothing when the spell does not want a target.
    /// </summary>
    private void DrawUnitGroupIcons()
    {
        if (currentSpell.WantsTarget)
        {
            foreach (PlayerClass player in currentSpell.TargetPlayers)
            {
                foreach (MonsterGroup group in player.Groups)
                {
                    int iconsDrawn = 0;
                    Dictionary<MonsterKind, MonsterStack>.KeyCollection kinds = group.Keys;
                    if (kinds.Count == 0)
                        continue;

                    List<MonsterKind> unitsTargetableInViewport = new List<MonsterKind>();

                    // Determine the icons needed to draw on the map
                    foreach (MonsterKind kind in kinds)
                    {
                        // Empty stacks give no icon and their members need not be checked.
                        if (group[kind].IsEmpty())
                            continue;

                        foreach (Monster monster in group[kind])
                        {
                            if (currentSpell.CanBeTargeted(monster.attackable) &&
                                currentSpell.IsInRangeAndVision(monster.attackable))
                            {
                                unitsTargetableInViewport.Add(kind);
                                // One qualifying monster is enough; breaking here keeps each kind
                                // in the list only once.
                                break;
                            }
                        }
                    }

                    // Draw the icons and give them a callback
                    foreach (MonsterKind unitType in unitsTargetableInViewport)
                    {
                        iconsDrawn++;
                        UnitPrefabConfig prefabConf = PrefabLibrary.GetMonsterPrefabConfig(unitType);
                        MonsterConfig monsterConf = MonstersSetup.GetMonsterConfig(unitType);
                        Vector3 scrPosition = The.camera.WorldToScreenPoint(group.GetPosition().position + monsterConf.UnitConfig.HealthBarOffset);
                        // WorldToScreenPoint has its origin at the bottom left, while IMGUI
                        // measures y from the top, so y is flipped.
                        scrPosition.y = Screen.height - scrPosition.y;

                        Texture2D icon = prefabConf.Icon;
                        // Captured per kind so the click handler casts on this kind's stack and
                        // not on the last one in the loop.
                        MonsterStack capturedStack = group[unitType];
                        // Example with 3 icons 64 pixels wide and scrPosition.x = 500: the left
                        // edges are 500 - 96 = 404, then 468, then 532, and the row sits 40 pixels
                        // above the projected point. Positions are divided by resizeKoef to fit
                        // the GUI matrix, but the icon size is not.
                        if (
                            GUI.Button(
                                new Rect(
                                    (scrPosition.x - unitsTargetableInViewport.Count * icon.width/2.0f +
                                        icon.width*(iconsDrawn - 1))/GuiBase.resizeKoef,
                                    (scrPosition.y - 40 - icon.height/2.0f)/GuiBase.resizeKoef, icon.width, icon.height),
                                icon))
                        {
                            CastCurrentSpellOnStack(capturedStack);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Casts the selected spell on a MonsterStack. This is called from the
    /// DrawUnitGroupIcons function for each of the units in the group
    /// </summary>
    /// <param name="monsterStack"> the target</param>
    private void CastCurrentSpellOnStack(MonsterStack monsterStack)
    {
        // Starts empty; the first qualifying monster becomes the target and later ones replace it
        // only when IsBetterTarget prefers them.
        Attackable target = null;

        // First, choose among the monster types, a suitable candidate. For example,
        // in terms of Teleport, this wouldn't result in a good choice as it would 
        // rank hero as the priority.
        foreach (Monster monster in monsterStack)
        {
            if (currentSpell.CanBeTargeted(monster.attackable) &&
                currentSpell.IsInRangeAndVision(monster.attackable))
            {
                if (target == null || currentSpell.IsBetterTarget(monster.attackable, target))
                {
                    target = monster.attackable;
                }
            }
        }
        
        if (target != null)
        {
            currentSpell.AllowAction(target);
        }
        else
        {
            Warning("Spell Target Not Found");
        }

        // Setting Normal stops OnGUI drawing icons; it happens whether or not a target was found.
        uiStatus = UIStatus.Normal;
    }

    /// <summary>
    /// Returns true when the spell was toggled, cast or targeted, and otherwise returns the queue's
    /// answer. A spell queued here is dequeued by ProcessInput once the hero's container stops
    /// casting, and is fed back into this method.
    /// </summary>
    public bool TryCastSpell(Spell spell)
    {
        // If we're toggling the spell, then cast it and return
        if (spell.IsCasting())
        {
            spell.ToggleCast();
            return true;
        }

        if (spell.CanCast())
        {
            if (TargetAndCast(spell))
            {
                return true;
            }
        }

        // Now that spell is not casting and we didn't manage to cast it, queue it.
        return spell.spellContainer.Enqueue(spell);
    }

    public void CancelSpell(Spell spell)
    {
        spell.spellContainer.Cancel(spell);
    }

    /// <summary>
    /// The text is used as its own channel, and the message is added as a centred sub-message with
    /// a duration of 2.
    /// </summary>
    public void Warning(string channel)
    {
        messages.Add(channel, MessageKind.SubCentred, channel, 2, null);
    }

    /// <summary>
    /// Returns false only when casting cannot proceed now, which makes TryCastSpell queue the
    /// spell. Touch spells start the coroutine unless another one is already waiting for a target.
    /// Targeted spells need the local hero; any other spell is cast with no target.
    /// </summary>
    private bool TargetAndCast(Spell spell)
    {
        // If we dont need a target, or if the spell does not need any input and wants
        // nothing, we just proceed to do the spell.
        if (spell.RequiresTouchInput != TouchInputKind.None)
        {
            // If the UI is not already waiting for a user's target input,
            // initiate a casting.
            if (uiStatus != UIStatus.WaitForSpellTarget)
            {
                StartCoroutine(CastTouchSpell(spell));
                return true;
            }
            else
            {
                // Only one touch-target wait may run at once, because the coroutine uses the
                // shared currentSpell and uiStatus.
                return false;
            }
        }
        if (spell.WantsTarget)
        {
            // Try to find a nearest one to the ferocious hero. Eats CPU some amounts depending on the
            // range of the monsters.
            if (The.Players.Local.Hero != null)
            {
                Attackable target = The.Players.Local.Hero.attackable.ai.SearchTarget(spell);
                if (target != null)
                {
                    // When the target is out of the casting angle, the hero is turned toward it
                    // (unless walking) and the spell is queued on the hero's own container to be
                    // retried.
                    if (spell.IsInAngle(target.transform))
                    {
                        spell.Cast(target, true);
                    }
                    else
                    {
                        if (The.Players.Local.Hero.state != MonsterState.Walk)
                        {
                            The.Players.Local.Hero.StartLookAt(target.transform.position);
                        }
                        The.Players.Local.Hero.SpellContainer.Enqueue(spell);
                    }
                }
                // Returns true even when no target was found, so TryCastSpell does not queue the
                // spell in that case.
                return true;
            }
            return false;
        }
        else
        {
            return spell.Cast(null, true);
        }
    }

    /// <summary>
    /// The coroutine is called when the spell requires either position or a map point 
    /// via a touch input. While it waits for the messag using yield, it also
    /// will read the choice of the player via the inputManager.
    /// </summary>
    /// <param name="spell"> the spell</param>
    private IEnumerator CastTouchSpell(Spell spell)
    {
        // A failing Cast(null) ends the coroutine before uiStatus or currentSpell are changed.
        if (!spell.Cast(null, true))
        {
            UnityEngine.Debug.Log("!spell.Cast(null)");
            yield break;
        }
        uiStatus = UIStatus.WaitForSpellTarget;
        currentSpell = spell;
        currentSpell.Activated();
        currentSpellTarget = null;
        // Runs one pass per frame until the spell's action is allowed, the caster check fails, or
        // a target is chosen.
        while (!currentSpell.ActionIsAllowed && currentSpell.CheckCaster())
        {
            // Holds the touch already claimed for the spell (the last such touch if several are
            // claimed), so only that touch, or any touch when none is claimed, may steer the
            // target.
            InputManager.Touch currentSpellTouchCount = null;
            foreach (InputManager.Touch touch in The.gameLogic.inputManager.Touches)
            {
                if (touch.usage == TouchUsage.Spell)
                    currentSpellTouchCount = touch;
            }

            bool targetChosen = false;
            foreach (InputManager.Touch touch in The.gameLogic.inputManager.Touches)
            {
                // Only active touches inside the spell target area update the target; a touch that
                // no longer yields a valid target loses its claim and returns to Free.
                if (touch.phase == TouchPhase.Began || touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary)
                {
                    if (IsSpellTargetArea(touch.position))
                    {
                        if ((currentSpellTouchCount == touch || currentSpellTouchCount == null) &&
                            ProcessTouchInput(spell, touch.position))
                        {
                            touch.usage = TouchUsage.Spell;
                        }
                        else if (touch.usage == TouchUsage.Spell)
                        {
                            touch.usage = TouchUsage.Free;
                        }
                    }
                }
                // The target is fixed when a touch claimed for the spell reaches the phase the
                // spell's config asks for. This check also covers phases the update block above
                // skips, so a touch claimed earlier still counts when it reaches that phase.
                if (currentSpell.config.RequiredTouchPhase == touch.phase && touch.usage == TouchUsage.Spell)
                {
                    targetChosen = true;
                    break;
                }
            }
            if (targetChosen)
                break;
            yield return null;
        }

        // After the loop the status returns to Normal. If the action is not yet allowed, it is
        // granted with currentSpellTarget, which only Attackable input sets and which is null for
        // position input.
        uiStatus = UIStatus.Normal;
        if (!currentSpell.ActionIsAllowed)
        {
            spell.AllowAction(currentSpellTarget);
        }
    }

    /// <summary>
    /// Written only by the Attackable branch of ProcessTouchInput, and cleared whenever
    /// CastTouchSpell starts.
    /// </summary>
    private Attackable currentSpellTarget;
    /// <summary>
    /// Returns true when this touch position gives the spell a valid target. AbsolutePosition
    /// always accepts. GraphPosition tries the graph positions under the ray within attack range of
    /// the caster and stops at the first one on an edge that allows touch spells and that the spell
    /// accepts. Attackable keeps the best attackable near the ray. Unknown kinds throw.
    /// </summary>
    private bool ProcessTouchInput(Spell spell, Vector2 position)
    {
        switch (spell.RequiresTouchInput)
        {
            case TouchInputKind.None:
                break;

            case TouchInputKind.AbsolutePosition:
                spell.ProcessScreenTouchInput(position);
                return true;
                
            case TouchInputKind.GraphPosition:
                List<KeyValuePair<GraphPosition, float>> intersections = The.AllGraph.GetNearesetPositionToRay(
                    The.camera.ScreenPointToRay(position), spell.caster.Position, spell.config.AttackRange);
                foreach (var o in intersections)
                {
                    if (o.Key.Edge.AllowTouchSpells && spell.ProcessGraphTouchInput(o.Key))
                        return Vector3.Distance(o.Key.GetRealPosition(), spell.caster.Position) <=
                               spell.config.AttackRange + 0.0001f;
                }
                return false;

            case TouchInputKind.Attackable:
                currentSpellTarget = spell.GetBestAttackableNearRay(The.camera.ScreenPointToRay(position));
                return currentSpellTarget != null && spell.IsInRangeAndVision(currentSpellTarget);

            default:
                throw new Exception("Unsupported RequiresTouchInput " + spell.RequiresTouchInput);
        }
        return false;
    }



    /// <summary>
    /// Input is handled in this order: Back by status, pause, building and equipment hotkeys, the
    /// Insert log toggle and cheats, then hero movement or shooting while input is not blocked, and
    /// finally at most one queued spell per frame. Hero input and spell dequeuing happen only when
    /// the local hero exists and its AI is enabled.
    /// </summary>
    private void ProcessInput()
    {
        if (Utils.BackButtonWasPressed())
        {
            switch (uiStatus)
            {
                case UIStatus.BuildingMode:
                    uiStatus = UIStatus.Normal;
                    break;

                case UIStatus.Popup:
                    // No popup is shown so we should not be in the popup state,
                    // so the game should behave as if we are in normal mode.
                    // However, popups are usually opened via BackButtonWasPressed too,
                    // so when we're in that status we're probably showing a popup. So the
                    // Back button should do nothing in that case.
                    break;

                default:
                    // With a dialog open, Back only resets the status; otherwise it opens the
                    // in-game menu unless the game is ending, a win or resurrect window is up, or
                    // a popup is shown.
                    if (!The.gameLogic.dialog.IsAny())
                    {
                        if (!The.gameLogic.GameEnded && !The.gameLogic.PreWinCalled && !The.gameLogic.ResurrectWindowCalled && !IngamePopup.PopupsShown())
                            The.gameLogic.gui.ToggleIngameMenu();
                    }
                    else
                    {
                        uiStatus = UIStatus.Normal;
                    }

                    break;
            }
        }

        if (!The.gameLogic.GameEnded && !The.gameLogic.PreWinCalled && !The.gameLogic.ResurrectWindowCalled && cInput.GetKeyDown("Pause"))
            The.gameLogic.gui.ToggleIngameMenu();

        if (cInput.GetKeyDown("BuildingMode"))
            ToggleBuildingStatus();

        if (cInput.GetKeyDown("EquipmentScreenMode"))
            BottomPanel.GetInstance().ToggleEquipment();
        
        if (Utils.GetKeyDown(KeyCode.Insert))
        {
            GlobalSetup.ShowLog = !GlobalSetup.ShowLog;
            The.gameLogic.gui.logButton.UpdateVisibility();
        }

        The.gameLogic.Cheats();
        The.gameLogic.NetworkCheats();

        if (The.Players.Local.Hero != null && The.Players.Local.Hero.ai != null && The.Players.Local.Hero.ai.enabled)
        {
            if (!InputIsBlocked())
            {
                The.Players.Local.ProcessInput();
                // MoveWithTouch picks a single touch mode: touches either move the hero or make it
                // shoot, never both in the same frame.
                if (GlobalSetup.MoveWithTouch)
                {
                    ProcessHeroMove();
                }
                else
                {
                    ProcessHeroShoot();
                }
            }

            // Dequeues only while the hero's container is not casting, so queued spells are
            // retried one at a time.
            if (!The.Players.Local.Hero.SpellContainer.IsCasting())
            {
                Spell deqSpell = The.Players.Local.Hero.SpellContainer.Dequeue();
                if (deqSpell != null)
                    TryCastSpell(deqSpell);
            }
        }
    }

    /// <summary>
    /// Any status other than BuildingMode, including WaitForSpellTarget, switches to BuildingMode.
    /// </summary>
    internal void ToggleBuildingStatus()
    {
        if (uiStatus == UIStatus.BuildingMode)
            uiStatus = UIStatus.Normal;
        else
            uiStatus = UIStatus.BuildingMode;
    }

    /// <summary>
    /// Called by the uiStatus setter on every real change, so each build button and panel sees the
    /// new status.
    /// </summary>
    internal void NotifyBuildingStatusChange()
    {
        foreach (SmallUpgradeButton smallUpgradeButton in The.gameLogic.gui.smallUpgradeButtons)
        {
            smallUpgradeButton.NotifyBuildingStatusChange(uiStatus);
        }

        foreach (SmallBuildPanel smallBuildPanel in The.gameLogic.gui.smallBuildPanels)
        {
            smallBuildPanel.NotifyBuildingStatusChange(uiStatus);
        }
    }

    /// <summary>
    /// A touch qualifies in three ways: it is a free touch or left click in the move area, off any
    /// GUI element, while the status is Normal, BuildingMode or WaitForSpellTarget; it is already
    /// claimed for this usage; or it is a spell touch within 5% of the left or right edge (below 50
    /// or above 950 on a 1000-pixel-wide screen). Free touches are claimed here, so later frames
    /// accept them through the second rule.
    /// </summary>
    private bool CanUseTouchForMove(InputManager.Touch touch, TouchUsage usage)
    {
        bool allowMove = uiStatus == UIStatus.Normal || uiStatus == UIStatus.BuildingMode || uiStatus == UIStatus.WaitForSpellTarget;

        if ((allowMove && IsHeroMoveArea(touch.position) && !The.ui.IsOnGuiElement(touch.position) &&
             (touch.type == TouchType.Touch || touch.type == TouchType.MouseLeft) && touch.usage == TouchUsage.Free) ||
            touch.usage == usage ||
            (touch.usage == TouchUsage.Spell && (touch.position.x < Screen.width*0.05f || touch.position.x > Screen.width*0.95f)))
        {
            Ray ray = The.camera.ScreenPointToRay(SdUtils.ScreenToCamera(touch.position));
            RaycastHit hit;

            // A touch whose ray first hits an object tagged CustomTouch is handed to that object
            // and never moves the hero or makes it shoot.
            if (Physics.Raycast(ray, out hit) && hit.collider.gameObject.tag == "CustomTouch")
            {
                InputManager.SetTouchUsage(touch, TouchUsage.CustomTouch);
                return false;
            }
            if (touch.usage == TouchUsage.Free)
            {
                InputManager.SetTouchUsage(touch, usage);
            }
            return true;
        }
        return false;
    }
    private void ProcessHeroMove()
    {
        foreach (InputManager.Touch touch in The.gameLogic.inputManager.Touches)
        {
            ProcessHeroMoveTouch(touch);
        }
    }
    private void ProcessHeroMoveTouch(InputManager.Touch touch)
    {
        if (CanUseTouchForMove(touch, TouchUsage.HeroMove))
        {
            Vector3 target = SdUtils.ScreenToGame(touch.position);
            // Within 0.3 on the x axis the hero is not moved, so holding a touch just above the
            // hero leaves it standing.
            if (Mathf.Abs(The.Players.Local.Hero.transform.position.x - target.x) > 0.3)
            {
                The.gameLogic.DisableSkirmishAi();
                The.Players.Local.MoveHeroOneFrame(Graph.GetDirection(The.Players.Local.Hero.transform.position, target));
            }
        }
    }
    /// <summary>
    /// Each qualifying touch calls ShootHero, so two qualifying touches call it twice in one frame.
    /// </summary>
    private void ProcessHeroShoot()
    {
        foreach (InputManager.Touch touch in The.gameLogic.inputManager.Touches)
        {
            if (CanUseTouchForMove(touch, TouchUsage.HeroShoot))
            {
                The.gameLogic.DisableSkirmishAi();
                The.Players.Local.ShootHero();
            }
        }
    }
    /// <summary>
    /// Any physics hit along the GUI camera's ray counts as a GUI element, whatever object or layer
    /// it is on.
    /// </summary>
    public bool IsOnGuiElement(Vector3 position)
    {
        Ray ray = GuiBase.GuiCamera.ScreenPointToRay(position);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit))
        {
            return true;
        }
        return false;
    }

    internal void CameraFollowHero(Monster target, float FlySpeed = 1, float velocityPower = 2)
    {
        if (!IsCameraLocked)
            The.gameLogic.cameraScroller.FollowHero(target, FlySpeed, velocityPower);
    }

    internal void CameraFollow(Transform target, float scrollSpeed = 1, float power = 2)
    {
        if (!IsCameraLocked)
            The.gameLogic.cameraScroller.Follow(target, scrollSpeed, power);
    }

    /// <summary>
    /// Both tests use the same converted point: it must lie outside the minimap area and inside the
    /// main camera's viewport rect.
    /// </summary>
    public static bool IsSpellTargetArea(Vector2 screenPosition)
    {
        return !Minimap.MinimapArea.Contains(Utils.PixelToScreen(screenPosition)) &&
            The.camera.rect.Contains(Utils.PixelToScreen(screenPosition));
    }

    public static bool IsHeroMoveArea(Vector2 screenPosition)
    {
        return IsSpellTargetArea(screenPosition);
    }    
    
    public bool Is2D()
    {
        return The.gameLogic.Dimension == GameDimenstion._2D;
    }

    public bool Is3D()
    {
        return The.gameLogic.Dimension == GameDimenstion._3D;
    }

    /// <summary>
    /// Source shader name to replacement shader name; UpdateQualitySettings resolves these into the
    /// Shader dictionaries below, and lookups are only made by those dictionaries.
    /// </summary>
    private Dictionary<string, string> TransparentMonsterShaderNames = new Dictionary<string, string>
    {
        {"Mobile/Bumped Diffuse", "Monster/Bumped Diffuse"},

        {"Mobile/Bumped Specular", "Monster/Bumped Specular"},

        {"Diffuse", "Monster/Diffuse"},

        {"Mobile/2Sided", "Monster/2Sided"},

        {"Unlit/Texture", "Monster/Diffuse"},

        {"Bumped Diffuse", "Monster/Bumped Diffuse"},

        {"Bumped Specular", "Monster/Bumped Specular"},

        {"Transparent/Diffuse", "Monster/Transparent Diffuse"},
    };

    private Dictionary<string, string> MobileMonsterShaderNames = new Dictionary<string, string>
    {
        {"Mobile/Bumped Diffuse", "Unlit/Texture"},

        {"Mobile/Diffuse", "Unlit/Texture"},

        {"Diffuse", "Unlit/Texture"},

        {"Bumped Diffuse", "Unlit/Texture"},

        {"Bumped Specular", "Unlit/Texture"},
    };

    private Dictionary<string, string> PlatformMonsterShaderNames = new Dictionary<string, string>
    {
        {"Self-Illumin/Bumped Specular", "Mobile/Bumped Specular"},
        
        {"Bumped Specular", "Mobile/Bumped Specular"},

        {"Diffuse", "Mobile/Diffuse"},

        {"Bumped Diffuse", "Mobile/Bumped Diffuse"},
    };

    private Dictionary<string, string> MobileTileShaderNames = new Dictionary<string, string>
    {
        {"Transparent/Diffuse", "Unlit/Transparent"},

        {"Diffuse", "Unlit/Texture"},
    };

    /// <summary>
    /// Filled by UpdateQualitySettings. The Inversed maps point replacements back to sources;
    /// several sources can share one replacement, so each inverse keeps only the last pair written.
    /// </summary>
    internal Dictionary<Shader, Shader> TransparentMonsterShaders = new Dictionary<Shader, Shader>();
    internal Dictionary<Shader, Shader> TransparentMonsterShadersInversed = new Dictionary<Shader, Shader>();
    internal Dictionary<Shader, Shader> MobileMonsterShaders = new Dictionary<Shader, Shader>();
    internal Dictionary<Shader, Shader> PlatformMonsterShaders = new Dictionary<Shader, Shader>();
    internal Dictionary<Shader, Shader> MobileMonsterShadersInversed = new Dictionary<Shader, Shader>();
    internal Dictionary<Shader, Shader> MobileTileShaders = new Dictionary<Shader, Shader>();

    private Shader UnlitTextureShader;

    /// <summary>
    /// Logs an error and returns null for a missing shader; every caller skips a pair when either
    /// side is null.
    /// </summary>
    private Shader FindShader(string name)
    {
        Shader shader = Shader.Find(name);
        if (shader == null)
            Debug.LogError(string.Format("Cannot find shader {0}", name));
        return shader;
    }

    /// <summary>
    /// Rebuilds every shader map from the name tables and then optimizes each tagged tile. The
    /// monster maps are always filled. Tile pairs go into MobileTileShaders only when mobile
    /// shaders are in use; otherwise each pair is written in reverse into MobileMonsterShaders, so
    /// "Unlit/Texture" maps back to "Diffuse". One shared processed set stops a GameObject from
    /// being optimized twice across the four tag passes.
    /// </summary>
    public void UpdateQualitySettings()
    {
        TransparentMonsterShaders.Clear();
        TransparentMonsterShadersInversed.Clear();
        MobileMonsterShaders.Clear();
        PlatformMonsterShaders.Clear();
        MobileMonsterShadersInversed.Clear();
        foreach (var source_dest in TransparentMonsterShaderNames)
        {
            var src = FindShader(source_dest.Key);
            var dest = FindShader(source_dest.Value);
            if (src != null && dest != null)
            {
                TransparentMonsterShaders.Add(src, dest);
                // The indexer is used rather than Add because two sources can share a destination,
                // such as both bumped-diffuse names mapping to "Monster/Bumped Diffuse".
                TransparentMonsterShadersInversed[dest] = src;
            }
        }
        foreach (var source_dest in MobileMonsterShaderNames)
        {
            var src = FindShader(source_dest.Key);
            var dest = FindShader(source_dest.Value);
            if (src != null && dest != null)
            {
                MobileMonsterShaders.Add(src, dest);
                MobileMonsterShadersInversed[dest] = src;
            }
        }
        foreach (var source_dest in PlatformMonsterShaderNames)
        {
            var src = FindShader(source_dest.Key);
            var dest = FindShader(source_dest.Value);
            if (src != null && dest != null)
            {
                PlatformMonsterShaders.Add(src, dest);
            }
        }
        UnlitTextureShader = FindShader("Unlit/Texture");

        MobileTileShaders.Clear();
        foreach (var source_dest in MobileTileShaderNames)
        {
            var src = FindShader(source_dest.Key);
            var dest = FindShader(source_dest.Value);
            if (src != null && dest != null)
            {
                 if (UseMobileShader)
                 {
                     MobileTileShaders.Add(src, dest);
                 }
                 else
                 {
                     MobileMonsterShaders[dest] = src;
                 }
            }
        }
        var processed = new HashSet<GameObject>();
        foreach (GameObject tile in GameObject.FindGameObjectsWithTag("Tile"))
        {
            OptimizeRenderers(tile, processed);
        }

        foreach (GameObject tile in GameObject.FindGameObjectsWithTag("TileCanHide"))
        {
            OptimizeRenderers(tile, processed);
        }

        foreach (GameObject tile in GameObject.FindGameObjectsWithTag("TileCanBeOpaque"))
        {
            OptimizeRenderers(tile, processed);
        }

        foreach (GameObject tile in GameObject.FindGameObjectsWithTag("TileForceTransparent"))
        {
            OptimizeRenderers(tile, processed);
        }

        // With no pixel lights allowed, the night lighting is removed.
        if (QualitySettings.pixelLightCount == 0)
            The.gameLogic.RemoveNight();
    }
    /// <summary>
    /// Changes materials by tag and quality. TileCanHide renderers are disabled at Medium or below;
    /// TileCanBeOpaque ones get the unlit texture shader at Medium or below; both try the mobile
    /// shader at High. TileForceTransparent only changes at Medium or below, and any other tag
    /// always tries the mobile shader. Writing sharedMaterial.shader changes the shared material,
    /// so every renderer using that material is affected.
    /// </summary>
    private void OptimizeRenderers(GameObject tile, HashSet<GameObject> processed)
    {
        if (processed.Contains(tile))
            return;

        processed.Add(tile);
        foreach (Renderer r in tile.GetComponentsInChildren<Renderer>())
        {
            if (r.sharedMaterial != null)
            {
                switch (r.tag)
                {
                    case "TileCanHide":
                        if (QualityDetection.IsAtmost(Quality.Medium))
                        {
                            r.enabled = false;
                        }
                        else if (QualityDetection.IsAtmost(Quality.High))
                        {
                            SetMobileShader(r);
                        }
                        break;

                    case "TileCanBeOpaque":
                        if (QualityDetection.IsAtmost(Quality.Medium))
                        {
                            r.sharedMaterial.shader = UnlitTextureShader;
                        }
                        else if (QualityDetection.IsAtmost(Quality.High))
                        {
                            SetMobileShader(r);
                        }
                        break;

                    case "TileForceTransparent":
                        if (QualityDetection.IsAtmost(Quality.Medium))
                        {
                            // Logs when a renderer tagged to stay transparent already has the
                            // opaque unlit shader; the mobile swap is still attempted.
                            if (r.sharedMaterial.shader == UnlitTextureShader)
                            {
                                Debug.LogError(r + " masked as TileForceTransparent, but it is " + r.sharedMaterial.shader);
                            }
                            SetMobileShader(r);
                        }
                        break;

                    default:
                        SetMobileShader(r);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Leaves the shader unchanged unless MobileTileShaders has an entry for it, and that map is
    /// filled only when UseMobileShader is true.
    /// </summary>
    private void SetMobileShader(Renderer r)
    {
        Shader mobileShader;
        if (MobileTileShaders.TryGetValue(r.sharedMaterial.shader, out mobileShader))
        {
            r.sharedMaterial.shader = mobileShader;
        }
    }

    /// <summary>
    /// True whenever the quality level is below High.
    /// </summary>
    public static bool UseMobileShader
    {
        get
        {
            return !AllowTransaparency;
        }
    }
    public static bool AllowTransaparency
    {
        get
        {
            return QualityDetection.IsAtleast(Quality.High);
        }
    }

    /// <summary>
    /// Re-chooses the quality level and screen metrics after a resize; it does not rebuild the
    /// shader maps.
    /// </summary>
    public void OnResizeScreen()
    {
        QualityDetection.AutoChooseQualityLevel();
        RecalculateDpi();
    }

    /// <summary>
    /// Locks nest: the first call locks and each call raises the depth; a depth above 1 is logged
    /// as an error but still counted.
    /// </summary>
    public void LockCamera()
    {        
        if (cameraLockDepth == 0)
            IsCameraLocked = true;

        ++cameraLockDepth;
        if (cameraLockDepth > 1)
            Debug.LogError("Too many LockCamera");
    }

    public void UnlockCamera()
    {
        // Unlocks when the depth returns to 0. Extra calls leave the depth below zero, so a later
        // LockCamera only brings it back to 0 and does not lock.
        --cameraLockDepth;
        if (cameraLockDepth == 0)
            IsCameraLocked = false;

        if (cameraLockDepth < 0)
            Debug.LogError("Too many UnlockCamera");
    }

    /// <summary>
    /// Only runs at High quality or above, and needs the local hero. The number floats 0.5 above
    /// the hero's health bar; a live number collects the damage and follows the hero, while a
    /// missing or expired one is replaced with a newly spawned one.
    /// </summary>
    public void AccumulateExperienceText(float totalDamage)
    {
        if (QualityDetection.IsAtleast(Quality.High))
        {
            Vector3 offset = new Vector3(0, 0.5f);
            Vector3 pos = The.Players.Local.Hero.transform.position + The.Players.Local.Hero.config.UnitLevelConfig.HealthBarOffset + offset;
            if (experienceText == null || experienceText.IsExpired())
            {
                TextAnimation text = GuiBase.SpawnExpText(pos);
                if (text != null)
                {
                    experienceText = text.GetComponent<AccumulatedNumber>();
                    experienceText.Add(totalDamage);
                }
            }
            else
            {
                experienceText.Add(totalDamage);
                experienceText.UpdatePosition(pos);
            }
        }
    }

    /// <summary>
    /// Cinematic calls nest through cinematicDepth. Only the first start adds cinematic lines,
    /// hides the game GUI and stops the hero, and only the end that brings the depth back to 0
    /// reverses this. Each transition reapplies the current camera scale, which redoes the render
    /// texture setup when one exists, so its cinematic check on the FX camera runs again.
    /// </summary>
    public void SetCinematicMode(bool start, bool instant = false, Action customSkip = null)
    {
        CustomSkipCinematic = customSkip;
        if (start && cinematicDepth == 0)
        {
            The.ui.CinematicMode = true;
            The.gameLogic.gui.cinematic.AddCinematicLines(instant);
            The.gameLogic.gui.HideGameGUI();
            The.ui.SetCameraScale(The.ui.CameraScale);

            if (The.Players.Local.Hero != null)
                The.Players.Local.Hero.StopMove();
        }

        if (start)
            cinematicDepth++;
        else
            cinematicDepth--;

        if (!start && cinematicDepth == 0)
        {
            The.ui.CinematicMode = false;
            The.gameLogic.gui.cinematic.RemoveCinematicLines();
            The.gameLogic.gui.ShowGameGUI();
            The.ui.SetCameraScale(The.ui.CameraScale);
        }
    }

    /// <summary>
    /// Only flips CinematicMode; it changes neither cinematicDepth nor the GUI.
    /// </summary>
    public bool AllowHeroMove
    {
        get { return !The.ui.CinematicMode; }
        set { The.ui.CinematicMode = !value; }
    }

    /// <summary>
    /// Message lists are cleared before the console redraw and input handling refill them for this
    /// frame.
    /// </summary>
    public void ManualUpdate()
    {
        messages.Clear();
        consoleMessages.Clear();

        DrawConsole();
        ProcessInput();
    }

    private RealTimer UpdateConsole = new RealTimer();
    /// <summary>
    /// Refreshes at most every 0.25 seconds of real time and only while the console is needed. It
    /// writes an FPS and quality line, adds a time-scale line when the scale differs from 1 by more
    /// than 0.0001, and sends the text to both the console messages and the log label.
    /// </summary>
    private void DrawConsole()
    {
        if (UpdateConsole.IsEnded() && GameLogic.NeedConsole)
        {
            UpdateConsole = new RealTimer(0.25f);
            consoleBuilder.Length = 0;
            Utils.AppendFormatLine(consoleBuilder, "FPS {0} {1}",
                The.gameLogic.fps.stringFPS, QualityDetection.GetLevel());
            if (Math.Abs(Time.timeScale - 1) > 0.0001f)
            {
                Utils.AppendFormatLine(consoleBuilder, "Time Scale {0}", Time.timeScale);
            }
            consoleMessages.DrawCosole(consoleBuilder);
            The.gameLogic.gui.SetLogText(consoleBuilder.ToString());
        }
    }

    /// <summary>
    /// With no channel given, the message text becomes its own channel. The console entry lasts 30
    /// and is skipped until the UI and its messages exist, while Debug.Log still runs when debug is
    /// true.
    /// </summary>
    internal static void Log(string message, string channel = "", bool debug = true)
    {
        if (The.ui != null && The.ui.messages != null)
            The.ui.consoleMessages.Add(message, MessageKind.Tool, channel != string.Empty ? channel : message, 30f, null);

        if (debug)
            UnityEngine.Debug.Log(message);
    }

    /// <summary>
    /// Unlike Log it has no null checks, so it needs The.ui and its console messages to exist.
    /// </summary>
    internal static void LogTool(string message)
    {
        The.ui.consoleMessages.Add(message, MessageKind.Tool, string.Empty, 0, null);
    }

    private int cameraLockDepth;
    private int cinematicDepth;

    /// <summary>
    /// The message is a localization key, formatted with args after translation; a null or empty
    /// key clears the goal instead.
    /// </summary>
    public void SetInstantGoal(string message, params object[] args)
    {
        if (string.IsNullOrEmpty(message))
            ClearGoal();
        else
            BottomPanel.GetInstance().SetGoal(string.Format(Localization.Get(message), args), true);
    }

    public void ClearGoal()
    {
        BottomPanel.GetInstance().ClearGoal();
    }

    public void SetGoal(string message, params object[] args)
    {
        if (string.IsNullOrEmpty(message))
            ClearGoal();
        else
            BottomPanel.GetInstance().SetGoal(string.Format(Localization.Get(message), args));
    }

    public void SetGoalUntranslated(string message, bool instant = false)
    {
        BottomPanel.GetInstance().SetGoal(message, instant);
    }

    public void SetGoalTemp(string tmpMessage, bool bounce = true)
    {
        BottomPanel.GetInstance().SetGoalTemp(tmpMessage, bounce);
    }

    public void SetCameraScale(float scale)
    {
        // Returns early on an unchanged scale with no render texture, where there is nothing to
        // re-apply. Otherwise the old render texture and its UI quad are released before new ones
        // are made.
        if (CameraScale == scale && RenderTexture == null)
        {
            return;
        }
        // Example: at scale 2 on a 1920x1080 screen the render texture is 960x540 with a 24-bit
        // depth buffer, and it is stretched to full screen by a UITexture under the GUI camera.
        CameraScale = scale;

        if (RenderTexture != null)
        {
            RenderTexture.Release();
            RenderTexture = null;
        }
        if (halfCameraTexture != null)
        {
            NGUITools.Destroy(halfCameraTexture.gameObject);
            halfCameraTexture = null;
        }

        if (scale > 1)
        {
            RenderTexture = new RenderTexture((int)(Screen.width / scale), (int)(Screen.height / scale), 24);
            RenderTexture.name = "RenderTexture";
            The.camera.targetTexture = RenderTexture;
            if (cameraFX != null)
            {
                cameraFX.targetTexture = RenderTexture;
            }
            halfCameraTexture = NGUITools.AddChild<UITexture>(GuiBase.GuiCamera.gameObject);
            halfCameraTexture.mainTexture = RenderTexture;
            halfCameraTexture.transform.localPosition = new Vector2(0, 0);
            halfCameraTexture.transform.localScale = new Vector2(Screen.width, Screen.height);
            // While cinematic lines are enabled, the FX camera draws straight to the screen
            // instead of into the scaled texture.
            if (cameraFX != null && The.gameLogic.gui.cinematic.cinematicEnabled)
            {
                cameraFX.targetTexture = null;
            }
        }
        else
        {
            The.camera.targetTexture = null;
            if (cameraFX != null)
            {
                cameraFX.targetTexture = null;
            }
        }
    }

    public static bool IsMinimapArea(Vector2 screenPosition)
    {
        return Minimap.MinimapArea.Contains(Utils.PixelToScreen(screenPosition));
    }

    /// <summary>
    /// While the tutorial blocks input and something is animated, every GUI object except the
    /// animated one counts as blocked.
    /// </summary>
    public bool GuiElementIsBlocked(GameObject go)
    {
        return The.gameLogic.gui.inputBlockedByTutorial && The.gameLogic.gui.IsSomethingAnimated() && (go != The.gameLogic.gui.GetCurrentAnimatedObject());
    }

    /// <summary>
    /// Hero input is blocked during cinematics, and while the tutorial blocks input and something
    /// is animated.
    /// </summary>
    public static bool InputIsBlocked()
    {
        return The.ui.CinematicMode || (The.gameLogic.gui.inputBlockedByTutorial && The.gameLogic.gui.IsSomethingAnimated());
    }

    /// <summary>
    /// Maps world x from LeftLimit to LeftLimit + SceneWidth onto the minimap span, 120 pixels in
    /// from each GUI edge, and then makes it relative to the screen centre. Example: 1280 wide,
    /// resizeKoef 1, half width 640: the left limit gives 120 - 640 = -520 and the right end gives
    /// 1160 - 640 = 520. Lerp clamps, so positions outside the scene stay at the ends.
    /// </summary>
    public int MinimapCameraWorldToScreenPoint(float x)
    {
        return (int) (Mathf.Lerp(120, GuiBase.screenWidth / GuiBase.resizeKoef - 120, (x - The.gameLogic.cameraScroller.LeftLimit) / The.gameLogic.cameraScroller.SceneWidth) - GuiBase.ScreenWidthDiv2 / GuiBase.resizeKoef);
    }
}
