/*
 * Shows a friend's full name, and its button sends that one friend a life gift, then closes and
 * opens the GiftSentPopup.
 */
using UnityEngine;

/// <summary>
/// Sends one friend a life.
/// </summary>
public class SendGiftPopup : IngamePopup
{
	public UILabel FriendName;
	public UIButton SendButton;

	private FriendInfo friendInfo;

	internal void SetFriendInfo(FriendInfo newFriendInfo)
	{
		friendInfo = newFriendInfo;
		FriendName.text = friendInfo.GetFullName();
		UIEventListener.Get(SendButton.gameObject).onClick = delegate(GameObject go)
		{
			Session.IntegrationService.GiveGiftRequest(new System.Collections.Generic.List<FriendInfo> { friendInfo }, GiftType.LIFE);
			// The onClose action is taken and cleared here, then handed to the GiftSentPopup, so
			// the chain goes on from that confirmation.
			System.Action next = onClose;
			onClose = null;
			Close();
			GuiBase.ShowDefaultIngamePopup(next, typeof(GiftSentPopup));
		};
	}
}
