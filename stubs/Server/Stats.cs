// The statistics endpoint (POST /stats/stats.php: a GameUpdate, i.e. {clientid, stats:[events]},
// or a single event; GET /stats/stats.php tells how many of each event came) and the benchmark
// endpoint (GET /benchmark/benchmark.php?description=&device=&platform=&result=&mark=: the result
// is kept and the answer tells its place among all results by mark). In memory.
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
            Dictionary<string, int> events = new Dictionary<string, int>();
            List<KeyValuePair<string, double>> marks = new List<KeyValuePair<string, double>>();
            app.MapPost("/stats/stats.php", (HttpContext ctx) =>
            {
                JsonNode json = JsonNode.Parse(new StreamReader(ctx.Request.Body).ReadToEndAsync().Result);
                JsonArray stats = json["stats"] as JsonArray ?? new JsonArray(json.DeepClone());
                lock (events)
                {
                    foreach (JsonNode stat in stats)
                    {
                        string name = stat["evnt"] != null ? stat["evnt"].ToString() : "unknown";
                        int count;
                        events.TryGetValue(name, out count);
                        events[name] = count + 1;
                    }
                }
                return Results.Text("OK");
            });
            app.MapGet("/stats/stats.php", () =>
            {
                lock (events)
                {
                    return Results.Text(string.Join("\n", events.Select(e => e.Key + " " + e.Value)));
                }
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
