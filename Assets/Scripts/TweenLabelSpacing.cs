/*
 * Moves a label's character and line spacing by lerping between two vectors and rounding each to
 * an integer. OnUpdate relies on the label that Begin sets. Going from (0,0) to (10,5), factor
 * 0.25 gives 2.5 and 1.25, which round to 2 and 1.
 */
using UnityEngine;

/// <summary>
/// Tweens a label's character (x) and line (y) spacing.
/// </summary>
public class TweenLabelSpacing : UITweener
{
	public Vector2 from;
	public Vector2 to;

	private UILabel label;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		Vector2 spacing = Vector2.Lerp(from, to, factor);
		label.spacingX = Mathf.RoundToInt(spacing.x);
		label.spacingY = Mathf.RoundToInt(spacing.y);
	}

	public static TweenLabelSpacing Begin(UILabel label, float duration, Vector2 spacing)
	{
		TweenLabelSpacing comp = UITweener.Begin<TweenLabelSpacing>(label.gameObject, duration);
		comp.label = label;
		comp.from = new Vector2(label.spacingX, label.spacingY);
		comp.to = spacing;
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}
