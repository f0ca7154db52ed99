using UnityEngine;

/// <summary>
/// Quick play: pick name and race, then look for an opponent through the lobby.
/// </summary>
public class QuickPlayPopup : IngamePopup
{
	public RaceSelector myRace;
	public NameSelector nameSelector;
	public UIButton PlayButton;

	protected override void ManualStart()
	{
		nameSelector.SetPrefsKey("PlayerName");
		myRace.SetPrefsKey("SelectedRace", true);
		UIEventListener.Get(PlayButton.gameObject).onClick = delegate(GameObject go)
		{
			string playerName = nameSelector.GetName();
			Race race = myRace.GetRace();
			Close();
			GuiBase.ShowQuickPlayConnectingPopup(playerName, race);
		};
	}
}
