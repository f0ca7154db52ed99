/*
 * Popup for choosing a campaign level's difficulty. SetLevel stores the level, draws the versus
 * images and the two account buttons, then calls Init. Init either shows the four difficulty
 * buttons or, when the player lacks stars, hides them and offers a ruby purchase that re-runs Init
 * on success. Init also fills the name, description, per-difficulty rewards and completion checks,
 * sizes the panel, and binds each button to LoadLevel, which sets the session level and difficulty
 * and loads it.
 */
using UnityEngine;

public class DifficultySelector : IngamePopup
{
	/// <summary>
	/// Set by SetLevel and read later by Init and by LoadLevel on click.
	/// </summary>
	internal LevelConfig currentLevel;
	/// <summary>
	/// Read by Init for star counts and the current campaign; nothing in this class assigns it, so
	/// the caller must set it before SetLevel.
	/// </summary>
	internal SessionPlayer localPlayer;

	public GameObject buyStarsButton;
	public Transform easyButton;
	public Transform normalButton;
	public Transform hardButton;
	public Transform madButton;
	public UILabel levelNameLabel;
	public UILabel levelDescrLabel;
	public UILabel starsCountLabel;
	public UILabel oneTimeLabel;
	public UITexture leftUnit;
	public UITexture rightUnit;
	public FriendSmallButton MyAccount;
	public FriendSmallButton EnemyAccount;
	public UISprite mainPanel;

	private void LoadLevel(DifficultyLevel difficultyLevel )
	{
		// The session level changes only when a difficulty is clicked, so opening the popup alone
		// leaves the session untouched.
		Session.CurrentLevel = currentLevel;
		currentPlayer.DifficultyLevel = difficultyLevel;
		Session.LoadCurrentGameLevelOrComix();
	}
	
	public void SetLevel( LevelConfig levelConfig )
	{
		currentLevel = levelConfig;
		
		MonsterKind myMonster = Session.GetMyMonsterKind();
		MonsterKind enemyMonster = Session.GetEnemyMonster (currentLevel);
		if (leftUnit != null && rightUnit != null) { 
			// Passed by ref, so SetTextures may change the monster kinds before they reach the
			// account buttons below.
			VersusImages.SetTextures (leftUnit, rightUnit, ref myMonster, ref enemyMonster, VersusImageKind.Small);
		}

		if ( MyAccount != null && EnemyAccount != null ) {
			// Without an integration service, the own button gets only the monster kind and no
			// profile info.
			if ( Session.IntegrationServiceExists() ) {
				MyAccount.SetFriendInfo( Session.IntegrationService.GetMyInfo(), myMonster );
			} else {
				MyAccount.SetFriendInfo( myMonster );
			}
			EnemyAccount.SetFriendInfo( enemyMonster );
		}

		this.Init();
	}

