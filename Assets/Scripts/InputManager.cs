// Gathers this frame's touches and mouse presses from the engine's input into one list, keeping
// what each touch has been claimed for (hero move, spell target...) while it lasts.
using System.Collections.Generic;
using UnityEngine;

public class InputManager : MonoBehaviour
{
    /// <summary>
    /// Touches are kept from frame to frame, so what one has been claimed for (usage) lasts as long
    /// as the press.
    /// </summary>
    public class Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
        public TouchType type;
        public TouchUsage usage = TouchUsage.Free;
    }

    /// <summary>
    /// The mouse uses -1 as its finger, apart from the engine's touch finger ids.
    /// </summary>
    private const int MouseFinger = -1;
    internal readonly List<Touch> Touches = new List<Touch>();

    public static void SetTouchUsage(Touch touch, TouchUsage usage)
    {
        touch.usage = usage;
    }

    /// <summary>
    /// The mouse is read only while there are no touches, and the button-down, held and released
    /// checks are tried in that order, so at most one mouse entry is added.
    /// </summary>
    private void Update()
    {
        List<Touch> next = new List<Touch>();
        foreach (UnityEngine.Touch t in Input.touches)
            next.Add(Take(t.fingerId, t.position, t.phase, TouchType.Touch));
        if (Input.touchCount == 0)
        {
            Vector2 mouse = Input.mousePosition;
            if (Input.GetMouseButtonDown(0))
                next.Add(Take(MouseFinger, mouse, TouchPhase.Began, TouchType.MouseLeft));
            else if (Input.GetMouseButton(0))
                next.Add(Take(MouseFinger, mouse, TouchPhase.Stationary, TouchType.MouseLeft));
            else if (Input.GetMouseButtonUp(0))
                next.Add(Take(MouseFinger, mouse, TouchPhase.Ended, TouchType.MouseLeft));
        }
        // The list is replaced only after all entries are built, so that Take could still find
        // last frame's touches.
        Touches.Clear();
        Touches.AddRange(next);
    }

    private Touch Take(int fingerId, Vector2 position, TouchPhase phase, TouchType type)
    {
        // The same finger and type keep last frame's object and its usage. A Began phase starts a
        // new object with usage Free, so a new press is never taken as claimed.
        Touch touch = Touches.Find(t => t.fingerId == fingerId && t.type == type);
        if (touch == null || phase == TouchPhase.Began)
            touch = new Touch { fingerId = fingerId, type = type };
        touch.position = position;
        touch.phase = phase;
        return touch;
    }
}
