/*
 * Popup for an incoming duel request. It shows the requesting friend's photo and name, looked up
 * by uid through SetFriendUid. The accept and decline buttons each send the matching request to
 * the integration service and then close the popup.
 */
using System;
using UnityEngine;

public class DuelRequestPopup : IngamePopup {

	public UISprite Loading;
	public UITexture PhotoTexture;
	public UILabel FriendNameLabel;
	public UIButton AcceptDuelButton;
	public UIButton DeclineDuelButton;

	FriendInfo friendInfo;

	protected override void ManualStart()
	{
		UIEventListener.Get(DeclineDuelButton.gameObject).onClick = _ => {
			Session.IntegrationService.DuelDenyRequest();
			Close ();
		};
		UIEventListener.Get(AcceptDuelButton.gameObject).onClick = _ => {
			Session.IntegrationService.AcceptDuelRequest();
			Close ();
		};
	}

	public void SetFriendInfo (FriendInfo newFriendInfo) {
		friendInfo = newFriendInfo;
		friendInfo.GetPhoto(Loading.gameObject, PhotoTexture);
		// Trim removes the line break when either name part is empty.
		FriendNameLabel.text = (friendInfo.name + "\n" + friendInfo.lastName).Trim();
	}

	public void SetFriendUid(string uid) {
		FriendInfo friend = Session.IntegrationService.GetFriendInfo (uid);
		SetFriendInfo (friend);
	}
}
