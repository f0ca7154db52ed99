using UnityEngine;

/// <summary>
/// The ruby shop: one button per ruby pack of the store, priced by the payment service. A pick is
/// handed to the store, and a popup waits for the rubies to arrive.
/// </summary>
public class BuyScreenNew : IngamePopup
{
	private static readonly ItemType[] Packs =
	{
		ItemType.purchase_25_rubies, ItemType.purchase_55_rubies, ItemType.purchase_120_rubies,
		ItemType.purchase_260_rubies, ItemType.purchase_700_rubies, ItemType.purchase_1500_rubies
	};

	public UIGrid Grid;
	public UIButton PackButtonPrefab;

	protected override void ManualStart()
	{
		foreach (ItemType pack in Packs)
		{
			ItemType item = pack;
			GameObject button = NGUITools.AddChild(Grid.gameObject, PackButtonPrefab.gameObject);
			button.name = item.ToString();
			button.GetComponentInChildren<UILabel>().text = Localization.Get(item.ToString()) + " - " + Session.IntegrationService.GetItemPrice(item);
			UIEventListener.Get(button).onClick = delegate(GameObject go) { Buy(item); };
		}
		NGUITools.SetActive(PackButtonPrefab.gameObject, false);
		Grid.Reposition();
	}

	private void Buy(ItemType item)
	{
		Session.IntegrationService.PaymentService.Purchase(item);
		GuiBase.ShowWaitingRubyPopup(null);
	}
}
