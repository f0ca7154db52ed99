// Stand-in for NGUI's controls: progress bars, sliders, scroll views, tables, inputs, popups, toggles, text helpers.
using System;
using System.Collections.Generic;
using UnityEngine;

// A 0..1 value shown by the foreground widget (fill amount or width) and the thumb's position.
public class UIProgressBar : MonoBehaviour
{
    public static UIProgressBar current;

    public Transform thumb;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    [HideInInspector][SerializeField] protected UIWidget mFG;
    [SerializeField] protected float mValue = 1f;
    [NonSerialized] int mFullSize = -1;

    public UIWidget foregroundWidget
    {
        get { return mFG; }
        set { if (mFG != value) { mFG = value; mFullSize = -1; ForceUpdate(); } }
    }

    public float value
    {
        get { return mValue; }
        set
        {
            float val = Mathf.Clamp01(value);
            if (mValue != val)
            {
                mValue = val;
                ForceUpdate();
                if (current == null && NGUITools.GetActive(gameObject))
                {
                    current = this;
                    EventDelegate.Execute(onChange);
                    current = null;
                }
            }
        }
    }

    protected virtual void Start()
    {
        ForceUpdate();
    }

    public virtual void ForceUpdate()
    {
        float v = value;
        if (foregroundWidget == null)
        {
            return;
        }
        if (mFullSize < 0) mFullSize = foregroundWidget.width;
        UIBasicSprite sprite = foregroundWidget as UIBasicSprite;
        if (sprite != null && sprite.type == UIBasicSprite.Type.Filled) sprite.fillAmount = v;
        else foregroundWidget.width = Mathf.RoundToInt(mFullSize * v);
        if (thumb != null)
        {
            // Along the bar's full length, from the edge where the pivot puts its start.
            Vector3 pos = foregroundWidget.transform.localPosition;
            thumb.localPosition = new Vector3(pos.x - foregroundWidget.pivotOffset.x * mFullSize + v * mFullSize, pos.y, pos.z);
        }
    }
}

public class UISlider : UIProgressBar
{
}

public class UIScrollBar : UIProgressBar
{
}

// A clipped panel whose content moves inside the clip region; scroll bars show and set the position.
public class UIScrollView : MonoBehaviour
{
    public enum Movement
    {
        Horizontal,
        Vertical,
    }

    public Movement movement = Movement.Horizontal;
    public UIWidget.Pivot contentPivot = UIWidget.Pivot.TopLeft;
    public UIProgressBar horizontalScrollBar;
    public UIProgressBar verticalScrollBar;

    [NonSerialized] UIPanel mPanel;
    [NonSerialized] bool mIgnoreCallbacks;

    public UIPanel panel
    {
        get { if (mPanel == null) mPanel = GetComponent<UIPanel>(); return mPanel; }
    }

    bool canMoveHorizontally
    {
        get { return movement != Movement.Vertical; }
    }

    bool canMoveVertically
    {
        get { return movement != Movement.Horizontal; }
    }

    void Start()
    {
        if (horizontalScrollBar != null) EventDelegate.Add(horizontalScrollBar.onChange, OnScrollBar);
        if (verticalScrollBar != null) EventDelegate.Add(verticalScrollBar.onChange, OnScrollBar);
        UpdateScrollbars();
    }

    // Content bounds in the panel's space.
    bool GetBounds(out Vector3 min, out Vector3 max)
    {
        return NGUIMath.CalculateRelativeWidgetBounds(transform, transform, out min, out max);
    }

    // Moves the content so that the point at x, y (0..1 across its scrollable range) is shown.
    public void SetDragAmount(float x, float y, bool updateScrollbars)
    {
        Vector3 min, max;
        if (panel == null || !GetBounds(out min, out max))
        {
            return;
        }
        Vector4 clip = panel.finalClipRegion;
        float hx = clip.z * 0.5f, hy = clip.w * 0.5f;
        float left = min.x + hx, right = max.x - hx;
        float bottom = min.y + hy, top = max.y - hy;
        if (right < left) right = left = (left + right) * 0.5f;
        if (top < bottom) top = bottom = (top + bottom) * 0.5f;
        float ox = Mathf.Lerp(left, right, x);
        float oy = Mathf.Lerp(top, bottom, y);
        if (!updateScrollbars)
        {
            Vector3 pos = transform.localPosition;
            if (canMoveHorizontally) pos.x += clip.x - ox;
            if (canMoveVertically) pos.y += clip.y - oy;
            transform.localPosition = pos;
        }
        if (canMoveHorizontally) clip.x = ox;
        if (canMoveVertically) clip.y = oy;
        Vector4 cr = panel.baseClipRegion;
        panel.clipOffset = new Vector2(clip.x - cr.x, clip.y - cr.y);
        if (updateScrollbars) UpdateScrollbars();
    }

