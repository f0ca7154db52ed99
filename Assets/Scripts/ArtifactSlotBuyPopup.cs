using System;
using UnityEngine;

/// <summary>
/// Buys one more backpack slot for rubies; after a purchase the artifact that was waiting for a
/// place gets the success action (e.g. the equip that failed is retried).
/// </summary>
public class ArtifactSlotBuyPopup : IngamePopup
{
	public UILabel PriceLabel;
	public UILabel SlotsLabel;
	public UISprite ArtifactIcon;
	public UIButton BuyButton;

	private Artifact artifact;
	private Action onSuccess;

	internal void SetArtifact(Artifact item, Action newOnSuccess)
	{
		artifact = item;
		onSuccess = newOnSuccess;
		UIEventListener.Get(BuyButton.gameObject).onClick = delegate(GameObject go) { Buy(); };
	}

	internal void RefreshData()
	{
		SessionPlayer player = Session.sessionPlayer;
		PriceLabel.text = RubySetup.GetSlotPrice(player.BackpackSize) + " [ruby]";
		SlotsLabel.text = player.BackpackSize.ToString();
		NGUITools.SetActive(ArtifactIcon.gameObject, artifact != null);
		if (artifact != null)
		{
			ArtifactIcon.spriteName = artifact.ArtifactKind.ToString();
		}
	}

	private void Buy()
	{
		if (Session.sessionPlayer.BuyArtifactSlot())
		{
			Close();
			if (onSuccess != null)
			{
				onSuccess();
			}
		}
		else
		{
			RefreshData();
		}
	}
}
