// Stand-in for NGUI's widgets (UIWidget, UISprite, UILabel, UITexture), UIPanel and UIRoot.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public enum Pivot
    {
        TopLeft,
        Top,
        TopRight,
        Left,
        Center,
        Right,
        BottomLeft,
        Bottom,
        BottomRight,
    }

    public Color color = Color.white;
    public int depth;
    [SerializeField] protected Pivot mPivot = Pivot.Center;
    [SerializeField] protected int mWidth = 100;
    [SerializeField] protected int mHeight = 100;

    // Keeps a BoxCollider on this object sized to the widget.
    public bool autoResizeBoxCollider = false;

    [NonSerialized] public UIPanel panel;

    public float alpha
    {
        get { return color.a; }
        set { color.a = value; }
    }

    public Pivot pivot
    {
        get { return mPivot; }
        set { if (mPivot != value) { mPivot = value; OnResize(); } }
    }

    public virtual int width
    {
        get { return mWidth; }
        set
        {
            value = Mathf.Max(2, value);
            if (mWidth != value)
            {
                mWidth = value;
                OnResize();
            }
        }
    }

    public virtual int height
    {
        get { return mHeight; }
        set
        {
            value = Mathf.Max(2, value);
            if (mHeight != value)
            {
                mHeight = value;
                OnResize();
            }
        }
    }

    public Vector2 pivotOffset
    {
        get { return NGUIMath.GetPivotOffset(mPivot); }
    }

    // Bottom-left, top-left, top-right, bottom-right in the widget's own space.
    public Vector3[] localCorners
    {
        get
        {
            Vector2 po = pivotOffset;
            float x0 = -po.x * mWidth;
            float y0 = -po.y * mHeight;
            float x1 = x0 + mWidth;
            float y1 = y0 + mHeight;
            return new Vector3[] { new Vector3(x0, y0, 0f), new Vector3(x0, y1, 0f), new Vector3(x1, y1, 0f), new Vector3(x1, y0, 0f) };
        }
    }

    public Vector2 localSize
    {
        get { return new Vector2(mWidth, mHeight); }
    }

    // Geometry is not built here: the flag only records that a rebuild is due.
    public virtual void MarkAsChanged()
    {
    }

    protected void OnResize()
    {
        if (autoResizeBoxCollider)
        {
            BoxCollider box = GetComponent<BoxCollider>();
            if (box != null)
            {
                NGUITools.UpdateWidgetCollider(box);
            }
        }
    }

    public UIPanel CreatePanel()
    {
        if (panel == null && enabled && NGUITools.GetActive(gameObject))
        {
            // NGUI's CreatePanel asks UIPanel.Find to create a panel when none is above the
            // widget. This stub's Find only searches the parents, so a widget with no panel above
            // keeps panel null.
            panel = UIPanel.Find(transform);
            if (panel != null)
            {
                panel.AddWidget(this);
            }
        }
        return panel;
    }

    public void RemoveFromPanel()
    {
        if (panel != null)
        {
            panel.RemoveWidget(this);
            panel = null;
        }
    }

    protected virtual void OnEnable()
    {
        CreatePanel();
    }

    protected virtual void OnDisable()
    {
        RemoveFromPanel();
    }

    protected virtual void Start()
    {
        if (autoResizeBoxCollider)
        {
            OnResize();
        }
    }
}

public class UIBasicSprite : UIWidget
{
    public enum Type
    {
        Simple,
        Sliced,
        Tiled,
        Filled,
    }

    // Named by the game's mesh cache key; no value is used.
    public enum FillDirection
    {
    }

    public Type type = Type.Simple;
    [SerializeField] protected float mFillAmount = 1f;

    public float fillAmount
    {
        get { return mFillAmount; }
        set { mFillAmount = Mathf.Clamp01(value); }
    }
}

public class UISprite : UIBasicSprite
{
    [HideInInspector][SerializeField] UIAtlas mAtlas;
    public string spriteName;

    public UISpriteData GetAtlasSprite()
    {
        return (mAtlas != null && !string.IsNullOrEmpty(spriteName)) ? mAtlas.GetSprite(spriteName) : null;
    }

