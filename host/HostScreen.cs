// The host's view of the interface: the screen print (NGUI panels, labels, buttons, open popups,
// filled bars, IMGUI texts, TextMesh texts, the match's units with their HP, the volumes) and the
// click and typing that find their target in it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

public static class HostScreen
{
    public static void Print(TextWriter o)
    {
        o.WriteLine("== screen (" + Application.loadedLevelName + ", " + Time.realtimeSinceStartup.ToString("0.0") + " s)");
        foreach (UIPanel panel in Object.FindObjectsOfType<UIPanel>())
            o.WriteLine("panel   " + Path(panel.gameObject));
        foreach (IngamePopup popup in Object.FindObjectsOfType<IngamePopup>())
            o.WriteLine("popup   " + popup.GetType().Name + " (" + Path(popup.gameObject) + ")");
        foreach (GameObject button in Buttons())
            o.WriteLine("button  " + button.name + " \"" + Caption(button) + "\"" + (Enabled(button) ? "" : " (disabled)"));
        foreach (UILabel label in Object.FindObjectsOfType<UILabel>())
            if (label.enabled && !string.IsNullOrEmpty(label.text) && label.alpha > 0f)
                o.WriteLine("label   " + OneLine(Drawn(label)));
        foreach (UIBasicSprite bar in Object.FindObjectsOfType<UIBasicSprite>())
            if (bar.enabled && bar.type == UIBasicSprite.Type.Filled)
                o.WriteLine("bar     " + bar.name + " " + (bar.fillAmount * 100f).ToString("0") + "%");
        foreach (string line in GUI.HostDrawn)
            o.WriteLine("imgui   " + OneLine(line));
        foreach (string text in TextMesh.HostTexts())
            o.WriteLine("text    " + OneLine(text));
        // The match as it stands on screen: each live unit and building and where it is (ObjectPool
        // keeps the units it holds hidden, named "Pool...").
        foreach (Attackable unit in Object.FindObjectsOfType<Attackable>())
            if (unit.IsAlive() && !unit.name.StartsWith("Pool"))
                o.WriteLine("unit    " + unit.name.Replace("(Clone)", "") + " at " + unit.Position.x.ToString("0.0") + (HP.GetValue(unit) == null ? "" : " hp " + (unit.HpPercent * 100f).ToString("0") + "%") + (unit.IsOwner ? "" : " (remote)"));
        // What the player hears: the listener's, the interface sounds' and the music's volumes.
        GameObject music = GameObject.Find("Music");
        o.WriteLine("sound   " + AudioListener.volume.ToString("0.##") + ", interface " + NGUITools.soundVolume.ToString("0.##") + (music == null ? "" : ", music " + music.GetComponent<AudioSource>().volume.ToString("0.##")));
        o.WriteLine("==");
    }

    // A unit's health, unset until the unit is set up.
    static readonly FieldInfo HP = typeof(Attackable).GetField("HP", BindingFlags.Instance | BindingFlags.NonPublic);

    // An active object by name or path, else a button by its caption, else an IMGUI control.
    public static bool Click(string target)
    {
        GameObject go = Find(target);
        if (go != null)
            return UICamera.HostClick(go);
        return GUI.HostClick(target);
    }

    public static GameObject Find(string target)
    {
        GameObject go = GameObject.Find(target);
        // A popup's backdrop covers what is behind it: a name shown in the last popup opened is its.
        if (go != null && IngamePopup.PopupsShown())
            foreach (Transform t in IngamePopup.GetLastVisiblePopup().GetComponentsInChildren<Transform>())
                if (t.name == target)
                    return t.gameObject;
        if (go == null)
            foreach (GameObject button in Buttons())
                if (Caption(button) == target)
                    return button;
        return go;
    }

    // Into the selected NGUI input, else an IMGUI text field drawn last frame, else the keyboard.
    public static void Type(string text)
    {
        if (UIInput.HostType(text))
            return;
        foreach (string line in GUI.HostDrawn)
            if (line.StartsWith("TextField") || line.StartsWith("PasswordField") || line.StartsWith("TextArea"))
            {
                GUI.HostType(text);
                return;
            }
        Console.Out.WriteLine("! nothing to type into");
    }

    // Active objects that take a click: a component with OnClick (an event listener only with a delegate).
    static List<GameObject> Buttons()
    {
        List<GameObject> list = new List<GameObject>();
        foreach (GameObject go in Object.FindObjectsOfType<GameObject>())
            foreach (Component c in go.GetComponents<Component>())
            {
                UIEventListener listener = c as UIEventListener;
                if (listener != null ? listener.onClick != null : HasOnClick(c.GetType()))
                {
                    list.Add(go);
                    break;
                }
            }
        return list;
    }

    static readonly Dictionary<Type, bool> clickable = new Dictionary<Type, bool>();

    static bool HasOnClick(Type type)
    {
        bool has;
        if (!clickable.TryGetValue(type, out has))
        {
            for (Type t = type; t != null && !has; t = t.BaseType)
                has = t.GetMethod("OnClick", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, System.Type.EmptyTypes, null) != null;
            clickable[type] = has;
        }
        return has;
    }

    // The button's label text; without one, the sprite name of its icon.
    static string Caption(GameObject button)
    {
        foreach (UILabel label in button.GetComponentsInChildren<UILabel>())
            if (!string.IsNullOrEmpty(label.text))
                return OneLine(label.text);
        foreach (XmlSprite sprite in button.GetComponentsInChildren<XmlSprite>())
            if (!string.IsNullOrEmpty(sprite.spriteName))
                return sprite.spriteName;
        foreach (UISprite sprite in button.GetComponentsInChildren<UISprite>())
            if (!string.IsNullOrEmpty(sprite.spriteName))
                return sprite.spriteName;
        return "";
    }

    static bool Enabled(GameObject button)
    {
        UIButton b = button.GetComponent<UIButton>();
        Collider c = button.GetComponent<Collider>();
        return (b == null || b.isEnabled) && (c == null || c.enabled);
    }

    static string Path(GameObject go)
    {
        string path = go.name;
        for (Transform t = go.transform.parent; t != null; t = t.parent)
            path = t.name + "/" + path;
        return path;
    }

    // A label's text as NGUI draws it with the game's font: a symbol of the font ("[gold]") is its icon, printed "{gold}".
    static string Drawn(UILabel label)
    {
        string text = label.text;
        if (label.supportEncoding && label.symbolStyle != NGUIText.SymbolStyle.None)
            foreach (BMSymbol symbol in Resources.Load<UIFont>("Prefabs/Font").symbols)
                text = text.Replace(symbol.sequence, "{" + symbol.spriteName + "}");
        return text;
    }

    static string OneLine(string s)
    {
        return s.Replace("\r", "").Replace("\n", " | ");
    }
}
