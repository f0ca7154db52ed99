/*
 * Base behaviour for unlock buttons, plus a shared routine that spreads the effect of one unlock
 * or upgrade through the rest of the UI. A derived button calls ManualAwake to find its icon and
 * route clicks to the virtual Activate. Once initialized is set, re-enabling the button refreshes
 * it through the virtual GetNewState. TutorialAnimateObject places or removes a tutorial arrow,
 * with an optional click-blocking fade, under any object. UpdateDependenciesGeneric refreshes the
 * changed item's button, re-checks every unit, spell and building of the player's race against
 * that item, and queues popups listing what became available.
 */
using UnityEngine;
using System.Collections.Generic;

public class DefaultUnlockButton : MonoBehaviour {

    protected int maxLevel;
    protected int currentLevel;
    protected int currentHeroLevel;
    protected int nextLevel;
    protected int upgradeCost;
    internal int tierNr;
    internal bool initialized;

    public UILabel buttonName;
    public UISprite HeaderBg;

    public UILabel reqsDescr;
    public UISprite upgradeArrow;
    
    public UISprite icon;
    
    public UISprite ButtonBackground;
    
    public GameObject levelObject;
    public UILabel level;

    public Transform price;
    public Transform PriceBuy;

    public UILabel labelGold;
    public UILabel goldBuyLabel;

    public UISprite frame;
    public UISprite frameBg;  
    public string popupDescr;


    public System.Action goldNotify;

    //for prefabs set in unity
    public ArtifactPopup ingamePopupPrefab;


	protected UnlockButtonState unlockButtonState;


	protected void ManualAwake (){
        // Expects a child named TextureGameObject that has a child named Texture carrying a
        // UISprite.
        icon = transform.FindChild("TextureGameObject").FindChild("Texture").GetComponent<UISprite>();   
		UIEventListener.Get(gameObject).onClick = Activate;
	}


    void Start()
    {
		//init scrolling touch events
		if (transform.parent!=null){
			UIScrollView scrollView = transform.parent.GetComponent<UIScrollView>();
			if (scrollView!=null) {
				UIDragScrollView dragScrollViewScript = gameObject.AddComponent<UIDragScrollView>();
				dragScrollViewScript.scrollView = scrollView;
			}
		}
    }
	 
	/// <summary>
	/// Empty here. Derived buttons override it to recompute their state, and OnEnable reaches it
	/// through ReloadButton.
	/// </summary>
	internal protected virtual void GetNewState (){



	}
		
    protected virtual void Activate(GameObject go)
    {


    }

    void OnEnable()
    {
        // Skipped until initialized is true, so enabling a button that is not set up yet does not
        // query its state.
        if (initialized)
            ReloadButton();
    }

    protected void ReloadButton()
    {
        GetNewState();
    }

