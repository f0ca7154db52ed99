using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A shop row: one ArtifactShopItemSlot (a child of this object) per artifact of the player's race that the shop sells
/// (a config with shop levels), each at its shop level.
/// </summary>
public class ShopBase : MonoBehaviour
{
	public ArtifactShopItemSlot ShopItemSlotPrefab;

	internal readonly List<ArtifactShopItemSlot> shopSlots = new List<ArtifactShopItemSlot>();

	internal void FillShop()
	{
		foreach (ArtifactShopItemSlot slot in shopSlots)
		{
			NGUITools.Destroy(slot.gameObject);
		}
		shopSlots.Clear();
		SessionPlayer player = Session.GetPlayer();
		int i = 0;
		foreach (KeyValuePair<ArtifactKind, ArtifactsConfig> pair in ArtifactsSetup.Artifacts)
		{
			ArtifactsConfig config = pair.Value;
			if (config.ShopArtifactLevelMax == null || config.ShopArtifactLevelMin == null || config.Race != player.Race)
			{
				continue;
			}
			ArtifactShopItemSlot slot = NGUITools.AddChild(gameObject, ShopItemSlotPrefab.gameObject).GetComponent<ArtifactShopItemSlot>();
			slot.SetShopBase(this);
			slot.SetArtifactInShop(new ArtifactInShop { ArtifactKind = pair.Key, Config = config });
			slot.SetPosition(i++);
			shopSlots.Add(slot);
		}
		NGUITools.SetActive(ShopItemSlotPrefab.gameObject, false);
	}
}