    // Sizes the widget to the sprite's pixels (the atlas' pixel size applied).
    public void MakePixelPerfect()
    {
        UISpriteData sp = GetAtlasSprite();
        if (sp == null || type == Type.Sliced || type == Type.Tiled)
        {
            return;
        }
        float ps = mAtlas.pixelSize;
        // NGUI adds the sprite's padding to both sizes and raises an odd result to the next even
        // number. This stub uses the bare size, so a 31 by 20 sprite at pixel size 1 becomes 31 by
        // 20 here but 32 by 20 in NGUI.
        width = Mathf.RoundToInt(sp.width * ps);
        height = Mathf.RoundToInt(sp.height * ps);
    }
}

public class UITexture : UIWidget
{
    [SerializeField] protected Texture mTexture;
    [SerializeField] protected Material mMat;
    [SerializeField] protected Shader mShader;
    [NonSerialized] protected int mPMA = -1;

    public virtual Texture mainTexture
    {
        get
        {
            if (mTexture != null) return mTexture;
            return mMat != null ? mMat.mainTexture : null;
        }
        set { mTexture = value; }
    }

    public virtual Material material
    {
        get { return mMat; }
        set { mMat = value; mPMA = -1; }
    }

    public void MakePixelPerfect()
    {
        Texture tex = mainTexture;
        if (tex != null)
        {
            // NGUI raises an odd texture width or height to the next even number. This stub copies
            // the texture size as it is.
            width = tex.width;
            height = tex.height;
        }
    }
}

public class UILabel : UIWidget
{
    public enum Effect
    {
        None,
        Shadow,
        Outline,
    }

    /// <summary>
    /// NGUI's Overflow has ClampContent between ShrinkContent and ResizeFreely, so ResizeFreely and
    /// ResizeHeight are each one lower here than in NGUI. This matters to any value stored as a
    /// number.
    /// </summary>
    public enum Overflow
    {
        ShrinkContent,
        ResizeFreely,
        ResizeHeight,
    }

    [SerializeField] string mText = "";
    [SerializeField] int mFontSize = 16;
    [SerializeField] Overflow mOverflow = Overflow.ShrinkContent;
    [SerializeField] int mMaxLineCount = 0;
    [SerializeField] bool mEncoding = true;

    public FontStyle fontStyle = FontStyle.Normal;
    public Effect effectStyle = Effect.None;
    public Color effectColor = Color.black;
    public Vector2 effectDistance = Vector2.one;
    public bool applyGradient = false;
    public Color gradientTop = Color.white;
    public Color gradientBottom = new Color(0.7f, 0.7f, 0.7f);
    public NGUIText.SymbolStyle symbolStyle = NGUIText.SymbolStyle.Normal;
    public int spacingX;
    public int spacingY;

    public string text
    {
        get { return mText; }
        set
        {
            if (value == null) value = "";
            if (mText != value)
            {
                mText = value;
                ProcessText();
            }
        }
    }

    public int fontSize
    {
        get { return mFontSize; }
        set { value = Mathf.Clamp(value, 0, 256); if (mFontSize != value) { mFontSize = value; ProcessText(); } }
    }

    public Overflow overflowMethod
    {
        get { return mOverflow; }
        set { if (mOverflow != value) { mOverflow = value; ProcessText(); } }
    }

    // 0 means no limit.
    public int maxLineCount
    {
        get { return mMaxLineCount; }
        set { if (mMaxLineCount != value) { mMaxLineCount = Mathf.Max(value, 0); ProcessText(); } }
    }

    public bool supportEncoding
    {
        get { return mEncoding; }
        set { if (mEncoding != value) { mEncoding = value; ProcessText(); } }
    }

    public override int width
    {
        get { return base.width; }
        set { base.width = value; if (mOverflow == Overflow.ResizeHeight) ProcessText(); }
    }

    // Size of the printed text, with glyphs taken as half the font size wide and one size high.
    public Vector2 printedSize
    {
        get
        {
            float glyph = mFontSize * 0.5f;
            string[] lines = (mEncoding ? NGUIText.StripSymbols(mText) : mText).Split('\n');
            int count = 0;
            float widest = 0f;
            foreach (string line in lines)
            {
                float w = line.TrimEnd('\r').Length * glyph;
                int rows = 1;
                if (mOverflow != Overflow.ResizeFreely && w > mWidth)
                {
                    rows = Mathf.CeilToInt(w / Mathf.Max(glyph, mWidth));
                    w = mWidth;
                }
                widest = Mathf.Max(widest, w);
                count += rows;
            }
            if (mMaxLineCount > 0) count = Mathf.Min(count, mMaxLineCount);
            return new Vector2(widest, count * mFontSize);
        }
    }

