// The scene and prefab tables and the small builder they are written with. Register() puts every
// scene and prefab in the engine's tables; a test can call it in-process.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public static partial class HostTables
{
    public const string FirstScene = "DefaultPlatformLoader";

    public static void Register()
    {
        registered.Clear();
        MenuScenes();
        LevelScenes();
        InterfacePrefabs();
        UnitPrefabs();
    }

    // One object: name, parent, then its parts (components with their settings, place, state).
    static GameObject Obj(string name, GameObject parent, params Action<GameObject>[] parts)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
            go.transform.parent = parent.transform;
        foreach (Action<GameObject> part in parts)
            part(go);
        return go;
    }

    static GameObject Obj(string name, Component parent, params Action<GameObject>[] parts)
    {
        return Obj(name, parent.gameObject, parts);
    }

    // A component, with what the editor would set on it.
    static Action<GameObject> C<T>(Action<T> set = null) where T : Component
    {
        return go => Add(go, set);
    }

    static T Add<T>(GameObject go, Action<T> set = null) where T : Component
    {
        T c = go.GetComponent<T>();
        if (c == null)
            c = go.AddComponent<T>();
        if (set != null)
            set(c);
        return c;
    }

    static Action<GameObject> At(float x, float y, float z = 0f)
    {
        return go => go.transform.localPosition = new Vector3(x, y, z);
    }

    static readonly Action<GameObject> Off = go => go.SetActive(false);

    static Action<GameObject> Tagged(string tag)
    {
        return go => go.tag = tag;
    }

    // A child object for a GameObject field the code dereferences.
    static GameObject Kid(Component parent, string name, params Action<GameObject>[] parts)
    {
        return Obj(name, parent.gameObject, parts);
    }

    // A registered prefab, as a prefab field refers to it.
    static T Pf<T>(string path) where T : Object
    {
        return Resources.Load(path, typeof(T)) as T;
    }

    // The game's IMGUI skin: the styles the code asks for by name.
    static GUISkin Skin()
    {
        return new GUISkin { name = "GameSkin", customStyles = new[] { new GUIStyle { name = "transparentbutton" } } };
    }

    static readonly HashSet<string> registered = new HashSet<string>();

    static void Prefab(string path, Func<GameObject> build)
    {
        registered.Add(path);
        Engine.RegisterPrefab(path, build);
    }
}
