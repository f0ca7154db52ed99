using UnityEngine;

/// <summary>
/// The pause menu (in a match; UnlockScreenMenu on the upgrade screen): resume, restart the level,
/// sound, fullscreen, shortcuts, and leave to the campaign map or the main menu.
/// </summary>
public class IngameMenu : IngamePopup
{
	public UIButton ResumeButton;
	public UIButton RestartButton;
	public UIButton LeaveButton;
	public UIButton MainMenuButton;
	public UIButton SoundButton;
	public UIButton FullscreenButton;
	public UIButton ShortcutsButton;
	public UISprite FullscreenSprite;

	protected override void ManualAwake()
	{
		persistent = true;
		UIEventListener.Get(ResumeButton.gameObject).onClick = delegate(GameObject go) { Close(); };
		UIEventListener.Get(RestartButton.gameObject).onClick = delegate(GameObject go)
		{
			Close();
			Session.LoadLevel(Session.CurrentLevel);
		};
		UIEventListener.Get(LeaveButton.gameObject).onClick = delegate(GameObject go)
		{
			Close();
			QuitNetworkMatch();
			Session.LoadScene(Session.GameType == GameType.Campaign ? "UpgradeScreen" : Session.GameType == GameType.AfterNetwork ? "Multiplayer" : "MainMenu");
		};
		UIEventListener.Get(MainMenuButton.gameObject).onClick = delegate(GameObject go)
		{
			Close();
			QuitNetworkMatch();
			Session.LoadScene("MainMenu");
		};
		UIEventListener.Get(SoundButton.gameObject).onClick = delegate(GameObject go)
		{
			UIUtils.ToggleSound();
			SyncSound();
		};
		UIEventListener.Get(FullscreenButton.gameObject).onClick = delegate(GameObject go)
		{
			Utils.ToggleFullscreen();
			SyncFullScreen();
		};
		UIEventListener.Get(ShortcutsButton.gameObject).onClick = delegate(GameObject go)
		{
			GuiBase.ShowShortcuts = !GuiBase.ShowShortcuts;
		};
	}

	// Leaving a network match loses it: the other peer wins, the lobby hears of it and the peers
	// part (NetworkLogic.OnQuit); this side goes at once, without the match's end.
	private static void QuitNetworkMatch()
	{
		if (NetworkLogic.IsNetworkGame() && The.networkLogic != null)
		{
			The.gameLogic.GameEnded = true;
			The.networkLogic.OnQuit();
		}
	}

	/// <summary>
	/// Restart and leave belong to a running match; only a campaign mission can be restarted (a
	/// skirmish or network match is set up by its menu).
	/// </summary>
	protected override void BeforeStartAnimation()
	{
		bool inMatch = The.gameLogic != null && Session.CurrentLevel != null;
		NGUITools.SetActive(RestartButton.gameObject, inMatch && Session.GameType == GameType.Campaign);
		NGUITools.SetActive(LeaveButton.gameObject, inMatch);
		SyncSound();
		SyncFullScreen();
	}

	private void SyncSound()
	{
		SdUtils.SetSpriteName(SoundButton.tweenTarget, UIUtils.IsSoundMuted() ? "sound-off" : "sound-on");
	}

	internal void SyncFullScreen()
	{
		FullscreenSprite.spriteName = Utils.IsFullscreen() ? "minimize" : "maximize";
	}
}
