/*
 * Popup for hosting a multiplayer game. Start binds name, race, map and server name to saved
 * preferences. Play passes their current values to the waiting-for-server popup, and GoToGameList
 * swaps this popup for the game list.
 */
using UnityEngine;

public class CreateMultiplayerGamePopup : IngamePopup
{
	public RaceSelector myRace;
    public MapSelector mapSelector;
    public NameSelector nameSelector;
	public StringValueSelector serverName;
    public UITexture LeftUnit;


    protected override void ManualStart()
    {
        this.nameSelector.SetPrefsKey("PlayerName");
        this.myRace.SetPrefsKey("SelectedRace", true);
        this.mapSelector.SetPrefsKey("SelectedMap", MultiplayerKind.Deathmatch);
        // The server name defaults to the player name read from nameSelector, so that selector
        // must be bound first.
        this.serverName.SetPrefsKey("ServerName", nameSelector.GetName());
    }

	public void GoToGameList()
	{
		Close();
		GuiBase.ShowGameListPopupPopup();
	}
	
    public void Play()
	{
        GuiBase.ShowWaitingForServerPlayerPopup (this.nameSelector.GetName(), this.myRace.GetRace(), this.mapSelector.GetMap(), this.serverName.GetValue());
	}
}
