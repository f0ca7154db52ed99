/*
 * Manages network play through a singleton that survives scene loads. For quick play, the
 * integration service answers either OnRegisterGameServerMode, which starts and registers a server
 * under a versioned game name, or OnRegisterConnectedClientMode, which polls the master server for
 * that name and connects. If either side fails, SwapClientAndServer retries once with the roles
 * reversed. Once connected, the client sends its info by RPC. The server checks the protocol and
 * replies with the scene and a level prefix, and then both load the level. Update runs Unity's
 * connection test until it settles, and the result sets useNat for later servers.
 */
using UnityEngine;
using System.Collections;

using JsonFx.Json;
using System.Text;

/// <summary>
/// Every RPC here goes through networkView, so a NetworkView must be on the same object.
/// </summary>
[RequireComponent(typeof(NetworkView))]
public class Multiplayer : MultiplayerCallback
{

	/// <summary>
	/// This is the signature of the timeout handler given to StartQuickPlay. OnTimeoutCallback
	/// returns its result, or false when no handler is set.
	/// </summary>
	public delegate bool OnTimeoutDelegate();

	internal string gameId;
	internal PlayerInfoResponse playerInfo;

	private string connecting_to;
	private bool escape = false;
	internal System.Action onClose;
	/// <summary>
	/// The callbacks are static, so all instances share them and they outlive the object that set
	/// them.
	/// </summary>
	private static System.Action onPlayerConnectedCallback;

	private static System.Action OnClientFailedToConnect;

	private static System.Action<NetworkConnectionError, string> OnFailedToConnectCallback;

	private static System.Action OnPlayerDisconnectedCallback;

	private static System.Action OnStopQuickPlay;

	private static OnTimeoutDelegate OnTimeout;

	internal Race quickPlayRace;
	internal string quickPlayName;

	private static readonly string defaultServerIp = string.Empty;
	public static string serverIp = defaultServerIp;
	/// <summary>
	/// This is the port StartServer listens on. The blocked-port test message also quotes it.
	/// </summary>
	public static int ServerPort = 7100;

	/// <summary>
	/// Update writes the latest connection test result here, and StartServer copies it into
	/// GameServerDescription.
	/// </summary>
	internal static ConnectionTesterStatus ConnectionTestResult = ConnectionTesterStatus.Undetermined;

	/// <summary>
	/// This is a rolling buffer of recent messages. Fail and Log cap it at five entries.
	/// </summary>
	private System.Collections.Generic.List<string> error_message = new System.Collections.Generic.List<string>();

	/// <summary>
	/// This is the master server game type for listed servers and the prefix of quick-play game
	/// names. Because it embeds the protocol version, a host is only found by clients with the same
	/// version.
	/// </summary>
	public static string GameVersion {
		get {
			return "Steam Defense v" + GlobalSetup.NetworkProtocolVersion;
		}
	}

	/// <summary>
	/// StartServer sets this when it registers a listed server. OnPlayerConnected re-registers
	/// under this name before unregistering.
	/// </summary>
	private static string lastServerName;
	/// <summary>
	/// The server increments this for each accepted client and sends it in ReceiveLevelRPC, so both
	/// peers call SetLevelPrefix with the same value.
	/// </summary>
	private int lastLevelPrefix;

	/// <summary>
	/// This is true while a quick-play server waits for its opponent. StopServer acts only while it
	/// is set, and OnPlayerConnected and CancelAutoPlay clear it.
	/// </summary>
	private bool quickPlayProgress;

	void Awake()
	{
		// Only the first instance becomes The.Multiplayer. A duplicate destroys itself and returns
		// before it touches any global network settings.
		if (The.Multiplayer == null) {
			DontDestroyOnLoad(gameObject);
			The.Multiplayer = this;
			networkView.group = 1;
		} else {
			Destroy(gameObject);
			return;
		}
		// The game keeps running when unfocused, so network traffic and waits continue in the
		// background.
		Application.runInBackground = true;
		MasterServer.ipAddress = GlobalSetup.MasterServerAddress;
		MasterServer.port = 23466;
		// The NAT facilitator is at the same address as the master server, on its own port.
		Network.natFacilitatorIP = GlobalSetup.MasterServerAddress;
		Network.natFacilitatorPort = 50005;
	}