    public void ResetPosition()
    {
        if (NGUITools.GetActive(gameObject))
        {
            Vector2 pv = NGUIMath.GetPivotOffset(contentPivot);
            SetDragAmount(pv.x, 1f - pv.y, false);
            SetDragAmount(pv.x, 1f - pv.y, true);
        }
    }

    // Scroll bars follow the part of the content shown.
    public void UpdateScrollbars()
    {
        Vector3 min, max;
        if (panel == null || !GetBounds(out min, out max))
        {
            return;
        }
        Vector4 clip = panel.finalClipRegion;
        mIgnoreCallbacks = true;
        SetBar(horizontalScrollBar, min.x, max.x, clip.x - clip.z * 0.5f, clip.z, false);
        SetBar(verticalScrollBar, min.y, max.y, clip.y - clip.w * 0.5f, clip.w, true);
        mIgnoreCallbacks = false;
    }

    static void SetBar(UIProgressBar bar, float cmin, float cmax, float viewMin, float viewSize, bool inverted)
    {
        if (bar == null) return;
        float range = (cmax - cmin) - viewSize;
        float v = range > 0f ? Mathf.Clamp01((viewMin - cmin) / range) : 0f;
        bar.value = inverted ? 1f - v : v;
    }

    public void OnScrollBar()
    {
        if (!mIgnoreCallbacks)
        {
            mIgnoreCallbacks = true;
            float x = horizontalScrollBar != null ? horizontalScrollBar.value : 0f;
            float y = verticalScrollBar != null ? verticalScrollBar.value : 0f;
            SetDragAmount(x, y, false);
            mIgnoreCallbacks = false;
        }
    }
}

// Names the scroll view that drags on this object move (the one above it when not set).
// The host does not drag, so only the link is kept.
public class UIDragScrollView : MonoBehaviour
{
    public UIScrollView scrollView;
}

// Lays its active children out in columns (0 = one column), each cell as large as the
// widest child of its column and the tallest child of its row.
public class UITable : MonoBehaviour
{
    protected virtual void Start()
    {
        Reposition();
    }

    // One column: each active child below the one before.
    public void Reposition()
    {
        float y = 0f;
        for (int i = 0; i < transform.childCount; ++i)
        {
            Transform t = transform.GetChild(i);
            if (!t.gameObject.activeSelf) continue;
            Vector3 min, max;
            NGUIMath.CalculateRelativeWidgetBounds(t, t, out min, out max);
            t.localPosition = new Vector3(-min.x, y - max.y, t.localPosition.z);
            y -= max.y - min.y;
        }
    }
}

// Lays its active children out on a grid of fixed cells.
public class UIGrid : MonoBehaviour
{
    public float cellWidth = 200f;

    protected virtual void Start()
    {
        Reposition();
    }

    public void Reposition()
    {
        List<Transform> list = new List<Transform>();
        for (int i = 0; i < transform.childCount; ++i)
        {
            Transform t = transform.GetChild(i);
            if (t.gameObject.activeSelf) list.Add(t);
        }
        for (int x = 0; x < list.Count; ++x)
        {
            list[x].localPosition = new Vector3(cellWidth * x, 0f, list[x].localPosition.z);
        }
    }
}

// A text field. It is selected through UICamera.selectedObject (a click selects it); the host
// types with HostType. value changes run onChange; Enter (a '\n' typed) runs onSubmit.
public class UIInput : MonoBehaviour
{
    public static UIInput current;
    public static UIInput selection;

    public UILabel label;
    public List<EventDelegate> onSubmit = new List<EventDelegate>();
    public List<EventDelegate> onChange = new List<EventDelegate>();

    [SerializeField] protected string mValue = "";
    [NonSerialized] string mDefaultText;
    [NonSerialized] bool mInitDone;

    void Init()
    {
        if (mInitDone) return;
        mInitDone = true;
        if (label == null) label = GetComponentInChildren<UILabel>();
        if (label != null && mDefaultText == null) mDefaultText = label.text;
    }

