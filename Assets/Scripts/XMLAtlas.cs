/*
 * Serves sprite rectangles, icon symbols and a material to labels and sprites, all taken from the
 * first UIAtlas and the first UIFont in its inspector lists. A static lastAtlas gives components
 * with no atlas assigned a shared default, and searches the scene when none is set. Sprite names
 * are cropped to their last path segment before lookup. GetSpriteDimensionsForQuad turns a
 * sprite's pixel rectangle into quad markup in texture coordinates, which XmlLabel embeds in its
 * text.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class XmlAtlas : MonoBehaviour
{
    /// <summary>
    /// Every XmlAtlas sets this in Awake and XmlLabel.SetAtlas sets it too, so the most recent
    /// assignment wins.
    /// </summary>
    private static XmlAtlas _lastAtlas;

    public Font DefaultFont;

    public List<UIAtlas> atlasListForBorders;

    public List<UIFont> fontListForIcons;

    private Dictionary<string, BMSymbol> symbolMap;

    private Dictionary<string, UISpriteData> sprites = new Dictionary<string, UISpriteData>();

    public static XmlAtlas lastAtlas
    {
        get
        {
            if (XmlAtlas._lastAtlas == null)
            {
                XmlAtlas._lastAtlas = (UnityEngine.Object.FindObjectOfType(typeof(XmlAtlas)) as XmlAtlas);
            }
            if (XmlAtlas._lastAtlas == null)
            {
                // Falls back to atlases referenced by XmlSprite components, then by XmlLabel
                // components. The last one found wins, and null is returned if none of them has an
                // atlas.
                UnityEngine.Object[] xmlSprites = UnityEngine.Object.FindObjectsOfType(typeof(XmlSprite));
                for (int i = 0; i < xmlSprites.Length; i++)
                {
                    XmlSprite xmlSprite = (XmlSprite)xmlSprites[i];
                    if (xmlSprite.atlas != null)
                    {
                        XmlAtlas._lastAtlas = xmlSprite.atlas;
                    }
                }
            }
            if (XmlAtlas._lastAtlas == null)
            {
                UnityEngine.Object[] xmlLabels = UnityEngine.Object.FindObjectsOfType(typeof(XmlLabel));
                for (int i = 0; i < xmlLabels.Length; i++)
                {
                    XmlLabel xmlLabel = (XmlLabel)xmlLabels[i];
                    if (xmlLabel.atlas != null)
                    {
                        XmlAtlas._lastAtlas = xmlLabel.atlas;
                    }
                }
            }
            return XmlAtlas._lastAtlas;
        }
        set
        {
            XmlAtlas._lastAtlas = value;
        }
    }

    public float pixelSize
    {
        get
        {
            return this.getNguiAtlas().pixelSize;
        }
    }

    private void Awake()
    {
        XmlAtlas.lastAtlas = this;
    }

    /// <summary>
    /// Trims the text, turns spaces into '-' and '/' into '_', and removes newlines and brackets.
    /// For example "  Gold Coin/[big] " becomes "Gold-Coin_big".
    /// </summary>
    public static string TextToSprite(string spriteName)
    {
        spriteName = spriteName.Trim();
        spriteName = spriteName.Replace(' ', '-');
        spriteName = spriteName.Replace('/', '_');
        spriteName = spriteName.Replace("\n", string.Empty);
        spriteName = spriteName.Replace("[", string.Empty);
        return spriteName.Replace("]", string.Empty);
    }

    /// <summary>
    /// Keeps the text after the last '/': "ui/icons/coin" gives "coin", a name without '/' comes
    /// back unchanged, and "icons/" gives an empty string. Split always returns at least one
    /// element, so the index is valid.
    /// </summary>
    public static string Crop(string spriteName)
    {
        string[] parts = spriteName.Split(new char[]
        {
            '/'
        });
        if (parts.Length > 0)
        {
            spriteName = parts[parts.Length - 1];
        }
        return spriteName;
    }

    public bool SpriteExists(string spriteName)
    {
        return !string.IsNullOrEmpty(spriteName) && this.GetSprite(spriteName) != null;
    }

    /// <summary>
    /// Packs x, y, width and height in atlas pixels into a Vector4. A missing sprite makes the
    /// field access throw.
    /// </summary>
    public Vector4 GetSpriteDimensions(string spriteName)
    {
        UISpriteData sprite = this.GetSprite(spriteName);
        return new Vector4((float)sprite.x, (float)sprite.y, (float)sprite.width, (float)sprite.height);
    }

    public string[] GetSpriteList()
    {
        string[] spriteNames = new string[this.getNguiAtlas().GetListOfSprites().size];
        int index = 0;
        foreach (string spriteName in this.getNguiAtlas().GetListOfSprites())
        {
            spriteNames[index] = spriteName;
            index++;
        }
        return spriteNames;
    }

    /// <summary>
    /// Only the first list entry is used, and an empty list throws.
    /// </summary>
    public UIAtlas getNguiAtlas()
    {
        return this.atlasListForBorders[0];
    }

    public UIFont getNguiFont()
    {
        return this.fontListForIcons[0];
    }

    /// <summary>
    /// Returns a copy made with CopyFrom, so callers may change it without altering the atlas data.
    /// Returns null when no sprite has the cropped name.
    /// </summary>
    public UISpriteData GetSprite(string spriteName)
    {
        spriteName = XmlAtlas.Crop(spriteName);
        this.sprites.Clear();
        if (!this.sprites.ContainsKey(spriteName))
        {
            UISpriteData sprite = this.getNguiAtlas().GetSprite(spriteName);
            if (sprite != null)
            {
                UISpriteData spriteCopy = new UISpriteData();
                spriteCopy.CopyFrom(sprite);
                this.sprites.Add(spriteName, spriteCopy);
            }
            else
            {
                this.sprites.Add(spriteName, null);
            }
        }
        return this.sprites[spriteName];
    }

    public string GetSpriteDimensionsForQuad(string value, float size, NGUIText.SymbolStyle symbolStyle)
    {
        UISpriteData sprite = this.GetSprite(value);
        Rect pixelRect = new Rect();
        pixelRect.Set((float)sprite.x, (float)sprite.y, (float)sprite.width, (float)sprite.height);
        // Divides the pixel rectangle by the atlas texture size. A sprite at x = 64 with width 32
        // on a 256-pixel-wide texture gives x = 0.25 and width = 0.125.
        Rect uvRect = NGUIMath.ConvertToTexCoords(pixelRect, this.GetWidth(), this.GetHeight());
        // material=1 selects the second renderer material, which XmlLabel fills with this atlas's
        // material. Uncolored wraps the quad in [FFFFFF]...[-], which XmlLabel turns into a white
        // color tag around it.
        if (symbolStyle == NGUIText.SymbolStyle.Uncolored)
        {
            return string.Concat(new object[]
            {
                "[FFFFFF]<quad material=1 size=\"",
                size,
                "\" x=\"",
                uvRect.x,
                "\" y=\"",
                uvRect.y,
                "\" width=\"",
                uvRect.width,
                "\" height=\"",
                uvRect.height,
                "\" />[-]"
            });
        }
        return string.Concat(new object[]
        {
            "<quad material=1 size=\"",
            size,
            "\" x=\"",
            uvRect.x,
            "\" y=\"",
            uvRect.y,
            "\" width=\"",
            uvRect.width,
            "\" height=\"",
            uvRect.height,
            "\" />"
        });
    }

    internal int GetHeight()
    {
        return this.getNguiAtlas().texture.height;
    }

    internal int GetWidth()
    {
        return this.getNguiAtlas().texture.width;
    }

    /// <summary>
    /// Builds the sequence-to-symbol map from the first font on first use and keeps it from then
    /// on. Two symbols with the same sequence make Add throw. Tags must match exactly, including
    /// the brackets XmlLabel passes, and unknown tags return null.
    /// </summary>
    public BMSymbol GetSymbol(string tag)
    {
        if (this.symbolMap == null)
        {
            Dictionary<string, BMSymbol> map = new Dictionary<string, BMSymbol>();
            foreach (BMSymbol bmsymbol in this.getNguiFont().symbols)
            {
                map.Add(bmsymbol.sequence, bmsymbol);
            }
            this.symbolMap = map;
        }
        BMSymbol symbol;
        if (this.symbolMap.TryGetValue(tag, out symbol))
        {
            return symbol;
        }
        return null;
    }

    public Material GetMaterial()
    {
        return this.getNguiAtlas().spriteMaterial;
    }

    public string CheckSprite(string spriteName)
    {
        return XmlAtlas.Crop(spriteName);
    }
}
