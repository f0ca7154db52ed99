/*
 * Shows the input settings GUI while open, closes once that GUI stops showing, and on close syncs
 * shortcuts and hides the GUI.
 */
using UnityEngine;

public class KeyboardSettingsPopup : IngamePopup {

	protected override void ManualAwake() {
		if (!cGUI.showingInputGUI) {
			cGUI.ToggleGUI();
		}
		onClose = CloseKeyboardSettings;
	}

	private void CloseKeyboardSettings() {
		GuiBase.SyncShortCuts();
		if(cGUI.showingInputGUI) {
			cGUI.ToggleGUI();
		}
	}

	protected override void ManualUpdate() {
		if(!cGUI.showingInputGUI)
		{
			Debug.Log("Back from keys");
			Close();
		}
	}

}
