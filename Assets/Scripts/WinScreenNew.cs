/*
 * Runs the victory screen and then a chain of reward popups. Callers fill it through the Set
 * methods and then call StartAnimation, as RandomDataAndAnimation does; the animations read the
 * fields those setters fill, so the setters must run first. StartAnimation resets the visuals,
 * scales in the logo, then slides in the logo and front panel, and when the panel lands
 * StartStarsAnimation counts up gold and experience and tweens the stars one after another. A
 * click on a reward or share button starts the ShowPopups coroutine, which opens one popup per
 * non-empty reward group. It waits on the shared next flag, which each popup's close callback
 * sets, and finally runs closeAction.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WinScreenNew : MonoBehaviour
{
	const float StarAnimTime = 0.4f;
	/// <summary>
	/// Fly-in factors: a star starts at its slot position times PosTween and at SizeTween times its
	/// size on every axis.
	/// </summary>
	const float PosTween = 20;
	const float SizeTween = 50;

	public Transform goldRewardObject;
	public Transform starsRewardObject;
	public Transform starsObject;

	public UIPanel Logo;
	public UIPanel FrontPanel;
	private Vector3 logoPos;
	private Vector3 frontPanelPos;
	private Vector3 backPanelPos;

	public Transform star1;
	public Transform star2;
	public Transform star3;
	public Transform star4;

	private List<Vector3> starPos = new List<Vector3> ();
	private List<Transform> stars = new List<Transform> ();

	public UILabel goldReward;
	public UILabel starsReward;
	public UISprite starsRewardStar2;

	public GameObject rewardButton;
	public GameObject rewardButtonSmall;
	public GameObject statsButton;
	
	public GameObject shareButtonBig;

	public Transform BottomPanel;
	
	/// <summary>
	/// starsCount is the stars won this time, starsCountOld those held before, and animatedStart
	/// how many new stars have started animating; AddStar shows animatedStart.
	/// </summary>
	private int starsCount;
	/// <summary>
	/// SetGold fills this; StartStarsAnimation tweens the gold label to it.
	/// </summary>
	public int goldCount;
	private int starsCountOld;
	private int animatedStart;

	public UILabel ExpCurrentLevel;
	public UILabel ExpNextLevel;
	public UILabel ExpCurrentExp;
	public UILabel ExpNextExp;
	public UISlider ExpSlider;

	/// <summary>
	/// SetBuildings, SetUnits and SetSpells fill these groups; ShowPopups shows each non-empty one.
	/// </summary>
	private Dictionary<BuildingKind, int> newBuildings = new Dictionary<BuildingKind, int> ();
	private Dictionary<BuildingKind, int> upgradedBuildings = new Dictionary<BuildingKind, int> ();
	private Dictionary<SpellKind, int> upgradedSpells = new Dictionary<SpellKind, int> ();
	private Dictionary<MonsterKind, int> upgradedUnits = new Dictionary<MonsterKind, int> ();
	private Dictionary<SpellKind, int> newSpells = new Dictionary<SpellKind, int> ();
	private Dictionary<MonsterKind, int> newUnits = new Dictionary<MonsterKind, int> ();
	/// <summary>
	/// SetArtifacts and SetBrokenArtifacts store the caller's list objects themselves.
	/// </summary>
	private List<Artifact> collectedArtifacts = new List<Artifact> ();
	private List<Artifact> brokenArtifacts = new List<Artifact> ();

	/// <summary>
	/// Runs once at the end of ShowPopups; when it is null, it is skipped.
	/// </summary>
	private Action closeAction;

	/// <summary>
	/// Each Start...Animation method clears next before its popup opens, and the popup's close
	/// callback sets it, which releases ShowPopups.
	/// </summary>
	private bool next = false;

	/// <summary>
	/// Scales the logo, panel and bottom-panel durations; star tweens use StarAnimTime unscaled.
	/// </summary>
	float animSpeed = 1;

	private GameInfo gameInfo;
	
	private DifficultyLevel difficultyLevel;

	/// <summary>
	/// Shows the running star total and pulses the star icon, except on the initial zero call.
	/// </summary>
	void AddStar(int currentStars)
	{
		starsReward.text = currentStars + "";
		if (currentStars > 0)
		{
			// The icon grows from 1 to 2 times its size while fading from 1 to 0, so each pulse
			// ends hidden.
			TweenScale.Begin(starsRewardStar2.gameObject, StarAnimTime, new Vector3(2, 2, 1)).from = Vector3.one;;
			TweenAlpha.Begin(starsRewardStar2.gameObject, StarAnimTime, 0).from = 1;
		}
	}
	
	void Start()
	{
		// Only the stats button is wired here; the reward buttons are wired in SetAction.
		UIEventListener.Get(statsButton.gameObject).onClick = ShowStats;
	}
	
	private void ShowStats(GameObject go)
	{
		GuiBase.ShowStatisticsPopup(StatisticsFinishState.WinCampaign, null, null, null, "Stats from new screen win");
	}
	
	private void GenerateStats()
	{
		// The stats button shows only when the session player has game info; ShowStats itself
		// passes no data.
		gameInfo = Session.GetPlayer().gameInfo;
		
		if (gameInfo != null)
		{
			NGUITools.SetActive(statsButton, true);
		}
		else
		{
			NGUITools.SetActive(statsButton, false);
		}
	}
	
	internal void StartAnimation()
	{
		// Zeroes the labels and star alphas first, so a repeated call starts from a blank screen.
		RefreshData();

		// With animSpeed 1, the logo scales in for 0.5 s, waits 0.3 s, then moves for 0.3 s.
		float time = 0.5f * animSpeed;
		float logo2Nd = 0.3f * animSpeed;
		float logoDelay = 0.3f * animSpeed;
		
		// Centring happens after the saved layout position, so the later move runs from the centre
		// to logoPos.
		Logo.transform.localPosition = new Vector3(0, 0, 0);

		Logo.alpha = 0;
		FrontPanel.alpha = 0;
		// The bottom panel stays 70 units below until StartStarsAnimation tweens it back to
		// backPanelPos.
		BottomPanel.localPosition = new Vector3(0, -70, 0);
		
		TweenAlpha.Begin(Logo.gameObject, time, 1).from = 0;
		var scale = TweenScale.Begin(Logo.gameObject, time, Vector3.one);
		// EaseIn scale from 30 down to 1, so the logo shrinks onto the screen.
		scale.from = new Vector3(30, 30, 1);
		scale.method = UITweener.Method.EaseIn;
		
		// Chain: logo scale-in, then logo and front panel move after a delay, then stars animate
		// when the panel arrives.
		EventDelegate.Set(scale.onFinished, delegate
		{
			var logoMove = TweenPosition.Begin(Logo.gameObject, logo2Nd, logoPos);
			logoMove.delay = logoDelay;
			
			var fadeBox = TweenAlpha.Begin(FrontPanel.gameObject, logo2Nd, 1);
			fadeBox.from = 0;
			fadeBox.delay = logoDelay;
			
			var boxMove = TweenPosition.Begin(FrontPanel.gameObject, logo2Nd, frontPanelPos);
			boxMove.delay = logoDelay;
			// The panel drops in from Screen.height / GuiBase.resizeKoef above its layout spot.
			boxMove.from = new Vector3(0, Screen.height / GuiBase.resizeKoef);

			EventDelegate.Set(boxMove.onFinished, StartStarsAnimation, true);

		}, true);
	}

	/// <summary>
	/// Slots are 1-based (index 0 is a null placeholder). Each star's finish callback starts the
	/// next slot until animatedStart reaches starsCount. Example: old=1, new=2 animates slots 2 and
	/// 3.
	/// </summary>
	private void AnimateStar(int starSlotNr)
	{
		var star = stars[starSlotNr];
		
		// This is counted before the tween, so the finish callback shows the running total.
		// Example: with old 1 and new 2, slot 2 finishes with AddStar(1) and starts slot 3, which
		// finishes with AddStar(2) and stops, since 2 equals starsCount.
		animatedStart++;
		
		TweenScale.Begin(star.gameObject, StarAnimTime, Vector3.one).from = Vector3.one * SizeTween;
		TweenAlpha.Begin(star.gameObject, StarAnimTime, 1).from = 0;
		var move = TweenPosition.Begin(star.gameObject, StarAnimTime, starPos[starSlotNr]);
		
		// Stars fly in from their slot position scaled by PosTween, so a slot at (10,5) starts
		// from (200,100).
		move.from = new Vector3(starPos[starSlotNr].x * PosTween, starPos[starSlotNr].y * PosTween, 0);
		
		EventDelegate.Set(move.onFinished, delegate
		{
			AddStar(animatedStart);
			
			if (animatedStart < starsCount)
				AnimateStar(starSlotNr + 1);
			
		}, true);
		
	}

	internal void StartStarsAnimation()
	{
		// Runs in parallel with the counters below, taking 0.8 × animSpeed seconds.
		TweenPosition moveBottom = TweenPosition.Begin(BottomPanel.gameObject, 0.8f * animSpeed, backPanelPos);
		
		moveBottom.method = UITweener.Method.BounceIn;
		
		// Without an integration service there is no sharing and the reward button stays.
		if (Session.IntegrationServiceExists())
		{
			if (Session.IntegrationService.AutoShare())
			{
				ShareAction(true);
			}
			
			if (Session.IntegrationService.CanShare())
			{
				// The big share button replaces the reward button; its click shares and then still
				// starts the popup chain.
				NGUITools.SetActive(rewardButton, false);
				NGUITools.SetActive(shareButtonBig, true);
				UIUtils.SetEnabled(shareButtonBig.transform, true);
				
				UIEventListener.Get(shareButtonBig.gameObject).onClick = delegate(GameObject a)
				{
					ShareAction(false);
					StartCoroutine("ShowPopups");
				};
			}
		}
			
		// RefreshData set this label to "0" beforehand.
		TweenLabelText.Begin(goldReward.gameObject, 1, goldCount);
		
		UpdateExp();
		
		// Zero shows "0" and skips the pulse.
		AddStar(0);

		// Previously earned stars appear half-transparent; the new ones animate in after them.
		if (starsCountOld >= 1) star1.GetComponent<UISprite>().alpha = 0.5f;
		if (starsCountOld >= 2) star2.GetComponent<UISprite>().alpha = 0.5f;
		if (starsCountOld >= 3) star3.GetComponent<UISprite>().alpha = 0.5f;
		if (starsCountOld >= 4) star4.GetComponent<UISprite>().alpha = 0.5f;
		
		// Starts at the slot after the old stars. old+new above 4 would index past the list.
		if (starsCount > 0)
			AnimateStar(starsCountOld + 1);
	}
	
	private void ShareAction(bool automatic)
	{
		// Shares the total of old and new stars.
		Session.IntegrationService.ShareWin(starsCountOld + starsCount, difficultyLevel, automatic);
	}
	
	/// <summary>
	/// Replaces the session player with a generated test player and plays the screen on its data.
	/// </summary>
	public void RandomDataAndAnimation()
	{
		SessionPlayer player = Session.GetPlayer();
		player = GuiTestUtils.CreatePlayer();
		Session.sessionPlayer = player;

		GameInfo current = player.gameInfo;

		var win = this;
		win.transform.localPosition = new Vector3(0, 0, -40);
		win.SetDifficulty(player.DifficultyLevel);
		win.SetStars(current.RewardStars, current.RewardStarsOld);
		win.SetBuildings(current.NewBuildings);
		win.SetUnits(current.NewMonsters);
		win.SetSpells(current.NewSpells);
		win.SetArtifacts(current.CollectedArtifacts);
		win.SetBrokenArtifacts(current.BrokenArtifacts);
		win.SetGold(current.TotalGold);
		// With null, the buttons still start the popups, but nothing runs after the last one.
		win.SetAction(null);
		win.StartAnimation();
	}

	void UpdateExp()
	{
	   SessionPlayer player = Session.GetPlayer(); //mine player
	   float current = player.CurrentExperience;

	   float previous = player.GetExpForPrevLevel(); 
	   float nextLevelExp = player.GetExpForNextLevel(); 
		
		float currentLvl = player.CurrentHeroLevel;

		// Clamps previous to current so the slider value is never negative. If nextLevelExp equals
		// previous the division yields infinity or NaN.
		previous = Mathf.Min(previous, current);
		
		// Example: previous 100, current 150, next 200 gives (150 - 100) / (200 - 100) = 0.5.
		float slideValue = (current - previous) / (nextLevelExp - previous);
		
		TweenSliderValue.Begin(ExpSlider.gameObject, 1, slideValue).from = 0;
		TweenLabelText.Begin(ExpCurrentExp.gameObject, 1, (int)current);
		// The target shows unformatted, for example "/ 200".
		ExpNextExp.text = "/ " + nextLevelExp;
		ExpCurrentLevel.text = currentLvl.ToString();
		ExpNextLevel.text = (currentLvl + 1).ToString();
	}

	void RefreshData()
	{
		goldReward.text = "0";
		starsReward.text = "0";

		Logo.alpha = 0;
		// Hidden until the first AddStar pulse, which fades it out again.
		starsRewardStar2.GetComponent<UISprite>().alpha = 0;
		star1.GetComponent<UISprite>().alpha = 0;
		star2.GetComponent<UISprite>().alpha = 0;
		star3.GetComponent<UISprite>().alpha = 0;
		star4.GetComponent<UISprite>().alpha = 0;

		// Index 0 is padding so star numbers map straight to list indices.
		starPos = new List<Vector3>
		{
			Vector3.zero, 
			star1.localPosition, 
			star2.localPosition, 
			star3.localPosition, 
			star4.localPosition
		};

		// Kept parallel to starPos, so stars[n] flies to starPos[n].
		stars = new List<Transform> { null, star1, star2, star3, star4 };

		// These reads capture the layout positions that the animations later tween back to, so
		// they must run before any tween moves the objects.
		logoPos = Logo.transform.localPosition;
		frontPanelPos = FrontPanel.transform.localPosition;
		backPanelPos = BottomPanel.localPosition;
		
		// Runs last and decides whether the stats button is shown.
		GenerateStats();
	}

	/// <summary>
	/// Shows each non-empty popup group in a fixed order and waits until its close callback sets
	/// next. closeAction runs after the last group. A second click on the reward or share buttons
	/// can start a second coroutine in parallel.
	/// </summary>
	protected IEnumerator ShowPopups()
	{
		
		// Example: with only units and artifacts non-empty, it shows the new-units popup, waits,
		// shows the artifacts popup, waits, then runs closeAction.
		if (newBuildings.Count > 0)
		{
			StartBuildingsAnimation();
			while (!next)
			{
				yield return null;
			}
		}
		if (upgradedBuildings.Count > 0)
		{
			StartUpgradeBuildingsAnimation();
			while (!next)
			{
				yield return null;
			}
		}
		if (newUnits.Count > 0)
		{
			StartNewUnitsAnimation();
			while (!next)
			{
				yield return null;
			}
		}
		if (newSpells.Count > 0)
		{
			StartNewSpellsAnimation();
			while (!next)
			{
				yield return null;
			}
		}
		if (upgradedUnits.Count > 0)
		{
			StartUpgradedUnitsAnimation();
			while (!next)
			{
				yield return null;
			}
		}
		if (upgradedSpells.Count > 0)
		{
			StartUpgradedSpellsAnimation();
			while (!next)
			{
				yield return null;
			}
		}
		if (collectedArtifacts.Count > 0)
		{
			StartNewArtifactsAnimation();
			while (!next)
			{
				yield return null;
			}
		}
		if (brokenArtifacts.Count > 0)
		{
			StartBrokenArtifactsAnimation();
			while (!next)
			{
				yield return null;
			}
		}
		
		
		// If every group is empty, this runs right away on the click.
		if (closeAction != null)
			closeAction();
	}

	internal void SetAction(Action action)
	{
		closeAction = action;
		
		// The reward buttons are wired only here, so SetAction must be called for them to start
		// the popups.
		UIEventListener.Get(rewardButton.gameObject).onClick = (go) => StartCoroutine("ShowPopups");
		
		UIEventListener.Get(rewardButtonSmall.gameObject).onClick = (go) => StartCoroutine("ShowPopups");
	}

	void Awake()
	{

	}

	internal void SetGold(int totalGold)
	{
		goldCount = totalGold;
	}

	public void SetStars(int newStarCount, int oldStarsCount)
	{
		Debug.Log("Bilo: " + oldStarsCount + " zarabotal:+" + newStarCount);
		// Resets the counter so a new run of the stars counts from zero.
		animatedStart = 0;
		starsCount = newStarCount;
		starsCountOld = oldStarsCount;
	}
	
	public void SetDifficulty(DifficultyLevel difficulty)
	{
		difficultyLevel = difficulty;
	}

	public void StartBuildingsAnimation()
	{
		// The previous group's callback left next true; without this reset, the coroutine would
		// pass this group's wait at once.
		next = false;


		// From the calls here, the arguments are buildings, spells, units, an artifact list, and
		// then the close callback.
		GuiBase.ShowNewItemsPopup(PopupEventType.NewBuildingsUnlocked, newBuildings, null, null, null, delegate {next = true;});
	}

	public void StartUpgradeBuildingsAnimation()
	{
		next = false;


		GuiBase.ShowNewItemsPopup(PopupEventType.UpgradedBuildings, upgradedBuildings, null, null, null, delegate {next = true;});
	}

	public void StartNewArtifactsAnimation()
	{
		next = false;

		GuiBase.ShowNewItemsPopup(PopupEventType.NewArtifactsFound, null, null, null, collectedArtifacts, delegate {next = true;});
	}

	public void StartNewUnitsAnimation()
	{
		next = false;

		GuiBase.ShowNewItemsPopup(PopupEventType.NewUnitsUnlocked, null, null, newUnits, null, delegate {next = true;});
	}

	public void StartNewSpellsAnimation()
	{
		next = false;

		GuiBase.ShowNewItemsPopup(PopupEventType.NewSpellsUnlocked, null, newSpells, null, null, delegate {next = true;});
	}

	public void StartUpgradedUnitsAnimation()
	{
		next = false;

		GuiBase.ShowNewItemsPopup(PopupEventType.UpgradedUnits, null, null, upgradedUnits, null, delegate {next = true;});
	}

	public void StartUpgradedSpellsAnimation()
	{
		next = false;

		GuiBase.ShowNewItemsPopup(PopupEventType.UpgradedSpells, null, upgradedSpells, null, null, delegate {next = true;});
	}

	public void StartBrokenArtifactsAnimation()
	{
		next = false;
		// Same callback as the other groups, written as a lambda.
		Action action = () => next = true;
		GuiBase.ShowNewItemsPopup(PopupEventType.BrokenArtifacts, null, null, null, brokenArtifacts, action);
	}
	
	public void SetBuildings(Dictionary<BuildingKind, int> newBuildingsList)
	{
		// Fresh dictionaries on each call, so entries from an earlier call never mix in.
		upgradedBuildings = new Dictionary<BuildingKind, int>();
		newBuildings = new Dictionary<BuildingKind, int>();

		// A value above 1 counts as an upgrade; 1 or less counts as a new unlock. The same split
		// is used for units and spells.
		foreach (var building in newBuildingsList)
		{
			// Example: a value of 3 goes to upgradedBuildings, while values of 1 or 0 go to
			// newBuildings.
			if (building.Value > 1)
			{
				upgradedBuildings.Add(building.Key, building.Value);
			}
			else
			{
				newBuildings.Add(building.Key, building.Value);
			}
		}
	}

	public void SetArtifacts(List<Artifact> newCollectedArtifacts)
	{
		// Keeps the passed list itself, so later changes to it show up in the popup.
		collectedArtifacts = newCollectedArtifacts;
	}

	public void SetBrokenArtifacts(List<Artifact> newBrokenArtifacts)
	{
		brokenArtifacts = newBrokenArtifacts;
	}

	public void SetUnits(Dictionary<MonsterKind, int> newMonsters)
	{
		// Same split as SetBuildings: values above 1 count as upgrades.
		upgradedUnits = new Dictionary<MonsterKind, int>();
		newUnits = new Dictionary<MonsterKind, int>();

		foreach (var unit in newMonsters)
		{
			if (unit.Value > 1)
			{
				upgradedUnits.Add(unit.Key, unit.Value);
			}
			else
			{
				newUnits.Add(unit.Key, unit.Value);
			}
		}
	}

	public void SetSpells(Dictionary<SpellKind, int> spells)
	{
		// Same split again: values above 1 count as upgrades.
		upgradedSpells = new Dictionary<SpellKind, int>();
		newSpells = new Dictionary<SpellKind, int>();

		foreach (var spell in spells)
		{
			if (spell.Value > 1)
			{
				upgradedSpells.Add(spell.Key, spell.Value);
			}
			else
			{
				newSpells.Add(spell.Key, spell.Value);
			}
		}
	}
}
