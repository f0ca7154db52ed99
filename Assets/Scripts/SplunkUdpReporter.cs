// Sends each batch of statistics, as JSON, to the statistics address (GlobalSetup.StatisticsPath).
using System.Text;
using JsonFx.Json;
using UnityEngine;

public class SplunkUdpReporter : AbstractStatisticReporter
{
    /// <summary>
    /// Gates Write: it is false until Init and false again after Shutdown, and batches outside that
    /// span are dropped.
    /// </summary>
    private bool open;

    public override void Init()
    {
        open = true;
    }

    public override void Write(GameUpdate gameUpdate)
    {
        if (!open)
        {
            return;
        }
        // The whole GameUpdate is serialized to JSON and sent as UTF-8 bytes.
        byte[] body = Encoding.UTF8.GetBytes(JsonWriter.Serialize(gameUpdate));
        var request = new HTTP.Request("POST", GlobalSetup.StatisticsPath, body);
        request.AddHeader("Content-Type", "application/json");
        // The send does not block. A failure is only logged as a warning, and the batch is not
        // sent again.
        request.Send(r =>
        {
            if (r.exception != null)
            {
                Debug.LogWarning("Statistics not sent: " + r.exception.Message);
            }
        });
    }

    public override void Shutdown()
    {
        open = false;
    }
}