    // The text shown while empty.
    public string defaultText
    {
        get { Init(); return mDefaultText; }
        set { Init(); mDefaultText = value; UpdateLabel(); }
    }

    public string value
    {
        get { Init(); return mValue; }
        set
        {
            Init();
            if (value == null) value = "";
            if (mValue != value)
            {
                mValue = value;
                UpdateLabel();
                if (current == null)
                {
                    current = this;
                    EventDelegate.Execute(onChange);
                    current = null;
                }
            }
        }
    }

    public bool isSelected
    {
        get { return selection == this; }
        set
        {
            if (!value)
            {
                if (isSelected) UICamera.selectedObject = null;
            }
            else
            {
                UICamera.selectedObject = gameObject;
            }
        }
    }

    void Start()
    {
        Init();
        UpdateLabel();
    }

    void OnDisable()
    {
        if (selection == this) selection = null;
    }

    void OnSelect(bool isSelected)
    {
        if (isSelected)
        {
            selection = this;
        }
        else if (selection == this)
        {
            selection = null;
        }
        UpdateLabel();
    }

    void UpdateLabel()
    {
        if (label != null)
        {
            label.text = string.IsNullOrEmpty(mValue) && !isSelected && mDefaultText != null ? mDefaultText : mValue;
        }
    }

    public void Submit()
    {
        if (NGUITools.GetActive(gameObject))
        {
            current = this;
            EventDelegate.Execute(onSubmit);
            // The legacy event: scripts beside the input get "OnSubmit", as the game's chat input expects.
            gameObject.SendMessage("OnSubmit", SendMessageOptions.DontRequireReceiver);
            current = null;
        }
    }

    // The host's keyboard: types into the selected input; '\n' submits, '\b' deletes.
    public static bool HostType(string text)
    {
        UIInput input = selection;
        if (input == null || !NGUITools.GetActive(input.gameObject)) return false;
        foreach (char ch in text)
        {
            if (ch == '\n' || ch == '\r')
            {
                input.Submit();
            }
            else if (ch == '\b')
            {
                if (input.value.Length > 0) input.value = input.value.Substring(0, input.value.Length - 1);
            }
            else
            {
                input.value = input.value + ch;
            }
        }
        return true;
    }
}

// A choice among items; setting value runs onChange with current set. A click opens the items
// (one labelled child each); a click on an item chooses it and closes them.
public class UIPopupList : MonoBehaviour
{
    public static UIPopupList current;

    public List<string> items = new List<string>();
    public UILabel textLabel;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    [SerializeField] protected string mSelectedItem;

    public string value
    {
        get { return mSelectedItem; }
        set
        {
            if (mSelectedItem != value)
            {
                mSelectedItem = value;
                if (textLabel != null) textLabel.text = value;
                if (current == null)
                {
                    current = this;
                    EventDelegate.Execute(onChange);
                    current = null;
                }
            }
        }
    }

    void OnClick()
    {
        GameObject list = new GameObject("Items");
        list.transform.parent = transform;
        foreach (string item in items)
        {
            string chosen = item;
            GameObject entry = new GameObject(item);
            entry.transform.parent = list.transform;
            entry.AddComponent<UILabel>().text = item;
            UIEventListener.Get(entry).onClick = go => { Destroy(list); value = chosen; };
        }
    }

    // As in NGUI, the starting choice (the first item when none) is announced through onChange.
    void Start()
    {
        if (string.IsNullOrEmpty(mSelectedItem))
        {
            if (items.Count > 0) value = items[0];
        }
        else
        {
            string s = mSelectedItem;
            mSelectedItem = null;
            value = s;
        }
    }
}

// A check box; in a group (group != 0) checking one unchecks the others.
public class UIToggle : MonoBehaviour
{
    public static UIToggle current;

    public UIWidget activeSprite;
    public bool startsActive = false;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    [NonSerialized] bool mIsActive = true;
    [NonSerialized] bool mStarted = false;

    public bool value
    {
        get { return mStarted ? mIsActive : startsActive; }
        set
        {
            if (!mStarted) startsActive = value;
            else Set(value);
        }
    }

    void Start()
    {
        mIsActive = !startsActive;
        mStarted = true;
        Set(startsActive);
    }

    void OnClick()
    {
        if (enabled) value = !value;
    }

