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
		startServer = () => Multiplayer.StartServer(race, map, playerName, serverName, Close, true);
	}

	private System.Func<bool> startServer;

	// The server starts once the popup is up (GuiBase starts its animation after SetPlayer); if it
	// cannot, the popup goes again.
	private void Start()
	{
		if (!startServer())
		{
			Close();
		}
	}
}

namespace Assets.Scripts.Common.Network
{
}
