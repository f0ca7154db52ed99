using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The gold exchange: one button per gold pack of RubySetup; a pack bought for rubies runs
/// onConvert, without enough rubies the ruby payment window opens.
/// </summary>
public class BuyGoldBigScreenNew : IngamePopup
{
	public UIGrid Grid;
	public UIButton PackButtonPrefab;

	internal Action onConvert;

	protected override void ManualStart()
	{
		foreach (KeyValuePair<GoldPack, GoldPackConfig> pack in RubySetup.GoldExchangeRatesDict)
		{
			GoldPack key = pack.Key;
			GameObject button = NGUITools.AddChild(Grid.gameObject, PackButtonPrefab.gameObject);
			button.name = key.ToString();
			button.GetComponentInChildren<UILabel>().text = pack.Value.Gold + " [gold] - " + pack.Value.Ruby + " [ruby]";
			UIEventListener.Get(button).onClick = delegate(GameObject go) { Buy(key); };
		}
		NGUITools.SetActive(PackButtonPrefab.gameObject, false);
		Grid.Reposition();
	}

	private void Buy(GoldPack pack)
	{
		if (Session.IntegrationService.ConvertRubiesToGold(pack))
		{
			GuiBase.UpdateResourceListeners();
			if (onConvert != null)
			{
				onConvert();
			}
		}
		else
		{
			GuiBase.OpenPaymentWindow(null);
		}
	}
}