	public void Enable()
	{
		AssetBundleLoader.SetHighPriority(Pack.Network);
		// Enabling the component lets Update run the connection test.
		this.enabled = true;
		SetPlayerInfo();
	}

	internal void SetPlayerInfo()
	{
		// Cached playerInfo is reused when present. Otherwise the info is requested
		// asynchronously, and chat is joined only when the response arrives.
		if (playerInfo == null) {
			RequestPlayerInfo();
		} else {
			Session.IntegrationService.SetPlayerInfo(playerInfo);
			Debug.Log("Joining chat with existing login from playerInfo:" + playerInfo);
			FriendList.GetInstance().JoinChat();
		}
	}

	public void RequestPlayerInfo()
	{
		Debug.Log("Sync my info: RequestPlayerInfo");
		Session.IntegrationService.RequestPlayerInfo((response) =>
            {
                Session.IntegrationService.SetPlayerInfo(response);
                // Caching the response makes later SetPlayerInfo calls skip the request.
                playerInfo = response;

                FriendList.GetInstance().JoinChat();
            });
	}

	/// <summary>
	/// This works like Log, but it logs as an error and also keeps empty messages.
	/// </summary>
	void Fail(string error)
	{
		while (error_message.Count > 4) {
			error_message.RemoveAt(0);
		}
		error_message.Add(error);
		Debug.LogError(error);
	}

	void Log(string error)
	{
		// Empty messages are dropped. Otherwise the oldest entries are removed until four remain,
		// and then the new one is added, so there are never more than five.
		if (error.Length == 0) {
			return;
		}

		while (error_message.Count > 4) {
			error_message.RemoveAt(0);
		}
		error_message.Add(error);
		Debug.Log(error);
	}

	internal bool QuickPlayStart()
	{
		// When the integration service reports that lives are not OK, this returns false and
		// starts nothing.
		if (!Session.IntegrationService.IsLivesOk()) {
			return false;
		}

		// A new quick play may swap roles once again.
		swapCount = 0;

		Session.UseLobby = true;
		Session.MultiplayerKind = MultiplayerKind.QuickPlay;
		// This object is passed as the callback target, so the service answers through the
		// MultiplayerCallback overrides below.
		Session.IntegrationService.PlayMultiplayerGame(
			MultiplayerGameType.Ranked,
			this);
		Debug.Log("QuickPlayStart");

		return true;
	}

	void OnApplicationQuit()
	{
		if (Session.IntegrationServiceExists()) {
			Session.IntegrationService.CancelGame();
		}
	}

	/// <summary>
	/// This stops client polling, cancels the game with the service, clears the waiting flag, and
	/// drops any connection or server.
	/// </summary>
	void CancelAutoPlay()
	{
		StopCoroutine("JoinGame");
		Session.IntegrationService.CancelGame();

		quickPlayProgress = false;
		Network.Disconnect();
	}

	int swapCount = 0;

	/// <summary>
	/// Only one role swap is allowed per quick play. On the first failure, a former host retries as
	/// a client and a former client retries as host, both with the lobby's gameId. A second
	/// failure, or play without a lobby, reports FailedToConnect and returns false so the caller
	/// cancels.
	/// </summary>
	bool SwapClientAndServer()
	{
		if (swapCount > 0 || !Session.UseLobby) {
			Session.IntegrationService.FailedToConnect();
			return false;
		}

		swapCount++;

		if (Session.QuickPlayLobbyStatus.isHost) {
			OnRegisterConnectedClientMode(Session.QuickPlayLobbyStatus.gameId);
		}
		else {
			OnRegisterGameServerMode(Session.QuickPlayLobbyStatus.gameId);
		}

		return true;
	}

