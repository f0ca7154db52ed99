using UnityEngine;

/// <summary>
/// Image button over an XmlSprite, as UIImageButton is over a UISprite: normal and disabled
/// sprites, and a click that reaches nothing while disabled.
/// </summary>
public class XmlSpriteButton : MonoBehaviour
{
	public XmlSprite target;
	public string normalSprite;
	public string disabledSprite;

	[SerializeField]
	private bool mEnabled = true;

	public bool isEnabled
	{
		get { return mEnabled; }
		set
		{
			mEnabled = value;
			Collider col = GetComponent<Collider>();
			if (col != null)
			{
				col.enabled = value;
			}
			if (target != null)
			{
				target.spriteName = value ? normalSprite : disabledSprite;
			}
		}
	}
}
