/*
 * Popup showing a friend's profile. SetFriendInfo shows the photo and name, fills the stats label
 * at once from the basic info, then asks the friend info for more data with SetText as the
 * callback. SetText rebuilds the whole label with the response's campaigns, lives, names and
 * rating appended. The duel and gift buttons open their popups for the stored friend.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class FriendProfilePopup : IngamePopup {

	public UISprite Loading;
	public UITexture PhotoTexture;
	public UILabel FriendNameLabel;
	public UILabel StatsLabel;
	public UIButton SendGiftButton;
	public UIButton DuelButton;

	FriendInfo friendInfo;

	protected override void ManualStart()
	{
		UIEventListener.Get(DuelButton.gameObject).onClick = _ => {
			GuiBase.CreateDuelPopup(friendInfo);
		};
		UIEventListener.Get(SendGiftButton.gameObject).onClick = _ => {
			GuiBase.SendGiftPopup(null, friendInfo);
		};
	}

	public void SetFriendInfo ( FriendInfo newFriendInfo ) {
		friendInfo = newFriendInfo;
		friendInfo.GetPhoto(Loading.gameObject, PhotoTexture);
		FriendNameLabel.text = (friendInfo.name + "\n" + friendInfo.lastName).Trim();

		SetText (null, newFriendInfo);
		friendInfo.GetAdditionalData(SetText);
	}

	/// <summary>
	/// The text is always built from the stored friendInfo, not thisFriendInfo; a null response
	/// gives only name, last name and uid.
	/// </summary>
	private void SetText(FriendInfoResponse response, FriendInfo thisFriendInfo) {
		StringBuilder stringBuilder = new StringBuilder (256);

		stringBuilder.AppendLine (friendInfo.name);
		stringBuilder.AppendLine (friendInfo.lastName);
		stringBuilder.AppendLine (friendInfo.uid);

		if (response != null) {
			Debug.Log (response.ToString());
			if (response.campaigns != null) {
				// Each campaign entry becomes one "key=>value" line, in the dictionary's
				// enumeration order.
				foreach (KeyValuePair<string, int> c in response.campaigns)
				{
					stringBuilder.AppendLine(c.Key + "=>" + c.Value);
				}
			}	
			stringBuilder.AppendLine( response.livesAmount.ToString() );
			stringBuilder.AppendLine( response.lastName );
			stringBuilder.AppendLine( response.name );
			stringBuilder.AppendLine( response.rating.ToString() );
		}

		StatsLabel.text = stringBuilder.ToString ();
	}
}
