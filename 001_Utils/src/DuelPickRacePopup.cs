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

	public void StartGameHuman() {
		StartGame(Race.Human, MultiplayerKind.DuelHuman);
	}

	public void StartGameNature() {
		StartGame(Race.Nature, MultiplayerKind.DuelNature);
	}

	/// <summary>
	/// isHost defaults to false, so SetHost must run before the race is picked, or the host would
	/// try to join as a client. The host's server picks its map from the duel's kind.
	/// </summary>
	void StartGame(Race race, MultiplayerKind kind) {
		The.Multiplayer.quickPlayRace = race;
		Session.MultiplayerKind = kind;
		Session.IntegrationService.WaitDuel(The.Multiplayer);
		if (isHost) {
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
