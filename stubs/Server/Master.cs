// Stands in for Unity's master server, NAT facilitator and connection tester (one in-memory list, on loopback):
// POST /master/register (a host's HostData; its address is the one the request came from, its guid is given here),
// POST /master/unregister, GET /master/hosts?gameType= or ?guid= (hosts whose game port no longer answers are
// dropped, as the real one drops a host whose connection is gone), GET /master/test?port= (connects back to the asker).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace GameServer
{
    public static class Master
    {
        public class Host
        {
            public bool useNat { get; set; }
            public string gameType { get; set; }
            public string gameName { get; set; }
            public int connectedPlayers { get; set; }
            public int playerLimit { get; set; }
            public string[] ip { get; set; }
            public int port { get; set; }
            public bool passwordProtected { get; set; }
            public string comment { get; set; }
            public string guid { get; set; }
        }

        public static void Map(IEndpointRouteBuilder app)
        {
            List<Host> hosts = new List<Host>();
            app.MapPost("/master/register", (HttpContext ctx, Host host) =>
            {
                host.ip = new[] { ctx.Connection.RemoteIpAddress.MapToIPv4().ToString() };
                lock (hosts)
                {
                    Host old = hosts.FirstOrDefault(h => h.ip[0] == host.ip[0] && h.port == host.port);
                    host.guid = old != null ? old.guid : Guid.NewGuid().ToString("N");
                    hosts.Remove(old);
                    hosts.Add(host);
                }
                return Lobby.Json(host);
            });
            app.MapPost("/master/unregister", (Host host) =>
            {
                lock (hosts)
                    hosts.RemoveAll(h => h.guid == host.guid);
                return Lobby.Json(host);
            });
            app.MapGet("/master/hosts", (string gameType, string guid) =>
            {
                lock (hosts)
                {
                    hosts.RemoveAll(h => !Answers(h.ip[0], h.port));
                    return Lobby.Json(hosts.Where(h => guid != null ? h.guid == guid : h.gameType == gameType).ToArray());
                }
            });
            app.MapGet("/master/test", (HttpContext ctx, int port) =>
                Results.Text(Answers(ctx.Connection.RemoteIpAddress.MapToIPv4().ToString(), port) ? "PublicIPIsConnectable" : "PublicIPPortBlocked"));
        }

        private static bool Answers(string ip, int port)
        {
            try
            {
                using (TcpClient probe = new TcpClient())
                    return probe.ConnectAsync(ip, port).Wait(TimeSpan.FromSeconds(2));
            }
            catch (AggregateException)
            {
                return false;
            }
        }
    }
}
