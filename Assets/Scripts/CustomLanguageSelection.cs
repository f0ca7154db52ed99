using UnityEngine;

public class CustomLanguageSelection : LanguageSelection
{
    private void Start()
    {
        // Hidden when only one language or none is loaded.
        if (Localization.instance.languages != null && Localization.instance.languages.Length <= 1)
        {
            NGUITools.SetActive(gameObject, false);
        }
        else
        {
            mList = GetComponent<UIPopupList>();
            UpdateList();
        }
    }

    new public void UpdateList()
    {
        base.UpdateList();
    }
}