    void Set(bool state)
    {
        if (mIsActive == state) return;
        mIsActive = state;
        if (activeSprite != null) activeSprite.alpha = state ? 1f : 0f;
        if (current == null)
        {
            current = this;
            EventDelegate.Execute(onChange);
            current = null;
        }
    }
}

// A label showing the last lines added.
public class UITextList : MonoBehaviour
{
    public UILabel textLabel;
    public int paragraphHistory = 50;

    [NonSerialized] List<string> mParagraphs = new List<string>();

    public void Add(string text)
    {
        mParagraphs.Add(text);
        while (paragraphHistory > 0 && mParagraphs.Count > paragraphHistory) mParagraphs.RemoveAt(0);
        UpdateVisibleText();
    }

    void UpdateVisibleText()
    {
        if (textLabel == null) textLabel = GetComponentInChildren<UILabel>();
        if (textLabel != null) textLabel.text = string.Join("\n", mParagraphs.ToArray());
    }
}

// The tooltip: ShowText fills its label and shows its widgets; null or empty hides them.
public class UITooltip : MonoBehaviour
{
    static UITooltip mInstance;

    public UILabel text;

    void Awake()
    {
        mInstance = this;
    }

    void OnDestroy()
    {
        if (mInstance == this) mInstance = null;
    }

    void Start()
    {
        if (text == null) text = GetComponentInChildren<UILabel>();
        SetText(null);
    }

    void SetText(string tooltipText)
    {
        bool show = text != null && !string.IsNullOrEmpty(tooltipText);
        if (show) text.text = tooltipText;
        foreach (UIWidget w in GetComponentsInChildren<UIWidget>())
        {
            w.alpha = show ? 1f : 0f;
        }
    }

    public static void ShowText(string tooltipText)
    {
        if (mInstance != null) mInstance.SetText(tooltipText);
    }
}

// The cursor's sprite; Set swaps its sprite name, null puts the original back.
public class UICursor : MonoBehaviour
{
    static UICursor mInstance;

    [NonSerialized] UISprite mSprite;
    [NonSerialized] string mSpriteName;

    void Awake()
    {
        mInstance = this;
    }

    void OnDestroy()
    {
        if (mInstance == this) mInstance = null;
    }

    void Start()
    {
        Init();
    }

    void Init()
    {
        if (mSprite == null)
        {
            mSprite = GetComponentInChildren<UISprite>();
            if (mSprite != null) mSpriteName = mSprite.spriteName;
        }
    }

    public static void Set(string sprite)
    {
        if (mInstance == null) return;
        mInstance.Init();
        if (mInstance.mSprite != null)
        {
            mInstance.mSprite.spriteName = string.IsNullOrEmpty(sprite) ? mInstance.mSpriteName : sprite;
        }
    }
}

// Types its label's text out a few characters per second; removes itself when done.
public class TypewriterEffect : MonoBehaviour
{
    public int charsPerSecond = 40;

    [NonSerialized] UILabel mLabel;
    [NonSerialized] string mText;
    [NonSerialized] int mOffset = 0;
    [NonSerialized] float mNextChar = 0f;

    // The whole text being typed.
    public string GetText()
    {
        if (mText != null) return mText;
        UILabel lbl = GetComponent<UILabel>();
        return lbl != null ? lbl.text : "";
    }

    void Update()
    {
        if (mLabel == null)
        {
            mLabel = GetComponent<UILabel>();
            if (mLabel == null)
            {
                Destroy(this);
                return;
            }
            mText = mLabel.text;
            mOffset = 0;
            mNextChar = Time.time;
        }
        while (mOffset < mText.Length && mNextChar <= Time.time)
        {
            mNextChar += 1f / Mathf.Max(1, charsPerSecond);
            mOffset = SkipSymbol(mText, mOffset) + 1;
        }
        mLabel.text = mText.Substring(0, Mathf.Min(mOffset, mText.Length));
        if (mOffset >= mText.Length) Destroy(this);
    }

    // Colour codes appear whole, not letter by letter.
    static int SkipSymbol(string text, int i)
    {
        while (i < text.Length && text[i] == '[')
        {
            int end = text.IndexOf(']', i);
            if (end < 0) break;
            string sym = text.Substring(i, end - i + 1);
            if (NGUIText.StripSymbols(sym).Length != 0) break;
            i = end + 1;
        }
        return i;
    }
}
