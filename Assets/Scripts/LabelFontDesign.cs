/*
 * Holds one visual style for an NGUI UILabel: font color, effect style, effect color and distance,
 * whether a gradient is used and its colors, and font style. Each constructor sets only some of
 * these, so any field it leaves out keeps its initializer. Apply then copies the fields onto a
 * label.
 */
using UnityEngine;

public class LabelFontDesign
{
    public LabelFontName LabelFontName;
    public UILabel.Effect EffectStyle;
    public bool ApplyGradient;
    public FontStyle FontStyle;
    public Color FontColor = Color.white;
    public Color EffectColor = Color.black;
    public Vector2 EffectDistance = Vector2.one;
    public Color GradientTop = Color.white;
    public Color GradientBottom = new Color(0.7f, 0.7f, 0.7f);

    /// <summary>
    /// gradientBottom comes before gradientTop in this parameter list, which is the reverse of the
    /// field order, so callers pass the bottom color first.
    /// </summary>
    public LabelFontDesign(LabelFontName labelFontName, Color fontColor, UILabel.Effect effectStyle, Color effectColor, Vector2 effectDistance, bool applyGradient, 
        Color gradientBottom, Color gradientTop, FontStyle fontStyle = FontStyle.Normal)
    {
        LabelFontName = labelFontName;
        FontColor = fontColor;
        EffectStyle = effectStyle;
        EffectColor = effectColor;
        EffectDistance = effectDistance;
        ApplyGradient = applyGradient;
        GradientTop = gradientTop;
        GradientBottom = gradientBottom;
        FontStyle = fontStyle;
    }

    public LabelFontDesign(LabelFontName labelFontName, Color fontColor, UILabel.Effect effectStyle, bool applyGradient)
    {
        LabelFontName = labelFontName;
        FontColor = fontColor;
        EffectStyle = effectStyle;
        ApplyGradient = applyGradient;
    }

    public LabelFontDesign(LabelFontName labelFontName, Color fontColor)
    {
        LabelFontName = labelFontName;
        FontColor = fontColor;
    }

    public LabelFontDesign(LabelFontName labelFontName, Color fontColor, bool applyGradient, Color gradientBottom, Color gradientTop)
    {
        LabelFontName = labelFontName;
        FontColor = fontColor;
        ApplyGradient = applyGradient;
        GradientTop = gradientTop;
        GradientBottom = gradientBottom;
    }

    /// <summary>
    /// Every listed property is overwritten, including fields this design's constructor left at
    /// their initializers, so the label's earlier effect or gradient settings do not survive Apply.
    /// </summary>
    public void Apply(UILabel label, bool x2)
    {
        label.color = FontColor;
        label.effectStyle = EffectStyle;
        label.effectColor = EffectColor;
        label.effectDistance = EffectDistance;
        label.applyGradient = ApplyGradient;
        label.gradientTop = GradientTop;
        label.gradientBottom = GradientBottom;
        label.fontStyle = FontStyle;
    }

}