	void StartGame()
	{
		Session.GameType = GameType.Network;
		// The level prefix is set before the scene loads, so network messages are tagged for the
		// new level.
		Network.SetLevelPrefix(lastLevelPrefix);
		Session.LoadScene(Session.CurrentLevel.Scene);
	}

	/// <summary>
	/// This runs delay seconds after a quick-play server starts. It acts only if the same gameId is
	/// still current and no opponent has connected. For example, with a delay of 10 and no opponent
	/// by then, it disconnects and tries the role swap.
	/// </summary>
	IEnumerator StopServer(string gameId, int delay)
	{
		yield return new WaitForSeconds(delay);

		if (this.gameId == gameId && quickPlayProgress) {
			Network.Disconnect();

			if (!SwapClientAndServer()) {
				CancelAutoPlay();
				OnStopQuickPlay();
			}
		}
	}

	public override void OnRegisterGameServerMode(string gameId)
	{
		quickPlayProgress = true;
		this.gameId = gameId;
		Debug.Log("OnRegisterGameServerMode:" + gameId);
		// The scene is random for the session's multiplayer kind. StartServer is told not to
		// register, because registration happens below under the gameId-specific name.
		if (!StartServer(quickPlayRace, MultiplayerSetup.GetRandomScene(Session.MultiplayerKind), quickPlayName, "server", null,false)) {
			Debug.LogWarning("Starting server failed!");
		}

		string registerGameName = GetGameName(gameId);
		MasterServer.RegisterHost(registerGameName, gameId);
		StatisticCollector.NetworkEvent("register_server", registerGameName);
		// The opponent has ten seconds to connect.
		StartCoroutine(StopServer(gameId, 10));
	}

	/// <summary>
	/// Client side. It creates local network players, requests only hosts with this game's name,
	/// and starts JoinGame by name so StopCoroutine("JoinGame") can stop it.
	/// </summary>
	public override void OnRegisterConnectedClientMode(string gameId)
	{
		Debug.Log("OnRegisterConnectedClientMode:" + gameId);
		Session.GameType = GameType.Network;
		The.CreateCustomPlayers();
		The.Players.CreateNetworkPlayers(quickPlayRace, quickPlayName, false);
		this.gameId = gameId;
		MasterServer.ClearHostList();
		MasterServer.RequestHostList(GetGameName(gameId));
		StartCoroutine("JoinGame");
	}

	static string GetGameName(string gameId)
	{
		// For example, with protocol version 5 and gameId "abc", the result is "Steam Defense
		// v5/abc".
		return GameVersion + "/" + gameId;
	}

