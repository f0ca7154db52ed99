/*
 * Runs the main menu's button column. It shows or hides the Facebook and OK login buttons
 * according to the session's integration service. It spawns plain and big buttons as children of
 * movingPanel, and slides that panel, and optionally a logo, between a start and a raised position
 * with NGUI tweens. Awake resets the panel to startPosition before syncing the login buttons, so
 * the panel begins there.
 */
using UnityEngine;

public class MainMenuButtonPanel : MonoBehaviour
{
	public UIButton buttonPrefab;
	public UIButton bigButtonPrefab;
	public GameObject loading;
	public GameObject movingPanel;

	public UIButton fbLoginButton;
	public UIButton okLoginButton;
	public UIButton gameCircleButton;

	public MainMenu mainMenu;

	/// <summary>
	/// This is where movingPanel starts. TweenToMaxPosition keeps its x and z and only raises y
	/// from 60 to 213.
	/// </summary>
	private Vector3 startPosition = new Vector3(-270, 60f, -5);
	
	public  void LoginWithFb()
	{
		// The payment system is switched first, so the resync below shows the buttons according to
		// the new partner's login abilities.
		Session.IntegrationService.SwitchPaymentSystem(PartnerKind.Facebook);
		SyncLoginButtons();
	}

	public void LoginWithOk()
	{
		Session.IntegrationService.SwitchPaymentSystem(PartnerKind.OkAndroid);
		SyncLoginButtons();
	}

	void Awake()
	{
		StartPosition();
		SyncLoginButtons();
	}

	internal void EnableGameCircleButton(System.Action clickAction)
	{
		NGUITools.SetActive(gameCircleButton.gameObject, true);

		// EventDelegate.Set replaces any earlier onClick handlers, so after repeated calls only
		// the latest action runs.
		EventDelegate.Set(gameCircleButton.onClick, () => clickAction());
	}

	internal void SyncLoginButtons()
	{
		// Without an integration service, both login buttons are hidden.
		if (Session.IntegrationServiceExists()) {
			if (!Session.IntegrationService.CanLoginWithFacebook()) {
				NGUITools.SetActive(fbLoginButton.gameObject, false);
			} else {
				NGUITools.SetActive(fbLoginButton.gameObject, true);
			}
			
			if (!Session.IntegrationService.CanLoginWithOk()) {
				NGUITools.SetActive(okLoginButton.gameObject, false);
			} else {
				NGUITools.SetActive(okLoginButton.gameObject, true);
			}
		} else {
			NGUITools.SetActive(okLoginButton.gameObject, false);
			NGUITools.SetActive(fbLoginButton.gameObject, false);
		}
	}

	internal void HideLoading()
	{
		TweenAlpha tweenAlpha = TweenAlpha.Begin(loading, 0.5f, 0);

		// The loading object is deactivated only after the half-second fade to alpha 0 finishes.
		EventDelegate.Set(tweenAlpha.onFinished, () => NGUITools.SetActive(loading, false));
	}

	public void StartPosition()
	{
		movingPanel.transform.localPosition = startPosition;
	}

	public void TweenToStartPosition(float minMaxAnimTime)
	{
		TweenPosition.Begin(movingPanel, minMaxAnimTime, startPosition);
	}

	public void TweenToMaxPosition(float minMaxAnimTime)
	{
		TweenPosition.Begin(movingPanel, minMaxAnimTime, new Vector3(startPosition.x, 213f, startPosition.z));
	}

	public void TweenLogoToMaxPosition(GameObject logo, float minMaxAnimTime)
	{
		if (logo != null) {
			// This moves the logo's child named MovingPanel, not the logo itself, so the logo must
			// have such a child. A null logo is ignored.
			TweenPosition.Begin(logo.transform.FindChild("MovingPanel").gameObject, minMaxAnimTime, new Vector3(0, 80f, 0));
		}
	}

	public void TweenLogoToStartPosition(GameObject logo, float minMaxAnimTime)
	{
		if (logo != null) {
			TweenPosition.Begin(logo.transform.FindChild("MovingPanel").gameObject, minMaxAnimTime, new Vector3(0, 0f, 0));
		}
	}

	public Transform AddBigButton()
	{
		// The new button is parented under movingPanel, so it moves with the panel's tweens.
		GameObject childGo = NGUITools.AddChild(movingPanel, bigButtonPrefab.gameObject);
		return childGo.transform;
	}

	public Transform AddButton()
	{
		GameObject childGo = NGUITools.AddChild(movingPanel, buttonPrefab.gameObject);
		return childGo.transform;
	}
}
