/*
 * Shows a shop artifact's name, icon, level, stats and gold price and wires the buy button.
 * SetArtifactInShop must run before Buy, which reads the item and target slot it stores;
 * SetArtifactInShopSlot is optional and only adds a shop slot to redraw after a purchase.
 */
using UnityEngine;

/// <summary>
/// Buys an item from the shop for gold, into the slot it was dropped on or the first free one.
/// </summary>
public class ArtifactBuyPopup : IngamePopup
{
	public UILabel ArtifactName;
	public UISprite ArtifactIcon;
	public UILabel LevelLabel;
	public UILabel StatsLabel;
	public UILabel PriceLabel;
	public UIButton BuyButton;

	private ArtifactInShop artifactInShop;
	private ArtifactShopItemSlot shopItemSlot;
	private ArtifactSlot artifactSlot;
	private int artifactSlotPos;

	internal void SetArtifactInShop(ArtifactInShop item, ArtifactSlot newArtifactSlot, int newArtifactSlotPos)
	{
		artifactInShop = item;
		artifactSlot = newArtifactSlot;
		artifactSlotPos = newArtifactSlotPos;
		ArtifactName.text = Localization.Get(item.ArtifactKind.ToString());
		ArtifactIcon.spriteName = item.ArtifactKind.ToString();
		item.SetLevelLabel(LevelLabel, LevelLabel.gameObject);
		StatsLabel.text = item.GetStatsDescription(currentPlayer, 0) + "\n" + item.GetDescription();
		PriceLabel.text = item.GetPrice() + " [gold]";
		// Assigning onClick replaces any earlier handler, so reopening the popup for another item
		// leaves a single Buy handler.
		UIEventListener.Get(BuyButton.gameObject).onClick = delegate(GameObject go) { Buy(); };
	}

	internal void SetArtifactInShopSlot(ArtifactShopItemSlot newShopItemSlot)
	{
		shopItemSlot = newShopItemSlot;
	}

	private void Buy()
	{
		SessionPlayer player = Session.sessionPlayer;
		Artifact bought;
		// None means no target slot was given, so the overload without slot and position is used;
		// Buy itself is passed as an action, so invoking it reruns this same purchase.
		if (artifactSlot != ArtifactSlot.None)
		{
			bought = artifactInShop.ConvertToArtifact(player, artifactSlot, artifactSlotPos, null, Buy);
		}
		else
		{
			bought = artifactInShop.ConvertToArtifact(player, null, Buy);
		}
		// A null result leaves the popup open with nothing saved.
		if (bought != null)
		{
			Session.SoftSave();
			ArtifactItemSlots.SyncAllArtifacts();
			if (shopItemSlot != null)
			{
				shopItemSlot.UpdateArtifact();
			}
			Close();
		}
	}
}