	/// <summary>
	/// This polls for the host, then tries to connect to the first host four times, one second
	/// apart. OnConnectedToServer stops this coroutine on success, so reaching the end means every
	/// attempt failed.
	/// </summary>
	IEnumerator JoinGame()
	{
		string gameTypeName = GetGameName(gameId);

		HostData[] pollHostList = null;

		// There are up to three rounds of five polls, and each poll waits for the round index in
		// seconds. Round 0 polls on successive frames, round 1 waits 1s per poll and round 2 waits
		// 2s, so the search takes about 15 seconds at most. A round that finds nothing requests
		// the host list again.
		for (int i=0; i < 3; i++) {
			bool hostFound = false;
			StatisticCollector.NetworkEvent("connect_poll", i + ";" + gameTypeName);

			for (int j = 1; j <= 5; j++) {
				yield return new WaitForSeconds(i);

				// Wait until list is filled with hosts and they are updated
				pollHostList = MasterServer.PollHostList();

				if (pollHostList.Length > 0) {
					hostFound = true;
					break;
				}
			}

			if (!hostFound) {
				MasterServer.RequestHostList(gameTypeName);

				continue;
			}

			break;
		}

		// If no host appeared, the failure is reported and quick play stops without trying a role
		// swap.
		if (pollHostList.Length == 0) {
			Log("Failed to retrieve game list with " + GetGameName(gameId));
			Session.IntegrationService.FailedToConnectMultiplayerGame();
			OnMultiplayerCancel();
			yield break;
		}
		Log("Hosts received:" + pollHostList.Length);

		// The details of every host are collected for the connect_failed statistic.
		var dataBuilder = new StringBuilder();

		foreach (var hostData in pollHostList) {
			Log("gameid:" + hostData.gameName);
			dataBuilder.Append(hostData.gameName + "=");
			string dataString = hostData.gameName + " " +
				string.Join(" ", hostData.ip) + ":" +
				hostData.port +
					"(" + hostData.guid +
					", useNat:" + hostData.useNat +
					");";
			dataBuilder.Append(dataString);
			Log(dataString);
		}

		for (int i = 0; i < 4; i++) {
			// Only the first host and its first IP address are used.
			connecting_to = pollHostList[0].ip[0] + ":" + pollHostList[0].port;
			Log("Connecting to " + connecting_to + "...");
			NetworkConnectionError error;
			// NAT hosts are reached by GUID through the facilitator, and other hosts directly by
			// their HostData.
			if (pollHostList[0].useNat) {
				error = Network.Connect(pollHostList[0].guid);
			}
			else {
				error = Network.Connect(pollHostList[0]);
			}
			Debug.Log("!!!!!!!!!!!!!!!!!!!!!!!!! Connect");

			if (error != NetworkConnectionError.NoError) {
				Log("Network.Connect error = " + error);
				StatisticCollector.NetworkEvent("connect_error", error.ToString());
			}
			yield return new WaitForSeconds(1f);
		}
		// This is reached only after four attempts without OnConnectedToServer.
		StatisticCollector.NetworkEvent("connect_failed", dataBuilder.ToString());
		Session.IntegrationService.FailedToConnectMultiplayerGame();
		if (!SwapClientAndServer()) {
			CancelAutoPlay();
			OnMultiplayerCancel();
		}
	}

	public override void OnMultiplayerCancel()
	{
		if (OnStopQuickPlay != null) {
			OnStopQuickPlay();
		}
	}

	public override void OnMultiplayerEnded()
	{
        // Clearing gameId makes any pending StopServer for the old game do nothing.
        gameId = null;
	}

	public override bool OnTimeoutCallback()
	{
		if (OnTimeout != null) {
			return OnTimeout();
		}
		return false;
	}

	void OnFailedToConnectToMasterServer(NetworkConnectionError info)
	{
		if (info != NetworkConnectionError.NoError) {
			// The popup text is localized by a key built from the error name.
			GuiBase.ConfirmPopup(Localization.Get("NetworkConnectionError" + info), string.Empty);
		}
		StatisticCollector.NetworkEvent("OnFailedToConnectToMasterServer", info.ToString());
		Log("Could not connect to master server: " + info);

		// Without the master server, client polling stops.
		StopCoroutine("JoinGame");
	}

	void OnMasterServerEvent(MasterServerEvent msEvent)
	{
		StatisticCollector.NetworkEvent("OnMasterServerEvent", msEvent.ToString());

		// Registration success and arrival of the host list are normal. Any other event shows a
		// localized popup keyed by the event name.
		if (msEvent == MasterServerEvent.RegistrationSucceeded || msEvent == MasterServerEvent.HostListReceived) {
			return;
		}
		GuiBase.ConfirmPopup(Localization.Get("MasterServer" + msEvent), string.Empty);
		Log("Server not registered");
	}

	void OnServerInitialized()
	{
		string registerGameName = GetGameName(gameId);
		StatisticCollector.NetworkEvent("ServerCreated", registerGameName);
		Log(Localization.Get("ServerCreated"));

		// On the server side, the local player is Network1.
		The.Players.Network1.SetNetworkPlayer(Network.player);
	}

