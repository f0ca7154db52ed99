/*
 * A bottom-panel button that stands for either a hero spell or a unit to build, and shows its
 * icon, lock, cost, cooldown fill, queue icon and keyboard shortcut. UpdateButton or AssignSpell
 * choose a SpellState and pass it to SetState, which redraws the icon and cost and then calls
 * NotifyResourcesGathered. That method checks the relevant cost against the local player's
 * resources and tints the border and price labels through SetLackOfResources. Once a Spell is
 * assigned, the button becomes its listener, so SpellStateChanged drives the in-process and queue
 * indicators while Update polls the shortcut key and cooldown each frame. Clicks, selects after a
 * drag and shortcut keys all end in Activate, which dequeues, casts, researches or sends the
 * player to unlock, depending on state.
 */
using System.Collections.Generic;
using UnityEngine;

    public class AbilityButtonXml : MonoBehaviour, ISpellListener
    {
        /// <summary>
        /// Monster buttons are matched to a UnitBuildSpell by monsterKind, and Spell and Special
        /// buttons by spellKind. Special differs from Spell in its shortcut name prefix, and
        /// GetResearchCost gives it an empty cost.
        /// </summary>
        public enum ButtonType
        {
            Spell,
            Monster,
            Special
        }

        #region UI Elements
        
        public XmlSprite UIprogress;
        public XmlLabel loadingLabel;
        public XmlSprite Texture;
        public XmlSprite Lock;
        public XmlSprite border;
        
        #endregion

        #region Cost Price

        bool dummy2;
        internal GameObject mojObjekt2;
        /// <summary>
        /// QueueIcon is shown while the assigned spell sits in the queue; SpellProcessIndicator is
        /// shown while it casts or waits for a target.
        /// </summary>
        public GameObject QueueIcon;
        public GameObject SpellProcessIndicator;

        public GameObject Price;
        public ShortCutObject ShortCutPanel;

        /// <summary>
        /// Awake finds these price icons as children of Price. Energy may refer to the "Bullets"
        /// child instead of "Energy".
        /// </summary>
        internal GameObject Crystal;
        internal GameObject Wood;
        internal GameObject Energy;
        internal GameObject Gold;
        #endregion Cost Price

        #region PriceLabels

        /// <summary>
        /// Each label is the "Label" child of the matching price icon. ChangeCost writes its text
        /// and SetLackOfResources writes its colour.
        /// </summary>
        internal XmlLabel PriceCrystal;
        internal XmlLabel PriceWood;
        internal XmlLabel PriceEnergy;
        internal XmlLabel PriceGold;
        /// <summary>
        /// Awake fills this from ShortCutPanel's "KeycodeLabel" child when both exist; otherwise it
        /// stays null.
        /// </summary>
        internal XmlLabel ShortCut;
        #endregion PriceLabels

        private UIButtonScale uiButtonScale;

        #region Process indicator
        /// <summary>
        /// Records whether ShowSpellInProcess actually turned the indicator on, so
        /// HideSpellInProcess only hides and re-bakes the panel when needed.
        /// </summary>
        private bool processIndicatorShown;
        #endregion Process indicator
       
        #region Must change during gameplay
        public SpellKind spellKind;
		/// <summary>
		/// Assigning through this property also recomputes Cost from the research cost, which may
		/// redraw the price icons through the Cost setter. Writing the public _buttonType field
		/// directly, as Unity serialization does, skips that refresh.
		/// </summary>
		public ButtonType buttonType
        {
           get
            {
                return _buttonType;
            }
            set
            {
                _buttonType = value;
                switch (_buttonType)
                {
                    case ButtonType.Monster:
                        keyoffset = 282;
                        Cost = this.GetResearchCost();
                        break;
                    case ButtonType.Spell:
                    case ButtonType.Special:
                        Cost = this.GetResearchCost();
                        keyoffset = 49;
                        break;
                }
            }
        }
		protected const bool AutoDropQueueonLacking = false;
		public ButtonType _buttonType;
        public MonsterKind monsterKind;
		/// <summary>
		/// Null until AssignSpell runs, and cleared again by RemovedSpell. Most methods branch on
		/// it to tell an owned spell or unit from one that is still being researched or unlocked.
		/// </summary>
		protected internal Spell spell;
        /// <summary>
        /// The state last applied by SetState. SetState compares against it to skip redundant icon
        /// changes, and ChangeCost reads it to hide prices while Locked.
        /// </summary>
        protected SpellState spellState;

        /// <summary>
        /// Starts as an empty GameResources, so no price icon shows until a cost is assigned.
        /// </summary>
        protected GameResources _Cost = new GameResources();

        /// <summary>
        /// ChangeCost runs only when != reports a change, so assigning the same cost again does not
        /// rebuild the price icons.
        /// </summary>
        protected GameResources Cost
        {
            get
            {
                return _Cost;
            }
            set
            {
                if (_Cost != value)
                {
                    _Cost = value;
                    ChangeCost();
                }
            }
        }
        #endregion

        #region Instance variables
		/// <summary>
		/// Zero-based slot index. The shortcut names built from it use index + 1, so slot 0 maps to
		/// "Spell1", "Special1" or "Unit1".
		/// </summary>
		protected int abilityIndex;
        protected int currentStage;
        protected int keyoffset;
        /// <summary>
        /// Set only by SpellButtonClick for spells that need a Stationary touch phase, and cleared
        /// by SpellButtonRelease. While it is true, ProcessInput calls Activate on every frame in
        /// which the spell could cast if money were ignored.
        /// </summary>
        protected bool pressed;
        /// <summary>
        /// Built by SetShortcutLabel and read each frame by ProcessInput through cInput. It stays
        /// unset until SetAbilityIndex has been called.
        /// </summary>
        protected string keyName;
        /// <summary>
        /// resourceLacking and resourceLackingHash hold the last applied affordability result.
        /// SetLackOfResources compares new results against them so that colours and panel baking
        /// change only on a real difference.
        /// </summary>
        protected bool resourceLacking;
        /// <summary>
        /// Set by OnDrag so that the OnSelect that follows a drag on this same button is treated as
        /// a click.
        /// </summary>
        private GameObject dragObject;
        protected HashSet<ResourceType> resourceLackingHash = new HashSet<ResourceType>();
        #endregion
        
        #region Noname methods
        /// <summary>
        /// With an assigned spell that is not Locked, Fits compares the spell's cast cost with the
        /// local player's resources for the spell's caster and fills lackingRes with the missing
        /// resource types. Without a spell, only a Researched button is checked, against its
        /// research cost, because research is then the next action. Special buttons match no case
        /// in that switch, so their tint is left unchanged.
        /// </summary>
        public void NotifyResourcesGathered()
        {
            if (this.spell != null)
            {
                if (this.spellState != SpellState.Locked)
                {
                    var lackingRes = new HashSet<ResourceType>();
                    var lacking = !The.Players.Local.Fits(this.spell.CastCost, this.spell.caster, lackingRes);
                    SetLackOfResources(lacking, lackingRes, this.spell.CastCost);
                }
            }
            else
            {
                if (this.spellState == SpellState.Researched)
                {
                    // This local hides the Cost property, so the displayed price is not changed
                    // here; only the tinting uses the research cost.
                    GameResources Cost = this.GetResearchCost();
                    switch (this._buttonType)
                    {
                        case ButtonType.Monster:
                            {
                                var lackingRes = new HashSet<ResourceType>();
                                var lacking = !The.Players.Local.Fits(Cost, null, lackingRes);
                                SetLackOfResources(lacking, lackingRes, Cost);
                            }
                            break;
                        case ButtonType.Spell:
                            {
                                var lackingRes = new HashSet<ResourceType>();
                                var lacking = !The.Players.Local.Fits(Cost, null, lackingRes);
                                SetLackOfResources(lacking, lackingRes, Cost);
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// When auto-research of units is allowed in a campaign, the cost is always empty, so
        /// nothing shows as unaffordable. Otherwise Monster and Spell read the research cost from
        /// their own setup tables, and Special falls to the empty default.
        /// </summary>
        private GameResources GetResearchCost()
        {
            if (GlobalSetup.AllowAutoResearchUnits && Session.GameType == GameType.Campaign)
            {
                return new GameResources();
            }

            switch (this._buttonType)
            {
                case ButtonType.Monster:
                    return MonstersSetup.GetMonsterConfig(monsterKind, true).ResearchCost;
                case ButtonType.Spell:
                    return SpellsSetup.GetSpellConfig(spellKind).ResearchCost;
                default:
                    return new GameResources();
            }
        }

        /// <summary>
        /// Called by the assigned Spell, since AssignSpell registers this button as its listener,
        /// so this.spell is expected to be set. On Idle the in-process indicator stays only while
        /// the UI waits for a spell target; the cooldown display is reset and affordability is
        /// checked again. The queue icon is refreshed after every change.
        /// </summary>
        public void SpellStateChanged(SpellState oldState, SpellState newState)
		{
			switch (newState)
			{
                case SpellState.Idle:
                    if (The.ui.uiStatus == UIStatus.WaitForSpellTarget)
						ShowSpellInProcess();
					else
						HideSpellInProcess();

					ResetCooldown();
                    NotifyResourcesGathered();
                    break;
				case SpellState.Casting:
					// The indicator is skipped for casts of 0.0001 seconds or less, so instant
					// casts do not flash it.
					if (this.spell.CastTime > 0.0001f)
						ShowSpellInProcess();
					break;
				case SpellState.Cooldown:
					HideSpellInProcess();
					break;
			}
			if (this.spell.IsInQueue)
				ShowQueue();
			else
				HideQueue();
		}

        /// <summary>
        /// Passed to the unlock popups in Activate as their callback. It refreshes the player's
        /// unlocked set first, then the tier button, then this button, so UpdateButton sees the new
        /// unlock.
        /// </summary>
        public void OnUnlockUnitOrSpell()
        {
            The.Players.Local.UpdateUnlocked();
            BottomPanel.GetInstance().tierButton.UpdateButtonLevel();
            UpdateButton();
        }

        public void UpdateButton()
        {
            switch (this.buttonType)
            {
                case ButtonType.Monster:
                    this.UpdateUnitButton(this.monsterKind);
                    break;
                case ButtonType.Spell:
                case ButtonType.Special:
                    this.UpdateSpellButton(spellKind);
                    break;
            }
        }

        /// <summary>
        /// When there is no spell yet and the hero already owns one of this kind, it is adopted and
        /// AssignSpell sets the state. Otherwise the first matching rule wins: available for
        /// research gives Researched, an existing spell keeps its own state, unlocked gives
        /// Unlocked, and anything else gives Locked.
        /// </summary>
        private void UpdateSpellButton(SpellKind aSpellkind)
        {
            if (this.spell == null && The.Players.Local.Hero != null)
            {
                var aSpell = The.Players.Local.Hero.SpellContainer.Get(aSpellkind);
                if (aSpell != null)
                {
                    this.AssignSpell(aSpell);
                    return;
                }
            }
            if (The.Players.Local.IsAvailableForResearch(aSpellkind))
                this.SetState(SpellState.Researched);
            else if (spell != null)
                this.SetState(spell.spellState);
            else if (The.Players.Local.IsUnlocked(aSpellkind))
                this.SetState(SpellState.Unlocked);
            else
                this.SetState(SpellState.Locked);
        }

        /// <summary>
        /// Every entry in UnitBuildContainer.allSpells is cast to UnitBuildSpell, so another Spell
        /// type there would throw InvalidCastException. Once a spell is assigned, the only change
        /// made here is a fall back to Unlocked if the container no longer holds that spell.
        /// </summary>
        private void UpdateUnitButton(MonsterKind aMonsterKind)
        {
            if (this.spell == null)
            {
                foreach (var aSpell in The.Players.Local.UnitBuildContainer.allSpells)
                {
                    var unitBuildSpell = (UnitBuildSpell)aSpell;
                    if (unitBuildSpell.monsterKind == aMonsterKind)
                    {
                        this.AssignSpell(aSpell);
                        return;
                    }
                }
                // Researched needs both an unlock and a researched tier; an unlock alone gives
                // Unlocked.
                if(The.Players.Local.IsUnlocked(this.monsterKind) && The.Players.Local.IsInResearchedTier(aMonsterKind))
                    this.SetState(SpellState.Researched);
                else if (The.Players.Local.IsUnlocked(this.monsterKind))
                    this.SetState(SpellState.Unlocked);
                else
                    this.SetState(SpellState.Locked);
            }
            else
            {
                if (!The.Players.Local.UnitBuildContainer.allSpells.Contains(this.spell) )
                    this.SetState(SpellState.Unlocked);
            }
        }
		
        /// <summary>
        /// For Monster buttons, any spell that is not a UnitBuildSpell falls through to false.
        /// Spell and Special buttons compare spellKind only.
        /// </summary>
        internal bool MatchSpell(Spell compareSpell)
		{
			switch (this.buttonType)
			{
				case ButtonType.Monster:
				   var unitBuildSpell = compareSpell as UnitBuildSpell;
                   if(unitBuildSpell != null)
                       return unitBuildSpell.monsterKind == this.monsterKind;
				    break;
				case ButtonType.Spell:
                case ButtonType.Special:
					{
					return compareSpell.spellKind == this.spellKind;
					}
			}
			return false;
		}

		/// <summary>
		/// Registering as listener routes the spell's state changes to SpellStateChanged. The
		/// displayed cost then switches from the research cost to the cast cost before SetState
		/// redraws. RemoveTweenIfNeeded runs last because it reads the newly assigned spell.
		/// </summary>
		public void AssignSpell(Spell theSpell)
		{
			this.spell = theSpell;
			this.spell.listener = this;
			
            this.Cost = spell.CastCost;
            this.SetState(theSpell.spellState);
            this.RemoveTweenIfNeeded();
		}

        #endregion

        #region NGUIStuff
        /// <summary>
        /// Unity's overloaded == reports a destroyed component as null, so this returns null
        /// instead of throwing when the button has been destroyed.
        /// </summary>
        GameObject GetGameObject()
        {
            if (this != null)
                return this.gameObject;
            return null;
        }

        /// <summary>
        /// Falls back to the world origin for a destroyed button, so price animations started
        /// afterwards do not throw.
        /// </summary>
        Vector3 GetTransformPosition()
        {
            if (this != null)
                return this.transform.position;
            return Vector3.zero;
        }

        /// <summary>
        /// NGUI calls OnDrag, OnDrop and OnSelect. A select that follows a drag started on this
        /// button counts as a click, and a drop onto another object cancels that. dragObject is
        /// cleared every time, so one drag gives at most one click.
        /// </summary>
        void OnSelect(bool selected)
        {
            if (selected && dragObject == gameObject)
            {
                OnClick();
            }
            dragObject = null;
        }

        void OnDrag(Vector2 delta)
        {
            dragObject = gameObject;
        }

        void OnDrop(GameObject go)
        {
            dragObject = null;
        }

        /// <summary>
        /// Clearing dragObject afterwards keeps a following OnSelect from firing a second
        /// activation.
        /// </summary>
        void OnClick()
        {
            this.Activate(GetGameObject());
            dragObject = null;
        }
        #endregion

        public void Activate()
        {
            Activate(GetGameObject());
        }

        /// <summary>
        /// Nothing happens if the UI blocks this element. With a spell, a queued spell whose manual
        /// dequeue succeeds is cancelled. Otherwise the spell is cast only when it has no caster or
        /// its caster's ai is enabled. Without a spell, monsterKind is tested before spellKind, so
        /// a button with both set follows the unit path. Each path researches when allowed, plays
        /// the price animation and records statistics on success, or shows a hint telling the
        /// player to unlock or to research the tier.
        /// </summary>
        public void Activate(GameObject go)
		{
            if (The.ui.GuiElementIsBlocked(go))
                return;

			if (this.spell != null)
			{
				if (this.spell.IsInQueue && this.spell.OnManualDequeue())
				{
                    The.ui.CancelSpell(this.spell);
					this.HideQueue();
				}
                else if (spell.caster == null || spell.caster.ai.enabled)
				{
					if (The.ui.TryCastSpell(spell))
					{
						// After a successful cast request the spell is either queued or casting,
						// and the matching indicator is shown at once instead of waiting for the
						// listener callback.
						if (this.spell.IsInQueue)
							this.ShowQueue();
						else
							if (this.spell.IsCasting())
								this.ShowSpellInProcess();
					}
				}
			}
            else if (this.monsterKind != MonsterKind.None && The.Players.Local.IsCanUnlock(monsterKind))
            {
                if (The.Players.Local.IsUnlocked(monsterKind) && The.Players.Local.IsInResearchedTier(monsterKind))
                {
                    if(The.Players.Local.ResearchMonster(monsterKind))
                    {
                        AnimatePrice(GetResearchCost());
                        StatisticCollector.Researched(monsterKind.ToString(), Player.Human);
                    }
                }
                else if (!The.Players.Local.IsUnlocked(monsterKind) )
                {
                    The.ui.SetGoalTemp(Localization.Get("MustUnlockUnit"));
                    GuiBase.ShowSmallUnitPopup(monsterKind, The.Players.Local.sessionPlayer, OnUnlockUnitOrSpell);
                }
                else if (!The.Players.Local.IsInResearchedTier(monsterKind))
                {
                    The.ui.SetGoalTemp(Localization.Get("MustResearchUnit"));
                    BottomPanel.GetInstance().TierButtonBounce();
                }
            }
            else if(this.spellKind != SpellKind.None && The.Players.Local.IsCanUnlock(spellKind))
            {
                if(The.Players.Local.IsAvailableForResearch(spellKind))
                {
                    if(The.Players.Local.ResearchSpell(spellKind))
                    {
                        var spellConfig = PrefabLibrary.GetSpellConfig(this.spellKind);
                        AnimatePrice(spellConfig.ResearchCost);
                        StatisticCollector.Researched(spellKind.ToString(), Player.Human);
                    }
                }
                else if(!The.Players.Local.IsUnlocked(spellKind))
                {
                    The.ui.SetGoalTemp(Localization.Get("MustUnlockSpell"));
                    GuiBase.ShowSmallSpellPopup(spellKind, The.Players.Local.sessionPlayer, OnUnlockUnitOrSpell);
                }
                else if(!The.Players.Local.IsSpellResearched(spellKind))
                {
                    The.ui.SetGoalTemp(Localization.Get("MustResearchSpell"));
                    BottomPanel.GetInstance().TierButtonBounce();
                }
            }
		}

        /// <summary>
        /// The animation starts at the button's world position, or at the origin if the button has
        /// been destroyed.
        /// </summary>
        public void AnimatePrice(GameResources cost)
        {
            The.gameLogic.gui.AnimatePrice(cost, 200, GetTransformPosition());
        }

		/// <summary>
		/// keyName also depends on spellKind and buttonType, so those need to be set before this
		/// call for the right shortcut to be bound.
		/// </summary>
		public void SetAbilityIndex(int index)
		{
			this.abilityIndex = index;
			this.SetShortcutLabel();
		}

		public bool MatchSpellKind(SpellKind spellKind)
		{
			return spellKind == this.spellKind;
		}

		public bool MatchMonsterKind(MonsterKind monster)
		{
			return monster == this.monsterKind;
		}

		/// <summary>
		/// The button drops back to Locked and stops tracking the spell, so later UpdateButton
		/// calls look for a matching spell again.
		/// </summary>
		public void RemovedSpell(Spell theSpell)
		{
			this.spell = null;
			this.SetState(SpellState.Locked);
		}

        void Update()
        {
            ProcessInput();
        }

        #region Key processing
        /// <summary>
        /// Keys are ignored during cinematics. A key press activates buttons without a spell, or
        /// whose spell needs a Began or Ended touch phase. A held key activates Stationary spells
        /// again on every frame it is held. &amp;&amp; binds tighter than ||, so the two triggers
        /// are independent alternatives. Cooldown display updates every frame while a spell is
        /// assigned.
        /// </summary>
        public void ProcessInput()
        {
            if (!The.gameLogic.gui.cinematic.cinematicEnabled)
            {
                if( cInput.GetKeyDown(keyName) && ( spell == null || spell.config.RequiredTouchPhase == TouchPhase.Began || spell.config.RequiredTouchPhase == TouchPhase.Ended ) ||
                    cInput.GetKey(keyName) && spell != null && spell.config.RequiredTouchPhase == TouchPhase.Stationary )
                {
                    Activate(GetGameObject());
                }
            }
            if (spell != null)
            {
                UpdateCooldownPercent(this.spell.GetCooldownPercent(), this.spell.GetCooldownSeconds());
                if (this.spell.CanCastIgnoringMoneyCheck() && pressed)
                    Activate(GetGameObject());
            }
        }
        
        private bool IsSpellButtonDown(string buttonName)
        {
            if (this.spell == null || this.spell.config.RequiredTouchPhase != TouchPhase.Stationary)
                return Input.GetButtonDown(buttonName);
            else
                return Input.GetButton(buttonName);
        }

        /// <summary>
        /// Only Stationary spells latch pressed; for every other spell a click goes through OnClick
        /// alone.
        /// </summary>
        public void SpellButtonClick()
        {
            if (this.spell != null && this.spell.config.RequiredTouchPhase == TouchPhase.Stationary)
            {
                pressed = true;
            }
        }

        public void SpellButtonRelease()
        {
            pressed = false;
        }
        #endregion
        
        #region UI methods
        public override string ToString()
        {
            return string.Format("{0}, Spell: {1}, SpellState: {2}, ButtonType: {3}, SpellKind: {4}, MonsterKind: {5}, AbilityIndex: {6} off{7}", base.ToString(), spell, spellState, buttonType, spellKind, monsterKind, abilityIndex, keyoffset);
        }

        /// <summary>
        /// A button without a spell always reports false.
        /// </summary>
        public bool IsInQueue()
		{
			if (this.spell == null)
				return false;
			return this.spell.IsInQueue;
		}

		/// <summary>
		/// Clears the cooldown display and locks the button. If spellState already equals Locked,
		/// SetState skips the icon change but still hides indicators and rechecks resources.
		/// </summary>
		internal void ManualStart()
		{
			ResetCooldown();
            SetState(SpellState.Locked);
		}

        /// <summary>
        /// Tiers are columns 88 units apart and buttonNumber picks a row 91 units apart; the right
        /// side mirrors x to negative values. For example, right, tier 2, button 0 gives x = -74 -
        /// 176 = -250 and y = 70 + 91 = 161. The colliders of tiers 0 and 3 widen to 120 with a
        /// 15-unit shift, and button 1 gets a taller collider shifted 12 units down.
        /// </summary>
        public void SetAbilityButtonPosition(int tierNumber, int buttonNumber, bool right)
        {
            int x = 0, y = 8, sizeX = 90, sizeY = 108;
            if (right)
            {
                transform.localPosition = new Vector3(-74f - (tierNumber * 88), 70f + (1 - buttonNumber) * 91, 0);
                if (tierNumber == 0)
                {
                    x = 15;
                    sizeX = 120;
                }
                if (tierNumber == 3)
                {
                    x = -15;
                    sizeX = 120;
                }
                if (buttonNumber == 1)
                {
                    y = -12;
                    sizeY = 115;
                }
                transform.GetComponent<BoxCollider>().center = new Vector3(x, y, 0);
                transform.GetComponent<BoxCollider>().size = new Vector3(sizeX, sizeY, 0);
            }
            else
            {
                transform.localPosition = (new Vector3(74 + (tierNumber * 88), 70 + (1 - buttonNumber) * 91, 0));
                if (tierNumber == 0)
                {
                    x = -15;
                    sizeX = 120;
                }
                if (tierNumber == 3)
                {
                    x = 15;
                    sizeX = 120;
                }
                if (buttonNumber == 1)
                {
                    y = -12;
                    sizeY = 115;
                }
                transform.GetComponent<BoxCollider>().center = new Vector3(x, y, 0);
                transform.GetComponent<BoxCollider>().size = new Vector3(sizeX, sizeY, 0);
            }
        }
        #endregion UI methods

        /// <summary>
        /// All four icons are hidden first, and a Locked button stops there with no price shown.
        /// Every other state falls through. Each non-zero cost entry fills its label and stacks its
        /// icon 19 units above the previous one. For example, Wood 50 and Gold 20 place two icons
        /// at y 0 and y 19 in enumeration order. Any type other than Wood, Crystal or Gold uses the
        /// Energy slot.
        /// </summary>
        private void ChangeCost()
        {
            NGUITools.SetActive(Gold, false);
            NGUITools.SetActive(Wood, false);
            NGUITools.SetActive(Crystal, false);
            NGUITools.SetActive(Energy, false);

            switch (spellState)
            {
                case SpellState.Idle:
                    break;
                case SpellState.Casting:
                    break;
                case SpellState.Cooldown:
                    break;
                case SpellState.Researching:
                    break;
                case SpellState.Researched:
                    break;
                case SpellState.Unlocked:
                    break;
                case SpellState.Locked:
                    return;
            }

            var CostCounter = 0;
            foreach (var costElement in Cost)
            {
                if (costElement.Value != 0)
                {
                    GameObject perfectResourceImage;
                    XmlLabel Label;
                    switch (costElement.Key)
                    {
                        case ResourceType.Wood:
                            Label = PriceWood;
                            perfectResourceImage = Wood;
                            break;
                        case ResourceType.Crystal:
                            Label = PriceCrystal;
                            perfectResourceImage = Crystal;
                            break;
                        case ResourceType.Gold:
                            Label = PriceGold;
                            perfectResourceImage = Gold;
                            break;
                        default:
                            Label = PriceEnergy;
                            perfectResourceImage = Energy;
                            break;
                    }
                    Label.text = Cost[costElement.Key].ToString();
                    perfectResourceImage.transform.localPosition = new Vector2(0, CostCounter * 19);
                    NGUITools.SetActive(perfectResourceImage.gameObject, true);
                    CostCounter++;
                }
            }
        }
        
        /// <summary>
        /// A set spellKind gives "Spell" or "Special" according to buttonType; otherwise the name
        /// is "Unit". For example, a Special button at index 2 gets "Special3". The panel is synced
        /// so that its label follows the new key.
        /// </summary>
        private void SetShortcutLabel()
        {
            if(spellKind != SpellKind.None)
            {
                if(buttonType == ButtonType.Spell)
                    keyName = string.Format("Spell{0}", abilityIndex + 1);
                else
                    keyName = string.Format("Special{0}", abilityIndex + 1);
            }
            else
            {
                keyName = string.Format("Unit{0}", abilityIndex + 1);
            }

            if(ShortCutPanel != null)
            {
                ShortCutPanel.SetKey(keyName);
                ShortCutPanel.Sync();
            }
        }

        protected void EnableShortcut()
        {
            if(ShortCutPanel != null)
            {
                ShortCutPanel.Sync(true);
            }
        }

        protected void DisableShortcut()
        {
            if( ShortCutPanel != null)
            {
                ShortCutPanel.Sync();
            }
        }

        #region Init
        /// <summary>
        /// Price must have Crystal, Wood, Energy, Bullets and Gold children, each with a "Label"
        /// child holding an XmlLabel, or these lookups throw. The local session player must already
        /// exist, because a SteamHero shows Bullets in the Energy slot and the other icon is
        /// hidden. On low quality the scale component is destroyed, which is why later uses check
        /// uiButtonScale for null.
        /// </summary>
        protected void Awake()
        {
            uiButtonScale = this.GetComponent<UIButtonScale>();
            
            if (ShortCutPanel != null)
            {
                var CutLabel = ShortCutPanel.transform.FindChild("KeycodeLabel");
                if(CutLabel != null)
                {
                    ShortCut = CutLabel.GetComponent<XmlLabel>();
                }
            }   
            
            this.Crystal = Price.transform.FindChild("Crystal").gameObject;
            this.Wood = Price.transform.FindChild("Wood").gameObject;
            if(The.Players.Local.sessionPlayer.HeroMonster == MonsterKind.SteamHero)
            {
                this.Energy = Price.transform.FindChild("Bullets").gameObject;
                Price.transform.FindChild("Energy").gameObject.NGUISetActive(false);
            }
            else
            {
                this.Energy = Price.transform.FindChild("Energy").gameObject;
                Price.transform.FindChild("Bullets").gameObject.NGUISetActive(false);
            }
            this.Gold = Price.transform.FindChild("Gold").gameObject;

            this.PriceCrystal = Crystal.transform.FindChild("Label").GetComponent<XmlLabel>();
            this.PriceWood = Wood.transform.FindChild("Label").GetComponent<XmlLabel>();
            this.PriceEnergy = Energy.transform.FindChild("Label").GetComponent<XmlLabel>();
            this.PriceGold = Gold.transform.FindChild("Label").GetComponent<XmlLabel>();
            
            Price.NGUISetActive(true);
            
            Crystal.NGUISetActive(false);
            Wood.NGUISetActive(false);
            Energy.NGUISetActive(false);
            Gold.NGUISetActive(false);

            this.Lock.gameObject.NGUISetActive(false);

            #region Quality checks
            if (QualityDetection.IsAtmost(Quality.Low) && this.uiButtonScale != null)
            {
                Destroy(this.uiButtonScale);
            }
            #endregion
        }
        #endregion
        #region Cooldowns
        /// <summary>
        /// Reads spell.config, so it expects an assigned spell; ProcessInput calls it only in that
        /// case. DefaultAttack spells show the fill but no seconds text, and zero or negative
        /// seconds clear the label.
        /// </summary>
        public void UpdateCooldownPercent(float fillPercent, int secondsLeft)
        {
            if (UIprogress != null)
                UIprogress.fillAmount = fillPercent;
            if (!spell.config.DefaultAttack)
            {
                if (secondsLeft > 0)
                    loadingLabel.text = secondsLeft.ToString();
                else
                    loadingLabel.text = string.Empty;
            }
        }
        #endregion

        #region Change gui methods
		/// <summary>
		/// Shown only when the indicator exists and IsProcessIndicatorNeeded agrees, and the flag
		/// is set so that the matching hide takes effect.
		/// </summary>
		public void ShowSpellInProcess()
		{
			if( SpellProcessIndicator != null && IsProcessIndicatorNeeded() )
			{
				processIndicatorShown = true;
				NGUITools.SetActive(SpellProcessIndicator, true);
				BottomPanel.GetInstance().Bake();
			}
		}

		/// <summary>
		/// The indicator is shown only for casts longer than 0.15s or for spells that need touch
		/// input. HideSpellInProcess acts only if processIndicatorShown records that it was shown.
		/// </summary>
		private bool IsProcessIndicatorNeeded()
		{
			return this.spell.CastTime > 0.15f || this.spell.RequiresTouchInput != TouchInputKind.None;
		}

		public void HideSpellInProcess()
		{
			if( SpellProcessIndicator != null && processIndicatorShown )
			{
                NGUITools.SetActive(SpellProcessIndicator, false);
				BottomPanel.GetInstance().Bake();
				processIndicatorShown = false;
			}
		}

		public void HideQueue()
		{
			if (QueueIcon != null)
                NGUITools.SetActive(QueueIcon, false);
		}

		/// <summary>
		/// Empties the fill and seconds label. Unlike UIprogress, loadingLabel is used without a
		/// null check, so it must be assigned.
		/// </summary>
		public void ResetCooldown()
		{
			if (UIprogress != null)
				UIprogress.fillAmount = 0f;
            loadingLabel.text = string.Empty;
		}

		public void ShowQueue()
		{
            NGUITools.SetActive(QueueIcon, true);
		}

        /// <summary>
        /// The Unity null check lets this run on a destroyed button without throwing. DisableButton
        /// only turns off scaling and leaves the collider enabled, so locked buttons still receive
        /// clicks and Activate can show the unlock popups.
        /// </summary>
        protected void EnableButton()
        {
            if ( this != null )
            {
                this.collider.enabled = true;
                if ( this.uiButtonScale != null )
                    this.uiButtonScale.enabled = true;
            }
        }

        protected void DisableButton()
        {
            if (this.uiButtonScale != null)
                this.uiButtonScale.enabled = false;
        }

        /// <summary>
        /// Changes only the kind and its stage 0 icon; the assigned spell, cost and keyName are
        /// left as they were.
        /// </summary>
        public void UpgradeSpellKind(SpellKind newSpellKind)
        {
            if (spellKind != newSpellKind)
            {
                this.spellKind = newSpellKind;
                this.Texture.spriteName = SdUtils.GetSpriteName(this.spellKind, "icon90", 0);

                BottomPanel.GetInstance().Bake();
            }
        }

        /// <summary>
        /// Runs only at Medium quality or above and only when the stage changes, so on lower
        /// quality currentStage keeps its old value.
        /// </summary>
        public void SetSpellStage(int stage)
        {  
            if (currentStage != stage && QualityDetection.IsAtleast(Quality.Medium))
            {
                currentStage = stage;
                if (stage > 0)
                    Texture.spriteName = SdUtils.GetSpriteName(spellKind, "icon90", stage);
                else
                    Texture.spriteName = SdUtils.GetSpriteName(spellKind, "icon90", stage);
                BottomPanel.GetInstance().Bake();
            }
        }

        /// <summary>
        /// The indicators are hidden, the button is enabled and resources are rechecked on every
        /// call, even when the state is unchanged; the icon, lock, shortcut and cost are redrawn
        /// only on a change. In Unlocked and Researched a monster without a prefab config switches
        /// to Locked by recursion and returns, so this call's spellState assignment is skipped and
        /// the nested call makes it. Researched keeps the disabled icon but hides the lock; Idle,
        /// Casting and Cooldown use the full icon.
        /// </summary>
        public void SetState(SpellState newSpellState)
        {
            HideSpellInProcess();
            HideQueue();
            EnableButton();
            if (spellState != newSpellState)
            {
                switch (newSpellState)
                {
                    case SpellState.Locked:
                        this.Texture.spriteName = "locked-unit";
                        NGUITools.SetActive(this.QueueIcon, false);
                        if (ShortCutPanel != null)
                            ShortCutPanel.Sync();
                        DisableButton();
                        DisableShortcut();
                        break;
                    case SpellState.Unlocked:
                        if (monsterKind != MonsterKind.None)
                        {
                            this.Texture.spriteName = monsterKind.ToString().ToLower() + "-disabled-monster-icon90";

                            var monsterConfig = PrefabLibrary.GetMonsterPrefabConfig(monsterKind, create:false);
                            if (monsterConfig == null)
                            {
                                this.SetState(SpellState.Locked);
                                return;
                            }
                        }
                        else if (spellKind != SpellKind.None)
                        {
                            this.Texture.spriteName = spellKind.ToString().ToLower() + "-disabled-spell-icon90";
                        }
                        this.Lock.gameObject.NGUISetActive(true);
                        DisableShortcut();
                        break;
                    case SpellState.Researched:
                        this.Lock.gameObject.NGUISetActive(false);
                        EnableShortcut();
                        if (monsterKind != MonsterKind.None)
                        {
                            this.Texture.spriteName = monsterKind.ToString().ToLower() + "-disabled-monster-icon90";

                            var monsterConfig = PrefabLibrary.GetMonsterPrefabConfig(monsterKind, create: false);
                            if (monsterConfig == null)
                            {
                                this.SetState(SpellState.Locked);
                                return;
                            }
                        }
                        else if (spellKind != SpellKind.None)
                        {
                            this.Texture.spriteName = spellKind.ToString().ToLower() + "-disabled-spell-icon90";
                        }
                        break;
                    case SpellState.Researching:
                        this.Lock.gameObject.NGUISetActive(false);
                        EnableShortcut();
                        if (monsterKind != MonsterKind.None)
                        {
                            this.Texture.spriteName = SdUtils.GetSpriteName(monsterKind, "icon90");
                        }
                        else if (spellKind != SpellKind.None)
                        {
                            this.Texture.spriteName = SdUtils.GetSpriteName(spellKind, "icon90", 0);
                        }
                        break;
                    default:
                        this.Lock.gameObject.NGUISetActive(false);
                        EnableShortcut();
                        if (monsterKind != MonsterKind.None)
                        {
                            this.Texture.spriteName = SdUtils.GetSpriteName(monsterKind, "icon90");
                        }
                        else if (spell != null)
                        {
                            Texture.spriteName = SdUtils.GetSpriteName(spell.spellKind, "icon90", 0);
                        }
                        break;
                }
                // spellState is assigned before ChangeCost because ChangeCost reads it to decide
                // whether a Locked button shows any price.
                this.spellState = newSpellState;
                this.ChangeCost();
                BottomPanel.GetInstance().Bake();
            }
            this.NotifyResourcesGathered();
        }

        /// <summary>
        /// A redraw happens when the flag flips or when the set of lacking types differs, compared
        /// through ToBitSet. The panel is baked only on a flip of the flag. The caller's set is
        /// stored by reference. Every label starts green and turns red if its type is lacking, and
        /// the border turns red whenever anything is lacking.
        /// </summary>
        private void SetLackOfResources(bool newResourceLacking, HashSet<ResourceType> lackingRes, GameResources cost, bool alwaysShow = true)
        {
            if (this.resourceLacking != newResourceLacking || GameResources.ToBitSet(lackingRes) != GameResources.ToBitSet(this.resourceLackingHash))
            {
                if (this.resourceLacking != newResourceLacking)
                    BottomPanel.GetInstance().Bake();
                this.resourceLacking = newResourceLacking;
                this.resourceLackingHash = lackingRes;
                if (this.resourceLacking)
                    this.border.color = new Color(1f, 0f, 0f);
                else
                    this.border.color = new Color(1f, 1f, 1f);
                Color crystalColor = new Color(0f, 1f, 0f), 
                    woodColor = new Color(0f, 1f, 0f), 
                    energyColor = new Color(0f, 1f, 0f),
                    goldColor = new Color(0f, 1f, 0f);
                foreach( var r in lackingRes )
                {
                    switch( r )
                    {
                        case ResourceType.Crystal:
                            crystalColor = new Color(1f, 0f, 0f);
                            break;
                        case ResourceType.Wood:
                            woodColor = new Color(1f, 0f, 0f);
                            break;
                        case ResourceType.Energy:
                            energyColor = new Color(1f, 0f, 0f);
                            break;
                        case ResourceType.Gold:
                            goldColor = new Color(1f, 0f, 0f);
                            break;
                    }
                }
                this.PriceCrystal.color = crystalColor;
                this.PriceWood.color = woodColor;
                this.PriceEnergy.color = energyColor;
                this.PriceGold.color = goldColor;

                if ((cost.ContainsKey(ResourceType.Gold) && cost[ResourceType.Gold] > 0) || alwaysShow)
                    newResourceLacking = true;
            }
        }
        #endregion

        /// <summary>
        /// On low quality or for spells using fast GUI, the queue rotation tween and the whole
        /// progress sprite object are destroyed. Unity then reports UIprogress as null, so later
        /// fill updates skip it. QueueIcon must be assigned for this call.
        /// </summary>
        private void RemoveTweenIfNeeded()
        {
            if (QualityDetection.IsAtmost(Quality.Low) || spell.UseFastGUI)
            {
                TweenRotation QueueRotation = QueueIcon.GetComponent<TweenRotation>();
                if (QueueRotation != null)
                {
                    Destroy(QueueRotation);
                }
                if (UIprogress != null)
                {
                    UIprogress.fillAmount = 0;
                    Destroy(UIprogress.gameObject);
                }
            }
        }
    }
