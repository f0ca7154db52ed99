// Stands in for Unity's legacy networking (Network, NetworkView, MasterServer and their types): this process's own part.
// The wire to other processes (TCP between peers, HTTP to the master server) is the Transport* partial methods, in NetworkTransport.cs.
using System;
using System.Collections.Generic;
using System.Net;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Holds this process's side of legacy networking: NetworkView.RPC runs a call here, hands it
    /// to the Transport partial methods, or both, and Network tracks the peer state, role and
    /// allocated view ids. Game messages such as OnServerInitialized or OnPlayerDisconnected are
    /// queued by Post and delivered by Pump, which Engine.BeforeFrame runs before each frame after
    /// the transport is polled. Engine.Resetting clears all this state, shuts the transport down
    /// and empties MasterServer, which keeps the host this server registered and the last host list
    /// received.
    /// </summary>
    public enum RPCMode { Server = 0, Others = 1, All = 2, OthersBuffered = 5, AllBuffered = 6 }
    public enum NetworkPeerType { Disconnected = 0, Server = 1, Client = 2, Connecting = 3 }
    public enum NetworkDisconnection { LostConnection = 20, Disconnected = 19 }
    public enum NetworkStateSynchronization { Off = 0, ReliableDeltaCompressed = 1, Unreliable = 2 }
    public enum NetworkConnectionError
    {
        EmptyConnectTarget = -4, CreateSocketOrThreadFailure = -2, AlreadyConnectedToAnotherServer = -1, NoError = 0,
        ConnectionFailed = 15, TooManyConnectedPlayers = 18
    }

    public enum MasterServerEvent
    {
        RegistrationFailedGameName = 0, RegistrationFailedGameType = 1, RegistrationFailedNoServer = 2,
        RegistrationSucceeded = 3, HostListReceived = 4
    }

    public enum ConnectionTesterStatus
    {
        Error = -2, Undetermined = -1, PrivateIPNoNATPunchthrough = 0, PrivateIPHasNATPunchThrough = 1,
        PublicIPIsConnectable = 2, PublicIPPortBlocked = 3, PublicIPNoServerStarted = 4,
        LimitedNATPunchthroughPortRestricted = 5, LimitedNATPunchthroughSymmetric = 6,
        NATpunchthroughFullCone = 7, NATpunchthroughAddressRestrictedCone = 8
    }

    // A peer: the server is 0, clients count up from 1, -1 is no one.
    public struct NetworkPlayer
    {
        internal readonly int index;
        private readonly string ip;
        private readonly int portNumber;

        internal NetworkPlayer(int index, string ip, int port) { this.index = index; this.ip = ip; portNumber = port; }
        public string ipAddress { get { return ip ?? IPAddress.Loopback.ToString(); } }
        public int port { get { return portNumber; } }
        public static bool operator ==(NetworkPlayer a, NetworkPlayer b) { return a.index == b.index; }
        public static bool operator !=(NetworkPlayer a, NetworkPlayer b) { return a.index != b.index; }
        public override bool Equals(object other) { return other is NetworkPlayer && (NetworkPlayer)other == this; }
        public override int GetHashCode() { return index; }
        public override string ToString() { return index.ToString(); }
    }

    // Unique across peers: a number and the player who allocated it.
    public struct NetworkViewID
    {
        internal readonly int id;
        private readonly NetworkPlayer allocator;

        internal NetworkViewID(int id, NetworkPlayer owner) { this.id = id; allocator = owner; }
        public static NetworkViewID unassigned { get { return new NetworkViewID(0, new NetworkPlayer(-1, null, 0)); } }
        public NetworkPlayer owner { get { return allocator; } }
        public static bool operator ==(NetworkViewID a, NetworkViewID b) { return a.id == b.id && a.allocator == b.allocator; }
        public static bool operator !=(NetworkViewID a, NetworkViewID b) { return !(a == b); }
        public override bool Equals(object other) { return other is NetworkViewID && (NetworkViewID)other == this; }
        public override int GetHashCode() { return id * 31 + allocator.GetHashCode(); }
        public override string ToString() { return "ViewID " + allocator + " " + id; }
    }

    public struct NetworkMessageInfo
    {
        private readonly NetworkPlayer from;

        internal NetworkMessageInfo(NetworkPlayer sender) { from = sender; }
        public NetworkPlayer sender { get { return from; } }
    }

    public sealed class HostData
    {
        public bool useNat;
        public string gameType;
        public string gameName;
        public int connectedPlayers;
        public int playerLimit;
        public string[] ip;
        public int port;
        public bool passwordProtected;
        public string comment;
        public string guid;
    }

    public class NetworkView : Behaviour
    {
        public int group;
        public NetworkViewID viewID = NetworkViewID.unassigned;
        public Component observed;
        public NetworkStateSynchronization stateSynchronization = NetworkStateSynchronization.ReliableDeltaCompressed;

        // Runs here at once for All, and for Server when this process is the server; the others get it over the wire.
        public void RPC(string name, RPCMode mode, params object[] args)
        {
            if (!Network.Connected("RPC " + name))
                return;
            bool local = mode == RPCMode.All || mode == RPCMode.AllBuffered || mode == RPCMode.Server && Network.isServer;
            if (!(mode == RPCMode.Server && Network.isServer))
                Network.Send(this, name, mode, null, args);
            if (local)
                Network.Invoke(this, name, args, Network.player);
        }

        public void RPC(string name, NetworkPlayer target, params object[] args)
        {
            if (!Network.Connected("RPC " + name))
                return;
            if (target == Network.player)
                Network.Invoke(this, name, args, Network.player);
            else
                Network.Send(this, name, RPCMode.Others, target, args);
        }
    }

    public static partial class Network
    {
        private static readonly List<Action> posted = new List<Action>();
        private static readonly List<NetworkPlayer> peers = new List<NetworkPlayer>();
        private static NetworkPlayer self = new NetworkPlayer(-1, null, 0);
        private static int lastViewID;
        private static int levelPrefix;

        public static string natFacilitatorIP = "";
        public static int natFacilitatorPort = 50005;
        public static int maxConnections;

        static Network()
        {
            Engine.BeforeFrame += Pump;
            Engine.Resetting += Clear;
        }

        // The wire, in NetworkTransport.cs.
        static partial void TransportListen(ref int port, int connections, ref NetworkConnectionError error);
        static partial void TransportConnect(string host, int port, string guid, ref bool started);
        static partial void TransportSend(NetworkPlayer? target, RPCMode mode, NetworkView view, string name, object[] args);
        static partial void TransportClose(NetworkPlayer player, bool notify);
        static partial void TransportDestroy(NetworkView view);
        static partial void TransportRemoveRPCs(NetworkPlayer player);
        static partial void TransportShutdown();
        static partial void TransportPoll();

        public static NetworkPeerType peerType { get; private set; }
        public static bool isServer { get { return peerType == NetworkPeerType.Server; } }
        public static bool isClient { get { return peerType == NetworkPeerType.Client; } }
        public static NetworkPlayer player { get { return self; } }
        public static NetworkPlayer[] connections { get { return peers.ToArray(); } }
        /// <summary>
        /// Here this is local real time since startup, not a time kept in step with the server as
        /// in Unity.
        /// </summary>
        public static double time { get { return Time.realtimeSinceStartup; } }

        private static void Clear()
        {
            TransportShutdown();
            posted.Clear();
            peers.Clear();
            peerType = NetworkPeerType.Disconnected;
            self = new NetworkPlayer(-1, null, 0);
            lastViewID = 0;
            levelPrefix = 0;
            paceUntil = -1f;
            tested = ConnectionTesterStatus.Undetermined;
            MasterServer.Clear();
        }

        // Network messages reach the game at the start of the next frame, as Unity's network pump does.
        internal static void Post(string message, object value) { Later(() => Engine.Broadcast(message, value)); }
        internal static void Later(Action action) { posted.Add(action); }

        private static void Pump()
        {
            WaitForWallClock();
            TransportPoll();
            Action[] due = posted.ToArray();
            posted.Clear();
            foreach (Action a in due)
                a();
        }

        internal static bool Connected(string what)
        {
            if (isServer || isClient)
                return true;
            Debug.LogError("Can't send " + what + " since no connection was started");
            return false;
        }

        /// <summary>
        /// useNat is not used; Unity would use it to set up NAT punchthrough through the
        /// facilitator.
        /// </summary>
        public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
        {
            if (peerType != NetworkPeerType.Disconnected)
                return NetworkConnectionError.AlreadyConnectedToAnotherServer;
            NetworkConnectionError error = NetworkConnectionError.NoError;
            TransportListen(ref listenPort, connections, ref error);
            if (error != NetworkConnectionError.NoError)
                return error;
            maxConnections = connections;
            peerType = NetworkPeerType.Server;
            self = new NetworkPlayer(0, null, listenPort);
            Post("OnServerInitialized", null);
            return NetworkConnectionError.NoError;
        }

        public static NetworkConnectionError Connect(string IP, int remotePort) { return Connect(IP, remotePort, null); }
        public static NetworkConnectionError Connect(string GUID) { return Connect(null, 0, GUID); }

        public static NetworkConnectionError Connect(HostData hostData)
        {
            if (hostData.useNat)
                return Connect(hostData.guid);
            if (hostData.ip == null || hostData.ip.Length == 0)
                return NetworkConnectionError.EmptyConnectTarget;
            return Connect(hostData.ip[0], hostData.port);
        }

        // Starts an attempt; its outcome comes as OnConnectedToServer or OnFailedToConnect.
        private static NetworkConnectionError Connect(string host, int port, string guid)
        {
            if (peerType != NetworkPeerType.Disconnected)
                return NetworkConnectionError.AlreadyConnectedToAnotherServer;
            if (string.IsNullOrEmpty(host) && string.IsNullOrEmpty(guid))
                return NetworkConnectionError.EmptyConnectTarget;
            bool started = false;
            TransportConnect(host, port, guid, ref started);
            if (!started)
            {
                Post("OnFailedToConnect", NetworkConnectionError.ConnectionFailed);
                return NetworkConnectionError.NoError;
            }
            peerType = NetworkPeerType.Connecting;
            return NetworkConnectionError.NoError;
        }

        public static void Disconnect() { Disconnect(200); }

        /// <summary>
        /// The timeout is ignored; Unity uses it to wait for disconnection notifications to go out.
        /// </summary>
        public static void Disconnect(int timeout)
        {
            if (peerType == NetworkPeerType.Disconnected)
                return;
            TransportShutdown();
            bool wasPeer = isServer || isClient;
            peers.Clear();
            peerType = NetworkPeerType.Disconnected;
            self = new NetworkPlayer(-1, null, 0);
            MasterServer.UnregisterHost();
            if (wasPeer)
                Post("OnDisconnectedFromServer", NetworkDisconnection.Disconnected);
        }

        public static void CloseConnection(NetworkPlayer target, bool sendDisconnectionNotification)
        {
            if (!peers.Remove(target))
                return;
            TransportClose(target, sendDisconnectionNotification);
            Post("OnPlayerDisconnected", target);
        }

        public static NetworkViewID AllocateViewID() { return new NetworkViewID(++lastViewID, self); }
        public static void SetLevelPrefix(int prefix) { levelPrefix = prefix; }

        public static void Destroy(GameObject gameObject)
        {
            NetworkView view = gameObject.GetComponent<NetworkView>();
            if (view != null && (isServer || isClient))
                TransportDestroy(view);
            Object.Destroy(gameObject);
        }

        // Destroys here the objects whose view the player allocated, and tells the others.
        public static void DestroyPlayerObjects(NetworkPlayer playerID)
        {
            foreach (Object o in Object.FindObjectsOfType(typeof(NetworkView)))
            {
                NetworkView view = (NetworkView)o;
                if (view.viewID != NetworkViewID.unassigned && view.viewID.owner == playerID)
                    Destroy(view.gameObject);
            }
        }

        // Buffered RPCs are kept by the transport, to replay to players who join later.
        public static void RemoveRPCs(NetworkPlayer playerID) { TransportRemoveRPCs(playerID); }

        public static ConnectionTesterStatus TestConnectionNAT() { return TestConnection(); }

        internal static void Send(NetworkView view, string name, RPCMode mode, NetworkPlayer? target, object[] args)
        {
            TransportSend(target, mode, view, name, args);
        }

        // Calls the [RPC] method of that name on every script of the view's object, converting the arguments
        // to its parameters and adding the NetworkMessageInfo a last parameter of that type asks for.
        internal static void Invoke(NetworkView view, string name, object[] args, NetworkPlayer sender)
        {
            args = args ?? new object[0];
            bool found = false;
            foreach (MonoBehaviour mb in view.GetComponents<MonoBehaviour>())
            {
                MethodInfo m = FindRpc(mb.GetType(), name);
                if (m == null)
                    continue;
                found = true;
                ParameterInfo[] ps = m.GetParameters();
                bool withInfo = ps.Length == args.Length + 1 && ps[ps.Length - 1].ParameterType == typeof(NetworkMessageInfo);
                if (ps.Length != args.Length && !withInfo)
                {
                    Debug.LogError("Sending RPC '" + name + "' failed because the number of supplied parameters doesn't match the rpc declaration.");
                    continue;
                }
                object[] call = new object[ps.Length];
                for (int i = 0; i < args.Length; i++)
                    call[i] = ConvertArg(args[i], ps[i].ParameterType);
                if (withInfo)
                    call[ps.Length - 1] = new NetworkMessageInfo(sender);
                try
                {
                    m.Invoke(mb, call);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException ?? e);
                }
            }
            if (!found)
                Debug.LogError("RPC call failed because the function '" + name + "' does not exist in any script attached to '" + view.gameObject.name + "'");
        }

        private static MethodInfo FindRpc(Type type, string name)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.IsDefined(typeof(RPC), true))
                        return m;
                }
            }
            return null;
        }

        private static object ConvertArg(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
                return value;
            if (type.IsEnum)
                return Enum.ToObject(type, value);
            return Convert.ChangeType(value, type);
        }
    }

    public static partial class MasterServer
    {
        private static readonly List<HostData> hosts = new List<HostData>();
        private static HostData registered;

        public static string ipAddress = "";
        public static int port = 23466;

        // The master server's side of the wire, in the transport's file.
        static partial void TransportRegister(HostData host, ref bool sent);
        static partial void TransportUnregister(HostData host);
        static partial void TransportRequestHostList(string gameTypeName, List<HostData> into, ref bool sent);

        internal static void Clear()
        {
            hosts.Clear();
            registered = null;
        }

        public static void RegisterHost(string gameTypeName, string gameName) { RegisterHost(gameTypeName, gameName, ""); }

        public static void RegisterHost(string gameTypeName, string gameName, string comment)
        {
            if (!Network.isServer)
            {
                Network.Post("OnMasterServerEvent", MasterServerEvent.RegistrationFailedNoServer);
                return;
            }
            registered = new HostData
            {
                gameType = gameTypeName,
                gameName = gameName,
                comment = comment,
                ip = new[] { Network.player.ipAddress },
                port = Network.player.port,
                playerLimit = Network.maxConnections + 1,
                connectedPlayers = Network.connections.Length + 1
            };
            bool sent = false;
            TransportRegister(registered, ref sent);
            if (!sent)
                Network.Post("OnFailedToConnectToMasterServer", NetworkConnectionError.ConnectionFailed);
        }

        public static void UnregisterHost()
        {
            if (registered == null)
                return;
            TransportUnregister(registered);
            registered = null;
        }

        // The answer fills the list that PollHostList reads, then OnMasterServerEvent(HostListReceived) follows.
        public static void RequestHostList(string gameTypeName)
        {
            bool sent = false;
            TransportRequestHostList(gameTypeName, hosts, ref sent);
            if (!sent)
                Network.Post("OnFailedToConnectToMasterServer", NetworkConnectionError.ConnectionFailed);
        }

        public static HostData[] PollHostList() { return hosts.ToArray(); }
        public static void ClearHostList() { hosts.Clear(); }
    }
}