	void OnConnectedToServer()
	{
		StopCoroutine("JoinGame");
		Log("OnConnectedToServer");

		// On the client side, the local player is Network2. The server learns this client's data
		// from the RPC below, and a null photo is sent as an empty string.
		The.Players.Network2.SetNetworkPlayer(Network.player);

		StatisticCollector.NetworkEvent("OnConnectedToServer", string.Empty);
		StatisticCollector.NetworkEvent("ConnectClientRPC", string.Empty);

		networkView.RPC("ReceiveClientInfoRPC",
			RPCMode.Server,
			GlobalSetup.NetworkProtocolVersion,
			The.Players.Network2.Name,
			(int)The.Players.Network2.Race,
			Session.IntegrationService.GetMyRank(),
			Session.IntegrationService.GetMyPhoto() ?? string.Empty);

		Session.IntegrationService.ConnectedToServer();
	}

	/// <summary>
	/// This is the server's handler for the client's info. On a protocol mismatch it sends the
	/// client the server's version, closes the connection and stops. Otherwise it stores the client
	/// as Network2, increments the level prefix, sends the scene, its own player data and the
	/// prefix, and loads the level itself.
	/// </summary>
	[RPC]
    void ReceiveClientInfoRPC(
		int clientProtocolVersion,
		string clientName1,
		int clientRace1,
		int clientPlayerRank,
		string clientPlayerPhoto)
	{
		StatisticCollector.NetworkEvent("ReceiveClientInfoRPC",
			clientProtocolVersion + " " + clientName1 + " " + clientRace1);

		// Both replies go to Network2's NetworkPlayer, which OnPlayerConnected set before this RPC
		// arrives.
		if (clientProtocolVersion != GlobalSetup.NetworkProtocolVersion) {
			networkView.RPC("WrongProtocolRPC",
				The.Players.Network2.NetworkPlayer,
				GlobalSetup.NetworkProtocolVersion);
			Network.CloseConnection(The.Players.Network2.NetworkPlayer, true);
			Log("Wrong protocol " + GlobalSetup.NetworkProtocolVersion + " vs " + clientProtocolVersion);
			if (OnClientFailedToConnect != null) {
				OnClientFailedToConnect();
			}
			return;
		}

		The.Players.Network2.SetNetworkRace((Race)clientRace1);
		The.Players.Network2.SetInfo(clientName1, clientPlayerRank, clientPlayerPhoto);

		Debug.Log("Current level: " + Session.CurrentLevel.Scene);
		lastLevelPrefix++;
		networkView.RPC("ReceiveLevelRPC",
			The.Players.Network2.NetworkPlayer,
			Session.CurrentLevel.Scene,
			Network.player,
			The.Players.Network1.Name,
			(int)The.Players.Network1.Race,
			lastLevelPrefix,
			Session.IntegrationService.GetMyRank(),
			Session.IntegrationService.GetMyPhoto() ?? string.Empty);

		StartGame();
	}

	/// <summary>
	/// This is the client's handler for the server's reply. It records the server player as
	/// Network1, adopts the server's prefix so SetLevelPrefix matches, builds a LevelConfig from
	/// the scene name and loads it.
	/// </summary>
	[RPC]
	private void ReceiveLevelRPC(
		string scene,
		NetworkPlayer server,
		string serverPlayerName1,
		int serverRace1,
        int lastLevelPrefix1,
		int serverPlayerRank,
		string serverPlayerPhoto)
	{
		StatisticCollector.NetworkEvent("ReceiveLevelRPC", server.ipAddress);
		Log("ReceiveLevelRPC");
		The.Players.Network1.SetNetworkPlayer(server);
		The.Players.Network1.SetNetworkRace((Race)serverRace1);
		The.Players.Network1.SetInfo(serverPlayerName1, serverPlayerRank, serverPlayerPhoto);
        this.lastLevelPrefix = lastLevelPrefix1;

        Session.CurrentLevel = new LevelConfig { Scene = scene, Name = scene };
        StartGame();
    }

