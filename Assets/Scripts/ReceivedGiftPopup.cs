using UnityEngine;

/// <summary>
/// Shows a gift from a friend. Lives are kept by the server, which has already counted them; gold
/// is added to the profile here. The thank button sends a gift back when the sender is a known
/// friend.
/// </summary>
public class ReceivedGiftPopup : IngamePopup
{
	public UILabel FromLabel;
	public UILabel GiftLabel;
	public UIButton ThankButton;

	private GiftResponse gift;

	internal void SetGift(GiftResponse newGift)
	{
		gift = newGift;
		FromLabel.text = gift.name;
		GiftLabel.text = gift.amount + (gift.giftType == GiftType.GOLD ? " [gold]" : " [life]");
		if (gift.giftType == GiftType.GOLD && Session.Save != null)
		{
			Session.Save.AddGold(gift.amount);
			Session.SoftSave();
		}
		FriendInfo friend = Session.IntegrationService.GetFriendInfo(gift.uid);
		NGUITools.SetActive(ThankButton.gameObject, friend != null);
		if (friend != null)
		{
			UIEventListener.Get(ThankButton.gameObject).onClick = delegate(GameObject go)
			{
				System.Action next = onClose;
				onClose = null;
				Close();
				GuiBase.SendGiftPopup(next, friend);
			};
		}
	}
}
