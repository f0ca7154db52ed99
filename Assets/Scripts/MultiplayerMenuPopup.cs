/*
 * Multiplayer hub: on wake it clears lobby use and the game id, requests the player's info for the
 * friend button, and wires each button to the popup it opens. Online buttons stay disabled until
 * the service reports authorization, which ManualUpdate polls each frame, and partners without
 * full multiplayer lose three buttons and get a shorter window.
 */
using UnityEngine;

public class MultiplayerMenuPopup : IngamePopup {

  public UIButton QuickPlay;
  public UIButton ConnectToIP;
  public UIButton CreateGame;
  public UIButton GameList;
  public UIButton SkirmishButton;
  public UIButton LeaguesButton;
	public UISprite WindowPanel;
  public FriendSmallButton myFriendButton;
  public GameObject RightButtons;
  /// <summary>
  /// Once set true it is never reset, so polling stops after the first successful check.
  /// </summary>
  private bool authorized = false;

	protected override void ManualAwake()
	{
		Session.UseLobby = false;
		The.Multiplayer.gameId = null;
		UpdateRating();
    EventDelegate.Set(QuickPlay.onClick, StartQuickPlay);
    EventDelegate.Set(ConnectToIP.onClick, StartConnectToIP);
    EventDelegate.Set(CreateGame.onClick, StartCreateGame);
    EventDelegate.Set(GameList.onClick, StartGameList);
    EventDelegate.Set(SkirmishButton.onClick, StartSkirmish);
    EventDelegate.Set(LeaguesButton.onClick, 
      delegate {
        GuiBase.ShowLeaguesPopup();   
      }
    );

    CheckAuthorized();
		// The right buttons keep their x and move to y -183 to fit the 470-high window.
		if(!PartnerSetup.CurrentPartnerConfig.FullMultiplayer)
		{
			NGUITools.SetActive(ConnectToIP.gameObject, false);
			NGUITools.SetActive(CreateGame.gameObject, false);
			NGUITools.SetActive(GameList.gameObject, false);
			WindowPanel.height = 470;
			RightButtons.transform.localPosition = new Vector2(RightButtons.transform.localPosition.x, -183); 
		}
  }

  private void CheckAuthorized()
  {
    // Skirmish and leagues buttons are left as they are in both branches.
    if (Session.IntegrationService.IsAuthorized()) {
      authorized = true;
      UIUtils.SetEnabled(QuickPlay, true);
      UIUtils.SetEnabled(ConnectToIP, true);
      UIUtils.SetEnabled(CreateGame, true);
      UIUtils.SetEnabled(GameList, true);
    } else {
      UIUtils.SetEnabled(QuickPlay, false);
      UIUtils.SetEnabled(ConnectToIP, false);
      UIUtils.SetEnabled(CreateGame, false);
      UIUtils.SetEnabled(GameList, false);
    }
  }

  protected override void ManualUpdate()
	{
    if (!authorized) 
    {
			CheckAuthorized();
		}
	}

	private void UpdateRating()
	{
    if (Session.IntegrationServiceExists()) {
		  // The response is stored on The.Multiplayer before the friend button is refreshed from
		  // GetMyInfo.
		  Session.IntegrationService.RequestPlayerInfo(response =>
    	{
    	  The.Multiplayer.playerInfo = response;
    	  myFriendButton.SetFriendInfo(Session.IntegrationService.GetMyInfo());
    	});  
  	}
	}

	private void StartQuickPlay()
	{
		GuiBase.ShowQuickPlayPopup();
	}
  private void StartConnectToIP()
  {
    GuiBase.ShowConnectToIpPopup();
  }
	private void StartSkirmish()
	{
		GuiBase.ShowSkirmishPopup();
	}
  private void StartCreateGame()
  {
    GuiBase.ShowCreateMultiplayerGamePopup();
		// The create popup opens first; for port-restricted or symmetric NAT test results a
		// confirm popup with a listen warning follows.
		if(Multiplayer.ConnectionTestResult == ConnectionTesterStatus.LimitedNATPunchthroughPortRestricted || 
       Multiplayer.ConnectionTestResult == ConnectionTesterStatus.LimitedNATPunchthroughSymmetric)
		{
      Debug.Log(Multiplayer.ConnectionTestResult);
			GuiBase.ConfirmPopup(Localization.Get("PossibleListenProblems"), string.Empty);
		}
  }
  private void StartGameList()
  {
    GuiBase.ShowGameListPopupPopup();
  }
}
