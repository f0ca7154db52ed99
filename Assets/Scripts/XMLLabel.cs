/*
 * Draws label text with a Unity TextMesh in place of an NGUI UILabel. On Awake it makes sure a
 * TextMesh exists, picks up a shared atlas, and copies any UILabel's settings and text before
 * removing that UILabel. Setting text runs UpdateText, which converts NGUI-style markup in
 * ConvertToRich: atlas symbols become quad tags, and known [RRGGBB] tags become color tags with
 * the label's alpha baked in. The result is written to the mesh, then UpdateOverflow measures the
 * rendered bounds, adjusts fontRatio and reapplies mesh settings through UpdateTextMeshData.
 * Shadow and Outline effects use a second child TextMesh that gets the text with its color tags
 * stripped.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

[ExecuteInEditMode]
public class XmlLabel : MonoBehaviour
{
    public string mText = string.Empty;

    /// <summary>
    /// Rich text for the main mesh. convertedStrip is the same text with color tags removed, and
    /// the shadow mesh uses it so its effect color shows.
    /// </summary>
    internal string converted;

    private string convertedStrip;

    /// <summary>
    /// The text setter sets this flag and Update clears it on every edit-mode frame. While it is
    /// false, the color, pivot and text setters apply a value even when it is unchanged.
    /// </summary>
    public bool ProcessedText;

    public XmlAtlas atlas;

    public TextMesh textMesh;

    public TextMesh textMeshShadow;

    [SerializeField]
    private Color mColor = Color.white;

    /// <summary>
    /// Multiplies TextMesh.characterSize. UpdateOverflow keeps it at or below 1 when content must
    /// shrink.
    /// </summary>
    public float fontRatio = 1f;

    /// <summary>
    /// Extra multiplier on the size of inline icon quads, relative to the font size.
    /// </summary>
    public float iconResizeKoef = 1f;

    [SerializeField]
    public UILabel.Effect mEffectStyle;

    [SerializeField]
    public Color mEffectColor = Color.black;

    [SerializeField]
    public Vector2 mEffectDistance = Vector2.one;

    [SerializeField]
    public UILabel.Overflow mOverflow;

    [SerializeField]
    public bool mEncoding = true;

    [SerializeField]
    public NGUIText.SymbolStyle mSymbols = NGUIText.SymbolStyle.Uncolored;

    [SerializeField]
    public int mDepth;

    /// <summary>
    /// Only these exact tags are converted; other hex colors stay as literal text. Every
    /// replacement ends in an ff alpha, which ApplyHexAlpha rewrites when the label is translucent.
    /// </summary>
    private Dictionary<string, string> replacements = new Dictionary<string, string>
    {
        {
            "[FF8800]",
            "<color=#ff8800ff>"
        },
        {
            "[AAAAAA]",
            "<color=#aaaaaaff>"
        },
        {
            "[008000]",
            "<color=#008000ff>"
        },
        {
            "[888888]",
            "<color=#888888ff>"
        },
        {
            "[4CF8FF]",
            "<color=#4cf8ffff>"
        },
        {
            "[FFFFFF]",
            "<color=#ffffffff>"
        },
        {
            "[FF0000]",
            "<color=#ff0000ff>"
        },
        {
            "[00FF00]",
            "<color=#00ff00ff>"
        },
        {
            "[FFFF00]",
            "<color=#ffff00ff>"
        },
        {
            "[ffffff]",
            "<color=#ffffffff>"
        },
        {
            "[ff0000]",
            "<color=#ff0000ff>"
        },
        {
            "[00ff00]",
            "<color=#00ff00ff>"
        },
        {
            "[ffff00]",
            "<color=#ffff00ff>"
        },
        {
            "[-]",
            "</color>"
        }
    };

    [SerializeField]
    public UIWidget.Pivot mPivot = UIWidget.Pivot.Center;

    public int maxWidth;

    public int maxHeight;

    public int fontSize = 48;

    public float lineSpacing = 1f;

    public float currentWidth;

    public float currentHeight;

    /// <summary>
    /// Maps the text plus its truncated alpha to the converted and stripped strings.
    /// </summary>
    private Dictionary<string, KeyValuePair<string, string>> TextCache = new Dictionary<string, KeyValuePair<string, string>>();

    public Color color
    {
        get
        {
            return this.mColor;
        }
        set
        {
            // An unchanged color still applies while ProcessedText is false, so edit-mode
            // refreshes reach the mesh.
            if (this.mColor != value || !this.ProcessedText)
            {
                this.mColor = value;
                this.UpdateTextMeshData();
            }
        }
    }

    public int depth
    {
        get
        {
            return this.mDepth;
        }
        set
        {
            if (this.mDepth != value)
            {
                this.mDepth = value;
                Debug.Log("Setting depth->Z: " + this.mDepth);
                // Depth becomes local z while x and y are kept, so depth 3 sets z to -3.
                base.transform.localPosition = new Vector3(base.transform.localPosition.x, base.transform.localPosition.y, -(float)this.mDepth);
            }
        }
    }

    public bool supportEncoding
    {
        get
        {
            return this.mEncoding;
        }
        set
        {
            if (this.mEncoding != value)
            {
                this.mEncoding = value;
                this.UpdateTextMeshData();
            }
        }
    }

    public NGUIText.SymbolStyle symbolStyle
    {
        get
        {
            return this.mSymbols;
        }
        set
        {
            if (this.mSymbols != value)
            {
                this.mSymbols = value;
                this.UpdateTextMeshData();
            }
        }
    }

    public UILabel.Overflow overflowMethod
    {
        get
        {
            return this.mOverflow;
        }
        set
        {
            if (this.mOverflow != value)
            {
                this.mOverflow = value;
                this.UpdateTextMeshData();
            }
        }
    }

    public UILabel.Effect effectStyle
    {
        get
        {
            return this.mEffectStyle;
        }
        set
        {
            if (this.mEffectStyle != value)
            {
                this.mEffectStyle = value;
                this.UpdateTextMeshData();
            }
        }
    }

    public Color effectColor
    {
        get
        {
            return this.mEffectColor;
        }
        set
        {
            if (!this.mEffectColor.Equals(value))
            {
                this.mEffectColor = value;
                // With no effect there is no shadow mesh for the color to reach, so no refresh is
                // needed.
                if (this.mEffectStyle != UILabel.Effect.None)
                {
                    this.UpdateTextMeshData();
                }
            }
        }
    }

    public Vector2 effectDistance
    {
        get
        {
            return this.mEffectDistance;
        }
        set
        {
            if (this.mEffectDistance != value)
            {
                this.mEffectDistance = value;
                this.UpdateTextMeshData();
            }
        }
    }

    public string text
    {
        get
        {
            if (this.mText == null)
            {
                return string.Empty;
            }
            // Turns the two-character sequence backslash-n, as typed in the Inspector, into a real
            // line break. A null text reads as empty.
            return this.mText.Replace("\\n", Environment.NewLine);
        }
        set
        {
            if (this.mText != value || !this.ProcessedText)
            {
                this.mText = value;
                this.UpdateText();
                this.ProcessedText = true;
            }
        }
    }

    public UIWidget.Pivot pivot
    {
        get
        {
            return this.mPivot;
        }
        set
        {
            if (this.mPivot != value || !this.ProcessedText)
            {
                this.mPivot = value;
                this.UpdatePivot();
            }
        }
    }

    public int maxLineCount
    {
        get
        {
            Debug.Log("Getting maxLineCount:");
            return 100;
        }
        set
        {
        }
    }

    public float alpha
    {
        get
        {
            return this.color.a;
        }
        set
        {
            // The color setter refreshes the mesh color, but rich-text color tags carry their own
            // baked alpha. With encoding on, the text is therefore converted again to pick up the
            // new alpha.
            Color newColor = this.color;
            newColor.a = value;
            this.color = newColor;
            if (this.supportEncoding)
            {
                this.SetMeshText();
            }
        }
    }

    public int width
    {
        get
        {
            return (int)this.currentWidth;
        }
        set
        {
            Debug.Log("Setting width:" + value);
        }
    }

    public int height
    {
        get
        {
            return (int)this.currentHeight;
        }
        set
        {
            Debug.Log("Setting height:" + value);
        }
    }

    private void Update()
    {
        // The flag is cleared right after, so SetData runs on every edit-mode frame unless
        // something sets ProcessedText in between. Inspector edits to the serialized fields
        // therefore show without entering play mode.
        if (Application.isEditor && !Application.isPlaying)
        {
            if (!this.ProcessedText)
            {
                this.SetData();
            }
            this.ProcessedText = false;
        }
    }

    private void SetData()
    {
        // Pivot and color come first, while ProcessedText is still false, so they apply even when
        // unchanged. The text setter then sets the flag, and the remaining setters act only on
        // real changes.
        this.pivot = this.mPivot;
        this.color = this.mColor;
        this.text = this.mText;
        this.effectStyle = this.mEffectStyle;
        this.effectColor = this.mEffectColor;
        this.effectDistance = this.mEffectDistance;
        this.overflowMethod = this.mOverflow;
        this.supportEncoding = this.mEncoding;
        this.symbolStyle = this.mSymbols;
        this.depth = this.mDepth;
        this.UpdateText();
    }

    private void OnEnable()
    {
        // Relies on Awake having run CheckComponents, which assigns textMesh. The shadow mesh is
        // optional.
        this.textMesh.renderer.enabled = true;
        if (this.textMeshShadow != null)
        {
            this.textMeshShadow.renderer.enabled = true;
        }
        this.UpdateText();
    }

    private void Awake()
    {
        this.CheckComponents();
    }

    private void CheckComponents()
    {
        // If textMesh points to a TextMesh on some other object while this object has none, that
        // object and the shadow are destroyed. A TextMesh on this object is then found or added.
        if (this.textMesh != null && base.transform.GetComponent<TextMesh>() == null)
        {
            NGUITools.DestroyImmediate(this.textMesh.gameObject);
            if (this.textMeshShadow != null)
            {
                NGUITools.DestroyImmediate(this.textMeshShadow.gameObject);
            }
            this.textMesh = null;
            this.textMeshShadow = null;
        }
        if (this.textMesh == null)
        {
            this.textMesh = base.transform.GetComponent<TextMesh>();
        }
        if (this.textMesh == null)
        {
            this.textMesh = base.gameObject.AddComponent<TextMesh>();
        }
        // The atlas is resolved before the label conversion. If it were still missing when the
        // setters ran UpdateTextMeshData, supportEncoding would be switched off.
        this.CheckAtlas();
        this.ConvertLabelToXml();
    }

    private void ConvertLabelToXml()
    {
        UILabel uiLabel = base.GetComponent<UILabel>();
        // Copies the NGUI label's settings once and then removes it, so later calls find no
        // UILabel and do nothing.
        if (uiLabel != null)
        {
            this.effectStyle = uiLabel.effectStyle;
            this.effectColor = uiLabel.effectColor;
            this.effectDistance = uiLabel.effectDistance;
            this.overflowMethod = uiLabel.overflowMethod;
            this.maxWidth = uiLabel.width;
            this.maxHeight = uiLabel.height;
            this.depth = uiLabel.depth;
            this.supportEncoding = uiLabel.supportEncoding;
            this.symbolStyle = uiLabel.symbolStyle;
            this.pivot = uiLabel.pivot;
            this.color = uiLabel.color;
            this.fontSize = uiLabel.fontSize;
            if (uiLabel.fontSize > 0)
            {
                this.fontSize = uiLabel.fontSize;
            }
            else
            {
                this.fontSize = uiLabel.fontSize;
            }
            // The text is read before DestroyImmediate, and it is used only when this label has no
            // text of its own.
            string labelText = uiLabel.text;
            NGUITools.DestroyImmediate(uiLabel);
            if (this.text == string.Empty)
            {
                this.text = labelText;
            }
        }
    }

    private void UpdateTextMeshData()
    {
        if (this.textMesh == null)
        {
            Debug.LogWarning("textMesh is null!");
            return;
        }
        if (this.atlas != null)
        {
            this.textMesh.font = this.atlas.DefaultFont;
        }
        else
        {
            // Without an atlas there is no icon material, so rich text and the second material
            // slot are turned off; a text mesh with no font of its own has nothing to draw.
            this.supportEncoding = false;
            if (this.textMesh.font == null)
            {
                Debug.LogWarning("textMesh has no font!");
                return;
            }
        }
        this.textMesh.color = this.color;
        this.textMesh.fontSize = this.fontSize;
        this.textMesh.lineSpacing = this.lineSpacing;
        // Character size scales linearly with fontRatio, so a ratio of 0.5 gives 3.86.
        float baseCharacterSize = 7.72f;
        this.textMesh.characterSize = baseCharacterSize * this.fontRatio;
        this.UpdatePivot();
        this.textMesh.font.material.shader = Shader.Find("Unlit/Text");
        Material[] materials;
        // Slot 0 draws glyphs and slot 1 draws the atlas. Quad tags from XmlAtlas name material 1,
        // so icons need the second slot and are unavailable when encoding is off.
        if (this.supportEncoding)
        {
            materials = new Material[]
            {
                this.textMesh.font.material,
                this.atlas.GetMaterial()
            };
        }
        else
        {
            materials = new Material[]
            {
                this.textMesh.font.material
            };
        }
        this.textMesh.renderer.enabled = true;
        this.textMesh.renderer.materials = materials;
        this.textMesh.renderer.castShadows = false;
        this.textMesh.renderer.receiveShadows = false;
        this.textMesh.richText = this.supportEncoding;
        if (this.effectStyle == UILabel.Effect.Shadow || this.effectStyle == UILabel.Effect.Outline)
        {
            if (this.textMeshShadow == null)
            {
                // The shadow is a child of the main mesh with unit scale, so it follows the
                // label's transform. offsetZ separates it in depth from the main text.
                GameObject shadowObject = new GameObject();
                shadowObject.layer = base.gameObject.layer;
                this.textMeshShadow = shadowObject.AddComponent<TextMesh>();
                this.textMeshShadow.name = base.name + "TextMeshShadow";
                this.textMeshShadow.transform.parent = this.textMesh.transform;
                this.textMeshShadow.transform.localScale = Vector3.one;
                this.textMeshShadow.transform.localPosition = Vector3.zero;
                this.textMeshShadow.offsetZ = 0.5f;
                this.textMeshShadow.renderer.enabled = true;
            }
            // Effect alpha is scaled by text alpha, so a 0.8 effect on 0.5 text gives 0.4.
            Color color = this.effectColor;
            color.a *= this.textMesh.color.a;
            this.textMeshShadow.lineSpacing = this.textMesh.lineSpacing;
            this.textMeshShadow.color = color;
            this.textMeshShadow.fontSize = this.textMesh.fontSize;
            this.textMeshShadow.anchor = this.textMesh.anchor;
            this.textMeshShadow.alignment = this.textMesh.alignment;
            this.textMeshShadow.characterSize = this.textMesh.characterSize;
            this.textMeshShadow.font = this.textMesh.font;
            this.textMeshShadow.richText = this.textMesh.richText;
            // In Outline mode the shadow mesh is the same single offset copy, drawn bold.
            if (this.effectStyle == UILabel.Effect.Outline)
            {
                this.textMeshShadow.fontStyle = FontStyle.Bold;
            }
            else
            {
                this.textMeshShadow.fontStyle = this.textMesh.fontStyle;
            }
            this.textMeshShadow.renderer.sharedMaterials = this.textMesh.renderer.sharedMaterials;
            this.textMeshShadow.renderer.castShadows = false;
            this.textMeshShadow.renderer.receiveShadows = false;
            // An effectDistance of (2, 1) places the shadow at local (2, -1), to the right and
            // below, because the y offset is negated.
            this.textMeshShadow.transform.localPosition = new Vector2(this.effectDistance.x, -this.effectDistance.y);
        }
        else if (this.textMeshShadow != null)
        {
            // Switching the effect to None removes the shadow object entirely.
            NGUITools.DestroyImmediate(this.textMeshShadow.gameObject);
            this.textMeshShadow = null;
        }
    }

    public float GetCurrentWidth()
    {
        // Measures again first, so the returned width reflects the current text.
        this.UpdateOverflow();
        return this.currentWidth;
    }

    private void UpdateOverflow()
    {
        // Renderer bounds are in world space, and dividing by lossyScale converts them to the
        // mesh's local units. Empty text gives zero bounds and leaves the stored size and
        // fontRatio unchanged.
        Bounds bounds = this.textMesh.renderer.bounds;
        float boundsWidth = bounds.max.x - bounds.min.x;
        float boundsHeight = bounds.max.y - bounds.min.y;
        if (boundsWidth > 0f && boundsHeight > 0f)
        {
            float inverseScaleX = 1f / this.textMesh.transform.lossyScale.x;
            float inverseScaleY = 1f / this.textMesh.transform.lossyScale.y;
            this.currentWidth = boundsWidth * inverseScaleX;
            this.currentHeight = boundsHeight * inverseScaleY;
            // ShrinkContent fits both maxWidth and maxHeight, while ResizeHeight fits only
            // maxWidth. The ratio multiplies the current fontRatio and is capped at 1. A measured
            // width of 400 against a maxWidth of 200 at ratio 1 gives 0.5; once the text measures
            // 200 at that size, the ratio stays 0.5. Text that later gets shorter can grow back up
            // to 1.
            if (this.overflowMethod == UILabel.Overflow.ShrinkContent || this.overflowMethod == UILabel.Overflow.ResizeHeight)
            {
                float shrinkRatio = (float)this.maxWidth / this.currentWidth;
                if (this.overflowMethod != UILabel.Overflow.ResizeHeight)
                {
                    shrinkRatio = Mathf.Min(shrinkRatio, (float)this.maxHeight / this.currentHeight);
                }
                this.fontRatio = Math.Min(1f, this.fontRatio * shrinkRatio);
            }
            else
            {
                // Other overflow modes always draw at full size.
                this.fontRatio = 1f;
            }
            // Applies the new fontRatio to characterSize. The stored width and height still
            // describe the size measured before this call.
            this.UpdateTextMeshData();
        }
    }

    private void UpdatePivot()
    {
        if (this.textMesh != null)
        {
            // Horizontal alignment depends only on the pivot's column.
            switch (this.pivot)
            {
            case UIWidget.Pivot.TopLeft:
            case UIWidget.Pivot.Left:
            case UIWidget.Pivot.BottomLeft:
                this.textMesh.alignment = TextAlignment.Left;
                break;
            case UIWidget.Pivot.Top:
            case UIWidget.Pivot.Center:
            case UIWidget.Pivot.Bottom:
                this.textMesh.alignment = TextAlignment.Center;
                break;
            case UIWidget.Pivot.TopRight:
            case UIWidget.Pivot.Right:
            case UIWidget.Pivot.BottomRight:
                this.textMesh.alignment = TextAlignment.Right;
                break;
            }
            // The anchor uses the full pivot, so the mesh origin sits at that point of the text
            // block.
            switch (this.pivot)
            {
            case UIWidget.Pivot.TopLeft:
                this.textMesh.anchor = TextAnchor.UpperLeft;
                break;
            case UIWidget.Pivot.Top:
                this.textMesh.anchor = TextAnchor.UpperCenter;
                break;
            case UIWidget.Pivot.TopRight:
                this.textMesh.anchor = TextAnchor.UpperRight;
                break;
            case UIWidget.Pivot.Left:
                this.textMesh.anchor = TextAnchor.MiddleLeft;
                break;
            case UIWidget.Pivot.Center:
                this.textMesh.anchor = TextAnchor.MiddleCenter;
                break;
            case UIWidget.Pivot.Right:
                this.textMesh.anchor = TextAnchor.MiddleRight;
                break;
            case UIWidget.Pivot.BottomLeft:
                this.textMesh.anchor = TextAnchor.LowerLeft;
                break;
            case UIWidget.Pivot.Bottom:
                this.textMesh.anchor = TextAnchor.LowerCenter;
                break;
            case UIWidget.Pivot.BottomRight:
                this.textMesh.anchor = TextAnchor.LowerRight;
                break;
            }
            // The shadow mirrors anchor and alignment so it stays lined up with the main text.
            if (this.textMeshShadow != null)
            {
                this.textMeshShadow.anchor = this.textMesh.anchor;
                this.textMeshShadow.alignment = this.textMesh.alignment;
            }
        }
        else
        {
            Debug.LogWarning("cannot set pivot - meshtext is null");
        }
    }

    private void UpdateText()
    {
        // Components are checked again on every text update, which also retries the atlas lookup
        // and the UILabel conversion.
        this.CheckComponents();
        this.SetMeshText();
    }

    private void ConvertToRich()
    {
        if (this.atlas == null)
        {
            Debug.LogWarning(string.Concat(new string[]
            {
                "Atlas not found for label:",
                base.name,
                " text: ",
                this.text
            }));
            this.supportEncoding = false;
        }
        if (!this.supportEncoding)
        {
            this.converted = this.text;
            this.convertedStrip = this.text;
            return;
        }
        // Alpha is truncated into 0..255, so 0.5 gives 127. The value is part of the cache key, so
        // each alpha gets its own converted text.
        int alpha255 = (int)(this.alpha * 255f);
        string key = this.text + "_" + alpha255;
        KeyValuePair<string, string> cached;
        if (this.TextCache.TryGetValue(key, out cached))
        {
            this.converted = cached.Key;
            this.convertedStrip = cached.Value;
            return;
        }
        // Icon size follows the mesh font size, the icon multiplier and the current shrink ratio,
        // so 48 x 1 x 0.5 gives 24.
        float iconSize = this.textMesh.fontSize * this.iconResizeKoef * this.fontRatio;
        if (this.symbolStyle != NGUIText.SymbolStyle.None)
        {
            StringBuilder stringBuilder = new StringBuilder(this.text.Length * 2);
            int searchStart = 0;
            for (;;)
            {
                // Scans for bracketed tokens and looks each whole token up as a font symbol,
                // brackets included. Text before a token is copied as is. An unmatched '[' copies
                // the rest verbatim and ends the scan.
                int openIndex = this.text.IndexOf('[', searchStart);
                if (openIndex == -1)
                {
                    stringBuilder.Append(this.text.Substring(searchStart));
                    break;
                }
                stringBuilder.Append(this.text.Substring(searchStart, openIndex - searchStart));
                int closeIndex = this.text.IndexOf(']', openIndex + 1);
                if (closeIndex == -1)
                {
                    stringBuilder.Append(this.text.Substring(openIndex));
                    break;
                }
                string token = this.text.Substring(openIndex, closeIndex - openIndex + 1);
                BMSymbol symbol = this.atlas.GetSymbol(token);
                // Symbols become quad markup. Other tokens, such as color tags, are kept so the
                // replacement pass below can convert them. For "Buy [coin]" with a [coin] symbol,
                // the result is "Buy " followed by the quad tag.
                if (symbol != null)
                {
                    stringBuilder.Append(this.atlas.GetSpriteDimensionsForQuad(symbol.spriteName, iconSize, this.symbolStyle));
                }
                else
                {
                    stringBuilder.Append(token);
                }
                searchStart = closeIndex + 1;
            }
            this.converted = stringBuilder.ToString();
        }
        else
        {
            this.converted = this.text;
        }
        // The stripped copy starts from the text after symbol expansion, so the shadow shows the
        // same icons but none of the color tags.
        this.convertedStrip = this.converted;
        foreach (KeyValuePair<string, string> replacement in this.replacements)
        {
            this.converted = this.converted.Replace(replacement.Key, this.ApplyHexAlpha(replacement.Value, alpha255));
            this.convertedStrip = this.convertedStrip.Replace(replacement.Key, string.Empty);
        }
        // The whole cache is dropped rather than trimmed, so it holds at most 21 entries.
        if (this.TextCache.Count > 20)
        {
            this.TextCache.Clear();
        }
        this.converted += "<material=2></material>";
        this.convertedStrip += "<material=2></material>";
        this.TextCache.Add(key, new KeyValuePair<string, string>(this.converted, this.convertedStrip));
    }

    private string ApplyHexAlpha(string value, int alpha255)
    {
        // At full alpha the tag is left as is. Otherwise the trailing ff alpha becomes two
        // lowercase hex digits, so 127 turns <color=#ff8800ff> into <color=#ff88007f>. The closing
        // </color> contains no "ff>" and is left unchanged.
        if (alpha255 < 255)
        {
            string newValue = alpha255.ToString("x2");
            value = value.ToLower().Replace("ff>", newValue + ">");
        }
        return value;
    }

    private void SetMeshText()
    {
        this.ConvertToRich();
        this.textMesh.text = this.converted;
        if (this.textMeshShadow != null)
        {
            // The shadow gets the stripped text so color tags do not override its effect color.
            this.textMeshShadow.text = this.convertedStrip;
        }
        // Measuring happens after the text is set, so the bounds reflect the new content.
        this.UpdateOverflow();
    }

    public void CheckAtlas()
    {
        // An atlas that is already assigned is kept. Otherwise the shared lastAtlas is used, which
        // may search the scene.
        if (this.atlas == null)
        {
            if (XmlAtlas.lastAtlas != null)
            {
                this.SetAtlas(XmlAtlas.lastAtlas);
            }
            else
            {
                UnityEngine.Debug.LogWarning("No atlas found for sprite");
            }
        }
    }

    public void SetAtlas(XmlAtlas pickedAtlas)
    {
        this.atlas = pickedAtlas;
        // Also makes this atlas the shared default for later labels and sprites that have none.
        XmlAtlas.lastAtlas = this.atlas;
    }
}
