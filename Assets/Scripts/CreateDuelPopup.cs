/*
 * Popup showing the friend picked for a duel, with buttons to create or cancel it. SetFriendInfo
 * must run before StartDuel, which reads the stored friend's uid.
 */
using System;
using UnityEngine;

public class CreateDuelPopup : IngamePopup {

	public UISprite Loading;
	public UITexture PhotoTexture;
	public UILabel FriendNameLabel;
	public UIButton CancelDuelButton;
	FriendInfo friendInfo;

	protected override void ManualStart()
	{
		UIEventListener.Get(CancelDuelButton.gameObject).onClick = _ => {
			Debug.Log ("Cancel!?");
			Session.IntegrationService.DuelCancelRequest();
			Close ();
		};

	}

	public void SetFriendInfo ( FriendInfo newFriendInfo ){
		friendInfo = newFriendInfo;
		friendInfo.GetPhoto(Loading.gameObject, PhotoTexture);
		// Trim drops the line break when either name part is empty, so "Ann" with no last name
		// stays on one line.
		FriendNameLabel.text = (friendInfo.name + "\n" + friendInfo.lastName).Trim();
	}

	public void StartDuel() {
		Session.IntegrationService.CreateDuel( friendInfo.uid );
	}
}
