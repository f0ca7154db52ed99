using UnityEngine;

/// <summary>
/// Hosts a match and waits for the other player; cancel stops the server. The popup closes when
/// the player connects (Multiplayer then starts the match).
/// </summary>
public class WaitingForServerPlayerPopup : IngamePopup
{
	public UILabel ServerLabel;
	public UIButton CancelButton;

	internal void SetPlayer(string playerName, Race race, string map, string serverName)
	{
		ServerLabel.text = serverName;
		UIEventListener.Get(CancelButton.gameObject).onClick = delegate(GameObject go)
		{
			Multiplayer.StopListenServer();
			Close();
		};
		if (!Multiplayer.StartServer(race, map, playerName, serverName, Close, true))
		{
			Close();
		}
	}
}

namespace Assets.Scripts.Common.Network
{
}
