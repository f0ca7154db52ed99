// On-screen match messages (warnings, goals, the tool console): each lives for its duration from
// the frame it is first shown; a message with a channel replaces the earlier one of that channel.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class Messages
{
    private class Message
    {
        public string text;
        public MessageKind kind;
        public string channel;
        public float duration;
        public float? shownAt;
    }

    private readonly GUIStyle style;
    private readonly List<Message> list = new List<Message>();

    public Messages(GUIStyle style)
    {
        this.style = style;
    }

    public void Add(string text, MessageKind kind, string channel, float duration = 3f, Texture icon = null)
    {
        if (!string.IsNullOrEmpty(channel))
        {
            list.RemoveAll(m => m.channel == channel);
        }
        list.Add(new Message { text = text, kind = kind, channel = channel, duration = duration });
    }

    // Drops the messages whose time is over.
    public void Clear()
    {
        float now = Time.realtimeSinceStartup;
        list.RemoveAll(m => m.shownAt != null && m.shownAt.Value + m.duration <= now);
    }

    // Starts the clock of every message not yet shown, as if it had been drawn.
    public void SetShowed()
    {
        foreach (Message m in list)
        {
            if (m.shownAt == null)
                m.shownAt = Time.realtimeSinceStartup;
        }
    }

    public void Draw()
    {
        SetShowed();
        float centredY = Screen.height / 3f;
        float subCentredY = Screen.height / 2f;
        foreach (Message m in list)
        {
            if (m.kind == MessageKind.Tool)
                continue;
            float y = m.kind == MessageKind.Centred ? (centredY += 30) : (subCentredY += 30);
            Rect rect = new Rect(0, y, Screen.width, 30);
            GUI.Label(rect, m.text);
        }
    }

    // Writes the tool messages under the console text.
    public void DrawCosole(StringBuilder builder)
    {
        SetShowed();
        foreach (Message m in list)
        {
            if (m.kind == MessageKind.Tool)
                builder.AppendLine(m.text);
        }
    }
}
