// Stand-in for NGUI's events and buttons: EventDelegate, UIEventListener, UICamera, UIButton*.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

// A callback, or a method named on a target script as the editor wires it.
[Serializable]
public class EventDelegate
{
    public delegate void Callback();

    public MonoBehaviour target;
    public string methodName;
    public bool oneShot = false;

    [NonSerialized] Callback mCallback;

    public EventDelegate(Callback call)
    {
        mCallback = call;
    }

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        this.target = target;
        this.methodName = methodName;
    }

    public bool Execute()
    {
        if (mCallback != null)
        {
            mCallback();
            return true;
        }
        if (target != null && !string.IsNullOrEmpty(methodName))
        {
            MethodInfo mi = target.GetType().GetMethod(methodName,
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (mi != null)
            {
                mi.Invoke(target, null);
                return true;
            }
            Debug.LogError("EventDelegate: " + target.GetType().Name + " has no method " + methodName + "()");
        }
        return false;
    }

    bool Matches(Callback call)
    {
        return mCallback != null && mCallback.Equals(call);
    }

    // Runs every delegate of the list; one-shot ones are removed after running. A throwing
    // delegate is logged and the rest still run.
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null)
        {
            return;
        }
        for (int i = 0; i < list.Count; )
        {
            EventDelegate del = list[i];
            if (del != null)
            {
                try
                {
                    del.Execute();
                }
                catch (Exception ex)
                {
                    Debug.LogError(ex.InnerException != null ? ex.InnerException.ToString() : ex.ToString());
                }
                if (i >= list.Count) break;
                if (list[i] != del) continue;
                if (del.oneShot)
                {
                    list.RemoveAt(i);
                    continue;
                }
            }
            ++i;
        }
    }

    public static EventDelegate Set(List<EventDelegate> list, Callback callback)
    {
        return Set(list, callback, false);
    }

    // Replaces the list's content with the callback.
    public static EventDelegate Set(List<EventDelegate> list, Callback callback, bool oneShot)
    {
        if (list == null)
        {
            return null;
        }
        EventDelegate del = new EventDelegate(callback);
        del.oneShot = oneShot;
        list.Clear();
        list.Add(del);
        return del;
    }

    public static EventDelegate Add(List<EventDelegate> list, Callback callback)
    {
        return Add(list, callback, false);
    }

    // Adds the callback unless the list already holds it.
    public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
    {
        if (list == null)
        {
            return null;
        }
        foreach (EventDelegate d in list)
        {
            if (d != null && d.Matches(callback)) return d;
        }
        EventDelegate del = new EventDelegate(callback);
        del.oneShot = oneShot;
        list.Add(del);
        return del;
    }
}

// Per-object delegates for the events UICamera sends.
public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);
    public delegate void BoolDelegate(GameObject go, bool state);
    public delegate void FloatDelegate(GameObject go, float delta);

    public VoidDelegate onClick;
    public BoolDelegate onHover;
    public BoolDelegate onPress;
    public FloatDelegate onScroll;

    void OnClick() { if (onClick != null) onClick(gameObject); }
    void OnHover(bool isOver) { if (onHover != null) onHover(gameObject, isOver); }
    void OnPress(bool isPressed) { if (onPress != null) onPress(gameObject, isPressed); }
    void OnScroll(float delta) { if (onScroll != null) onScroll(gameObject, delta); }

    public static UIEventListener Get(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        if (listener == null)
        {
            listener = go.AddComponent<UIEventListener>();
        }
        return listener;
    }
}

// Sends the interface events. Here the host does the pointing: it calls Notify or HostClick on
// the object it picked. A UICamera in a scene (on the interface camera) reports screen size changes.
public class UICamera : MonoBehaviour
{
    public delegate void OnScreenResize();

    public static OnScreenResize onScreenResize;

    static GameObject mSelected;
    static int mLastWidth = -1;
    static int mLastHeight = -1;

