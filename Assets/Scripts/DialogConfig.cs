/*
 * Holds the settings for one dialog: text, speaker or icon, buttons, default accept and cancel
 * buttons, timeout, session name and pause flag. The constructors differ in which of these they
 * set and in their default for Pause.
 */
using UnityEngine;

public class DialogConfig
{
    public Monster Speaker;
    public string Text;
    public DialogButton Buttons;
    /// <summary>
    /// Only DefaultCancel has an initializer, so constructors that do not set it keep Close.
    /// </summary>
    public DialogButton DefaultAccept, DefaultCancel = DialogButton.Close;
    public float Timeout;
    public string Session;
    public Texture2D Icon;
    public bool WasSkipped;
    public bool Pause = true;

    public DialogConfig(string text, DialogButton buttons = DialogButton.None, DialogButton defaultAccept = DialogButton.None, DialogButton defaultCancel = DialogButton.Close, float timeout = 10, Texture2D icon = null, string session = null, bool pause = true)
    {
        Text = text;
        Buttons = buttons;
        DefaultAccept = defaultAccept;
        DefaultCancel = defaultCancel;
        Timeout = timeout;
        Icon = icon;
        Session = session;
        Pause = pause;
    }

    /// <summary>
    /// For a speaker line, buttons stay at the enum default and DefaultCancel stays Close. Without
    /// an icon, the speaker's prefab face is used.
    /// </summary>
    public DialogConfig(Monster speaker, string text, float timeout = 10, Texture2D icon = null, string session = null, bool pause = false)
    {
        Speaker = speaker;
        Text = text;
        Timeout = timeout;
        Icon = icon ?? (speaker != null ? speaker.InternalPrefabConfig.Face : null);
        Session = session;
        Pause = pause;
    }

    /// <summary>
    /// Sets no buttons or defaults beyond the initializer, and does not pause unless asked.
    /// </summary>
    public DialogConfig(Texture2D icon, string text, float timeout = 10, string session = null, bool pause = false)
    {
        Text = text;
        Timeout = timeout;
        Icon = icon;
        Session = session;
        Pause = pause;
    }

    public DialogConfig(Texture2D icon, string text, DialogButton buttons = DialogButton.None, DialogButton defaultAccept = DialogButton.None, DialogButton defaultCancel = DialogButton.Close, float timeout = 10, string session = null, bool pause = true)
    {
        Text = text;
        Buttons = buttons;
        DefaultAccept = defaultAccept;
        DefaultCancel = defaultCancel;
        Timeout = timeout;
        Icon = icon;
        Session = session;
        Pause = pause;
    }
}
