// Stand-in for NGUI's helpers: NGUITools, NGUIText, NGUIMath and BetterList.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Imitates NGUI's helper classes; this stub's BetterList offers only Add and enumeration over the
/// first size slots of its buffer, where NGUI's has many more list operations.
/// </summary>
public class BetterList<T>
{
    public T[] buffer = new T[0];
    public int size = 0;

    public void Add(T item)
    {
        if (size == buffer.Length)
        {
            Array.Resize(ref buffer, Math.Max(8, buffer.Length * 2));
        }
        buffer[size++] = item;
    }

    public IEnumerator<T> GetEnumerator()
    {
        for (int i = 0; i < size; ++i)
        {
            yield return buffer[i];
        }
    }
}

public static class NGUITools
{
    static AudioSource mSoundSource;

    // Set by the game (GuiBase) to its interface camera; the UI sound source sits on it.
    public static Func<Camera> GetBaseCamera;

    public static float soundVolume = 1f;

    public static AudioSource PlaySound(AudioClip clip, float volume)
    {
        volume *= soundVolume;
        if (clip == null || volume <= 0.01f)
        {
            return null;
        }
        // NGUI puts the interface sound source on the scene's AudioListener object; this stub
        // instead uses the camera from GetBaseCamera, then Camera.main, and else a new object.
        if (mSoundSource == null)
        {
            Camera cam = GetBaseCamera != null ? GetBaseCamera() : null;
            if (cam == null)
            {
                cam = Camera.main;
            }
            GameObject host = cam != null ? cam.gameObject : new GameObject("NGUI Sound");
            mSoundSource = host.GetComponent<AudioSource>();
            if (mSoundSource == null)
            {
                mSoundSource = host.AddComponent<AudioSource>();
            }
        }
        mSoundSource.PlayOneShot(clip, volume);
        return mSoundSource;
    }

    public static bool GetActive(GameObject go)
    {
        return go != null && go.activeInHierarchy;
    }

    public static void SetActiveSelf(GameObject go, bool state)
    {
        go.SetActive(state);
    }

    // Activating also wakes the children when none of them is active (NGUI's compatibility rule
    // for hierarchies that were switched off as a whole).
    public static void SetActive(GameObject go, bool state)
    {
        if (go == null)
        {
            return;
        }
        if (state)
        {
            Activate(go.transform);
        }
        else
        {
            go.SetActive(false);
        }
    }

    static void Activate(Transform t)
    {
        t.gameObject.SetActive(true);
        for (int i = 0; i < t.childCount; ++i)
        {
            if (t.GetChild(i).gameObject.activeSelf)
            {
                return;
            }
        }
        for (int i = 0; i < t.childCount; ++i)
        {
            Activate(t.GetChild(i));
        }
    }

    public static GameObject AddChild(GameObject parent)
    {
        GameObject go = new GameObject("GameObject");
        if (parent != null)
        {
            Place(go, parent);
        }
        return go;
    }

    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = UnityEngine.Object.Instantiate(prefab) as GameObject;
        if (go != null && parent != null)
        {
            Place(go, parent);
        }
        return go;
    }

    static void Place(GameObject go, GameObject parent)
    {
        Transform t = go.transform;
        t.parent = parent.transform;
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;
        go.layer = parent.layer;
    }

    public static T AddChild<T>(GameObject parent) where T : Component
    {
        GameObject go = AddChild(parent);
        string name = typeof(T).Name;
        go.name = name.StartsWith("UI") ? name.Substring(2) : name;
        return go.AddComponent<T>();
    }

    public static T FindInParents<T>(GameObject go) where T : Component
    {
        for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
        {
            T comp = t.GetComponent<T>();
            if (comp != null)
            {
                return comp;
            }
        }
        return null;
    }

    public static void Destroy(UnityEngine.Object obj)
    {
        if (obj == null)
        {
            return;
        }
        GameObject go = obj as GameObject;
        if (go != null)
        {
            go.transform.parent = null;
        }
        // NGUI destroys immediately when the application is not playing; this stub always calls
        // Object.Destroy, in edit mode too.
        UnityEngine.Object.Destroy(obj);
    }

    // As in NGUI: an immediate destroy only in the editor, a normal one in a player.
    public static void DestroyImmediate(UnityEngine.Object obj)
    {
        if (obj == null)
        {
            return;
        }
        if (Application.isEditor)
        {
            UnityEngine.Object.DestroyImmediate(obj);
        }
        else
        {
            UnityEngine.Object.Destroy(obj);
        }
    }

    // Sizes the collider to the widget on its object, or to the widgets below it.
    public static void UpdateWidgetCollider(BoxCollider box)
    {
        if (box == null)
        {
            return;
        }
        Vector3 min, max;
        UIWidget w = box.GetComponent<UIWidget>();
        if (w != null)
        {
            Vector3[] c = w.localCorners;
            min = c[0];
            max = c[2];
        }
        else if (!NGUIMath.CalculateRelativeWidgetBounds(box.transform, box.transform, out min, out max))
        {
            return;
        }
        box.center = new Vector3((min.x + max.x) * 0.5f, (min.y + max.y) * 0.5f, 0f);
        box.size = new Vector3(max.x - min.x, max.y - min.y, 0f);
    }
}

