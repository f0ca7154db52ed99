/*
 * Builds and runs the in-game bottom HUD. It creates the ability buttons for spells and monsters,
 * shows permanent and temporary goal text, wires the sound, fullscreen, config, build and
 * equipment buttons, and scales the UI anchors and the main camera viewport. Awake registers the
 * static instance. ManualStart must then run once, after the local player and its race are known,
 * to create and register every ability button. Afterwards ManualUpdate forwards input to those
 * buttons, and the ISpellContainerListener callbacks route spell changes to them. ResizeScreen
 * ties the panel scale to the camera rect, and OnEnable, OnDisable and ToggleVisibility decide
 * whether the panel takes screen height.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class BottomPanel : MonoBehaviour, ISpellContainerListener
{
    /// <summary>
    /// ResizeScreen divides the screen width by this to get one scale limit: a 2048-pixel screen
    /// with resizeKoef 1 gives a width scale of 2.
    /// </summary>
    private const int MinimumWidth = 1024;
    /// <summary>
    /// ResizeScreen multiplies the height scale by this factor.
    /// </summary>
    private const float DesiredHeightPercent = 0.33f;
    private const bool ScalePanel = true;

    internal const int SpellButtonWidth = 88; // button and state
    internal const int SpellButtonHeight = 91; // button and state

    internal const int SpellButtonOffsetX = 30;
    internal const int SpellButtonOffsetY = 25;

    internal const int SpellButtonCameraClipOffset = 20;

    public UIAnchor topLeftAnchor;
    public UIAnchor topRightAnchor;
    public UIAnchor bottomAnchor;
    public UIAnchor bottomLeftAnchor;
    public UIAnchor bottomRightAnchor;

    // To attach script
    bool dummy;

    // Resources panel - attached resource values to labels
	public Transform headerPanelLeft;
	public Transform headerPanelResourcesLeft;
	public Transform headerPanelRight;
	public Transform headerPanelResourcesRight;

    public AbilityButtonXml AbilityButtonPrefab;
	public SmallUpgradeButton tierButton;

    public EquipmentScreenSmall equipmentScreenPrefab;
    internal EquipmentScreenSmall equipmentScreen;

    public ExpProgressListener ExpBar;

    // Baker component
	public Baker Baker;

    /// <summary>
    /// Filled in creation order: regular spells, extra left spells, monsters, extra right spells.
    /// ActivateSpellButton(int) indexes this order.
    /// </summary>
    internal List<AbilityButtonXml> abilityButtons = new List<AbilityButtonXml>();

	public Transform bottomButtonPanel;
	public Transform bottomButtonPanelLeft;
	public Transform bottomButtonPanelRight;

	public Transform goalPanel;
	public XmlLabel goalPanelLabelXml;
	public UILabel goalPanelLabel;

    /// <summary>
    /// OnEnable and OnDisable set this. When it is false, BottomPanelHeight is 0 and ResizeScreen
    /// gives the panel no camera space.
    /// </summary>
    internal bool panelShown = true;

    public Transform GuiBottomBackground;
    public Transform GuiBottomSprite;

    public ResourcesListenerXml ResourceListenerGold;

    /// <summary>
    /// Empty means no temporary goal is showing. Otherwise it holds the goal text that was visible
    /// before the first temporary message.
    /// </summary>
    internal string backupGoalText = string.Empty;

	public UIButton repairButton;
    public UIButton equipButton;

	public UIButton buttonBuild;
    public ShortCutObject BuildShortCutPanel;

	public UIButton ConfigButton;

	public UIButton MaximizeMinimizeButton;
	public UIButton SoundOnOffButton;

    private static BottomPanel instance;

	internal float bottomPanelScale = 1f;

	internal float topPanelScale = 1f;

	/// <summary>
	/// Starts true so that the HideRepairButton call in ManualStart really deactivates the button.
	/// </summary>
	private bool repairButtonShown = true;

	private float BottomPanelHeight
	{
		get
		{
			return (!panelShown) ? 0f : 223f;
		}
	}

    internal int SpellButtonCameraOverflow
    {
        get
        {
            return 26;
        }
    }

    public static void SetInstance(BottomPanel newInstance)
    {
        instance = newInstance;
    }

    public static BottomPanel GetInstance()
    {
        return instance;
    }

    /// <summary>
    /// The instance is cleared only if it still points here, so a newer panel's registration
    /// survives this one's destruction.
    /// </summary>
    void OnDestroy()
    {
        if(GetInstance() == this)
        {
            SetInstance(null);
        }
    }

    void Awake()
    {
        SetInstance(this);
    }

    internal void ManualStart()
    {
        transform.localPosition = new Vector3(0f, 0f, 30f);

        ClearGoal();

        // Each table is keyed by the local player's race, and each entry's Value lists the kinds
        // in one tier.
        var tiers = TiersSetup.Spells[The.Players.Local.Race];
        var tiersAdditionalLeft = TiersSetup.AdditionalSpellsLeft[The.Players.Local.Race];
        var tiersAdditionalRight = TiersSetup.AdditionalSpellsRight[The.Players.Local.Race];
        var monsterTiers = TiersSetup.Monsters[The.Players.Local.Race];

        // bIdx is not reset per tier, so bIdx % 2 alternates the column across the whole sequence.
        // With two spells per tier this equals the slot in the tier (bIdx 2 and 3 give tier 1,
        // columns 0 and 1). A tier with one spell shifts the parity of all later tiers.
        int tierIdx = 0;
        int bIdx = 0;
        foreach(var tier in tiers)
        {
            foreach(var spell in tier.Value)
            {
                AddButtonBySpellKind(tierIdx, bIdx % 2, spell, AbilityButtonPrefab);
                ++bIdx;
            }
            ++tierIdx;
        }
            
        // Extra left spells take their row from tier.Key - 1 and continue bIdx parity from the
        // regular spells. aIdx is a separate index counter for these special buttons and continues
        // into the extra right spells.
        int aIdx = 0;
        foreach(var tier in tiersAdditionalLeft)
        {
            foreach(var spell in tier.Value)
            {
                var prefab = AbilityButtonPrefab;
                var button = AddButtonToLeftPanel(tier.Key - 1, bIdx % 2, prefab);
                button.spellKind = spell;
                button.buttonType = AbilityButtonXml.ButtonType.Special;
                // This replaces the tierNumber * 2 + column index that AddButtonToLeftPanel
                // already set.
                button.SetAbilityIndex(aIdx);
                ++bIdx;
                ++aIdx;
            }
        }

        // Monster buttons restart both counters because they fill the right panel from its first
        // row.
        tierIdx = 0;
        bIdx = 0;
        foreach(var tier in monsterTiers)
        {
            foreach(var monster in tier.Value)
            {
                AddButtonByMonsterKind(tierIdx, bIdx % 2, monster, AbilityButtonPrefab);
                ++bIdx;
            }
            ++tierIdx;
        }

        foreach(var tier in tiersAdditionalRight)
        {
            foreach(var spell in tier.Value)
            {
                var prefab = AbilityButtonPrefab;
                var button = AddButtonToRightPanel(tier.Key - 1, bIdx % 2, prefab);
                button.spellKind = spell;
                button.buttonType = AbilityButtonXml.ButtonType.Special;
                button.SetAbilityIndex(aIdx);
                ++bIdx;
                ++aIdx;
            }
            ++tierIdx;
        }

        // Refreshes every button once all of them exist.
        NotifyResearchedTier();

        // The listener is attached before UpdateExpirience so that the current experience reaches
        // the bar at once.
        The.Players.Local.sessionPlayer.expListener = ExpBar;
        The.Players.Local.sessionPlayer.UpdateExpirience();

        // With upgrade buttons shown, the right resource header moves down to y = -167, and the
        // gold display is hidden outside campaigns.
        if(The.gameLogic.gui.ShowBuildingsUpgradesButtons)
        {
		    headerPanelResourcesRight.localPosition = new Vector3(0f, -167f, 0f);

            if(Session.GameType != GameType.Campaign)
            {
                NGUITools.SetActive(ResourceListenerGold.gameObject, false);
            }
        }

		// These must be assigned before SyncFullScreen, which reads fullscreenButton.
		The.gameLogic.gui.fullscreenButton = MaximizeMinimizeButton.transform;
        The.gameLogic.gui.buttonBuild = buttonBuild.gameObject;

		UIEventListener.Get(MaximizeMinimizeButton.gameObject).onClick = delegate
		{
			Utils.ToggleFullscreen();
		};

		// The sprite is resynced after each toggle and once now for the starting state.
		UIEventListener.Get(SoundOnOffButton.gameObject).onClick = delegate
		{
			UIUtils.ToggleSound();
            SyncSound();
		};
        SyncSound();

        NGUITools.SetActive(The.gameLogic.gui.fullscreenButton.gameObject, GlobalSetup.allowFullScreen);
        SyncFullScreen();

		UIEventListener.Get(ConfigButton.gameObject).onClick = delegate
		{
			The.gameLogic.gui.ToggleIngameMenu();
		};

		UIEventListener.Get(buttonBuild.gameObject).onClick = delegate
		{
			The.ui.ToggleBuildingStatus();
		};

        // The equip and repair buttons both open the same equipment toggle.
        UIEventListener.Get(equipButton.gameObject).onClick = delegate
        {
            ToggleEquipment();
        };
        UIEventListener.Get(repairButton.gameObject).onClick = delegate
        {
            ToggleEquipment();
        };

        // The equipment screen exists only in campaigns. Elsewhere it stays null, and
        // ToggleEquipment and ShowEquipmentScreen do nothing.
        if(Session.GameType == GameType.Campaign)
        {
            equipmentScreen = NGUITools
                .AddChild(GuiBase.PanelCenter, equipmentScreenPrefab.gameObject)
                .GetComponent<EquipmentScreenSmall>();

            equipmentScreen.persistent = true;

            NGUITools.SetActive(equipmentScreen.gameObject, false);
            equipmentScreen.HideEquipment();
        }

        // Hidden at start; ShowRepairButton brings it back with a pop animation.
        HideRepairButton();

        SetShortcutLabel();
    }

    void SetShortcutLabel()
    {
        var key = "BuildingMode";
        if(BuildShortCutPanel != null)
        {
            BuildShortCutPanel.SetKey(key);
            BuildShortCutPanel.Sync(true);
        }
    }

    public void ToggleEquipment()
    {
        if(equipmentScreen != null)
        {
            equipmentScreen.ToggleEquipment();
        }
    }

    public void ShowEquipmentScreen(Artifact artifact)
    {
        if(equipmentScreen != null)
        {
            equipmentScreen.ShowEquipment(artifact);
        }
    }

    /// <summary>
    /// The icon shows "sound-off" while sound is muted and "sound-on" otherwise.
    /// </summary>
    void SyncSound()
    {
        if(SoundOnOffButton != null)
        {
            if(!UIUtils.IsSoundMuted())
            {
                SdUtils.SetSpriteName(SoundOnOffButton.tweenTarget, "sound-on");
            }
            else
            {
                SdUtils.SetSpriteName(SoundOnOffButton.tweenTarget, "sound-off");
            }
        }
    }

    public void Bake()
    {
        if(this.Baker != null)
        {
            this.Baker.Bake();
        }
    }

    /// <summary>
    /// The "BackgroundMinMax" child shows "minimize" while the game is fullscreen and "maximize" in
    /// a window.
    /// </summary>
    internal void SyncFullScreen()
	{
		if (The.gameLogic != null && The.gameLogic.gui.fullscreenButton != null)
		{
			var maxminButton = The.gameLogic.gui.fullscreenButton.FindChild("BackgroundMinMax");
			
			if(Utils.IsFullscreen())
			{
                SdUtils.SetSpriteName(maxminButton, "minimize");
			}
			else
			{
				SdUtils.SetSpriteName(maxminButton, "maximize");
			}
		}
	}

    internal void NotifyResearchedTier()
    {
        UpdateSpellButtons();
    }

    public void UpdateSpellButtons()
    {
        foreach(var button in abilityButtons)
        {
            button.UpdateButton();
        }
    }

    public void ProcessSpellButtonsInput()
    {
        foreach (var button in abilityButtons)
        {
            button.ProcessInput();
        }
    }

    /// <summary>
    /// Monster buttons go to the right panel with ability index tier * 2 + slot, so tier 2, slot 1
    /// gives 5.
    /// </summary>
    void AddButtonByMonsterKind(int tierNumber, int monsterInTier, MonsterKind monsterKind, AbilityButtonXml spellButtonStaticPrefab)
    {
        var button = AddButtonToRightPanel(tierNumber, monsterInTier, spellButtonStaticPrefab);
        button.monsterKind = monsterKind;
        button.buttonType = AbilityButtonXml.ButtonType.Monster;
        button.SetAbilityIndex(tierNumber * 2 + monsterInTier);
    }

    /// <summary>
    /// Instantiates the prefab under the right panel, starts it, registers it in abilityButtons and
    /// positions it with the right-side flag.
    /// </summary>
    AbilityButtonXml AddButtonToRightPanel(int tierNumber, int monsterInTier, AbilityButtonXml spellButtonStaticPrefab)
    {
        var abilityButton = NGUITools.AddChild(bottomButtonPanelRight.gameObject, spellButtonStaticPrefab.gameObject).GetComponent<AbilityButtonXml>();
        abilityButton.ManualStart();
        AddAbilityButton(abilityButton);
        abilityButton.SetAbilityButtonPosition(tierNumber, monsterInTier, true);
        return abilityButton;
    }

    void AddButtonBySpellKind(int tierNumber, int spellNumber, SpellKind spellKind, AbilityButtonXml spellButtonStaticPrefab)
    {
        var button = AddButtonToLeftPanel(tierNumber, spellNumber, spellButtonStaticPrefab);
        button.spellKind = spellKind;
        button.buttonType = AbilityButtonXml.ButtonType.Spell;
        button.SetAbilityIndex(tierNumber * 2 + spellNumber);
    }

    /// <summary>
    /// Unlike the right-panel path, this sets the ability index before the button's ManualStart
    /// runs.
    /// </summary>
    AbilityButtonXml AddButtonToLeftPanel(int tierNumber, int spellNumber, AbilityButtonXml spellButtonStaticPrefab)
    {
        var abilityButton = NGUITools.AddChild(bottomButtonPanelLeft.gameObject, spellButtonStaticPrefab.gameObject).GetComponent<AbilityButtonXml>();
        abilityButton.SetAbilityIndex(tierNumber * 2 + spellNumber);
        abilityButton.ManualStart();
        AddAbilityButton(abilityButton);
        abilityButton.SetAbilityButtonPosition(tierNumber, spellNumber, false);
        return abilityButton;
    }

    /// <summary>
    /// When a TypewriterEffect is attached, its GetText result is returned instead of the label's
    /// text. With no label the result is empty.
    /// </summary>
    string GetCurrentGoalText()
    {
        if(goalPanelLabel != null)
        {
            if(goalPanelLabel.gameObject.GetComponent<TypewriterEffect>() != null)
            {
                return goalPanelLabel.gameObject.GetComponent<TypewriterEffect>().GetText();
            }
            else
            {
                return goalPanelLabel.text;
            }
        }
        else
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// A non-empty message that differs from the current text is shown. The current text is backed
    /// up only if no backup exists, so chained temporary messages still restore the original goal.
    /// An optional bounce scales the label from 1.1 to 1 over one second. An empty message restores
    /// the backup, which may itself be empty, and clears it.
    /// </summary>
    public void SetGoalTemp(string tmpMessage, bool bounce = true)
    {
        string cur = GetCurrentGoalText();

        if(tmpMessage != string.Empty)
        {
            if(tmpMessage != cur)
            {
                if(backupGoalText == string.Empty)
                {
                    backupGoalText = cur;
                }

                The.ui.SetGoalUntranslated(tmpMessage, true);
                if(goalPanelLabel != null)
                {
                    if(bounce)
                    {
                        var ts = TweenScale.Begin(goalPanelLabel.gameObject, 1f, Vector3.one);
                        ts.from = new Vector3(1.1f, 1.1f, 1f);
                        ts.method = UITweener.Method.BounceIn;
                    }
                    else
                    {
                        goalPanelLabel.transform.localScale = Vector3.one;
                    }
                }
            }

            // Unity's string form of StopCoroutine stops only coroutines started by name, so the
            // 5-second timer restarts from the latest message, even a repeated one.
            StopCoroutine("RemoveGoalTemp");
            StartCoroutine("RemoveGoalTemp");
        }
        else
        {
            The.ui.SetGoalUntranslated(backupGoalText, false);
            backupGoalText = string.Empty;
        }
    }

    /// <summary>
    /// Restores the backed-up goal five seconds after the last temporary message.
    /// </summary>
    IEnumerator RemoveGoalTemp()
    {
        yield return new WaitForSeconds(5);

        SetGoalTemp(string.Empty, true);
    }

    /// <summary>
    /// Returns at once if there is no label. dropTmpGoal cancels a pending restore and forgets the
    /// backup, so the new goal is not overwritten five seconds later.
    /// </summary>
    public void SetGoal(string message, bool instant = false, bool dropTmpGoal = false)
    {
        if(goalPanelLabel == null) return;

        if(dropTmpGoal)
        {
            StopCoroutine("RemoveGoalTemp");
            backupGoalText = string.Empty;
        }

        if(!string.IsNullOrEmpty(message))
        {
            // Unless instant, the label is hidden while its text and effects are swapped, and it
            // is re-enabled below.
            if(!instant)
            {
                goalPanelLabel.enabled = false;
            }

            NGUITools.SetActive(goalPanel.gameObject, true);

            // A stale typewriter is removed when the text changes. A new one is added only for a
            // changed, non-instant message, so an unchanged message is not retyped.
            if(goalPanelLabel.text != message && goalPanelLabel.gameObject.GetComponent<TypewriterEffect>() != null)
            {
                GameObject.Destroy(goalPanelLabel.gameObject.GetComponent<TypewriterEffect>());
            }
            if(!instant && goalPanelLabel.text != message)
            {
                goalPanelLabel.gameObject.AddComponent<TypewriterEffect>();
            }
            goalPanelLabel.text = message;
            goalPanelLabel.enabled = true;

            var goalLabel = goalPanel.FindChild("BackgroundGoalNgui");
            var goalBackground = goalLabel.GetComponent<UISprite>();
            var goalBackgroundXml = goalLabel.GetComponent<XmlSprite>();

            var goalTop = goalPanel.FindChild("Top");

            var timeScale = 0.3f;

            // The background is sized from the label: a 400 x 40 label gives a 650 x 98
            // background, and "Top" moves to y = 98.
            var newHeight = goalPanelLabel.localSize.y + 58f;
            var newWidth = (int)goalPanelLabel.localSize.x;

            if(goalBackground != null)
            {
                // Any bounce TweenScale left by SetGoalTemp is disabled before the 0.3-second
                // BounceIn tweens of width, height and Top position start.
                if(!instant)
                {
                    if(goalPanelLabel.gameObject.GetComponent<TweenScale>() != null)
                    {
                        goalPanelLabel.gameObject.GetComponent<TweenScale>().enabled = false;
                    }

                    var widthTw = TweenWidth.Begin(goalBackground, timeScale, newWidth + 250);
                    widthTw.method = UITweener.Method.BounceIn;

                    var heightTw = TweenHeight.Begin(goalBackground, timeScale, (int)newHeight);
                    heightTw.method = UITweener.Method.BounceIn;

                    var positionTw = TweenPosition.Begin(goalTop.gameObject, timeScale, new Vector3(0f, newHeight, 0f));
                    positionTw.method = UITweener.Method.BounceIn;
                }
                else
                {
                    goalBackground.width = newWidth + 250;
                    goalBackground.height = (int)newHeight;
                    goalTop.localPosition = new Vector3(0f, newHeight, 0f);
                }
            }
            else if(goalBackgroundXml != null)
            {
                goalBackgroundXml.width = newWidth + 250;
                goalBackgroundXml.height = (int)newHeight;
            } 
        }
        else
        {
            goalPanelLabel.text = message;
            goalPanel.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The scale is the smaller of the width limit and the height limit. For example, manualHeight
    /// 768 with the panel shown gives 768 / 223 × 0.33 ≈ 1.14, while a 1280-wide screen with
    /// resizeKoef 1 gives 1.25, so 1.14 is used. When the panel is hidden, float division by a zero
    /// height gives infinity, so the width scale wins.
    /// </summary>
    public void ResizeScreen()
    {
        bottomPanelScale = 1f;

        var heightScale = GuiBase.UIRoot2D.manualHeight / BottomPanelHeight;
        var widthScale = Screen.width / GuiBase.resizeKoef / MinimumWidth;

        var scaleByPercent = heightScale * DesiredHeightPercent;

        bottomPanelScale = Mathf.Min(widthScale, scaleByPercent);

		bottomAnchor.transform.localScale = new Vector3(bottomPanelScale, bottomPanelScale, 1f);
		bottomLeftAnchor.transform.localScale = new Vector3(bottomPanelScale, bottomPanelScale, 1f);
		bottomRightAnchor.transform.localScale = new Vector3(bottomPanelScale, bottomPanelScale, 1f);
		topLeftAnchor.transform.localScale = new Vector3(bottomPanelScale, bottomPanelScale, 1f);
		topRightAnchor.transform.localScale = new Vector3(bottomPanelScale, bottomPanelScale, 1f);
        

		UIOptimizedAnchor.OnResize();
		// This is the fraction of screen height the panel covers: 223 × 1.14 × 1 / 768 ≈ 0.33. The
		// camera rect then starts that far up, so the 3D view sits above the panel. A hidden panel
		// gives 0 and a full-screen camera.
		GuiBase.mainCameraHeight = BottomPanelHeight * bottomPanelScale * GuiBase.resizeKoef / GuiBase.screenHeight;

		if (The.camera != null)
		{
			The.camera.rect = new Rect(0f, GuiBase.mainCameraHeight, 1f, 1f - GuiBase.mainCameraHeight);
		}

		if (panelShown)
		{
			if (GuiBottomBackground != null)
			{
				var us = GuiBottomBackground.GetComponent<UISprite>();
				var xs = GuiBottomBackground.GetComponent<XmlSprite>();

				if (us != null) us.width = (int)(GuiBase.screenWidth / GuiBase.resizeKoef);
				if (xs != null) xs.width = (int)(GuiBase.screenWidth / GuiBase.resizeKoef);

				// The goal panel sits 10 units below the panel's top edge.
				goalPanel.localPosition = new Vector3(0f, BottomPanelHeight - 10f, 30f);
			}

			if (Baker != null)
			{
				Baker.ManualStart();
			}
		}

		SyncFullScreen();
    }

    internal void ManualUpdate()
    {
        ProcessSpellButtonsInput();
    }

    /// <summary>
    /// Showing the panel re-runs ResizeScreen to take back camera space. OnDisable only clears the
    /// flag, and ToggleVisibility resizes afterwards.
    /// </summary>
    void OnEnable()
    {
        panelShown = true;
        ResizeScreen();
    }

    void OnDisable()
    {
        panelShown = false;
    }

    /// <summary>
    /// Over 0.2 seconds the bottom sprite slides down by 200 and the button panels slide out to x =
    /// ±485. Bake runs once when the right panel's tween finishes.
    /// </summary>
    public void HideGameGUI()
    {
		if (ExpBar != null)
		{
			NGUITools.SetActiveSelf(ExpBar.gameObject, false);		
		}

		if (tierButton != null)
		{
			NGUITools.SetActiveSelf(tierButton.gameObject, false);
		}

		if (goalPanel != null)
		{
            NGUITools.SetActiveSelf(goalPanel.gameObject, false);
        }

        var tweenTime = 0.2f;
		TweenPosition.Begin(GuiBottomSprite.gameObject, tweenTime, new Vector3(0f, -200f, -2f));
		TweenPosition.Begin(bottomButtonPanelLeft.gameObject, tweenTime, new Vector3(-485f, -30f, 0f));

		var tp = TweenPosition.Begin(bottomButtonPanelRight.gameObject, tweenTime, new Vector3(485f, -30f, 0f));
		EventDelegate.Set(tp.onFinished, Bake, true);

    }

    /// <summary>
    /// This reverses HideGameGUI over 0.1 seconds. The goal panel is shown only if its label holds
    /// text.
    /// </summary>
    public void ShowGameGUI()
    {
		if (ExpBar != null)
		{
			NGUITools.SetActiveSelf(ExpBar.gameObject, true);
		}
		

		if (tierButton != null)
		{
			NGUITools.SetActiveSelf(tierButton.gameObject, true);
		}

		if (goalPanel != null && goalPanelLabel != null && goalPanelLabel.text != string.Empty)
		{
            NGUITools.SetActiveSelf(goalPanel.gameObject, true);
        }

		TweenPosition.Begin(GuiBottomSprite.gameObject, 0.1f, new Vector3(0f, 0f, -2f));
		TweenPosition.Begin(bottomButtonPanelLeft.gameObject, 0.1f, new Vector3(0f, 0f, 0f));
		var tp = TweenPosition.Begin(bottomButtonPanelRight.gameObject, 0.1f, new Vector3(0f, 0f, 0f));

		EventDelegate.Set(tp.onFinished, Bake, true);
    }

    public void NotifyResourcesGathered()
    {
        foreach(var button in abilityButtons)
        {
            button.NotifyResourcesGathered();
        }
    }

    /// <summary>
    /// Ignored until the game has started. Only the first matching button receives the spell.
    /// </summary>
    public void SpellAdded(Spell spell)
    {
        if(The.gameLogic.GameStarted)
        {
            foreach(var button in abilityButtons)
            {
                if(button.MatchSpell(spell))
                {
                    button.AssignSpell(spell);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Unlike SpellAdded, every matching button is notified.
    /// </summary>
    public void SpellRemoved(Spell spell)
    {
        if(The.gameLogic.GameStarted)
        {
            foreach(var button in abilityButtons)
            {
                if(button.MatchSpell(spell))
                {
                    button.RemovedSpell(spell);
                }
            }
        }
    }

    public void ActivateSpellButton(Spell spell)
    {
        if(The.gameLogic.GameStarted)
        {
            foreach(var button in abilityButtons)
            {
                if(button.MatchSpell(spell))
                {
                    button.Activate();
                }
            }
        }
    }

    /// <summary>
    /// Indices at or beyond the number of buttons are ignored. The order follows abilityButtons.
    /// </summary>
    public void ActivateSpellButton(int index)
    {
        if(The.gameLogic.GameStarted && abilityButtons.Count > index)
        {
            abilityButtons[index].Activate();
        }
    }

    /// <summary>
    /// Answers from the first button matching the monster kind, or false when none matches.
    /// </summary>
    public bool IsUnitInQueue(MonsterKind monster)
    {
        foreach(var button in abilityButtons)
        {
            if(button.MatchMonsterKind(monster))
            {
                return button.IsInQueue();
            }
        }
        return false;
    }

    /// <summary>
    /// Height in screen pixels from a base of 227: a scale of 1.14 with resizeKoef 1 gives about
    /// 259.
    /// </summary>
    public float GetBottomPanelHeight()
    {
        return 227f * GuiBase.resizeKoef * bottomPanelScale;
    }

    public AbilityButtonXml GetMatchSpellKindButton(SpellKind spell)
    {
        foreach(var button in abilityButtons)
        {
            if(button.MatchSpellKind(spell))
            {
                return button;
            }
        }
        return null;
    }

    public AbilityButtonXml GetMatchMonsterKindButton(MonsterKind monster)
    {
        foreach(var button in abilityButtons)
        {
            if(button.MatchMonsterKind(monster))
            {
                return button;
            }
        }
        return null;
    }

    public void AddAbilityButton(AbilityButtonXml abilityButton)
    {
        abilityButtons.Add(abilityButton);
    }

    public void TierButtonBounce()
    {
        tierButton.Bounce();
    }

    /// <summary>
    /// Puts the button panels back at their resting positions and shows the tier button again.
    /// After the game has ended, only the main button panel returns. Any running TweenPosition is
    /// then disabled so that an unfinished slide from AddCinematicLines cannot move the panels away
    /// again.
    /// </summary>
    public void RemoveCinematicLines()
    {
        if(!The.gameLogic.GameEnded)
        {
            bottomButtonPanelLeft.localPosition = new Vector3(0f, 0f, -40f);
            bottomButtonPanelRight.localPosition = new Vector3(0f, 0f, -40f);
            bottomButtonPanel.localPosition = new Vector3(0f, 0f, 40f);

            if(tierButton != null)
            {
                NGUITools.SetActiveSelf(tierButton.gameObject, true);
            }
        }
        else
        {
            Debug.Log("Game ended! Not putting back panels!");

            bottomButtonPanel.localPosition = new Vector3(0f, 0f, 40f);
        }

		var tp1 = bottomButtonPanelLeft.GetComponent<TweenPosition>();
		if (tp1 != null) tp1.enabled = false;

		var tp2 = bottomButtonPanelRight.GetComponent<TweenPosition>();
		if (tp2 != null) tp2.enabled = false;

		var tp3 = bottomButtonPanel.GetComponent<TweenPosition>();
		if (tp3 != null) tp3.enabled = false;
    }

    /// <summary>
    /// Slides all three button panels down by SpellButtonCameraOverflow (26) over slideTime, with
    /// the main panel at z = 33, and hides the tier button.
    /// </summary>
    public void AddCinematicLines(float slideTime)
    {
        Debug.Log("Adding cinematic lines");

		var upPosf = new Vector3(0f, -SpellButtonCameraOverflow, 0f);
		var loPosf = new Vector3(0f, -SpellButtonCameraOverflow, 33f);

		var tw = TweenPosition.Begin(bottomButtonPanelLeft.gameObject, slideTime, upPosf); tw.method = UITweener.Method.BounceIn;
		tw = TweenPosition.Begin(bottomButtonPanelRight.gameObject, slideTime, upPosf); tw.method = UITweener.Method.BounceIn;
		tw = TweenPosition.Begin(bottomButtonPanel.gameObject, slideTime, loPosf); tw.method = UITweener.Method.BounceIn;

        if(tierButton != null)
        {
            NGUITools.SetActiveSelf(tierButton.gameObject, false);
        }
    }

    /// <summary>
    /// Flipping the active state fires OnEnable or OnDisable first, so panelShown is current before
    /// ResizeScreen runs.
    /// </summary>
    public void ToggleVisibility()
    {
        NGUITools.SetActive(gameObject, !gameObject.activeSelf);
        ResizeScreen();
    }

    public void ClearGoal()
    {
        SetGoal(string.Empty, false, false);
    }

    /// <summary>
    /// The flag stops repeated calls from restarting the pop animation, in which the button shrinks
    /// from 1.5 to 1 over half a second.
    /// </summary>
    public void ShowRepairButton()
    {
        if(!repairButtonShown)
        {
            NGUITools.SetActive(repairButton.gameObject, true);
            var scaleTween = TweenScale.Begin(repairButton.gameObject, 0.5f, Vector3.one);
            scaleTween.from = Vector3.one * 1.5f;
            repairButtonShown = true;
        }
    }

    public void HideRepairButton()
    {
        if(repairButtonShown)
        {
            NGUITools.SetActive(repairButton.gameObject, false);
            repairButtonShown = false;
        }
    }
}
