/*
 * Lists the friends short of lives and sends each a life gift in one request, then closes and
 * opens the MultipleGiftSentPopup.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Offers to send a life to every friend who is short of lives.
/// </summary>
public class SendMassGiftPopup : IngamePopup
{
	public UILabel FriendsLabel;
	public UIButton SendButton;

	private List<FriendInfo> friends = new List<FriendInfo>();

	internal void ReloadFriends()
	{
		friends = new List<FriendInfo>();
		List<string> names = new List<string>();
		foreach (FriendInfo friend in Session.IntegrationService.GetFriends())
		{
			// A friend with no info response counts as short of lives; with MaxLives 5, a friend
			// at 4 lives qualifies and one at 5 does not.
			if (friend.friendInfoResponse == null || friend.friendInfoResponse.livesAmount < RubySetup.MaxLives)
			{
				friends.Add(friend);
				names.Add(friend.GetFullName());
			}
		}
		FriendsLabel.text = string.Join("\n", names.ToArray());
		SendButton.isEnabled = friends.Count > 0;
		UIEventListener.Get(SendButton.gameObject).onClick = delegate(GameObject go)
		{
			// Guards the case where no friend qualifies, so no empty gift request is sent.
			if (friends.Count == 0)
			{
				return;
			}
			Session.IntegrationService.GiveGiftRequest(friends, GiftType.LIFE);
			System.Action next = onClose;
			onClose = null;
			Close();
			GuiBase.ShowDefaultIngamePopup(next, typeof(MultipleGiftSentPopup));
		};
	}
}