	/// <summary>
	/// This is the client's handler when the server rejects its protocol. The failure callback is
	/// called once, with NoError and the message, and is then cleared.
	/// </summary>
	[RPC]
	private void WrongProtocolRPC(int serverProtocol)
	{
		StatisticCollector.NetworkEvent("WrongProtocolRPC",
			serverProtocol + " vs " + GlobalSetup.NetworkProtocolVersion);

		string errorMessage = string.Format("Disconnected from server: server use protocol version {0}, but you - {1}",
			serverProtocol,
			GlobalSetup.NetworkProtocolVersion);
		Log(errorMessage);
		if (OnFailedToConnectCallback != null) {
			OnFailedToConnectCallback(NetworkConnectionError.NoError, errorMessage);
			OnFailedToConnectCallback = null;
		} else {
			Debug.LogWarning("Failed connect callback not found");
		}
	}

	void OnPlayerDisconnected(NetworkPlayer player)
	{
		StatisticCollector.NetworkEvent("OnPlayerDisconnected", string.Empty);
		Log("Player disconnected");
		// Server cleanup
		Network.DestroyPlayerObjects(player);
		// The departed player's network-instantiated objects and buffered RPCs are removed before
		// listeners are notified.
		Network.RemoveRPCs(player);

		if (OnPlayerDisconnectedCallback != null) {
			OnPlayerDisconnectedCallback.Invoke();
		} else {
			Debug.LogWarning("OnPlayerDisconnectedCallback not set");
		}
	}

	void OnFailedToConnect(NetworkConnectionError error)
	{
		StatisticCollector.NetworkEvent("OnFailedToConnect", error.ToString());
		Fail("OnFailedToConnect " + error);

		// In lobby play the callback is skipped, because retries there go through JoinGame and the
		// role swap.
		if (!Session.UseLobby) {
			if (OnFailedToConnectCallback != null) {
				OnFailedToConnectCallback(error, string.Empty);
				OnFailedToConnectCallback = null;
			} else {
				Debug.LogWarning("Failed connect callback not found");
			}
		}
	}

	/// <summary>
	/// Server side. When the opponent connects, the host is unregistered from the master server,
	/// and the client becomes Network2. Clearing quickPlayProgress also turns the pending
	/// StopServer timer into a no-op.
	/// </summary>
	void OnPlayerConnected(NetworkPlayer player)
	{
		Log("Player connected from " + player.ipAddress + ":" + player.port);
		if (!string.IsNullOrEmpty(lastServerName)) {
			MasterServer.RegisterHost(GameVersion, lastServerName, string.Empty);
		}
		MasterServer.UnregisterHost();
		Debug.Log("MasterServer.UnregisterHost() " + player);
		The.Players.Network2.SetNetworkPlayer(player);
		Session.IntegrationService.PlayerConnected();

		StatisticCollector.NetworkEvent("OnPlayerConnected", player.ipAddress);

		quickPlayProgress = false;
		if (onPlayerConnectedCallback != null) {
			onPlayerConnectedCallback();
		}
	}

	/// <summary>
	/// This fills in defaults: an empty player name gets a generated one, Race.None gets a random
	/// race, and an empty server name takes the player name. It creates the network players with
	/// the local one as host and starts the server. On success it can register under GameVersion
	/// with the JSON description as the comment, and it stores the connect callback. On error it
	/// shows a localized popup and returns false.
	/// </summary>
	internal static bool StartServer(
		Race playerRace,
		string scene,
		string localPlayerName,
			string serverName,
			System.Action onPlayerConnectedNewCallback,  bool registerHost)
	{
		if (localPlayerName == string.Empty) {
			localPlayerName = SdUtils.GenerateMyName();
		}

		if (playerRace == Race.None) {
			playerRace = MultiplayerSetup.GetRandomRace();
		}

		if (serverName == string.Empty) {
			serverName = localPlayerName;
		}

		Debug.Log("Start server " + scene + " " + serverName);

		Session.CurrentLevel = new LevelConfig { Scene = scene, Name = scene };
		Session.GameType = GameType.Network;
		The.CreateCustomPlayers();
		The.Players.CreateNetworkPlayers(playerRace, localPlayerName, true);
		// The server takes one incoming connection. useNat comes from the test in Update and stays
		// false until that test sets it.
		NetworkConnectionError error = Network.InitializeServer(1, ServerPort, useNat);

		if (error == NetworkConnectionError.NoError) {
			GameServerDescription serverInfo = new GameServerDescription {
				MultiplayerKind = Session.MultiplayerKind,
				Scene = scene,
				ServerPlayerRace = playerRace,
				ServerPlayerName = localPlayerName,
				ServerPlayerRank = Session.IntegrationService.GetMyRank(),
				ServerPlayerPhoto = Session.IntegrationService.GetMyPhoto(),
				ServerConnection = ConnectionTestResult
			};
			string comment = JsonWriter.Serialize(serverInfo);

			if (registerHost) {
				lastServerName = serverName;
				MasterServer.RegisterHost(GameVersion, serverName, comment);
			}
			
			onPlayerConnectedCallback = onPlayerConnectedNewCallback;
			return true;
		}

		GuiBase.ConfirmPopup(Localization.Get("NetworkConnectionError" + error), string.Empty);
		return false;
	}

