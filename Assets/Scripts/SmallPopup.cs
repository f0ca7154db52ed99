using System;
using UnityEngine;

/// <summary>
/// A small message over a small popup (e.g. "cannot upgrade"), with up to two optional action
/// buttons; a button without an action is hidden.
/// </summary>
public class SmallPopup : DefaultSmallPopup
{
	public static SmallPopup CallSmallPopup(Transform caller, string newHeader, string iconName, string title, string text, Action goldAction = null, Action rubyAction = null)
	{
		IngamePopup prefab = PrefabLibrary.GetPopup(typeof(SmallPopup));
		GameObject parent = (caller != null && caller.parent != null) ? caller.parent.gameObject : GuiBase.PopupPanelNoResize;
		SmallPopup popup = NGUITools.AddChild(parent, prefab.gameObject).GetComponent<SmallPopup>();
		popup.SetContents(newHeader, iconName, title, text);
		popup.Bind(popup.buttonUpgrade, goldAction);
		popup.Bind(popup.buttonUpgradeRuby, rubyAction);
		popup.StartAnimation();
		return popup;
	}

	private void Bind(GameObject button, Action action)
	{
		NGUITools.SetActive(button, action != null);
		if (action != null)
		{
			UIEventListener.Get(button).onClick = delegate(GameObject go)
			{
				Close();
				action();
			};
		}
	}
}