    // Resizes the widget to its text as the overflow method asks.
    void ProcessText()
    {
        MarkAsChanged();
        // ShrinkContent changes nothing in this stub. NGUI shrinks the printed font size until the
        // text fits the widget's width and height.
        if (mOverflow == Overflow.ResizeFreely)
        {
            Vector2 size = printedSize;
            mWidth = Mathf.Max(2, Mathf.RoundToInt(size.x));
            mHeight = Mathf.Max(2, Mathf.RoundToInt(size.y));
            OnResize();
        }
        else if (mOverflow == Overflow.ResizeHeight)
        {
            mHeight = Mathf.Max(2, Mathf.RoundToInt(printedSize.y));
            OnResize();
        }
    }
}

public class UIDrawCall : MonoBehaviour
{
    public enum Clipping
    {
        None,
        SoftClip,
        ConstrainButDontClip,
    }
}

public class UIPanel : MonoBehaviour
{
    [SerializeField] float mAlpha = 1f;
    public int depth;
    public UIDrawCall.Clipping clipping = UIDrawCall.Clipping.None;
    // Centre x, y and size z (width), w (height) of the clipped area.
    public Vector4 baseClipRegion;
    public Vector2 clipOffset;

    [NonSerialized] List<UIWidget> mWidgets = new List<UIWidget>();

    public static UIPanel Find(Transform t)
    {
        for (; t != null; t = t.parent)
        {
            UIPanel p = t.GetComponent<UIPanel>();
            if (p != null)
            {
                return p;
            }
        }
        return null;
    }

    public float alpha
    {
        get { return mAlpha; }
        set { mAlpha = Mathf.Clamp01(value); }
    }

    // Clip region with the offset applied; the whole screen when not clipping.
    public Vector4 finalClipRegion
    {
        get
        {
            if (clipping == UIDrawCall.Clipping.None)
            {
                Vector2 size = UIRoot.VirtualScreenSize(gameObject);
                return new Vector4(0f, 0f, size.x, size.y);
            }
            return new Vector4(baseClipRegion.x + clipOffset.x, baseClipRegion.y + clipOffset.y, baseClipRegion.z, baseClipRegion.w);
        }
    }

    public void AddWidget(UIWidget w)
    {
        if (!mWidgets.Contains(w))
        {
            mWidgets.Add(w);
        }
    }

    public void RemoveWidget(UIWidget w)
    {
        mWidgets.Remove(w);
    }

    // Rebuilds the list of widgets under this panel (those not under a nearer panel).
    public void Refresh()
    {
        mWidgets.Clear();
        foreach (UIWidget w in GetComponentsInChildren<UIWidget>())
        {
            if (UIPanel.Find(w.transform) == this)
            {
                w.panel = this;
                mWidgets.Add(w);
            }
        }
    }

    void OnEnable()
    {
        Refresh();
    }
}

// The root of an interface: FixedSize keeps manualHeight virtual pixels on any screen,
// PixelPerfect uses the screen height within the minimum and maximum.
public class UIRoot : MonoBehaviour
{
    public int manualHeight = 720;

    // Virtual pixels per screen pixel.
    public float pixelSizeAdjustment
    {
        // Always the FixedSize rule. NGUI's UIRoot takes the active height from scalingStyle,
        // using the screen height clamped to minimumHeight and maximumHeight for PixelPerfect.
        // This stub divides manualHeight by the screen height in every case, so a 1080-pixel
        // screen gives 720 / 1080, about 0.667.
        get { return Screen.height > 0 ? (float)manualHeight / Screen.height : 1f; }
    }

    // Screen size in the virtual pixels of the root above go (screen pixels when there is none).
    public static Vector2 VirtualScreenSize(GameObject go)
    {
        UIRoot root = NGUITools.FindInParents<UIRoot>(go);
        float adj = root != null ? root.pixelSizeAdjustment : 1f;
        return new Vector2(Screen.width * adj, Screen.height * adj);
    }
}

// Keeps an object on a side of the screen (or of a container widget), in the root's virtual pixels.
public class UIAnchor : MonoBehaviour
{
    public bool runOnlyOnce = true;

