using UnityEngine;

/// <summary>
/// In-match log line (GameGUI.SetLogText), shown while GlobalSetup.ShowLog is on (Insert
/// toggles it). It registers itself as the match interface's log button.
/// </summary>
public class LogButton : MonoBehaviour
{
	public UILabel logLabel;

	private void Awake()
	{
		if (The.gameLogic != null && The.gameLogic.gui != null)
		{
			The.gameLogic.gui.logButton = this;
		}
		UpdateVisibility();
	}

	public void SetLogText(string message)
	{
		logLabel.text = message;
	}

	public void UpdateVisibility()
	{
		NGUITools.SetActive(logLabel.gameObject, GlobalSetup.ShowLog);
	}
}
