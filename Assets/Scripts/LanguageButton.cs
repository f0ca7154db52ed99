using System;
using UnityEngine;

/// <summary>
/// One language of the language picker: its flag; a click switches the interface to it.
/// </summary>
public class LanguageButton : MonoBehaviour
{
	public UISprite icon;
	public UILabel label;

	private Language language;
	private Action onChanged;

	internal void SetLanguage(Language newLanguage, Action newOnChanged)
	{
		language = newLanguage;
		onChanged = newOnChanged;
		icon.spriteName = language.ToString();
		label.text = Localization.Get(language.ToString());
		UIEventListener.Get(gameObject).onClick = delegate(GameObject go)
		{
			UIUtils.ChangeLanguage(language.ToString());
			if (onChanged != null)
			{
				onChanged();
			}
		};
	}
}
