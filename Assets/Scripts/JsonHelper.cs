// Save-reading state shared by the protected numbers: the save's key (SaveRandom), the path of the
// member being read or written, whether values are checked and masked, and the hacking flag.
using System.Collections.Generic;
using UnityEngine;

public static class JsonHelper
{
    public static int SaveRandom;
    public static bool CheckSave = true;
    public static bool EncryptPint = true;
    public static bool WasHacked { get; set; }

    private static readonly List<string> path = new List<string>();

    public static void PushMemberName(string name)
    {
        path.Add(name);
    }

    public static void PopMemberName()
    {
        if (path.Count > 0)
        {
            path.RemoveAt(path.Count - 1);
        }
    }

    public static void ClearPath()
    {
        path.Clear();
    }

    public static void ClearHacking()
    {
        WasHacked = false;
    }

    internal static string Path
    {
        get { return string.Join("/", path.ToArray()); }
    }

    internal static int Mask()
    {
        return Encryption.HashInt(SaveRandom + ":" + Path);
    }

    internal static int Check(int value)
    {
        return Encryption.HashInt(value + "#" + SaveRandom + ":" + Path);
    }

    internal static void Hacked(string what)
    {
        if (!WasHacked)
        {
            Debug.LogError("Hacking attempt: " + what);
            StatisticCollector.HackingAttempt(what);
        }
        WasHacked = true;
    }
}
