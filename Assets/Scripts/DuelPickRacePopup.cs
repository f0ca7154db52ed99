using UnityEngine;

/// <summary>
/// After a duel is accepted, picking a race starts it: the host picks a random map and registers
/// the server, and the other side connects as a client.
/// </summary>
public class DuelPickRacePopup : IngamePopup
{
	public FriendSmallButton myFriendButton;
	public FriendSmallButton enemyFriendButton;
	public UIButton DeclineDuelButton;

	string gameId;
	bool isHost;
	FriendInfo enemyFriendInfo;

	protected override void ManualStart()
	{
	}

	public void SetEnemyFriendUid(string friendUid) {
		myFriendButton.SetFriendInfo( Session.IntegrationService.GetMyInfo(), MonsterKind.None );
		enemyFriendInfo = Session.IntegrationService.GetFriendInfo(friendUid);
		enemyFriendButton.SetFriendInfo(enemyFriendInfo, MonsterKind.None);
	}

	public void SetGameId(string newGameId) {
		gameId = newGameId;
	}

	/// <summary>
	/// isHost defaults to false, so SetHost must run before the race is picked, or the host would
	/// try to join as a client. The host's server takes its map from the duel's kind.
	/// </summary>
	public void StartGameHuman() {
		The.Multiplayer.quickPlayRace = Race.Human;
		The.Multiplayer.quickPlayName = Session.IntegrationService.GetMyInfo().name;
		Session.IntegrationService.WaitDuel(The.Multiplayer);
		if (isHost) {
			Session.MultiplayerKind = MultiplayerKind.DuelHuman;
			Session.IntegrationService.RegisterMultiplayerGameServer (gameId);
		} else {
			Session.IntegrationService.RegisterConnectClientMode (gameId);
		}
	}

	public void StartGameNature() {
		The.Multiplayer.quickPlayRace = Race.Nature;
		The.Multiplayer.quickPlayName = Session.IntegrationService.GetMyInfo().name;
		Session.IntegrationService.WaitDuel(The.Multiplayer);
		if (isHost) {
			Session.MultiplayerKind = MultiplayerKind.DuelNature;
			Session.IntegrationService.RegisterMultiplayerGameServer (gameId);
		} else {
			Session.IntegrationService.RegisterConnectClientMode (gameId);
		}
	}

	public void DeclineDuel() {
		Session.IntegrationService.DuelDenyRequest();
		Close ();
	}

	public void SetHost(bool newIsHost) {
		isHost = newIsHost;
	}
}
