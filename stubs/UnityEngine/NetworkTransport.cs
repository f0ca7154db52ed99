// Stands in for the wire under Unity's legacy networking: peers talk over TCP on loopback (frames: a length, then a
// message), and the master server, NAT facilitator and connection tester are HTTP endpoints of the stand-in servers
// (stubs/Server/Master.cs), all reached through Engine.HostMap. Sockets are read without blocking in Network's pump
// at the start of a frame, so every message lands on the main thread.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace UnityEngine
{
    // One TCP connection to another peer.
    internal sealed class NetworkLink
    {
        internal readonly Socket socket;
        internal NetworkPlayer player;
        internal bool joined;
        private byte[] buffer = new byte[1 << 16];
        private int count;

        internal NetworkLink(Socket socket)
        {
            this.socket = socket;
            socket.NoDelay = true;
        }

        internal void Send(byte[] frame)
        {
            try
            {
                socket.Send(frame);
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
            {
                Debug.LogWarning("Network: send to " + player + " failed: " + e.Message);
            }
        }

        // Adds the whole messages received so far to `into`; false once the other end has closed.
        internal bool Receive(List<byte[]> into)
        {
            bool open = true;
            try
            {
                while (open && socket.Poll(0, SelectMode.SelectRead))
                {
                    int n = socket.Available;
                    if (n == 0)
                    {
                        open = false;
                        break;
                    }
                    if (count + n > buffer.Length)
                        Array.Resize(ref buffer, Math.Max(buffer.Length * 2, count + n));
                    count += socket.Receive(buffer, count, n, SocketFlags.None);
                }
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
            {
                open = false;
            }
            int at = 0;
            while (count - at >= 4 && count - at - 4 >= BitConverter.ToInt32(buffer, at))
            {
                int length = BitConverter.ToInt32(buffer, at);
                byte[] message = new byte[length];
                Buffer.BlockCopy(buffer, at + 4, message, 0, length);
                into.Add(message);
                at += 4 + length;
            }
            Buffer.BlockCopy(buffer, at, buffer, 0, count - at);
            count -= at;
            return open;
        }
    }

    public static partial class Network
    {
        private enum Wire : byte { Hello = 1, Welcome, Refused, Rpc, Destroy, State, Bye }

        private static readonly TimeSpan HandshakeTimeout = TimeSpan.FromSeconds(10);
        private static readonly List<NetworkLink> links = new List<NetworkLink>();
        private static readonly List<KeyValuePair<int, byte[]>> buffered = new List<KeyValuePair<int, byte[]>>();
        private static readonly Stopwatch handshake = new Stopwatch();
        private static readonly Stopwatch wall = new Stopwatch();
        private static readonly Dictionary<NetworkView, KeyValuePair<Vector3, Quaternion>> sentStates = new Dictionary<NetworkView, KeyValuePair<Vector3, Quaternion>>();
        private static float nextStates;
        private static TcpListener listener;
        private static int lastPlayerIndex;
        private static float pacedSince;
        private static float paceUntil = -1f;
        private static ConnectionTesterStatus tested = ConnectionTesterStatus.Undetermined;

        // Peers in other processes play one match only if each one's clock keeps the wall clock's pace: while a
        // connection is open, and for a while after an exchange with the master server, a frame waits for its time.
        internal static void KeepPace()
        {
            float now = Time.realtimeSinceStartup;
            if (now > paceUntil)
            {
                pacedSince = now;
                wall.Restart();
            }
            paceUntil = now + 30f;
        }

        private static void WaitForWallClock()
        {
            if (peerType != NetworkPeerType.Disconnected)
                KeepPace();
            if (Time.realtimeSinceStartup > paceUntil)
                return;
            double ahead = Time.realtimeSinceStartup - pacedSince - wall.Elapsed.TotalSeconds;
            if (ahead > 0)
                Thread.Sleep(TimeSpan.FromSeconds(ahead));
        }

        // A host name and port as the code names them, mapped through Engine.HostMap ("host:port" first, then "host").
        internal static IPEndPoint Resolve(string host, int port)
        {
            string mapped;
            if (string.IsNullOrEmpty(host))
                return null;
            if (!Engine.HostMap.TryGetValue(host + ":" + port, out mapped))
                mapped = Engine.ResolveHost(host);
            if (mapped == null)
                return null;
            if (mapped == "localhost")
                return new IPEndPoint(IPAddress.Loopback, port);
            IPAddress address;
            int colon = mapped.LastIndexOf(':');
            if (colon > 0 && IPAddress.TryParse(mapped.Substring(0, colon), out address))
                return new IPEndPoint(address, int.Parse(mapped.Substring(colon + 1)));
            return IPAddress.TryParse(mapped, out address) ? new IPEndPoint(address, port) : null;
        }

        // Port 0 listens on a port the system picks, handed back.
        static partial void TransportListen(ref int port, int connections, ref NetworkConnectionError error)
        {
            KeepPace();
            try
            {
                // Listening is on loopback only, so only peers on the same machine can connect,
                // whereas Unity's Network.InitializeServer also accepts connections from other
                // machines.
                listener = new TcpListener(IPAddress.Loopback, port);
                listener.Start();
                port = ((IPEndPoint)listener.LocalEndpoint).Port;
                lastPlayerIndex = 0;
            }
            catch (SocketException e)
            {
                Debug.LogError("Network: can't listen on port " + port + ": " + e.Message);
                listener = null;
                error = NetworkConnectionError.CreateSocketOrThreadFailure;
            }
        }

        // A connection by guid asks the NAT facilitator where that host is; every host is reachable directly.
        static partial void TransportConnect(string host, int port, string guid, ref bool started)
        {
            KeepPace();
            if (guid != null)
            {
                HostData found = MasterServer.Find(guid);
                if (found == null)
                    return;
                host = found.ip[0];
                port = found.port;
            }
            IPEndPoint target = Resolve(host, port);
            if (target == null)
                return;
            Socket socket = new Socket(target.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
            try
            {
                // The connect blocks the frame until the socket connects or fails, whereas Unity's
                // Network.Connect returns at once; here only the Hello/Welcome handshake runs over
                // later frames, and a failed connect just logs and leaves started false.
                socket.Connect(target);
            }
            catch (SocketException e)
            {
                Debug.Log("Network: can't connect to " + target + ": " + e.Message);
                socket.Close();
                return;
            }
            NetworkLink link = new NetworkLink(socket) { player = new NetworkPlayer(0, target.Address.ToString(), target.Port) };
            links.Add(link);
            link.Send(Frame(w => w.Write((byte)Wire.Hello)));
            handshake.Restart();
            started = true;
        }

        static partial void TransportSend(NetworkPlayer? target, RPCMode mode, NetworkView view, string name, object[] args)
        {
            byte[] frame;
            try
            {
                frame = Frame(w =>
                {
                    Header(w, Wire.Rpc, self.index, mode, target.HasValue ? target.Value.index : -1, view);
                    w.Write(name);
                    w.Write(args.Length);
                    foreach (object arg in args)
                        WriteArg(w, arg);
                });
            }
            catch (ArgumentException e)
            {
                Debug.LogError("Sending RPC '" + name + "' failed: " + e.Message);
                return;
            }
            Dispatch(frame, mode, target.HasValue ? target.Value.index : -1, null);
        }

        static partial void TransportDestroy(NetworkView view)
        {
            Dispatch(Frame(w => Header(w, Wire.Destroy, self.index, RPCMode.Others, -1, view)), RPCMode.Others, -1, null);
        }

        static partial void TransportClose(NetworkPlayer player, bool notify)
        {
            NetworkLink link = links.Find(l => l.joined && l.player == player);
            if (link == null)
                return;
            if (notify)
                link.Send(Frame(w => w.Write((byte)Wire.Bye)));
            links.Remove(link);
            link.socket.Close();
        }

        static partial void TransportRemoveRPCs(NetworkPlayer player)
        {
            buffered.RemoveAll(b => b.Key == player.index);
        }

        static partial void TransportShutdown()
        {
            foreach (NetworkLink link in links)
            {
                if (link.joined)
                    link.Send(Frame(w => w.Write((byte)Wire.Bye)));
                link.socket.Close();
            }
            links.Clear();
            buffered.Clear();
            sentStates.Clear();
            handshake.Reset();
            if (listener != null)
                listener.Stop();
            listener = null;
        }

        static partial void TransportPoll()
        {
            while (listener != null && listener.Pending())
                links.Add(new NetworkLink(listener.AcceptSocket()));
            foreach (NetworkLink link in links.ToArray())
            {
                List<byte[]> messages = new List<byte[]>();
                bool open = link.Receive(messages);
                foreach (byte[] message in messages)
                {
                    if (links.Contains(link))
                        Handle(link, message);
                }
                if (!open && links.Contains(link))
                    Lost(link, false);
            }
            if (peerType == NetworkPeerType.Connecting && handshake.Elapsed > HandshakeTimeout)
                FailConnect(NetworkConnectionError.ConnectionFailed);
            SendStates();
        }

        // State synchronization, 15 times a second: the peer that allocated a view's id sends the observed
        // transform (its own when none is set, as the editor sets it) when it has changed, and the other peers'
        // copies take it.
        private static void SendStates()
        {
            if (!(isServer || isClient) || Time.realtimeSinceStartup < nextStates)
                return;
            // The rate here is fixed at 15 a second, whereas Unity sends at Network.sendRate,
            // which defaults to 15.
            nextStates = Time.realtimeSinceStartup + 1f / 15f;
            foreach (Object o in Object.FindObjectsOfType(typeof(NetworkView)))
            {
                NetworkView view = (NetworkView)o;
                // Only a Transform is synchronized: when observed is a script, t is null and that
                // view sends nothing, whereas Unity calls OnSerializeNetworkView on an observed
                // script. State goes out only when position or rotation has changed, for any
                // setting but Off, whereas Unity's Unreliable mode sends on every tick.
                Transform t = (view.observed != null ? view.observed : view.transform) as Transform;
                KeyValuePair<Vector3, Quaternion> last;
                if (t == null || view.viewID == NetworkViewID.unassigned || view.viewID.owner != self || view.stateSynchronization == NetworkStateSynchronization.Off
                    || sentStates.TryGetValue(view, out last) && last.Key == t.position && last.Value == t.rotation)
                    continue;
                sentStates[view] = new KeyValuePair<Vector3, Quaternion>(t.position, t.rotation);
                Dispatch(Frame(w =>
                {
                    Header(w, Wire.State, self.index, RPCMode.Others, -1, view);
                    WriteArg(w, t.position);
                    WriteArg(w, t.rotation);
                }), RPCMode.Others, -1, null);
            }
            foreach (NetworkView gone in new List<NetworkView>(sentStates.Keys))
            {
                if (gone == null)
                    sentStates.Remove(gone);
            }
        }

        private static void Handle(NetworkLink link, byte[] message)
        {
            BinaryReader r = new BinaryReader(new MemoryStream(message));
            switch ((Wire)r.ReadByte())
            {
                case Wire.Hello:
                    if (!isServer || link.joined)
                        return;
                    if (peers.Count >= maxConnections)
                    {
                        link.Send(Frame(w => { w.Write((byte)Wire.Refused); w.Write((int)NetworkConnectionError.TooManyConnectedPlayers); }));
                        links.Remove(link);
                        link.socket.Close();
                        return;
                    }
                    IPEndPoint remote = (IPEndPoint)link.socket.RemoteEndPoint;
                    link.player = new NetworkPlayer(++lastPlayerIndex, remote.Address.ToString(), remote.Port);
                    link.joined = true;
                    peers.Add(link.player);
                    link.Send(Frame(w => { w.Write((byte)Wire.Welcome); w.Write(link.player.index); }));
                    foreach (KeyValuePair<int, byte[]> b in buffered)
                        link.Send(b.Value);
                    Post("OnPlayerConnected", link.player);
                    return;
                case Wire.Welcome:
                    if (peerType != NetworkPeerType.Connecting)
                        return;
                    IPEndPoint local = (IPEndPoint)link.socket.LocalEndPoint;
                    self = new NetworkPlayer(r.ReadInt32(), local.Address.ToString(), local.Port);
                    link.joined = true;
                    peers.Add(link.player);
                    peerType = NetworkPeerType.Client;
                    handshake.Reset();
                    Post("OnConnectedToServer", null);
                    return;
                case Wire.Refused:
                    FailConnect((NetworkConnectionError)r.ReadInt32());
                    return;
                case Wire.Bye:
                    Lost(link, true);
                    return;
                default:
                    if (link.joined)
                        Deliver(link, message, r);
                    return;
            }
        }

        // An RPC or a destruction from another peer: the server passes it on to the clients it is for, and it runs
        // here when it is for this peer. The server stamps the sender, as a client can only speak for itself.
        private static void Deliver(NetworkLink from, byte[] message, BinaryReader r)
        {
            Wire kind = (Wire)message[0];
            int sender = r.ReadInt32();
            RPCMode mode = (RPCMode)r.ReadByte();
            int target = r.ReadInt32();
            string key = r.ReadString();
            if (isServer)
            {
                sender = from.player.index;
                BitConverter.GetBytes(sender).CopyTo(message, 1);
                byte[] frame = new byte[message.Length + 4];
                BitConverter.GetBytes(message.Length).CopyTo(frame, 0);
                message.CopyTo(frame, 4);
                Dispatch(frame, mode, target, from);
                if (target >= 0 && target != self.index)
                    return;
            }
            NetworkView view = FindView(key);
            if (view == null)
            {
                Debug.LogError("Network: no NetworkView " + key + " here for " + kind);
                return;
            }
            if (kind == Wire.Destroy)
            {
                Object.Destroy(view.gameObject);
                return;
            }
            if (kind == Wire.State)
            {
                // Only a Transform takes received state here, whereas Unity hands it to an
                // observed script's OnSerializeNetworkView.
                Transform t = (view.observed != null ? view.observed : view.transform) as Transform;
                if (t != null)
                {
                    t.position = (Vector3)ReadArg(r);
                    t.rotation = (Quaternion)ReadArg(r);
                }
                return;
            }
            string name = r.ReadString();
            object[] args = new object[r.ReadInt32()];
            for (int i = 0; i < args.Length; i++)
                args[i] = ReadArg(r);
            Invoke(view, name, args, PlayerFor(sender));
        }

        // Sends a framed message on: a client hands everything to its server, the server to the clients it is for
        // (and keeps a buffered one for those who join later).
        private static void Dispatch(byte[] frame, RPCMode mode, int target, NetworkLink except)
        {
            foreach (NetworkLink link in links)
            {
                if (link != except && link.joined && (isClient || (target >= 0 ? link.player.index == target : mode != RPCMode.Server)))
                    link.Send(frame);
            }
            if (isServer && (mode == RPCMode.OthersBuffered || mode == RPCMode.AllBuffered))
                buffered.Add(new KeyValuePair<int, byte[]>(except != null ? except.player.index : self.index, frame));
        }

        // The other end has gone: a client of this server left, or this client lost its server.
        private static void Lost(NetworkLink link, bool bye)
        {
            links.Remove(link);
            link.socket.Close();
            if (isServer)
            {
                if (link.joined && peers.Remove(link.player))
                    Post("OnPlayerDisconnected", link.player);
            }
            else if (peerType == NetworkPeerType.Connecting)
            {
                FailConnect(NetworkConnectionError.ConnectionFailed);
            }
            else if (isClient)
            {
                peers.Clear();
                peerType = NetworkPeerType.Disconnected;
                self = new NetworkPlayer(-1, null, 0);
                Post("OnDisconnectedFromServer", bye ? NetworkDisconnection.Disconnected : NetworkDisconnection.LostConnection);
            }
        }

        private static void FailConnect(NetworkConnectionError error)
        {
            foreach (NetworkLink link in links)
                link.socket.Close();
            links.Clear();
            handshake.Reset();
            peerType = NetworkPeerType.Disconnected;
            Post("OnFailedToConnect", error);
        }

        private static NetworkPlayer PlayerFor(int index)
        {
            if (index == self.index)
                return self;
            foreach (NetworkPlayer p in peers)
            {
                if (p.index == index)
                    return p;
            }
            return new NetworkPlayer(index, null, 0);
        }

        private static byte[] Frame(Action<BinaryWriter> write)
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter w = new BinaryWriter(stream);
            w.Write(0);
            write(w);
            w.Flush();
            byte[] frame = stream.ToArray();
            BitConverter.GetBytes(frame.Length - 4).CopyTo(frame, 0);
            return frame;
        }

        private static void Header(BinaryWriter w, Wire kind, int sender, RPCMode mode, int target, NetworkView view)
        {
            w.Write((byte)kind);
            w.Write(sender);
            w.Write((byte)mode);
            w.Write(target);
            w.Write(ViewKey(view));
        }

        // Peers match a view by its id, or, for a scene's view that has none, by its object's place in the scene.
        private static string ViewKey(NetworkView view)
        {
            if (view.viewID != NetworkViewID.unassigned)
                return view.viewID.id + "@" + view.viewID.owner.index;
            string path = view.gameObject.name;
            for (Transform t = view.transform.parent; t != null; t = t.parent)
                path = t.gameObject.name + "/" + path;
            return "/" + path;
        }

        private static NetworkView FindView(string key)
        {
            foreach (Object o in Object.FindObjectsOfType(typeof(NetworkView)))
            {
                if (ViewKey((NetworkView)o) == key)
                    return (NetworkView)o;
            }
            return null;
        }

        // The argument types an RPC may carry.
        private static void WriteArg(BinaryWriter w, object arg)
        {
            if (arg is int)
            {
                w.Write((byte)1);
                w.Write((int)arg);
            }
            else if (arg is float)
            {
                w.Write((byte)2);
                w.Write((float)arg);
            }
            else if (arg is string)
            {
                w.Write((byte)3);
                w.Write((string)arg);
            }
            else if (arg is NetworkPlayer)
            {
                w.Write((byte)4);
                w.Write(((NetworkPlayer)arg).index);
            }
            else if (arg is NetworkViewID)
            {
                NetworkViewID id = (NetworkViewID)arg;
                w.Write((byte)5);
                w.Write(id.id);
                w.Write(id.owner.index);
            }
            else if (arg is Vector3)
            {
                Vector3 v = (Vector3)arg;
                w.Write((byte)6);
                w.Write(v.x);
                w.Write(v.y);
                w.Write(v.z);
            }
            else if (arg is Quaternion)
            {
                Quaternion q = (Quaternion)arg;
                w.Write((byte)7);
                w.Write(q.x);
                w.Write(q.y);
                w.Write(q.z);
                w.Write(q.w);
            }
            else
            {
                throw new ArgumentException("an RPC can't carry " + (arg == null ? "null" : arg.GetType().Name));
            }
        }

        private static object ReadArg(BinaryReader r)
        {
            switch (r.ReadByte())
            {
                case 1: return r.ReadInt32();
                case 2: return r.ReadSingle();
                case 3: return r.ReadString();
                case 4: return PlayerFor(r.ReadInt32());
                case 5: return new NetworkViewID(r.ReadInt32(), PlayerFor(r.ReadInt32()));
                case 6: return new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
                default: return new Quaternion(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
            }
        }

        public static ConnectionTesterStatus TestConnection() { return TestConnection(false); }

        // The connection tester (at the NAT facilitator's address) connects back to this peer: to the server's port,
        // or to a listener opened for the test. The result is kept until a forced test.
        public static ConnectionTesterStatus TestConnection(bool forceTest)
        {
            // The test blocks until the facilitator answers and gives its final result in this one
            // call, whereas Unity's test runs over several frames and returns Undetermined until
            // it has finished.
            if (tested != ConnectionTesterStatus.Undetermined && !forceTest)
                return tested;
            TcpListener probe = isServer ? null : new TcpListener(IPAddress.Loopback, 0);
            if (probe != null)
                probe.Start();
            int port = probe != null ? ((IPEndPoint)probe.LocalEndpoint).Port : player.port;
            string answer = MasterServer.Call(natFacilitatorIP, natFacilitatorPort, "/master/test?port=" + port, null);
            if (probe != null)
                probe.Stop();
            tested = answer == null ? ConnectionTesterStatus.Error : (ConnectionTesterStatus)Enum.Parse(typeof(ConnectionTesterStatus), answer);
            return tested;
        }
    }

    public static partial class MasterServer
    {
        private static readonly HttpClient http = new HttpClient(new HttpClientHandler { UseProxy = false }) { Timeout = TimeSpan.FromSeconds(5) };
        private static readonly JsonSerializerOptions json = new JsonSerializerOptions { IncludeFields = true, PropertyNameCaseInsensitive = true };

        // One exchange with the master server's stand-in (or the facilitator's, by its address); null when it can't be had.
        internal static string Call(string host, int port, string path, HostData body)
        {
            IPEndPoint at = Network.Resolve(host, port);
            if (at == null)
                return null;
            string url = "http://" + at + path;
            try
            {
                // Waiting on Result blocks the calling frame for up to the 5 second timeout,
                // whereas Unity's MasterServer calls return at once and report later through
                // OnMasterServerEvent.
                HttpResponseMessage response = body == null ? http.GetAsync(url).Result
                    : http.PostAsync(url, new StringContent(JsonSerializer.Serialize(body, json), Encoding.UTF8, "application/json")).Result;
                return response.IsSuccessStatusCode ? response.Content.ReadAsStringAsync().Result : null;
            }
            catch (AggregateException e)
            {
                Debug.LogWarning("Master server " + host + ":" + port + " can't be reached: " + e.InnerException.Message);
                return null;
            }
        }

        // The NAT facilitator's record of a registered host.
        internal static HostData Find(string guid)
        {
            string answer = Call(Network.natFacilitatorIP, Network.natFacilitatorPort, "/master/hosts?guid=" + Uri.EscapeDataString(guid), null);
            HostData[] found = answer == null ? null : JsonSerializer.Deserialize<HostData[]>(answer, json);
            return found != null && found.Length > 0 ? found[0] : null;
        }

        static partial void TransportRegister(HostData host, ref bool sent)
        {
            Network.KeepPace();
            string answer = Call(ipAddress, port, "/master/register", host);
            if (answer == null)
                return;
            sent = true;
            host.guid = JsonSerializer.Deserialize<HostData>(answer, json).guid;
            Network.Post("OnMasterServerEvent", MasterServerEvent.RegistrationSucceeded);
        }

        static partial void TransportUnregister(HostData host)
        {
            Call(ipAddress, port, "/master/unregister", host);
        }

        static partial void TransportRequestHostList(string gameTypeName, List<HostData> into, ref bool sent)
        {
            Network.KeepPace();
            string answer = Call(ipAddress, port, "/master/hosts?gameType=" + Uri.EscapeDataString(gameTypeName), null);
            if (answer == null)
                return;
            sent = true;
            HostData[] list = JsonSerializer.Deserialize<HostData[]>(answer, json);
            Network.Later(() =>
            {
                into.Clear();
                into.AddRange(list);
                Engine.Broadcast("OnMasterServerEvent", MasterServerEvent.HostListReceived);
            });
        }
    }
}
