using UnityEngine;

/// <summary>
/// The shop panel of the upgrade screen: the items for sale beside the hero's backpack, so items
/// can be bought into a slot or dropped on the shop to be sold.
/// </summary>
public class ShopScreen : ShopBase
{
	public EquipmentBase equipment;

	private void Start()
	{
		FillShop();
		equipment.currentPlayer = Session.GetPlayer();
		ArtifactItemSlots.onBackpackResize += equipment.SyncBackpackSlots;
		equipment.ManualStart();
	}

	private void OnDestroy()
	{
		ArtifactItemSlots.onBackpackResize -= equipment.SyncBackpackSlots;
	}
}