	private void Init() {
		string scenename = currentLevel.GetLevelName();
		// Star totals are counted per campaign; in the count label green marks enough stars and
		// red, in the else branch, too few.
		if (localPlayer.IsStarsEnoughtForLevel(scenename, localPlayer.CurrentCampaign)) {
			starsCountLabel.text = "[00dd00]"+localPlayer.GetTotalStarsEarnedAndBought(localPlayer.CurrentCampaign) + "[-]"
				+ " / " + CampaignSetup.Campaigns[localPlayer.CurrentCampaign].GetNeededStartForLevel(currentLevel.Index) + " [star]";

			NGUITools.SetActive(easyButton.gameObject, true);
			NGUITools.SetActive(normalButton.gameObject, true);
			NGUITools.SetActive(hardButton.gameObject, true);
			NGUITools.SetActive(madButton.gameObject, true);
			NGUITools.SetActive(oneTimeLabel.gameObject, true);
			NGUITools.SetActive(buyStarsButton.gameObject, false);
		} else {
			// The star shortfall is turned into a ruby price and rounded up when the ratio gives a
			// fraction; for example, 3 missing stars at a ratio of 2 cost 6 rubies.
			int neededStars = CampaignSetup.Campaigns[localPlayer.CurrentCampaign].GetNeededStartForLevel(currentLevel.Index) - localPlayer.GetTotalStarsEarnedAndBought(localPlayer.CurrentCampaign);
			int neededRuby = (int)Mathf.Ceil( (float)(neededStars * RubySetup.StarToRubyRatio));
			
			NGUITools.SetActive(buyStarsButton, true);
			// The second argument turns the ruby price back into stars, e.g. 6 / 2 = 3.
			buyStarsButton.transform.FindChild("Label").GetComponent<UILabel>().text = string.Format(Localization.Get("UnlockStarsForRuby"), 
			                                                                                              neededRuby,
			                                                                                              neededRuby / RubySetup.StarToRubyRatio);
			
			// Assigning onClick replaces any earlier handler, so repeated Init calls do not stack
			// handlers; the lambda keeps this call's neededRuby.
			UIEventListener.Get(buyStarsButton).onClick = (GameObject a) =>{
				// On success the gold and ruby display refreshes and Init rebuilds the popup,
				// taking the first branch once the stars suffice; a failed conversion or a missing
				// service opens the payment window.
				if (Session.IntegrationServiceExists() && Session.IntegrationService.ConvertRubiesToStars(neededRuby))
				{
					currentPlayer.NotifyGoldAndRubies();
					Init();
				}
				else
				{
					if (!Session.IntegrationServiceExists()) Debug.LogError("Session.IntegrationService raven Nullllllll");
					GuiBase.OpenPaymentWindow();
				}
			};

			
			NGUITools.SetActive(easyButton.gameObject, false);
			NGUITools.SetActive(normalButton.gameObject, false);
			NGUITools.SetActive(hardButton.gameObject, false);
			NGUITools.SetActive(madButton.gameObject, false);
			NGUITools.SetActive(oneTimeLabel.gameObject, false);

			starsCountLabel.text = "[FF0000]"+localPlayer.GetTotalStarsEarnedAndBought(localPlayer.CurrentCampaign) + "[-]"
					+ " / " + CampaignSetup.Campaigns[localPlayer.CurrentCampaign].GetNeededStartForLevel(currentLevel.Index) + " [star]";
		}


		
		// EndlessIndex above zero marks an endless level, which shows the player's next endless
		// level number and a fixed description instead of per-scene keys.
		if (currentLevel.EndlessIndex > 0)
		{
			levelNameLabel.text = string.Format(Localization.Get("EndlessLevelIndex"), currentPlayer.GetNextEndlessLevel());
			if (levelDescrLabel != null)
			{
				levelDescrLabel.Localize("EndlessDescription");
			}
		}
		else
		{
			levelNameLabel.Localize(scenename + "Name");
			if (levelDescrLabel != null)
			{
				levelDescrLabel.Localize(scenename + "Descr");
			}
		}

		// completeRating ends as the highest completed difficulty, from Easy 1 to Insane 4, since
		// each later completed check overwrites it; Check marks are hidden for difficulties not
		// yet completed.
		int completeRating = 0;
		if (!currentPlayer.IsLevelCompletedAt(scenename, DifficultyLevel.Easy))
		{
			NGUITools.SetActive(easyButton.FindChild("Check").gameObject, false);
		}
		else completeRating = 1;

		if (!currentPlayer.IsLevelCompletedAt(scenename, DifficultyLevel.Normal))
		{
			NGUITools.SetActive(normalButton.FindChild("Check").gameObject, false);
		}
		else completeRating = 2;

		if (!currentPlayer.IsLevelCompletedAt(scenename, DifficultyLevel.Hard))
		{
			NGUITools.SetActive(hardButton.FindChild("Check").gameObject, false);
		}
		else completeRating = 3;

		
		if (!currentPlayer.IsLevelCompletedAt(scenename, DifficultyLevel.Insane))
		{
			NGUITools.SetActive(madButton.FindChild("Check").gameObject, false);
		}
		else completeRating = 4;

		// Stars still earnable at a difficulty are its rank minus completeRating, floored at zero:
		// after Normal (2) is completed, Easy and Normal show none, Hard 1 and Insane 2.
		easyButton.FindChild("RewardLabel").GetComponent<UILabel>().text = 
			string.Format(Localization.Get("LevelReward"),
			              Utils.Multiply("[star]", Mathf.Max(0, 1 - completeRating)),
			              currentPlayer.GetWinGoldEveryWin(DifficultyLevel.Easy, currentLevel));

		normalButton.FindChild("RewardLabel").GetComponent<UILabel>().text = 
			string.Format(Localization.Get("LevelReward"),
			              Utils.Multiply("[star]", Mathf.Max(0, 2 - completeRating)),
			              currentPlayer.GetWinGoldEveryWin(DifficultyLevel.Normal, currentLevel));
		
		hardButton.FindChild("RewardLabel").GetComponent<UILabel>().text = 
			string.Format(Localization.Get("LevelReward"),
			              Utils.Multiply("[star]", Mathf.Max(0, 3 - completeRating)),
			              currentPlayer.GetWinGoldEveryWin(DifficultyLevel.Hard, currentLevel));

		madButton.FindChild("RewardLabel").GetComponent<UILabel>().text = 
			string.Format(Localization.Get("LevelReward"),
			              Utils.Multiply("[star]", Mathf.Max(0, 4 - completeRating)),
			              currentPlayer.GetWinGoldEveryWin(DifficultyLevel.Insane, currentLevel));

		// One-time gold and experience rewards are listed only while the level has never been
		// completed; afterwards those sub-buttons and the label are hidden and the panel drops
		// from height 420 to 362.
		if (!currentPlayer.IsLevelCompleted(scenename))
		{
			easyButton.FindChild("OneTimeButton").FindChild("RewardLabel").GetComponent<UILabel>().text = 
				"+" + currentPlayer.GetLeftWinGoldOnce(DifficultyLevel.Easy, currentLevel) 
					+ " [gold]" + Utils.GetUnits(currentPlayer.GetLeftWinExpOnce(DifficultyLevel.Easy, currentLevel), "Xp", "\n+{0} [ffbb00]{1}[-]");
			
			normalButton.FindChild("OneTimeButton").FindChild("RewardLabel").GetComponent<UILabel>().text = 
				"+" + currentPlayer.GetLeftWinGoldOnce(DifficultyLevel.Normal, currentLevel)
					+ " [gold]" + Utils.GetUnits(currentPlayer.GetLeftWinExpOnce(DifficultyLevel.Normal, currentLevel), "Xp", "\n+{0} [ffbb00]{1}[-]");
			
			hardButton.FindChild("OneTimeButton").FindChild("RewardLabel").GetComponent<UILabel>().text = 
				"+" + currentPlayer.GetLeftWinGoldOnce(DifficultyLevel.Hard, currentLevel)
					+ " [gold]" + Utils.GetUnits(currentPlayer.GetLeftWinExpOnce(DifficultyLevel.Hard, currentLevel), "Xp", "\n+{0} [ffbb00]{1}[-]");
			
			madButton.FindChild("OneTimeButton").FindChild("RewardLabel").GetComponent<UILabel>().text = 
				"+" + currentPlayer.GetLeftWinGoldOnce(DifficultyLevel.Insane, currentLevel)
					+ " [gold]" + Utils.GetUnits(currentPlayer.GetLeftWinExpOnce(DifficultyLevel.Insane, currentLevel), "Xp", "\n+{0} [ffbb00]{1}[-]");

			mainPanel.height = 420;
		}
		else
		{
			NGUITools.SetActive(easyButton.FindChild("OneTimeButton").gameObject, false);
			NGUITools.SetActive(normalButton.FindChild("OneTimeButton").gameObject, false);
			NGUITools.SetActive(hardButton.FindChild("OneTimeButton").gameObject, false);
			NGUITools.SetActive(madButton.FindChild("OneTimeButton").gameObject, false);
			NGUITools.SetActive(oneTimeLabel.gameObject, false);
			
			mainPanel.height = 362;
		}

		// These handlers are reassigned on every Init, replacing the previous ones.
		UIEventListener.Get(easyButton.gameObject).onClick = (GameObject a) => LoadLevel(DifficultyLevel.Easy);
		UIEventListener.Get(normalButton.gameObject).onClick = (GameObject a) => LoadLevel(DifficultyLevel.Normal);
		UIEventListener.Get(hardButton.gameObject).onClick = (GameObject a) => LoadLevel(DifficultyLevel.Hard);
		UIEventListener.Get(madButton.gameObject).onClick = (GameObject a) => LoadLevel(DifficultyLevel.Insane);
	}
}
