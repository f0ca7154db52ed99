using UnityEngine;

/// <summary>
/// Colours of the gold/ruby buttons of the small popups: green when the purchase can go ahead,
/// red when it cannot yet, removed when there is nothing to buy.
/// </summary>
public static class SmallPopupButton
{
	public enum ButtonType
	{
		Green,
		Red,
		Removed
	}

	public static void SetButtonColor(ButtonType buttonType, UILabel label, UISprite sprite, Transform button)
	{
		NGUITools.SetActive(button.gameObject, buttonType != ButtonType.Removed);
		switch (buttonType)
		{
			case ButtonType.Green:
				sprite.spriteName = "button-green";
				label.color = Color.white;
				UIUtils.SetEnabled(button, true);
				break;
			case ButtonType.Red:
				sprite.spriteName = "button-red";
				label.color = new Color(1f, 0.8f, 0.8f, 1f);
				UIUtils.SetEnabled(button, true);
				break;
		}
	}
}
