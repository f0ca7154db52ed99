using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Buys stars for rubies, one button per pack of RubySetup.StarsExchangeRatesDict (stars -> ruby
/// price); a purchase runs onConvert, without enough rubies the ruby payment window opens.
/// </summary>
public class BuyStarsScreenPopup : IngamePopup
{
	public UIGrid Grid;
	public UIButton PackButtonPrefab;

	internal Action onConvert;

	protected override void ManualStart()
	{
		foreach (KeyValuePair<int, int> pack in RubySetup.StarsExchangeRatesDict)
		{
			int stars = pack.Key;
			GameObject button = NGUITools.AddChild(Grid.gameObject, PackButtonPrefab.gameObject);
			button.name = "Stars" + stars;
			button.GetComponentInChildren<UILabel>().text = stars + " [star] - " + pack.Value + " [ruby]";
			UIEventListener.Get(button).onClick = delegate(GameObject go) { Buy(stars); };
		}
		NGUITools.SetActive(PackButtonPrefab.gameObject, false);
		Grid.Reposition();
	}

	private void Buy(int stars)
	{
		if (Session.IntegrationService.ConvertRubiestoStarsWithBonus(stars))
		{
			if (WorldMapOver.GetInstance() != null)
			{
				WorldMapOver.GetInstance().UpdateStarsCount();
			}
			Action action = onConvert;
			Close();
			if (action != null)
			{
				action();
			}
		}
		else
		{
			GuiBase.OpenPaymentWindow(null);
		}
	}
}