    // Selecting sends OnSelect(false) to the old object and OnSelect(true) to the new one.
    public static GameObject selectedObject
    {
        get { return mSelected; }
        set
        {
            if (mSelected == value)
            {
                return;
            }
            GameObject old = mSelected;
            mSelected = value;
            if (old != null) Notify(old, "OnSelect", false);
            if (mSelected != null) Notify(mSelected, "OnSelect", true);
        }
    }

    public static void Notify(GameObject go, string funcName, object obj)
    {
        if (NGUITools.GetActive(go))
        {
            go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
        }
    }

    // A touch on the object as NGUI delivers it: selection, press, release, click. Refused when
    // the object is inactive or its collider is off (a ray would not hit it).
    public static bool HostClick(GameObject go)
    {
        if (!NGUITools.GetActive(go))
        {
            return false;
        }
        Collider col = go.GetComponent<Collider>();
        if (col != null && !col.enabled)
        {
            return false;
        }
        selectedObject = go;
        Notify(go, "OnPress", true);
        Notify(go, "OnPress", false);
        Notify(go, "OnClick", null);
        return true;
    }

    void Update()
    {
        if (mLastWidth != Screen.width || mLastHeight != Screen.height)
        {
            bool first = mLastWidth < 0;
            mLastWidth = Screen.width;
            mLastHeight = Screen.height;
            if (!first && onScreenResize != null) onScreenResize();
        }
    }
}

// On click, sends functionName to the target (itself when none) with the clicked object, as a
// prefab wires a button to a script's method in the editor.
public class UIButtonMessage : MonoBehaviour
{
    public GameObject target;
    public string functionName;

    void OnClick()
    {
        (target != null ? target : gameObject).SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
    }
}

// Tints its target on hover, press and disable.
public class UIButtonColor : MonoBehaviour
{
    public enum State
    {
        Normal,
        Hover,
        Pressed,
        Disabled,
    }

    public GameObject tweenTarget;
    public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
    public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
    public Color disabledColor = Color.grey;
    public float duration = 0.2f;

    [NonSerialized] protected Color mColor = Color.white;
    [NonSerialized] protected bool mInitDone = false;
    [NonSerialized] protected UIWidget mWidget;
    [NonSerialized] protected State mState = State.Normal;

    public Color defaultColor
    {
        get { if (!mInitDone) OnInit(); return mColor; }
        set { if (!mInitDone) OnInit(); mColor = value; }
    }

    public virtual bool isEnabled
    {
        get { return enabled; }
        set { enabled = value; }
    }

    protected virtual void OnInit()
    {
        mInitDone = true;
        if (tweenTarget == null) tweenTarget = gameObject;
        mWidget = tweenTarget.GetComponent<UIWidget>();
        if (mWidget != null) mColor = mWidget.color;
    }

    protected virtual void Start()
    {
        if (!mInitDone) OnInit();
        if (!isEnabled) SetState(State.Disabled, true);
    }

    protected virtual void OnDisable()
    {
        if (mInitDone && tweenTarget != null)
        {
            SetState(State.Normal, true);
            TweenColor tc = tweenTarget.GetComponent<TweenColor>();
            if (tc != null)
            {
                tc.value = mColor;
                tc.enabled = false;
            }
        }
    }

    public virtual void OnHover(bool isOver)
    {
        if (isEnabled)
        {
            if (!mInitDone) OnInit();
            if (tweenTarget != null) SetState(isOver ? State.Hover : State.Normal, false);
        }
    }

    protected virtual void OnPress(bool isPressed)
    {
        if (isEnabled)
        {
            if (!mInitDone) OnInit();
            if (tweenTarget != null) SetState(isPressed ? State.Pressed : State.Normal, false);
        }
    }

    public virtual void SetState(State state, bool instant)
    {
        if (!mInitDone) OnInit();
        if (mState != state)
        {
            mState = state;
            UpdateColor(instant);
        }
    }

    public void UpdateColor(bool instant)
    {
        if (tweenTarget == null) return;
        Color c = mState == State.Hover ? hover : mState == State.Pressed ? pressed : mState == State.Disabled ? disabledColor : mColor;
        TweenColor tc = TweenColor.Begin(tweenTarget, duration, c);
        if (instant && tc != null)
        {
            tc.value = tc.to;
            tc.enabled = false;
        }
    }
}

