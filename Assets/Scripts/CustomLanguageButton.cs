using System;
using UnityEngine;

public class CustomLanguageButton : Script
{
    public UISprite icon;
    public LanguagePickerPopup LanguagePickerPrefab;
    internal Action action;

    private void Start()
    {
        // With a null list the button stays; one language or none hides it.
        if (Localization.instance.languages != null && Localization.instance.languages.Length <= 1)
        {
            NGUITools.SetActive(gameObject, false);
        }
        else
        {
            icon.spriteName = Session.CurrentLanguage.ToString();
        }
    }

    void OnClick()
    {
        // With two languages or fewer, a click switches straight away without a picker.
        if (LanguageUtils.GetAllowedLanguagesCount() > 2)
        {
            // When the popup cannot be shown, the click falls back to the direct switch.
            if (!GuiBase.ShowLanguagesPopup(UpdateLanguage, LanguagePickerPrefab))
            {
                UIUtils.ChangeLanguage(null);
                UpdateLanguage();
            }
        }
        else
        {
            UIUtils.ChangeLanguage(null);
            UpdateLanguage();
        }
    }

    void UpdateLanguage()
    {
        icon.spriteName = Session.CurrentLanguage.ToString();
        if (action != null) action();
    }
}
