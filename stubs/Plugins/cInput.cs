// Stand-in for the cInput key-rebinding asset (cInput): named actions bound to keys, the changes kept in PlayerPrefs.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class cInput
{
    private const string PrefsKey = "cInput_bindings";
    private static Dictionary<string, KeyCode[]> bindings;

    // The actions the game asks for, with their default primary and secondary keys.
    private static Dictionary<string, KeyCode[]> Bindings
    {
        get
        {
            if (bindings == null)
            {
                // The actions and their default keys are fixed here, whereas the real cInput has
                // the game define each action itself with SetKey before it is read.
                bindings = new Dictionary<string, KeyCode[]>();
                bindings["Pause"] = new[] { KeyCode.P, KeyCode.Pause };
                bindings["BuildingMode"] = new[] { KeyCode.B, KeyCode.None };
                bindings["EquipmentScreenMode"] = new[] { KeyCode.I, KeyCode.None };
                bindings["Left"] = new[] { KeyCode.LeftArrow, KeyCode.A };
                bindings["Right"] = new[] { KeyCode.RightArrow, KeyCode.D };
                bindings["Shoot"] = new[] { KeyCode.Space, KeyCode.None };
                KeyCode[] spells = { KeyCode.Q, KeyCode.W, KeyCode.E, KeyCode.R, KeyCode.T, KeyCode.Y };
                KeyCode[] specials = { KeyCode.Z, KeyCode.X, KeyCode.C, KeyCode.V };
                for (int i = 0; i < 8; i++)
                {
                    bindings["Unit" + (i + 1)] = new[] { KeyCode.Alpha1 + i, KeyCode.Keypad1 + i };
                }
                for (int i = 0; i < spells.Length; i++)
                {
                    bindings["Spell" + (i + 1)] = new[] { spells[i], KeyCode.None };
                }
                for (int i = 0; i < specials.Length; i++)
                {
                    bindings["Special" + (i + 1)] = new[] { specials[i], KeyCode.None };
                }
                Load();
            }
            return bindings;
        }
    }

    public static IEnumerable<string> Actions
    {
        get { return Bindings.Keys; }
    }

    public static bool GetKeyDown(string action)
    {
        return Check(action, Input.GetKeyDown);
    }

    public static bool GetKey(string action)
    {
        return Check(action, Input.GetKey);
    }

    private static bool Check(string action, Func<KeyCode, bool> test)
    {
        KeyCode[] keys;
        if (action == null || cGUI.scanning || !Bindings.TryGetValue(action, out keys))
        {
            return false;
        }
        return keys[0] != KeyCode.None && test(keys[0]) || keys[1] != KeyCode.None && test(keys[1]);
    }

    // The primary key as shown to the player: "1" for Alpha1, "Num1" for Keypad1, else the key's name.
    public static string GetText(string action)
    {
        KeyCode[] keys;
        if (action == null || !Bindings.TryGetValue(action, out keys))
        {
            return string.Empty;
        }
        string name = keys[0].ToString();
        return name.StartsWith("Alpha") ? name.Substring(5) : name.StartsWith("Keypad") ? "Num" + name.Substring(6) : name;
    }

    // The primary key's KeyCode name ("None" when unbound), empty for an unknown action.
    public static string GetTextKeyCode(string action)
    {
        KeyCode[] keys;
        return action != null && Bindings.TryGetValue(action, out keys) ? keys[0].ToString() : string.Empty;
    }

    public static void ChangeKey(string action, KeyCode primary)
    {
        KeyCode[] keys = Bindings[action];
        foreach (KeyCode[] other in bindings.Values)
        {
            for (int i = 0; i < 2; i++)
            {
                if (other[i] == primary)
                {
                    other[i] = KeyCode.None;
                }
            }
        }
        keys[0] = primary;
        Save();
    }

    private static void Save()
    {
        var text = new StringBuilder();
        foreach (KeyValuePair<string, KeyCode[]> pair in bindings)
        {
            text.Append(pair.Key).Append('=').Append(pair.Value[0]).Append(',').Append(pair.Value[1]).Append(';');
        }
        PlayerPrefs.SetString(PrefsKey, text.ToString());
        PlayerPrefs.Save();
    }

    private static void Load()
    {
        foreach (string entry in PlayerPrefs.GetString(PrefsKey, string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
        {
            string[] parts = entry.Split('=', ',');
            KeyCode primary, secondary;
            if (parts.Length == 3 && bindings.ContainsKey(parts[0]) && Enum.TryParse(parts[1], out primary) && Enum.TryParse(parts[2], out secondary))
            {
                bindings[parts[0]] = new[] { primary, secondary };
            }
        }
    }
}