	/// <summary>
	/// Players are created only after Network.Connect accepts the request. False means the attempt
	/// could not start, and later failures arrive through OnFailedToConnect.
	/// </summary>
	public static bool ConnectToGame(HostData element, string clientName, Race clientRace)
	{
		if (clientRace == Race.None) {
			clientRace = MultiplayerSetup.GetRandomRace();
		}

		NetworkConnectionError error = Network.Connect(element);
		if (error != NetworkConnectionError.NoError) {
			return false;
		}

		The.CreateCustomPlayers();
		The.Players.CreateNetworkPlayers(clientRace, clientName, false);
		return true;
	}

	public static void ClearOnFailedToConnectCallback()
	{
		OnFailedToConnectCallback = null;
	}

	public static void SetOnFailedToConnectCallback(System.Action<NetworkConnectionError, string> failedCallBack = null)
	{
		OnFailedToConnectCallback = failedCallBack;
	}

	public static bool ConnectToIP(
		string ip,
		int port,
		string clientName,
		Race clientRace,
		System.Action<NetworkConnectionError, string> failedCallBack = null)
	{
		// The failure callback is stored before connecting, so OnFailedToConnect or
		// WrongProtocolRPC can report a later failure.
		SetOnFailedToConnectCallback(failedCallBack);
		if (clientRace == Race.None) {
			clientRace = MultiplayerSetup.GetRandomRace();
		}

		NetworkConnectionError error = Network.Connect(ip, port);
		if (error != NetworkConnectionError.NoError) {
			return false;
		}

		The.CreateCustomPlayers();
		The.Players.CreateNetworkPlayers(clientRace, clientName, false);

		return true;
	}

	public static void StopListenServer()
	{
		DropPlayers();
		StatisticCollector.NetworkEvent("CancelListenMenu", string.Empty);
		Network.Disconnect();
	}

	private static void DropPlayers()
	{
		// This ends the game, clears the session player and resets the game type to None.
		The.OnGameEnd();
		Session.sessionPlayer = null;
		Session.GameType = GameType.None;
	}

	public void StartQuickPlay(
		Race userRace,
		string userName,
		System.Action onStopQuickPlay,
			OnTimeoutDelegate onTimeout)
	{
		// The race, name and static callbacks are stored before QuickPlayStart, because the role
		// callbacks and StopServer read them later.
		quickPlayRace = userRace;
		quickPlayName = userName;
		OnStopQuickPlay = onStopQuickPlay;
		OnTimeout = onTimeout;
		QuickPlayStart();
	}

	internal void CancelQuickPlayConnecting()
	{
		StatisticCollector.NetworkEvent("QuickPlayConnectingCancel", string.Empty);
		CancelAutoPlay();
	}

	public void SendClientReady()
	{
		// No arguments are sent, because Unity supplies the NetworkMessageInfo parameter of
		// OnClientReady itself.
		networkView.RPC("OnClientReady", RPCMode.Server,  new object[] {});
	}

