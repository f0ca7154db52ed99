// Stand-in for the game's statistics and benchmark server: POST /stats/stats.php takes a GameUpdate
// ({clientid, stats:[events]}) or a single event as JSON, prints each event's name and answers OK; GET /benchmark/benchmark.php
// ?description=&device=&platform=&result=&mark= keeps the result in memory and answers its place
// among all results by mark.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace GameServer
{
    public static class Stats
    {
        public static void Map(IEndpointRouteBuilder app)
        {
            List<KeyValuePair<string, double>> marks = new List<KeyValuePair<string, double>>();
            app.MapPost("/stats/stats.php", (HttpContext ctx) =>
            {
                // Nothing reads the events back: each event's name is printed, so a run shows what arrived.
                JsonNode body = JsonNode.Parse(new StreamReader(ctx.Request.Body).ReadToEndAsync().Result);
                foreach (JsonNode stat in body?["stats"] as JsonArray ?? new JsonArray(body))
                    Console.WriteLine("stats: " + stat?["evnt"]);
                return Results.Text("OK");
            });
            app.MapGet("/benchmark/benchmark.php", (string description, string device, string platform, string result, string mark) =>
            {
                double value;
                if (!double.TryParse(mark, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                    return Results.BadRequest("No mark");
                lock (marks)
                {
                    marks.Add(new KeyValuePair<string, double>(device + " (" + platform + ") " + description, value));
                    int place = marks.Count(m => m.Value > value) + 1;
                    return Results.Text(string.Format(CultureInfo.InvariantCulture, "Result {0} saved: mark {1} is place {2} of {0}", marks.Count, value, place));
                }
            });
        }
    }
}