    public void TutorialAnimateObject(bool show, Vector3 arrowAngle, GameObject animateObject, Vector2 offset, bool blocker = true)
    {
        if (show )
        {
            if (animateObject != null)
            {
                // NGUITools.AddChild instantiates the prefab, so Unity appends "(Clone)" to the
                // name. Looking up that name lets repeated calls reuse one arrow instead of
                // stacking new ones.
                Transform existingArrows = animateObject.transform.FindChild("TutorialArrowAbilities(Clone)");
                Transform tutorialArrowAbilitiesClone;
                if (existingArrows == null)
                {
                    GameObject tutorialArrowPrefab = Resources.Load("ui/TutorialArrowAbilities") as GameObject;
                    // The blocker is only created together with a new arrow. A later call with
                    // blocker true on an existing arrow adds none.
                    if (blocker)
                    {
                        Transform backFade = NGUITools.AddChild(animateObject.gameObject, Resources.Load("ui/BackFade") as GameObject).transform;
                        // The fade is scaled far past the screen, placed behind at z 1 with depth
                        // -10, and has its collider on, so clicks outside the highlighted object
                        // are caught. It fades from alpha 0 to 0.5 over one second.
                        backFade.localScale = new Vector2(5000f, 5000f);
                        backFade.localPosition = new Vector3(0, 0, 1);
                        backFade.collider.enabled = true;
                        backFade.GetComponent<UISprite>().depth = -10;
                        TweenAlpha.Begin(backFade.gameObject, 1f, 0.5f).from = 0;

                    }

                    tutorialArrowAbilitiesClone = NGUITools.AddChild(animateObject.gameObject, tutorialArrowPrefab).transform;
                    tutorialArrowAbilitiesClone.transform.localEulerAngles = arrowAngle;
                }
                else
                {
                    tutorialArrowAbilitiesClone = existingArrows;
                }

                // The offset is reapplied on every call, then shifted by -50 on z.
                tutorialArrowAbilitiesClone.transform.localPosition = offset;
                tutorialArrowAbilitiesClone.transform.localPosition += new Vector3(0f, 0f, -50f);
            }
        }
        else
        {
            if (animateObject != null)
            {
                Transform existingArrows = animateObject.transform.FindChild("TutorialArrowAbilities(Clone)");
                if (existingArrows != null)
                {
                    Destroy(existingArrows.gameObject);
                    Transform backFade = animateObject.transform.FindChild("BackFade(Clone)");
                    if (backFade != null)
                    {
                        Destroy(backFade.gameObject);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Only the first of kind's building, spell and monster kinds that is not None is refreshed
    /// directly, checked in that order. The dictionaries below collect only keys, each with value
    /// 0, for the popups queued at the end.
    /// </summary>
    public static void UpdateDependenciesGeneric(SomeKind kind, int currentLevel)
    {
        Dictionary<BuildingKind, int> buildingList = new Dictionary<BuildingKind, int>();
        Dictionary<SpellKind, int> spellList = new Dictionary<SpellKind, int>();
        Dictionary<MonsterKind, int> unitList = new Dictionary<MonsterKind, int>();
        if (kind.buildingKind != BuildingKind.None)
        {
            BuildingUnlockButton.UpdateButtonsAndPopups(kind.buildingKind);
        }
        else if (kind.spellKind != SpellKind.None)
        {
            SpellUnlockButton.UpdateButtonsAndPopups(kind.spellKind);
        }
        else if (kind.monsterKind != MonsterKind.None)
        {
            UnitUnlockButton.UpdateButtonsAndPopups(kind.monsterKind);
        }

       //check units unlock
        foreach (var tier in TiersSetup.Monsters[Session.sessionPlayer.Race])
        {
            foreach (var unitKind in tier.Value)
            {
                MonsterConfig config = MonstersSetup.GetMonsterConfig(unitKind, showWarningPopup: true);
                Requirements currentPlayerReq = config.Reqs;

                // An item is refreshed whenever its requirements depend on kind at currentLevel.
                // It is listed in a popup only if the player now meets those requirements.
                if (currentPlayerReq.IsAffectedByGeneric(kind, currentLevel))
				{
                    if (currentPlayerReq.Fits(Session.sessionPlayer))
                    {
                        unitList.Add(unitKind, 0);
                    }
                    UnitUnlockButton.UpdateButtonsAndPopups(unitKind);
                }
            }
        }

        //check spells unlock
        foreach (var tier in TiersSetup.Spells[Session.sessionPlayer.Race])
        {
            foreach (var spellKind in tier.Value)
            {
                SpellConfig config = SpellsSetup.GetSpellConfig(spellKind);
                Requirements currentPlayerReq = config.Reqs;

                if (currentPlayerReq.IsAffectedByGeneric(kind, currentLevel))
				{
                    if (currentPlayerReq.Fits(Session.sessionPlayer))
                    {
                        spellList.Add(spellKind, 0);
                    }
                    SpellUnlockButton.UpdateButtonsAndPopups(spellKind);
                }
            }
        }
        //check buildings unlock
        foreach (BuildingRole role in System.Enum.GetValues(typeof(BuildingRole)))
        {
            // The None and Main roles are skipped. Each remaining role maps to one building kind
            // of the player's race.
            if (role != BuildingRole.None && role != BuildingRole.Main)
            {
                BuildingKind buildingKind;
                buildingKind = BuildingsSetup.GetBuildingKind(Session.sessionPlayer.Race, role);
                BuildingConfig buildingConfig = BuildingsSetup.GetBuildingConfig(buildingKind);
                Requirements currentPlayerReq = buildingConfig.Reqs;

                // Buildings already in autoUpgradedBuildingList are left out here because the last
                // queued popup reports them.
                if (currentPlayerReq.IsAffectedByGeneric(kind, currentLevel) && !Session.sessionPlayer.autoUpgradedBuildingList.ContainsKey(buildingKind))
				{
                    Debug.Log("Affected by:" + kind);
                    Debug.Log("Affected:" + buildingKind+" "+ currentLevel);
                    if (currentPlayerReq.Fits(Session.sessionPlayer))
                    {
                        buildingList.Add(buildingKind, 0);
                    }

                    BuildingUnlockButton.UpdateButtonsAndPopups(buildingKind);
                }
            }
        }

        // The lambdas capture the dictionaries, so each popup shows their contents at the time it
        // runs.
        GuiBase.AddPopupQueue(() => GuiBase.ShowNewItemsPopup(PopupEventType.NewBuildingsUnlocked, buildingList));
        GuiBase.AddPopupQueue(() => GuiBase.ShowNewItemsPopup(PopupEventType.NewSpellsAvailableForUnlock, null, spellList));
        GuiBase.AddPopupQueue(() => GuiBase.ShowNewItemsPopup(PopupEventType.NewUnitsAvailableForUnlock, null, null, unitList));
        // The auto-upgraded list is shown and then replaced with a new empty dictionary inside the
        // queued action, so buildings added before this popup runs are reported too. The small
        // build panels are refreshed only when that list is non-empty and a game logic exists.
        GuiBase.AddPopupQueue(() => {
            GuiBase.ShowNewItemsPopup(PopupEventType.NewBuildingsUnlocked, Session.sessionPlayer.autoUpgradedBuildingList);
            if (Session.sessionPlayer.autoUpgradedBuildingList.Count > 0 && The.gameLogic != null)
            {
                The.gameLogic.gui.UpdateSmallBuildPanels();
            }
            Session.sessionPlayer.autoUpgradedBuildingList = new Dictionary<BuildingKind, int>();
        });
    }
}
