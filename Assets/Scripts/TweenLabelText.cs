/*
 * Tweens a UILabel's text as an integer counting from one value to another. Begin reads the
 * label's current text as the start value and records the end value and the UIAnchors under the
 * GameObject. OnUpdate writes each interpolated number, through the format string if one is set,
 * then re-runs those anchors.
 */
using UnityEngine;
using System.Text.RegularExpressions;
using System;

public class TweenLabelText : UITweener
{
	public int from;
	public int to;
	private UILabel mTrans;
	public string format = null;

	private UIAnchor[] anchors;

	public UILabel cachedTransform { get { if (mTrans == null) mTrans = transform.GetComponent<UILabel>(); return mTrans; } }

	/// <summary>
	/// Tween's current value.
	/// </summary>
	public string text
	{
		get
		{
			return cachedTransform.text;
		}
		set
		{
			if (format != null)
			{
				cachedTransform.text = string.Format(format, value);
			}
			else
			{
				cachedTransform.text = value;
			}
		}
	}

	/// <summary>
	/// Tween the value.
	/// </summary>

	protected override void OnUpdate(float factor, bool isFinished)
	{
		if (format != null)
		{
			// The cast truncates toward zero; e.g. going from 0 to 100, factor 0.255 shows 25.
			cachedTransform.text = string.Format(format, (int) (from * (1f - factor) + to * factor));
		}
		else
		{
			cachedTransform.text = ((int) (from * (1f - factor) + to * factor)).ToString();
		}
	    // Text width changes as digits change, so anchors are re-run. Only UIAnchors that are
	    // UIOptimizedAnchors are re-run; others are skipped.
	    if (anchors != null)
	    {
            foreach (UIAnchor found in anchors)
            {
                UIOptimizedAnchor anchor = found as UIOptimizedAnchor;
                if (anchor != null)
                    anchor.UpdateAnchor();
            }
	    }
	}

    void Awake() {
    }

	/// <summary>
	/// Start the tweening operation.
	/// </summary>

	static public TweenLabelText Begin(GameObject go, float duration, int finalValue)
	{
		TweenLabelText comp = UITweener.Begin<TweenLabelText>(go, duration);
		string text = comp.text;

		// Removes every bracketed span, shortest match first and across line breaks, so markup
		// like [b]150[/b] leaves 150. Text that still fails to parse starts the count at 0.
		text = Regex.Replace(text, @"\[(.|\n)*?\]", string.Empty).Trim();
		int number = 0;
	    Int32.TryParse(text, out number);
		comp.from = number;
	    comp.anchors = go.GetComponentsInChildren<UIAnchor>(true);
		comp.to = finalValue;
		comp.method = Method.EaseOut;

		// A zero or negative duration jumps straight to the final value.
		if (duration <= 0f) comp.Sample(1f, true);
		return comp;
	}
}