// A button: runs onClick when clicked while enabled, and swaps its sprite with the state.
public class UIButton : UIButtonColor
{
    public static UIButton current;

    public List<EventDelegate> onClick = new List<EventDelegate>();

    // Enabled while the component is and its collider (when it has one) is on.
    public override bool isEnabled
    {
        get
        {
            if (!enabled) return false;
            Collider col = GetComponent<Collider>();
            return col == null || col.enabled;
        }
        set
        {
            if (isEnabled == value) return;
            Collider col = GetComponent<Collider>();
            if (col != null)
            {
                col.enabled = value;
                SetState(value ? State.Normal : State.Disabled, false);
            }
            else
            {
                enabled = value;
            }
        }
    }

    protected virtual void OnEnable()
    {
        if (!isEnabled) SetState(State.Disabled, true);
        else if (mInitDone) SetState(State.Normal, false);
    }

    protected virtual void OnClick()
    {
        if (current == null && isEnabled)
        {
            current = this;
            EventDelegate.Execute(onClick);
            current = null;
        }
    }
}

// Swaps the target sprite for the normal, hover, pressed and disabled states.
public class UIImageButton : MonoBehaviour
{
    public UISprite target;
    public string normalSprite;
    public string hoverSprite;
    public string pressedSprite;
    public string disabledSprite;
    public bool pixelSnap = true;

    // Follows the collider as in NGUI; without one, the component's own enabled flag.
    public bool isEnabled
    {
        get
        {
            Collider col = GetComponent<Collider>();
            return col != null ? col.enabled : enabled;
        }
        set
        {
            Collider col = GetComponent<Collider>();
            if (col != null) col.enabled = value;
            else enabled = value;
            UpdateImage();
        }
    }

    void OnEnable()
    {
        if (target == null) target = GetComponentInChildren<UISprite>();
        UpdateImage();
    }

    void UpdateImage()
    {
        if (target != null)
        {
            SetSprite(isEnabled ? normalSprite : disabledSprite);
        }
    }

    void OnHover(bool isOver)
    {
        if (isEnabled && target != null) SetSprite(isOver ? hoverSprite : normalSprite);
    }

    void OnPress(bool isPressed)
    {
        if (isPressed && isEnabled) SetSprite(pressedSprite);
        else UpdateImage();
    }

    void SetSprite(string sprite)
    {
        if (target == null || string.IsNullOrEmpty(sprite)) return;
        target.spriteName = sprite;
        if (pixelSnap) target.MakePixelPerfect();
    }
}

// Scales its target on hover and press.
public class UIButtonScale : MonoBehaviour
{
    public Transform tweenTarget;
    public Vector3 hover = new Vector3(1.1f, 1.1f, 1.1f);
    public Vector3 pressed = new Vector3(1.05f, 1.05f, 1.05f);
    public float duration = 0.2f;

    [NonSerialized] Vector3 mScale;
    [NonSerialized] bool mStarted;

    void Scale(Vector3 factor)
    {
        if (!enabled) return;
        if (!mStarted)
        {
            mStarted = true;
            if (tweenTarget == null) tweenTarget = transform;
            mScale = tweenTarget.localScale;
        }
        TweenScale.Begin(tweenTarget.gameObject, duration, Vector3.Scale(mScale, factor)).method = UITweener.Method.EaseInOut;
    }

    void OnPress(bool isPressed) { Scale(isPressed ? pressed : Vector3.one); }
    void OnHover(bool isOver) { Scale(isOver ? hover : Vector3.one); }
}

// Keyboard navigation links between buttons; one that starts selected takes the selection
// when enabled while nothing active is selected.
public class UIButtonKeys : MonoBehaviour
{
    public bool startsSelected = false;
    public UIButtonKeys selectOnUp;
    public UIButtonKeys selectOnDown;
    public UIButtonKeys selectOnLeft;
    public UIButtonKeys selectOnRight;

    void OnEnable()
    {
        if (startsSelected && !NGUITools.GetActive(UICamera.selectedObject))
        {
            UICamera.selectedObject = gameObject;
        }
    }
}
