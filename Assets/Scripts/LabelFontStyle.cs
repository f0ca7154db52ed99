/*
 * Applies a named size and a named design to the UILabel on the same GameObject, both in play mode
 * and in the editor through ExecuteInEditMode. In Awake the component caches its label and turns
 * SizeName into a pixel size through fontSizes, doubled when x2 is set. It then looks up
 * DesignName in fontDesigns and hands the label to that LabelFontDesign. AutoDetectSizeName works
 * the other way: it reads the label's current fontSize and picks the SizeName whose table value
 * matches. Styling happens only in Awake, so later changes to SizeName or DesignName are not
 * applied by this code.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(UILabel))]
[ExecuteInEditMode]
public class LabelFontStyle : MonoBehaviour
{
    public LabelFontSizeName SizeName;
    public bool x2;
    public LabelFontDesignName DesignName;

    /// <summary>
    /// Pixel size for each size name before x2 doubling. The values are all distinct, so
    /// AutoDetectSizeName matches at most one name.
    /// </summary>
    public static Dictionary<LabelFontSizeName, int> fontSizes = new Dictionary<LabelFontSizeName, int>
    {
        {LabelFontSizeName.Medium, 40},
        {LabelFontSizeName.Xxxsmall, 20},
        {LabelFontSizeName.Xxsmall, 28},
        {LabelFontSizeName.Xsmall, 32},
        {LabelFontSizeName.Small, 36},
        {LabelFontSizeName.Large, 44},
        {LabelFontSizeName.Xlarge, 46},
        {LabelFontSizeName.Xxlarge, 48},
        {LabelFontSizeName.Xxxlarge, 64},
    };
    /// <summary>
    /// Rewrites nearby sizes to a table size before AutoDetectSizeName searches fontSizes; e.g. 30
    /// becomes 32 and so Xsmall, and 53 becomes 48 and so Xxlarge.
    /// </summary>
    private static Dictionary<int, int> fontSizesReplacer = new Dictionary<int, int>
    {
        { 19, 20 }, { 16, 20 }, { 22, 20 }, { 18, 20 },
        { 30, 32 }, { 31, 32 }, { 33, 32 },
        { 40, 40 }, { 44, 44 }, { 38, 42 },
        { 53, 48 }, { 46, 48 },
        { 29, 28 },
    };
    /// <summary>
    /// Shared design instances keyed by name. The long constructor takes its gradient arguments
    /// bottom first, then top, so SmallHeader fades from LightCyan at the bottom to white at the
    /// top.
    /// </summary>
    public static Dictionary<LabelFontDesignName, LabelFontDesign> fontDesigns = new Dictionary<LabelFontDesignName, LabelFontDesign>
    {
        { LabelFontDesignName.Normal , new LabelFontDesign(LabelFontName.StandartFont, Color.white)},
        { LabelFontDesignName.Gray , new LabelFontDesign(LabelFontName.StandartFont, ColorRGB.Get(201, 201, 201), true, ColorRGB.Get(171, 171, 171), Color.white)},
        { LabelFontDesignName.SmallHeader , new LabelFontDesign
            (LabelFontName.StandartBoldFont, Color.white, UILabel.Effect.Shadow, Color.black, Vector2.one, true, ColorRGB.LightCyan, Color.white)},
        { LabelFontDesignName.Header , new LabelFontDesign
        (LabelFontName.HeaderFont, Color.white, UILabel.Effect.Outline, ColorRGB.Get(0, 202, 255, 75), Vector2.one * 1.3f, true,
        ColorRGB.Get(105, 214, 255), Color.white)},
        { LabelFontDesignName.Golden , new LabelFontDesign
        (LabelFontName.None, ColorRGB.Golden, UILabel.Effect.Shadow, Color.black, Vector2.one, true, ColorRGB.Golden, Color.white) },
        { LabelFontDesignName.TopBlue , new LabelFontDesign
        (LabelFontName.None, ColorRGB.LightCyan, UILabel.Effect.Shadow, Color.black, Vector2.one, true, Color.white, Color.grey) },
        { LabelFontDesignName.TopMenu , new LabelFontDesign
        (LabelFontName.None, Color.white, UILabel.Effect.Shadow, ColorRGB.SemiWhite, Vector2.one, true, ColorRGB.BrownLight, ColorRGB.BrownDark) },
        { LabelFontDesignName.TableCell , new LabelFontDesign(LabelFontName.StandartFont, ColorRGB.Get(201, 201, 201), true, ColorRGB.Get(171, 171, 171), Color.white)},
    };

    private UILabel label;
	
	void GetLabel ()
	{
		if (label == null)
		{
			label = GetComponent<UILabel>();
		}
	}

    void Awake()
	{
        GetLabel();
        ApplyStyle();
	}

    /// <summary>
    /// Adds the component only if it is missing, then returns whatever LabelFontStyle GetComponent
    /// finds. On an active GameObject, AddComponent runs Awake at once, so the label is styled
    /// straight away with the new component's default field values.
    /// </summary>
    public static LabelFontStyle AddFontStyle(UILabel label)
    {
        if (label.GetComponent<LabelFontStyle>() == null)
        {
            label.gameObject.AddComponent<LabelFontStyle>();
        }

        return label.GetComponent<LabelFontStyle>();
    }

    private void ApplyStyle()
    {
        if (label != null)
        {
            if (fontSizes.ContainsKey(SizeName))
            {
                var size = fontSizes[SizeName];
                int finalSize = size;
                // With x2 set, the size is doubled; e.g. Large gives 44, which becomes 88.
                if (x2)
                {
                    finalSize = size * 2;
                }

                // A shrink-to-fit label that is shorter than the font would scale its text down,
                // so its height is raised to the font size and a warning is logged.
                if (label.overflowMethod == UILabel.Overflow.ShrinkContent && label.height < finalSize)
                {
                    Debug.LogWarning("Size " + finalSize + " iz bigger, than overflow " + label.height + " for " + label.name + ":" + label.text);
                    label.height = finalSize;
                }

                label.fontSize = finalSize;
            }

            if (fontDesigns.ContainsKey(DesignName))
            {
                fontDesigns[DesignName].Apply(label, x2);
            }
        }
    }

    public void AutoDetectSizeName()
    {
        GetLabel();
        if (label != null)
        {
            var labelSize = label.fontSize;
            bool found = false;
            if (fontSizesReplacer.ContainsKey(labelSize))
            {
                labelSize = fontSizesReplacer[labelSize];
            }
            foreach (var fontSizePair in fontSizes)
            {
                if (fontSizePair.Value == labelSize)
                {
                    SizeName = fontSizePair.Key;
                    found = true;
                    break;
                }
            }

            if (!found)
            {
                Debug.Log("Custom size found:" + labelSize + " on " + label.name + " text:" + label.text);
            }
        }
    }
}
