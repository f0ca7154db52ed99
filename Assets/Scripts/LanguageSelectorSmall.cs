using System;
using UnityEngine;

/// <summary>
/// The small corner panel of the main menu and the campaign map: the language button, the
/// fullscreen button, and the duel icons (a duel waiting for a friend, a friend's duel
/// invitation). It is the panel GuiBase shows the duel state on.
/// </summary>
public class LanguageSelectorSmall : MonoBehaviour
{
	public CustomLanguageButton languageButton;
	public UIButton fullscreenButton;
	public UISprite fullscreenSprite;
	public UIButton duelButton;
	public UIButton duelInvitationButton;

	private string duelFriendUid;
	private string duelInvitationFriendUid;

	private void Awake()
	{
		UIEventListener.Get(fullscreenButton.gameObject).onClick = delegate(GameObject go)
		{
			Utils.ToggleFullscreen();
			SyncFullScreen();
		};
		UIEventListener.Get(duelButton.gameObject).onClick = delegate(GameObject go)
		{
			if (duelFriendUid != null)
			{
				GuiBase.WaitingDuelPopup(duelFriendUid);
			}
		};
		UIEventListener.Get(duelInvitationButton.gameObject).onClick = delegate(GameObject go)
		{
			if (duelInvitationFriendUid != null)
			{
				GuiBase.DuelRequestPopup(duelInvitationFriendUid);
			}
		};
		NGUITools.SetActive(duelButton.gameObject, false);
		NGUITools.SetActive(duelInvitationButton.gameObject, false);
		GuiBase.SetDuelIconsPanel(this);
	}

	internal void SetLanguageAction(Action action)
	{
		languageButton.action = action;
	}

	/// <summary>
	/// In the main menu the panel sits in the top right corner of the screen.
	/// </summary>
	internal void SetMainMenu()
	{
		SetPosition(GuiBase.PanelCenter, new Vector2(GuiBase.screenWidth / GuiBase.resizeKoef / 2f - 70f, GuiBase.screenHeight / GuiBase.resizeKoef / 2f - 70f));
		SyncFullScreen();
	}

	internal void SetPosition(GameObject parent, Vector2 position)
	{
		transform.parent = parent.transform;
		transform.localPosition = new Vector3(position.x, position.y, transform.localPosition.z);
	}

	internal void DisableLanguages()
	{
		NGUITools.SetActive(languageButton.gameObject, false);
	}

	internal void SyncFullScreen()
	{
		fullscreenSprite.spriteName = Utils.IsFullscreen() ? "minimize" : "maximize";
	}

	internal void SetDuelFriendUid(string friendUid)
	{
		if (this == null)
		{
			return;
		}
		duelFriendUid = friendUid;
		NGUITools.SetActive(duelButton.gameObject, friendUid != null);
	}

	internal void SetDuelInvitationFriendUid(string friendUid)
	{
		if (this == null)
		{
			return;
		}
		duelInvitationFriendUid = friendUid;
		NGUITools.SetActive(duelInvitationButton.gameObject, friendUid != null);
	}
}
