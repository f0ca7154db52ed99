/*
 * Pre-defeat popup offering resurrect for rubies, restart, return to map, or statistics.
 * StartAnimation pauses the game and disables the camera effect, then slides the logo and button
 * panel in. Each closing path sets a defeat mode on the session and calls Close, which destroys
 * the popup and undoes the pause once. Update closes the popup whenever resurrection stops being
 * allowed.
 */
using UnityEngine;

public class PreloseScreen : MonoBehaviour
{
	public UIPanel Logo;
	
	public UIPanel FrontPanel;
	
	public GameObject statsButton;
	public GameObject buttonMap;
	public GameObject buttonRestart;
	public GameObject buttonResurrect;
	public GameObject buttonDontResurrect;
	
	public UILabel ResurrectPriceLabel;
	
	public GameObject buttonClose;
	
	public IngamePopup PanelMenu;

	private bool closed;

	private Vector3 logoPos;
	
	private GameInfo gameInfo;
	
	/// <summary>
	/// With no integration service, lives are not checked and restart always proceeds.
	/// </summary>
	private void RestartFromPreloseScreen()
	{
		if (!Session.IntegrationServiceExists() || Session.IntegrationService.IsLivesOk())
			Lose(DefeatMode.Restart);
		else
			GuiBase.ShowLifeAndVipPopup();
	}
	
	void Start ()
	{
		ResurrectPriceLabel.text = RubySetup.ResurrectPriceRuby + " [ruby]";
		PanelMenu.persistent = true;
		
		UIEventListener.Get(statsButton.gameObject).onClick = ShowStats;
		
		UIEventListener.Get(buttonRestart.gameObject).onClick = (a) => RestartFromPreloseScreen();

		UIEventListener.Get(buttonMap.gameObject).onClick = (a) =>
		{
			Lose(DefeatMode.HeroDeath);
		};

		// Closing by the cross counts as a hero death before the popup goes away.
		UIEventListener.Get(buttonClose.gameObject).onClick = (a) =>
		{
			Lose(DefeatMode.HeroDeath); // do not remove this

			Close();
		};

		UIEventListener.Get(buttonResurrect.gameObject).onClick = (a) =>
		{
					// Without an integration service, resurrecting works only with cheats on;
					// otherwise the click does nothing.
					if (Session.IntegrationServiceExists())
					{
						if (Session.IntegrationService.Consume(WealthType.RUBIES, RubySetup.ResurrectPriceRuby, TransactionType.Resurrect))
						{
							Session.SetResurrectMode(DefeatMode.Resurrect);
							Music.RestorePrevious();

							Close();
						}
						else
							GuiBase.OpenPaymentWindow();
					}
					else if (GlobalSetup.Cheats)
					{
						Session.SetResurrectMode(DefeatMode.Resurrect);
						Music.RestorePrevious();

						Close();
					}
		};

		UIEventListener.Get(buttonDontResurrect.gameObject).onClick = (a) =>
		{
			// This finishes the level as lost but does not call Close.
			Session.FinishLevel(FinishState.Lose);
		};
	}
	
	private void Lose(DefeatMode defeatMode)
	{
		Session.SetResurrectMode(defeatMode);
		Close();
	}

	private void Close()
	{
		// The flag makes PopPause run at most once, matching the single PushPause in
		// StartAnimation, even if several paths call Close.
		if (!closed)
		{
			NGUITools.DestroyImmediate(gameObject);
			The.gameLogic.PopPause();
			The.ui.cameraFX.enabled = true;
			closed = true;
		}
	}
	
	void Update()
	{
		if (!The.gameLogic.AllowRessurect)
		{
			Debug.Log("!The.gameLogic.AllowRessurect - close ressurect window");
			Close();
		}
	}
	
	
	internal void StartAnimation()
	{
		if (!The.gameLogic.AllowRessurect)
		{
			Close();
			return;
		}

		The.gameLogic.PushPause(spam: false, forceSpam: true);
		The.ui.cameraFX.enabled = false;
		RefreshData();
		
		// The logo fades in and shrinks from 30x to normal over 0.5 s. Then, after a 0.3 s delay,
		// it moves to logoPos while the panel fades in and rises to the centre over 0.3 s.
		float time = 0.5f;
		float logo2nd = 0.3f;
		float logoDelay = 0.3f;
		
		// RefreshData has already stored the logo's placed position in logoPos, so resetting to
		// the origin lets the second tween carry it back there.
		Logo.transform.localPosition = new Vector3(0, 0, 0);
		
		FrontPanel.alpha = 0;
		Logo.alpha = 0;

		TweenAlpha.Begin(Logo.gameObject, time, 1).from = 0;
		var scale = TweenScale.Begin(Logo.gameObject, time, new Vector3(1, 1, 1));
		scale.from = new Vector3(30, 30, 1);
		scale.method = UITweener.Method.EaseIn;
		
		EventDelegate.Set(scale.onFinished, delegate {
			var move2 = TweenPosition.Begin(Logo.gameObject, logo2nd, logoPos);
			move2.delay = logoDelay;
			
			var fadeBox = TweenAlpha.Begin(FrontPanel.gameObject, logo2nd, 1);
			fadeBox.from = 0;
			fadeBox.delay = logoDelay;
			
			var boxMove = TweenPosition.Begin(FrontPanel.gameObject, logo2nd, new Vector3(0, 0, 0));
			boxMove.delay = logoDelay;
		}, true);
	}

	private void ShowStats(GameObject go)
	{
		GuiBase.ShowStatisticsPopup(StatisticsFinishState.PreLose, null, null, null, "StatsFromPreloseScreen");
	}
	
	private void GenerateStats()
	{
		The.gameLogic.SetEndGameTime();
		// The stats button is shown only when the local player has game info to show.
		gameInfo = The.Players.Local.gameInfo;	

		if (gameInfo != null)
		{
			NGUITools.SetActive(statsButton, true);
		}
		else
		{
			NGUITools.SetActive(statsButton, false);
		}
	}
	
	private void RefreshData()
	{
		Logo.alpha = 0;
		// This starts the panel one scaled screen height below the centre, out of view.
		FrontPanel.transform.localPosition = new Vector3(0, -Screen.height * GuiBase.resizeKoef, 0);
		
		logoPos = Logo.transform.localPosition;
		GenerateStats();
	}
}
