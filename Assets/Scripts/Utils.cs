// Global helpers of the game: text and localisation, keys, command-line arguments, device, screen.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

public static class Utils
{
    private static int keysFrame = -1;
    private static readonly HashSet<KeyCode> keysTaken = new HashSet<KeyCode>();

    // Non-ASCII characters become \uXXXX so enum names and keys survive any text encoding.
    public static string EncodeNonAsciiCharacters(this string value)
    {
        var sb = new StringBuilder();
        foreach (char c in value)
        {
            if (c > 127 || c == '\\')
            {
                sb.Append("\\u").Append(((int)c).ToString("x4"));
            }
            else
            {
                sb.Append(c);
            }
        }
        return sb.ToString();
    }

    public static string DecodeEncodedNonAsciiCharacters(this string value)
    {
        if (value == null || value.IndexOf("\\u", StringComparison.Ordinal) < 0)
        {
            return value;
        }
        var sb = new StringBuilder();
        for (int i = 0; i < value.Length; i++)
        {
            int code;
            if (value[i] == '\\' && i + 5 < value.Length && value[i + 1] == 'u' &&
                int.TryParse(value.Substring(i + 2, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code))
            {
                sb.Append((char)code);
                i += 5;
            }
            else
            {
                sb.Append(value[i]);
            }
        }
        return sb.ToString();
    }

    public static void NGUISetActive(this GameObject go, bool state)
    {
        NGUITools.SetActive(go, state);
    }

    // Puts the button in that colour state at once.
    public static void SetNewState(this UIButton button, UIButtonColor.State state)
    {
        button.SetState(state, true);
    }

    public static void Set(this List<EventDelegate> list, EventDelegate.Callback callback, bool oneShot)
    {
        EventDelegate.Set(list, callback, oneShot);
    }

    public static void Localize(this UILabel label, string key)
    {
        label.text = Localization.Get(key);
    }

    public static string LocalizeFormat(string key, params object[] args)
    {
        return string.Format(Localization.Get(key), args);
    }

    // The value with its localised unit, as the format places them ({0} value, {1} unit).
    public static string GetUnits(int value, string unitKey, string format)
    {
        return string.Format(format, value, Localization.Get(unitKey));
    }

    public static string Multiply(string text, int count)
    {
        var sb = new StringBuilder();
        for (int i = 0; i < count; i++)
        {
            sb.Append(text);
        }
        return sb.ToString();
    }

    public static void AppendFormatLine(StringBuilder sb, string format, params object[] args)
    {
        sb.AppendFormat(format, args).AppendLine();
    }

    public static void AppendSemicolon(StringBuilder sb, string value)
    {
        sb.Append(value).Append(";");
    }

    // A key pressed this frame. By default not while a popup is open, not while a text field has
    // the keyboard, and not once another caller took it this frame unless duplicates are allowed.
    public static bool GetKeyDown(KeyCode key, bool ignoreMessageBoxes = true, bool ignoreShowUnknown = true, bool allowDuplicates = true)
    {
        if (!Input.GetKeyDown(key))
        {
            return false;
        }
        if (ignoreMessageBoxes && (IngamePopup.PopupsShown() || Session.MessageBoxes.Count > 0))
        {
            return false;
        }
        if (ignoreShowUnknown && UICamera.selectedObject != null && UICamera.selectedObject.GetComponent<UIInput>() != null)
        {
            return false;
        }
        if (keysFrame != Time.frameCount)
        {
            keysFrame = Time.frameCount;
            keysTaken.Clear();
        }
        if (!keysTaken.Add(key) && !allowDuplicates)
        {
            return false;
        }
        return true;
    }

    public static bool BackButtonWasPressed()
    {
        return GetKeyDown(KeyCode.Escape, false);
    }

    // "-name value" or "name=value" on the command line; null when absent.
    public static string GetArgument(string name)
    {
        string[] args = Environment.GetCommandLineArgs();
        for (int i = 0; i < args.Length; i++)
        {
            string arg = args[i].TrimStart('-');
            if (arg.StartsWith(name + "=", StringComparison.Ordinal))
            {
                return arg.Substring(name.Length + 1);
            }
            if (args[i].StartsWith("-") && arg == name && i + 1 < args.Length)
            {
                return args[i + 1];
            }
        }
        return null;
    }

    public static string GetDeviceName()
    {
        return SystemInfo.deviceName;
    }

    // "Phone" or "Tablet" by the screen's size in inches (with the platform when asked).
    public static string GetDeviceType(bool withPlatform)
    {
        float inches = Mathf.Sqrt(Screen.width * Screen.width + Screen.height * Screen.height) / Mathf.Max(1f, Screen.dpi);
        string type = inches < 7f ? "Phone" : "Tablet";
        return withPlatform ? Application.platform + " " + type : type;
    }

    // A pixel position as a fraction of the screen (0..1 on each axis), as camera rects are given.
    public static Vector2 PixelToScreen(Vector2 position)
    {
        return new Vector2(position.x / Screen.width, position.y / Screen.height);
    }

    public static bool IsFullscreen()
    {
        return Screen.fullScreen;
    }

    public static void SetFullscreen(bool fullscreen)
    {
        if (GlobalSetup.allowFullScreen || !fullscreen)
        {
            Screen.fullScreen = fullscreen;
        }
    }

    public static void ToggleFullscreen()
    {
        SetFullscreen(!IsFullscreen());
    }

    // Runs the action once after the given real seconds (time scale does not shorten the wait).
    public static void SetTimeout(Action action, float seconds)
    {
        Session.Runner.StartCoroutine(RunAfter(action, seconds));
    }

    private static IEnumerator RunAfter(Action action, float seconds)
    {
        float end = Time.realtimeSinceStartup + seconds;
        while (Time.realtimeSinceStartup < end)
        {
            yield return null;
        }
        action();
    }
}
