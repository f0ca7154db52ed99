/*
 * Keeps a heartbeat and loading-progress sync between network peers. SendRequests sends a numbered
 * ping to the other peers every 20 seconds, and each peer echoes the serial back through ReplyRPC,
 * which records it per sender. After each wait, a network-controlled player whose last reply is
 * missing or older than the current serial is passed to onTimeout. SetLoadingProgress broadcasts
 * this peer's progress so the others update that player's LoadingProgress.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Ping : SingletonScript {

	/// <summary>
	/// This is both the gap between pings and how long a peer has to answer.
	/// </summary>
	const int Timeout = 20; //sec

	int currentSerial;
	Dictionary<NetworkPlayer, int> replies = new Dictionary<NetworkPlayer, int>();

	public static Ping PingSingleton;

	void Awake()
	{
		// Only the instance that registers becomes PingSingleton.
		if (RegisterSingleton()) {
			PingSingleton = this;
			networkView.group = 1;
		}
	}

	public void StartSendRequiests(System.Action<PlayerClass> onTimeout)
	{
		// Stopping earlier coroutines first keeps a single ping loop running.
		StopAllCoroutines();
		StartCoroutine(SendRequests(onTimeout));
	}

	public static void StopSendRequests()
	{
	    if (PingSingleton != null)
		{
			PingSingleton.StopAllCoroutines();
		}
	}

	public static void SetLoadingProgress(float progress)
	{
		if (PingSingleton != null) {
			PingSingleton.SetLoadingProgressInternal(progress);
		}
	}

	void SetLoadingProgressInternal(float progress)
	{
		// Progress is only sent during a network game.
		if (NetworkLogic.IsNetworkGame()) {
			networkView.RPC("ReveiveLoadingProgressRPC", RPCMode.Others, Network.player, progress);
		}
	}

	[RPC]
	private void ReveiveLoadingProgressRPC(NetworkPlayer sender, float progress)
	{
		The.Players.GetPlayer(sender).LoadingProgress = progress;
	}

	IEnumerator SendRequests(System.Action<PlayerClass> onTimeout)
	{
		while (true) {
			currentSerial++;
			networkView.RPC("ReveivePingRPC", RPCMode.Others, Network.player, currentSerial);
			yield return new WaitForSeconds(Timeout);

			foreach (var player in The.Players.players) {
				if (player.Value.Control != PlayerControl.Network || !player.Value.NetworkPlayerSet) {
					continue;
				}
				int lastReply;
				// For example, after serial 3 is sent, a player whose last reply was 2 times out,
				// while one that answered 3 does not.
				if ((!replies.TryGetValue(player.Value.NetworkPlayer, out lastReply)) || lastReply < currentSerial) {
					onTimeout(player.Value);
				}
			}
		}
	}

	[RPC]
	void ReveivePingRPC(NetworkPlayer sender, int serial)
	{
		networkView.RPC("ReplyRPC", sender, Network.player, serial);
	}

	[RPC]
	void ReplyRPC(NetworkPlayer sender, int serial) {
		replies[sender] = serial;
	}
}
