// The legacy networking over loopback TCP: two peers, each a whole engine of its own (the second one is a copy of
// the engine loaded in an assembly load context of its own, so no static state is shared), connect and call RPCs,
// directly or through the master server's stand-in.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Loader;
using Microsoft.AspNetCore.Builder;
using UnityEngine;
using Xunit;

public class NetworkTests : IDisposable
{
    public NetworkTests()
    {
        GameStatics.Reset();
    }

    public void Dispose()
    {
        Engine.HostMap.Remove("master.game.example");
        Engine.Reset();
    }

    public class RpcProbe : MonoBehaviour
    {
        public static string received;
        public static NetworkPlayer sender;

        [RPC]
        private void Greet(string text, int number, Vector3 place, NetworkPlayer from, NetworkMessageInfo info)
        {
            received = text + " " + number + " " + place + " " + from;
            sender = info.sender;
            if (Network.isServer)
                networkView.RPC("Greet", info.sender, "welcome", 2, Vector3.up, Network.player);
        }

        private void OnConnectedToServer()
        {
            networkView.RPC("Greet", RPCMode.Server, "hello", 1, new Vector3(1, 2, 3), Network.player);
        }
    }

    // The second peer, run inside its own copy of the engine: it joins by address and port, or the first game
    // of the master server's list.
    public static class Peer
    {
        private static bool joining;

        public static void Start(string master, int port)
        {
            Engine.Reset();
            Scene();
            if (master != null)
                Master(master);
            joining = port == 0;
            if (joining)
                MasterServer.RequestHostList("Test");
            else
                Network.Connect("localhost", port);
        }

        public static void Step()
        {
            Engine.Step();
            if (joining && MasterServer.PollHostList().Length > 0)
            {
                joining = false;
                Network.Connect(MasterServer.PollHostList()[0]);
            }
        }

        public static int Listed()
        {
            MasterServer.RequestHostList("Test");
            Engine.Step();
            return MasterServer.PollHostList().Length;
        }

        public static bool Connected()
        {
            return Network.isClient;
        }

        public static string Received()
        {
            return RpcProbe.received;
        }

        public static void Stop()
        {
            Engine.Reset();
        }
    }

    private class PeerContext : AssemblyLoadContext
    {
        public PeerContext() : base("peer", true)
        {
        }

        protected override Assembly Load(AssemblyName name)
        {
            string path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
            return name.Name == "UnityEngine" || name.Name == typeof(NetworkTests).Assembly.GetName().Name ? LoadFromAssemblyPath(path) : null;
        }
    }

    private static void Scene()
    {
        Engine.RegisterScene("Net", () =>
        {
            GameObject go = new GameObject("Net");
            go.AddComponent<NetworkView>();
            go.AddComponent<RpcProbe>();
        });
        Engine.LoadFirstScene("Net");
        RpcProbe.received = null;
    }

    private static void Master(string address)
    {
        Engine.HostMap["master.game.example"] = address;
        MasterServer.ipAddress = "master.game.example";
    }

    private static object Call(Type peer, string method, params object[] args)
    {
        return peer.GetMethod(method).Invoke(null, args);
    }

    private static int FreePort()
    {
        TcpListener l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    // Runs this engine as the server and a peer engine that starts with `master` and `port`, frame by frame,
    // until `done` (or 300 frames).
    private static void WithPeer(string master, int port, Action<Type, Func<bool>> run)
    {
        PeerContext context = new PeerContext();
        Type peer = context.LoadFromAssemblyPath(typeof(NetworkTests).Assembly.Location).GetType(typeof(Peer).FullName);
        try
        {
            Call(peer, "Start", master, port);
            run(peer, () =>
            {
                Engine.Step();
                Call(peer, "Step");
                return true;
            });
        }
        finally
        {
            Call(peer, "Stop");
            context.Unload();
        }
    }

    private static void StepUntil(Func<bool> step, Func<bool> done)
    {
        for (int frame = 0; frame < 300 && !done(); frame++)
            step();
    }

    [Fact]
    public void AnRpcReachesThePeerInAnotherEngineAndTheAnswerComesBack()
    {
        Scene();
        int port = FreePort();
        Assert.Equal(NetworkConnectionError.NoError, Network.InitializeServer(1, port, false));
        WithPeer(null, port, (peer, step) =>
        {
            StepUntil(step, () => Call(peer, "Received") != null);
            Assert.Equal("hello 1 (1.0, 2.0, 3.0) 1", RpcProbe.received);
            Assert.Equal("1", RpcProbe.sender.ToString());
            Assert.Single(Network.connections);
            Assert.Equal("welcome 2 (0.0, 1.0, 0.0) 0", Call(peer, "Received"));
        });
    }

    [Fact]
    public void AGameOnTheMasterServerIsJoinedFromItsListAndLeavesItWhenItsServerStops()
    {
        WebApplication master = GameServer.Program.Start(0);
        try
        {
            string address = "127.0.0.1:" + GameServer.Program.Port(master);
            Scene();
            Master(address);
            Assert.Equal(NetworkConnectionError.NoError, Network.InitializeServer(1, FreePort(), false));
            MasterServer.RegisterHost("Test", "Game", "comment");
            WithPeer(address, 0, (peer, step) =>
            {
                StepUntil(step, () => RpcProbe.received != null);
                Assert.True((bool)Call(peer, "Connected"));
                Assert.Equal("hello 1 (1.0, 2.0, 3.0) 1", RpcProbe.received);
                Network.Disconnect();
                StepUntil(step, () => !(bool)Call(peer, "Connected"));
                Assert.Equal(0, (int)Call(peer, "Listed"));
            });
        }
        finally
        {
            master.StopAsync().Wait();
        }
    }
}