public static class NGUIText
{
    public enum SymbolStyle
    {
        None,
        Normal,
        Uncolored,
    }

    static readonly Regex mSymbols = new Regex(
        @"\[(?:[0-9a-fA-F]{6}(?:[0-9a-fA-F]{2})?|-|/?[biusc]|/?sub|/?sup|url=[^\]]*|/url)\]");

    // "[RRGGBB]"-style colour at the offset: the offset points at the first hex digit.
    public static Color ParseColor(string text, int offset)
    {
        int r = (HexToDecimal(text[offset]) << 4) | HexToDecimal(text[offset + 1]);
        int g = (HexToDecimal(text[offset + 2]) << 4) | HexToDecimal(text[offset + 3]);
        int b = (HexToDecimal(text[offset + 4]) << 4) | HexToDecimal(text[offset + 5]);
        return new Color(r / 255f, g / 255f, b / 255f);
    }

    static int HexToDecimal(char ch)
    {
        if (ch >= '0' && ch <= '9') return ch - '0';
        if (ch >= 'a' && ch <= 'f') return ch - 'a' + 10;
        if (ch >= 'A' && ch <= 'F') return ch - 'A' + 10;
        return 0xF;
    }

    // Removes NGUI's markup: colours, [-], [b] [i] [u] [s] [c], [sub] [sup], [url=...].
    public static string StripSymbols(string text)
    {
        return text == null ? null : mSymbols.Replace(text, string.Empty);
    }
}

public static class NGUIMath
{
    public static Rect ConvertToTexCoords(Rect rect, int width, int height)
    {
        if (width == 0 || height == 0)
        {
            return rect;
        }
        return new Rect(rect.x / width, 1f - (rect.y + rect.height) / height, rect.width / width, rect.height / height);
    }

    // 0..1 offsets of the pivot inside the rectangle (x from the left, y from the bottom).
    public static Vector2 GetPivotOffset(UIWidget.Pivot pv)
    {
        Vector2 v = new Vector2(0.5f, 0.5f);
        if (pv == UIWidget.Pivot.TopLeft || pv == UIWidget.Pivot.Left || pv == UIWidget.Pivot.BottomLeft) v.x = 0f;
        else if (pv == UIWidget.Pivot.TopRight || pv == UIWidget.Pivot.Right || pv == UIWidget.Pivot.BottomRight) v.x = 1f;
        if (pv == UIWidget.Pivot.TopLeft || pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.TopRight) v.y = 1f;
        else if (pv == UIWidget.Pivot.BottomLeft || pv == UIWidget.Pivot.Bottom || pv == UIWidget.Pivot.BottomRight) v.y = 0f;
        return v;
    }

    // A point in child's local space expressed in the local space of its ancestor.
    public static Vector3 ToAncestor(Transform ancestor, Transform child, Vector3 p)
    {
        for (Transform t = child; t != null && t != ancestor; t = t.parent)
        {
            Vector3 s = t.localScale;
            p = t.localRotation * new Vector3(p.x * s.x, p.y * s.y, p.z * s.z) + t.localPosition;
        }
        return p;
    }

    // Bounds of the active widgets under content, in relativeTo's local space.
    public static bool CalculateRelativeWidgetBounds(Transform relativeTo, Transform content, out Vector3 min, out Vector3 max)
    {
        min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
        max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
        bool any = false;
        foreach (UIWidget w in content.GetComponentsInChildren<UIWidget>())
        {
            foreach (Vector3 c in w.localCorners)
            {
                Vector3 p = ToAncestor(relativeTo, w.transform, c);
                min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z));
                max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z));
                any = true;
            }
        }
        if (!any)
        {
            min = max = Vector3.zero;
        }
        return any;
    }
}