	[RPC]
	void OnClientReady(NetworkMessageInfo info)
	{
		// The player is looked up by the RPC sender and marked ready, and then network logic, if
		// present, checks readiness.
		The.Players.GetPlayer(info.sender).Ready = true;
		if (The.networkLogic != null) {
			The.networkLogic.CheckReady();
		}
	}

	private static bool doneTesting;
	private static string testMessage;
    private static bool useNat;
	private static string testStatus;
    private static RealTimer probingPublicIpTtimer;

	/// <summary>
	/// Runs Network.TestConnection every frame until doneTesting is set. Undetermined,
	/// PublicIPNoServerStarted and unknown results keep testing on later frames.
	/// </summary>
	void Update()
	{
		if (!doneTesting) {
			ConnectionTestResult = Network.TestConnection();
			switch (ConnectionTestResult) {
			case ConnectionTesterStatus.Error:
				testMessage = "Problem determining NAT capabilities";
				Debug.Log(testMessage);
				doneTesting = true;
				break;
				
			case ConnectionTesterStatus.Undetermined:
				testMessage = "Undetermined NAT capabilities";
				doneTesting = false;
				break;
				
			case ConnectionTesterStatus.PublicIPIsConnectable:
			case ConnectionTesterStatus.PublicIPPortBlocked: {
				// A blocked public port starts a NAT test and a RealTimer of 10 on the first pass.
				// Once the timer ends, NAT is enabled and testing stops.
				bool firewallEnabled = ConnectionTestResult == ConnectionTesterStatus.PublicIPPortBlocked;
				if (firewallEnabled) {
					testMessage = "Non-connectable public IP address (port " + ServerPort +
					    " blocked), running a server is impossible.";
					useNat = false;
					if (probingPublicIpTtimer == null)
					{
						// This overwrites ConnectionTestResult only for this frame, because the
						// next frame calls TestConnection again.
						ConnectionTestResult = Network.TestConnectionNAT();
						testStatus = "Testing if blocked public IP can be circumvented";
                        Debug.Log(testMessage);
						probingPublicIpTtimer = new RealTimer(10);
					} else if (probingPublicIpTtimer.IsEnded()) {
						testMessage = "NAT punchthrough test was performed but we still get blocked";
                        Debug.Log(testMessage);
						useNat = true;
						doneTesting = true;
					}
				}
				else {
					testMessage = "Directly connectable public IP address.";
					Debug.Log(testMessage);
					useNat = false;
					doneTesting = true;
				}
				break;
			}
			case ConnectionTesterStatus.PublicIPNoServerStarted:
				testMessage = "Public IP address but server not initialized, "+
					"it must be started to check server accessibility. Restart "+
						"connection test when ready.";
				break;
				
			case ConnectionTesterStatus.LimitedNATPunchthroughPortRestricted:
				testMessage = "Limited NAT punchthrough capabilities. Cannot " + 
					"connect to all types of NAT servers. Running a server " +
						"is ill advised as not everyone can connect.";
					Debug.Log(testMessage);
				// Limited punchthrough still enables NAT and ends the test.
				useNat = true;
				doneTesting = true;
				break;
				
			case ConnectionTesterStatus.LimitedNATPunchthroughSymmetric:
				testMessage = "Limited NAT punchthrough capabilities. Cannot " + 
						"connect to all types of NAT servers. Running a server " +
							"is ill advised as not everyone can connect.";
					Debug.Log(testMessage);
				useNat = true;
				doneTesting = true;
				break;
				
			case ConnectionTesterStatus.NATpunchthroughAddressRestrictedCone:
			case ConnectionTesterStatus.NATpunchthroughFullCone:
				testMessage = "NAT punchthrough capable. Can connect to all servers and " +
						"receive connections from all clients. Enabling NAT " +
							"punchthrough functionality.";
					Debug.Log(testMessage);
				useNat = true;
				doneTesting = true;
				break;
				
			default:
				testMessage = "Error in test routine, got " + ConnectionTestResult;
				break;
			}
		}
	}
}
