/*
 * Holds the host player's details for a network game, which Multiplayer.StartServer serializes to
 * JSON as the master server comment, and turns that player into a FriendInfo.
 */
using UnityEngine;

public class GameServerDescription
{
	public string Scene;
	public MultiplayerKind MultiplayerKind;
	public Race ServerPlayerRace;
	public string ServerPlayerName;
	public int ServerPlayerRank;
	public ConnectionTesterStatus ServerConnection;
	public string ServerPlayerPhoto;

	internal FriendInfo CreateGameInfo()
	{
		return new FriendInfo {
			name = ServerPlayerName,
			photo = ServerPlayerPhoto,
			friendInfoResponse = new FriendInfoResponse {
				rating = ServerPlayerRank,
				name = ServerPlayerName
			}
		};
	}
}
