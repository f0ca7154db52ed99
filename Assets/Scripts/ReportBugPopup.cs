using UnityEngine;

/// <summary>
/// Lets the player describe a problem; the text goes out as a support event.
/// </summary>
public class ReportBugPopup : IngamePopup
{
	public UIInput Text;
	public UIButton SendButton;

	protected override void ManualAwake()
	{
		UIEventListener.Get(SendButton.gameObject).onClick = delegate(GameObject go)
		{
			if (!string.IsNullOrEmpty(Text.value))
			{
				StatisticCollector.SupportEvent("BugReport: " + Text.value, true);
			}
			Close();
		};
	}
}
