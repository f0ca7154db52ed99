/*
 * Keeps a two-peer match in step over Unity's legacy networking. Prefabs get integer codes so one
 * peer can spawn an object and send just the code and view ID, and the other peer rebuilds it from
 * the same table. A readiness handshake lets the server start the game once. The server syncs
 * graph node IDs and then triggers OnGameStart on every peer. After the start, each peer sends its
 * hero stats once and its resource totals every five seconds; losses go through the server, which
 * names the winner, while disconnects and timeouts end the level and tear the network down.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class NetworkLogic : Script
{
    /// <summary>
    /// Offsets keep building and monster codes apart from plain library indices, e.g. library index
    /// 3 stays 3 while building kind 3 becomes 1003. Codes stay distinct only while the library has
    /// fewer than 1000 entries and kind values stay under 1000.
    /// </summary>
    private const int BuildingOffset = 1000;
    private const int MonsterOffset = 2000;

    internal GameLogic logic;

    /// <summary>
    /// Latches once the server has started, so later CheckReady calls cannot start the game twice.
    /// </summary>
    private bool checkedAllReady;

    /// <summary>
    /// Receiving side of the code table (code to prefab); prefabMap is the sending side (prefab to
    /// code).
    /// </summary>
    private Dictionary<int, Transform> networkPrefabs = new Dictionary<int, Transform>();

    public NetworkPrefabs prefabLibrary;

    internal Dictionary<Transform, int> prefabMap = new Dictionary<Transform, int>();
    
    private void Start()
    {

        // load network prefabs
        
        if (prefabLibrary != null)
        {
            // Dictionary.Add throws if the same prefab appears twice in the library, whereas
            // RegisterPrefabList uses the indexer and lets a later entry overwrite.
            for (int i = 0; i < prefabLibrary.prefabLibrary.Count; i++)
            {
                var prefab = prefabLibrary.prefabLibrary[i];
                prefabMap.Add(prefab, i);
                networkPrefabs.Add(i, prefab);
            }
        }

        if (The.gameLogic.prefabConfigList != null)
        {
            RegisterPrefabList(The.gameLogic.prefabConfigList.PrefabConfigs);
        }
        // Registered after the config list, so its entries replace any with the same code; both
        // peers must register the same lists for codes to match.
        RegisterPrefabList(The.gameLogic.prefabConfig);

        checkedAllReady = false;
        CheckReady();
    }

    private void RegisterPrefabList(List<PrefabConfig> list)
    {
        foreach (var prefab in list)
        {
            foreach (var building in prefab.Buildings)
            {
                var offsetCode = BuildingOffset + (int)building.BuildingKind;
                prefabMap[building.transform] = offsetCode;
                networkPrefabs[offsetCode] = building.transform;
            }
            foreach (var monster in prefab.Monsters)
            {
                var offsetCode = MonsterOffset + (int)monster.MonsterKind;
                prefabMap[monster.transform] = offsetCode;
                networkPrefabs[offsetCode] = monster.transform;
            }
            // 2D monsters use the same MonsterOffset range as 3D ones, so a 2D and a 3D monster of
            // one kind get the same code and the later one is what networkPrefabs returns.
            foreach (var monster in prefab.Monsters2D)
            {
                var offsetCode = MonsterOffset + (int)monster.MonsterKind;
                prefabMap[monster.transform] = offsetCode;
                networkPrefabs[offsetCode] = monster.transform;
            }
        }
    }

    #region callbacks

    private void OnDisconnectedFromServer(NetworkDisconnection info)
    {
        // Ignored once the game has ended, so a normal end-of-match disconnect shows no message.
        if (Session.GameType == GameType.Network && !The.gameLogic.GameEnded)
            PeerDisconnected();
    }

    private void OnPlayerDisconnected(NetworkPlayer player)
    {
        if (Session.GameType == GameType.Network && !The.gameLogic.GameEnded)
            PeerDisconnected();
    }

    private void PeerDisconnected()
    {
        The.ui.messages.Add(Localization.Get("PeerDisconnected"), MessageKind.SubCentred, String.Empty, 5f);
        Disconnected();
    }

    private void Disconnected()
    {
        RemoveNetwork();
        // RemoveNetwork has already switched GameType away from Network, so the disconnect
        // callbacks it triggers do not re-enter here.
        if (!The.gameLogic.GameEnded) 
            Session.FinishLevel(FinishState.Disconnected);
    }

    #endregion

    private void LoadMultiplayerScene()
    {
        Session.LoadScene("Multiplayer");
    }
    
    #region game logic

    public void TryStartGame()
    {
        // Shows the waiting message every frame until GameStarted becomes true.
        StartCoroutine(WaitingForPlayers());
        // A client reports readiness to the server; the server marks its own local player ready
        // and checks directly.
        if (IsClient())
            The.Multiplayer.SendClientReady();
        else
        {
            The.Players.Local.Ready = true;
            CheckReady();
        }
    }

    private IEnumerator WaitingForPlayers()
    {
        while (!The.gameLogic.GameStarted)
        {
            // Loading progress is scaled by 100 for display, e.g. 0.42 shows as 42.
            The.ui.messages.Add(string.Format(Localization.Get("WaitingSecondPlayerToConnect"), The.Players.RemotePlayer.LoadingProgress*100), MessageKind.SubCentred, "WaitingForPlayers");
            yield return null;
        }
    }

    public void CheckReady()
    {
        bool allReady = true;
        foreach (var p in The.Players.players)
            if (!p.Value.Ready)
            {
                allReady = false;
                break;
            }
        // Only the server starts the game, and only on the first call where every player is ready.
        if (IsServer() && !checkedAllReady && allReady)
        {
            checkedAllReady = true;
            ServerStarted();
        }
    }

    private void ServerStarted()
    {
        // Node IDs are synchronised before the start RPC is sent, so peers share IDs from the
        // first frame of play.
        foreach (var n in The.Graph.nodes)
            n.SyncronizeId();
        // RPCMode.Others excludes the sender, so the server calls OnGameStart itself afterwards.
        networkView.RPC("OnGameStart", RPCMode.Others);
        OnGameStart();
    }

    [RPC]
    private void OnGameStart()
    {
        logic.StartGame();
        if (GameLogic.UseCampaignProgress)
            SendHeroLevel();
        StartCoroutine(SendResourcesCoroutine());
    }

    private IEnumerator SendResourcesCoroutine()
    {
        // The first send happens five seconds after start, then every five seconds until the game
        // ends.
        while (!The.gameLogic.GameEnded)
        {
            yield return new WaitForSeconds(5f);
            SendPlayerCollectedResources();
        }
    }

    private void SendHeroLevel()
    {
        // Each RPC carries the sender's NetworkPlayer so the receiver applies the values to the
        // right remote player.
        networkView.RPC("ReceiveHeroLevelRPC", RPCMode.Others, The.Players.Local.NetworkPlayer, The.Players.Local.sessionPlayer.CurrentHeroLevel);
        foreach (var p in The.Players.Local.sessionPlayer.CurrentHeroSkillLevel)
        {
            networkView.RPC("ReceiveHeroSkillRPC", RPCMode.Others, The.Players.Local.NetworkPlayer, (int)p.Key, p.Value.GetValue());
        }
        foreach (var artifact in The.Players.Local.sessionPlayer.GetWorkingArtifacts())
        {
            networkView.RPC("ReceiveHeroArtifactRPC", RPCMode.Others, The.Players.Local.NetworkPlayer, (int)artifact.ArtifactKind, artifact.Level.GetValue());
        }
    }

    [RPC]
    private void ReceiveHeroLevelRPC(NetworkPlayer player, int heroLevel)
    {
        Debug.Log("set remote hero level = " + heroLevel);
        The.Players.GetPlayer(player).sessionPlayer.SetCurrentHeroLevel(heroLevel);
    }

    [RPC]
    private void ReceiveHeroSkillRPC(NetworkPlayer player, int skillKind, int skillLevel)
    {
        SkillKind sk = (SkillKind) skillKind;
        Debug.Log("set remote hero skill = " + sk + " " + skillLevel);
        The.Players.GetPlayer(player).sessionPlayer.SetCurrentHeroSkillLevel(sk, skillLevel);
    }

    [RPC]
    private void ReceiveHeroArtifactRPC(NetworkPlayer player, int artfactKind, int artifactLevel)
    {
        ArtifactKind kind = (ArtifactKind) artfactKind;
        Debug.Log("set remote artifact = " + kind + " " + artifactLevel);
        var remote = The.Players.GetPlayer(player);
        // The artifact is rebuilt from kind and level only, then collected and equipped into slot
        // 0; the equip result is logged.
        var artifact = remote.sessionPlayer.CreateArtifact(kind, artifactLevel, null);
        remote.sessionPlayer.CollectArtifactRaw(artifact, true);
        Debug.Log(remote.sessionPlayer.EquipArtifact(artifact, 0));
    }

    #endregion

    #region utilities

    public static bool IsNetworkGame()
    {
        return Session.GameType == GameType.Network;
    }

    public static bool IsClient()
    {
        return IsNetworkGame() && Network.peerType == NetworkPeerType.Client;
    }

    public static bool IsServer()
    {
        return IsNetworkGame() && Network.peerType == NetworkPeerType.Server;
    }

    public static Transform NetworkInstantiate(Transform transform)
    {
        return NetworkInstantiate(transform, Vector3.zero, Quaternion.identity);
    }

    /// <summary>
    /// In a network game, returns null and spawns nothing if the prefab has no code. Otherwise the
    /// local clone gets the same freshly allocated view ID as the remote ones and the group of this
    /// component's network view.
    /// </summary>
    public static Transform NetworkInstantiate(Transform transform,
                                               Vector3 position, Quaternion rotation)
    {
        if (IsNetworkGame())
        {
            NetworkViewID id = Network.AllocateViewID();
            int prefabId;
            if (!The.networkLogic.prefabMap.TryGetValue(transform, out prefabId))
            {
                Debug.LogError("Prefab not registered:" + transform.name);
                return null;
            }

            The.networkLogic.networkView.RPC("NetworkInstantiateRPC", RPCMode.Others, prefabId, id, position, rotation);
            var result = (Transform)Instantiate(transform, position, rotation);
            result.networkView.viewID = id;
            result.networkView.group = The.networkLogic.networkView.group;
            return result;
        }
        return (Transform)Instantiate(transform, position, rotation);
    }

    [RPC]
    private void NetworkInstantiateRPC(int prefabId, NetworkViewID id, Vector3 position, Quaternion rotation)
    {
        Transform prefab;
        // Unknown codes are logged and nothing is spawned, leaving the sender's object without a
        // counterpart.
        if (networkPrefabs.TryGetValue(prefabId, out prefab)) 
        {
            var clone = (Transform)Instantiate(networkPrefabs[prefabId], position, rotation);
            clone.networkView.viewID = id;
        }
        else
        {
            Debug.LogError("Cannot find Prefab ID " + prefabId);
        }
    }

    public static void NetworkDestroy(GameObject o)
    {
        if (IsNetworkGame())
            Network.Destroy(o);
        else
            Destroy(o);
    }

    public static void NetworkDestroy(GameObject o, float delay)
    {
        // The static method borrows the networkLogic instance to run the delay coroutine.
        if (IsNetworkGame())
            The.networkLogic.StartCoroutine(The.networkLogic.NetworkDestroyCoroutine(o, delay));
        else
            Destroy(o, delay);
    }

    private IEnumerator NetworkDestroyCoroutine(GameObject o, float delay)
    {
        yield return new WaitForSeconds(delay);
        Network.Destroy(o);
    }

    #endregion

    #region network game logic

    /// <summary>
    /// Resource totals go out first so the opponent has final figures; the loss is sent to the
    /// server, which decides the winner.
    /// </summary>
    public void SetLoser(PlayerClass loser)
    {
        The.networkLogic.SendPlayerCollectedResources();
        networkView.RPC("SetLoserRPC", RPCMode.Server, loser.NetworkPlayer);  
    }
    
    [RPC]
    public void SetLoserRPC(NetworkPlayer loser)
    {
        // The winner is whichever of Network1 and Network2 is not the loser, so this relies on
        // exactly those two players.
        var winner = loser == The.Players.Network1.NetworkPlayer ? The.Players.Network2 : The.Players.Network1;
        The.networkLogic.SendPlayerCollectedResources();
        networkView.RPC("SetWinnerRPC", RPCMode.Others, winner.NetworkPlayer);
        // Others excludes the server, so it applies the result to itself directly.
        SetWinnerRPC(winner.NetworkPlayer);
    }

    [RPC]
    public void SetWinnerRPC(NetworkPlayer winnerPlayer)
    {
        var player = The.Players.GetPlayer(winnerPlayer);
        // Victory or defeat is chosen by whether the winner is the local player; a level that
        // already ended is left alone.
        if (!The.gameLogic.GameEnded)
            Session.FinishLevel(player == The.Players.Local ? FinishState.Victory : FinishState.Defeat);
    }

    private static void RemoveNetwork()
    {
        // Set first so IsNetworkGame and the disconnect callbacks treat the game as no longer
        // networked from here on.
        Session.GameType = GameType.AfterNetwork;
        foreach (var p in The.Players.players.Values)
            Network.RemoveRPCs(p.NetworkPlayer);
        Network.Disconnect();
        Ping.StopSendRequests();
    }

    /// <summary>
    /// Quitting counts as a loss for the local player before the connection is dropped.
    /// </summary>
    public void OnQuit()
    {
        SetLoser(The.Players.Local);
        Session.IntegrationService.FinishMultiplayerGame(false);
        RemoveNetwork();
    }

    public void SendPlayerCollectedResources()
    {
        var player = The.Players.Local;
        networkView.RPC("ReceiveCollectedResourcesRPC", RPCMode.Others, player.NetworkPlayer, player.gameInfo.TotalResourcesGenerated[ResourceType.Wood], player.gameInfo.TotalResourcesGenerated[ResourceType.Crystal]);
    }

    [RPC]
    private void ReceiveCollectedResourcesRPC(NetworkPlayer player, int wood, int crystals)
    {
        var opponent = The.Players.GetPlayer(player);
        // Replaces the whole totals collection, so only wood and crystal remain for the opponent.
        opponent.gameInfo.TotalResourcesGenerated = new GameResources()
        {
            { ResourceType.Wood, wood },
            { ResourceType.Crystal, crystals }
        };
    }

    #endregion

    /// <summary>
    /// A timeout ends the level through the same teardown as a disconnect, with its own message.
    /// </summary>
    public void OnPlayerTimeout(PlayerClass player)
    {
        The.ui.messages.Add(Localization.Get("PeerTimeout"), MessageKind.SubCentred, string.Empty, 5f);
        Disconnected();
    }
}
