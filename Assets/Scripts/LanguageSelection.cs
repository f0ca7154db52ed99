using UnityEngine;

/// <summary>
/// Very simple script that automatically connects the item selection into its linked Localization component.
/// </summary>
[RequireComponent(typeof(UIPopupList))]
[AddComponentMenu("NGUI/Interaction/Language Selection")]
public class LanguageSelection : MonoBehaviour
{
	protected UIPopupList mList;

	void Start ()
	{
		mList = GetComponent<UIPopupList>();
		UpdateList();
	}

	/// <summary>
	/// Update the list of languages shown in the popup list.
	/// </summary>

	protected void UpdateList ()
	{
		// When no languages are known, the items set in the editor are kept.
		if (Localization.knownLanguages != null)
		{
			mList.items.Clear();

			for (int i = 0, imax = Localization.knownLanguages.Length; i < imax; ++i)
				mList.items.Add(Localization.knownLanguages[i]);

			mList.value = Localization.language;
		}
		// Subscribed even when no languages are known, so choosing an item still sets
		// Localization.language.
		EventDelegate.Add(mList.onChange, OnChange);
	}

	void OnChange ()
	{
		// UIPopupList.current is the list raising this change.
		Localization.language = UIPopupList.current.value;
	}
}
