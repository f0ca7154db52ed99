/*
 * Lays out one LanguageButton per allowed language in a centered row and widens the window to fit;
 * the callback given to every button only closes the popup.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class LanguagePickerPopup : IngamePopup
{
	public GameObject LanguageParentPanel;
	public LanguageButton LangaugeButtonPrefab;
	public UISprite WindowPanel;
	private List<LanguageButton> languageButtonList;

	protected override void ManualAwake() {
		var languages = Enum.GetValues(typeof(Language));
		var allowedLanguages = new List<Language>();
		foreach (Language language in languages)
		{
			if(GlobalSetup.IsLanguageAllowed(language) && language != Language.Unspecified && language != Language.All)
				allowedLanguages.Add(language);
		}
		var leftPosition = 0;
		var middlePosition = allowedLanguages.Count - 1;
		languageButtonList = new List<LanguageButton>();
		foreach (var language in allowedLanguages)
		{
			var button = NGUITools.AddChild(LanguageParentPanel, LangaugeButtonPrefab.gameObject).
				GetComponent<LanguageButton>();
			NGUITools.SetActive(button.gameObject, true);
			languageButtonList.Add(button);
			button.SetLanguage(language, ChangeLanguage);
			// Buttons sit 93 units apart around zero: with three languages middlePosition is 2, so
			// x is -93, 0 and 93, and the window width becomes 330 + 2 * 93 = 516.
			button.transform.localPosition = new Vector2(93 * (leftPosition - middlePosition / 2f), 0);
			leftPosition++;
		}
		WindowPanel.width = 330 + middlePosition * 93;
	}

	private void ChangeLanguage() {
		Close();
	}
}
