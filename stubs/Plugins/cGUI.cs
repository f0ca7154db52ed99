// Stand-in for cInput's key-binding screen (cGUI): an IMGUI list of actions; click one, then press its new key.
using System;
using UnityEngine;

public class cGUI : MonoBehaviour
{
    public static bool showingInputGUI;
    private static cGUI window;
    private static string waitingFor;

    // True while the screen waits for a key, so that the key does not also act in the game.
    internal static bool scanning
    {
        get { return showingInputGUI && waitingFor != null; }
    }

    public static void ToggleGUI()
    {
        showingInputGUI = !showingInputGUI;
        waitingFor = null;
        if (showingInputGUI && window == null)
        {
            var go = new GameObject("cGUI");
            DontDestroyOnLoad(go);
            window = go.AddComponent<cGUI>();
        }
    }

    void Update()
    {
        if (!scanning)
        {
            return;
        }
        foreach (KeyCode key in Enum.GetValues(typeof(KeyCode)))
        {
            if (key != KeyCode.None && key < KeyCode.Mouse0 && Input.GetKeyDown(key))
            {
                if (key != KeyCode.Escape)
                {
                    cInput.ChangeKey(waitingFor, key);
                }
                waitingFor = null;
                break;
            }
        }
    }

    void OnGUI()
    {
        if (!showingInputGUI)
        {
            return;
        }
        GUILayout.BeginVertical();
        foreach (string action in cInput.Actions)
        {
            if (GUILayout.Button(action + ": " + (action == waitingFor ? "press a key (Esc: keep)" : cInput.GetText(action))))
            {
                waitingFor = action;
            }
        }
        if (GUILayout.Button("Close"))
        {
            ToggleGUI();
        }
        GUILayout.EndVertical();
    }
}
