/*
 * Shows an action's keyboard binding as a badge. The badge is visible only when
 * GuiBase.ShowShortcuts, its own active flag and GlobalSetup.allowShortCuts are all true. The key
 * text comes from cInput, and the background width follows the label.
 */
using UnityEngine;


public class ShortCutObject : MonoBehaviour {
	public UILabel label;
	public XmlLabel labelXml;
	public XmlSprite backSprite;

	bool isActiveNow;
	string keyName;
	KeyCode keyCode;

	void Start() {
		Sync(true);
	}

	void UpdateBackground() {
		if (backSprite != null) {
			int currentWidth = (int) labelXml.GetCurrentWidth();
			// The label width plus 14 of padding, but never less than 28; for example, 40 gives 54
			// and 10 gives 28.
			backSprite.width =  Mathf.Max(28, currentWidth + 14);
		}
	}

	void  OnEnable() {
		UpdateBackground();
	}

	void SetText(string keyString) {
		// An empty key string hides the whole badge; any other text shows it again.
		if (keyString != string.Empty) {
			if (labelXml != null) {
				labelXml.text = keyString;
				UpdateBackground();
			}
			if (label != null) {
				label.text = keyString;
			}
			NGUITools.SetActive(gameObject, true);
		} else {
			if (labelXml != null) {
				labelXml.text = string.Empty;
			}
			if (label != null) {
				label.text = string.Empty;
			}
			NGUITools.SetActive(gameObject, false);
		}

	}

	public void Sync() {
		// Unity's overloaded equality makes this false once the component is destroyed, so syncing
		// a destroyed badge does nothing.
		if (this != null) {
			if (GuiBase.ShowShortcuts && isActiveNow && GlobalSetup.allowShortCuts) {
				NGUITools.SetActive(gameObject, true);
				SetKey(keyName);
			} else {
				NGUITools.SetActive(gameObject, false);
			}
		}
	}

	public void Sync(bool isActive) {
		isActiveNow = isActive;
		Sync();
	}

	public void SetKey(string newKeyName) {
		keyName = newKeyName;

		// Keys with no binding (empty or "None") hide the badge.
		if (cInput.GetTextKeyCode(newKeyName) != string.Empty && cInput.GetTextKeyCode(newKeyName) != "None") {
			SetText(cInput.GetText(newKeyName));
		} else {
			SetText(string.Empty);
		}
	}
}
