// Stand-ins for the game's servers, on loopback only and in memory: the lobby list and the lobby's
// REST service (Lobby*.cs), the statistics and benchmark endpoints (Stats.cs), the master server (Master.cs).
// Usage: Server [port] [--gift-card CODE=REWARD:AMOUNT]...  (port 0 or none: a free port). The first
// line printed is the address it listens on; the game's host names are pointed at it through the
// engine's host-name setting (Engine.HostMap).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace GameServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = 0;
            LobbyState lobby = new LobbyState();
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--gift-card" && i + 1 < args.Length)
                    lobby.AddGiftCard(args[++i]);
                else
                    port = int.Parse(args[i]);
            }
            WebApplication app = Start(port, lobby);
            Console.WriteLine("http://127.0.0.1:" + Port(app));
            app.WaitForShutdown();
        }

        // Starts the servers on 127.0.0.1:port (0: a free port); Port(app) tells which.
        public static WebApplication Start(int port, LobbyState lobby = null)
        {
            WebApplicationBuilder builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = new string[0] });
            builder.Logging.ClearProviders();
            builder.WebHost.UseKestrel(o => o.Listen(IPAddress.Loopback, port));
            WebApplication app = builder.Build();
            Lobby.Map(app, lobby ?? new LobbyState());
            Stats.Map(app);
            Master.Map(app);
            app.Start();
            return app;
        }

        public static int Port(WebApplication app)
        {
            string address = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
            return new Uri(address).Port;
        }
    }
}
