using UnityEngine;

/// <summary>
/// Tweens a slider's value, or the fill of a (Xml)sprite, from 'from' to 'to'.
/// </summary>
public class TweenSliderValue : UITweener
{
	public float from;
	public float to = 1f;

	private UIProgressBar slider;
	private XmlSprite xmlSprite;
	private UIBasicSprite sprite;

	public float value
	{
		get
		{
			if (slider != null) return slider.value;
			if (xmlSprite != null) return xmlSprite.fillAmount;
			return sprite != null ? sprite.fillAmount : 0f;
		}
		set
		{
			if (slider != null) slider.value = value;
			else if (xmlSprite != null) xmlSprite.fillAmount = value;
			else if (sprite != null) sprite.fillAmount = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Mathf.Lerp(from, to, factor);
	}

	/// <summary>
	/// Starts from the current value; the slider or sprite may be given, otherwise the one on the
	/// object is used.
	/// </summary>
	public static TweenSliderValue Begin(GameObject go, float duration, float newValue, UIProgressBar targetSlider = null, XmlSprite targetSprite = null)
	{
		TweenSliderValue comp = UITweener.Begin<TweenSliderValue>(go, duration);
		comp.slider = targetSlider ?? go.GetComponent<UIProgressBar>();
		comp.xmlSprite = targetSprite ?? go.GetComponent<XmlSprite>();
		comp.sprite = go.GetComponent<UIBasicSprite>();
		comp.from = comp.value;
		comp.to = newValue;
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}
