using System;
using UnityEngine;

/// <summary>
/// Offers the gold the player lacks for rubies; after the exchange onConvert retries what needed
/// the gold. Without enough rubies the ruby payment window opens.
/// </summary>
public class BuyGoldScreenNew : IngamePopup
{
	public UILabel DescrLabel;
	public UILabel GoldLabel;
	public UILabel RubyLabel;
	public UIButton ConvertButton;

	internal Action onConvert;
	private int gold;

	internal void SetGold(int newGold)
	{
		gold = Math.Max(newGold - Session.sessionPlayer.CurrentGold, 1);
		GoldLabel.text = gold + " [gold]";
		RubyLabel.text = IntegrationService.GetGoldCostInRubies(gold) + " [ruby]";
		UIEventListener.Get(ConvertButton.gameObject).onClick = delegate(GameObject go) { Convert(); };
	}

	internal void SetDescrKey(string descrKey)
	{
		DescrLabel.text = descrKey != null ? Localization.Get(descrKey) : string.Empty;
	}

	private void Convert()
	{
		if (Session.IntegrationService.ConvertRubies(IntegrationService.GetGoldCostInRubies(gold)))
		{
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
