/*
 * Fades a label's outline or shadow colour between two colours as the tween factor moves from 0 to
 * 1. Begin starts from the label's current effect colour; a zero or negative duration applies the
 * end colour at once and disables the tween.
 */
using UnityEngine;

/// <summary>
/// Tweens a label's effect (outline/shadow) colour.
/// </summary>
public class TweenLabelEffectColor : UITweener
{
	public Color from = Color.black;
	public Color to = Color.black;

	private UILabel label;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		if (label == null)
		{
			label = GetComponent<UILabel>();
		}
		label.effectColor = Color.Lerp(from, to, factor);
	}

	public static TweenLabelEffectColor Begin(GameObject go, float duration, Color color)
	{
		TweenLabelEffectColor comp = UITweener.Begin<TweenLabelEffectColor>(go, duration);
		comp.label = go.GetComponent<UILabel>();
		comp.from = comp.label.effectColor;
		comp.to = color;
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}