    [NonSerialized] bool mStarted;

    protected virtual void Awake()
    {
        UICamera.onScreenResize += ScreenSizeChanged;
    }

    protected virtual void OnDestroy()
    {
        UICamera.onScreenResize -= ScreenSizeChanged;
    }

    protected void ScreenSizeChanged()
    {
        if (mStarted && runOnlyOnce)
        {
            Update();
        }
    }

    protected virtual void Start()
    {
        Update();
        mStarted = true;
    }

    protected virtual void Update()
    {
        // NGUI's UIAnchor places the object from its side, its relative and pixel offsets, and any
        // container or camera. This stub only moves it to local x and y of zero, keeping z.
        Vector3 pos = transform.localPosition;
        transform.localPosition = new Vector3(0f, 0f, pos.z);
        if (runOnlyOnce && Application.isPlaying)
        {
            enabled = false;
        }
    }
}

[Serializable]
public class UISpriteData
{
    public string name = "Sprite";
    public int x = 0;
    public int y = 0;
    public int width = 0;
    public int height = 0;
    public int borderLeft = 0;
    public int borderRight = 0;
    public int borderTop = 0;
    public int borderBottom = 0;
    public int paddingLeft = 0;
    public int paddingRight = 0;
    public int paddingTop = 0;
    public int paddingBottom = 0;

    public void CopyFrom(UISpriteData sd)
    {
        if (sd == null)
        {
            return;
        }
        name = sd.name;
        x = sd.x; y = sd.y; width = sd.width; height = sd.height;
        borderLeft = sd.borderLeft; borderRight = sd.borderRight; borderTop = sd.borderTop; borderBottom = sd.borderBottom;
        paddingLeft = sd.paddingLeft; paddingRight = sd.paddingRight; paddingTop = sd.paddingTop; paddingBottom = sd.paddingBottom;
    }
}

// A sprite sheet; with a replacement set, every request goes to the replacement.
public class UIAtlas : MonoBehaviour
{
    [SerializeField] Material material;
    [SerializeField] List<UISpriteData> mSprites = new List<UISpriteData>();
    [SerializeField] float mPixelSize = 1f;
    [HideInInspector][SerializeField] UIAtlas mReplacement;

    public UIAtlas replacement
    {
        get { return mReplacement; }
        set { mReplacement = value != this ? value : null; }
    }

    public Material spriteMaterial
    {
        get { return mReplacement != null ? mReplacement.spriteMaterial : material; }
        set { if (mReplacement != null) mReplacement.spriteMaterial = value; else material = value; }
    }

    public Texture texture
    {
        get
        {
            if (mReplacement != null) return mReplacement.texture;
            return material != null ? material.mainTexture : null;
        }
    }

    public float pixelSize
    {
        get { return mReplacement != null ? mReplacement.pixelSize : mPixelSize; }
        set { if (mReplacement != null) mReplacement.pixelSize = value; else mPixelSize = value; }
    }

    public List<UISpriteData> spriteList
    {
        get { return mReplacement != null ? mReplacement.spriteList : mSprites; }
    }

    public UISpriteData GetSprite(string name)
    {
        if (mReplacement != null) return mReplacement.GetSprite(name);
        if (string.IsNullOrEmpty(name)) return null;
        foreach (UISpriteData sd in mSprites)
        {
            if (sd != null && sd.name == name) return sd;
        }
        return null;
    }

    public BetterList<string> GetListOfSprites()
    {
        if (mReplacement != null) return mReplacement.GetListOfSprites();
        BetterList<string> list = new BetterList<string>();
        foreach (UISpriteData sd in mSprites)
        {
            if (sd != null && !string.IsNullOrEmpty(sd.name)) list.Add(sd.name);
        }
        return list;
    }
}

[Serializable]
public class BMSymbol
{
    public string sequence;
    public string spriteName;
}

// A bitmap font; only its emoticon symbols and replacement are used here.
public class UIFont : MonoBehaviour
{
    [SerializeField] List<BMSymbol> mSymbols = new List<BMSymbol>();
    [HideInInspector][SerializeField] UIFont mReplacement;

    public UIFont replacement
    {
        get { return mReplacement; }
        set { mReplacement = value != this ? value : null; }
    }

    public List<BMSymbol> symbols
    {
        get { return mReplacement != null ? mReplacement.symbols : mSymbols; }
    }
}
