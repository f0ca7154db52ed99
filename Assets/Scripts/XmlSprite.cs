using UnityEngine;

/// <summary>
/// A sprite of an XmlAtlas drawn as a quad, beside XmlLabel: it keeps its sprite, colour, size,
/// fill and depth (depth becomes negative local Z, as XmlLabel and XmlPanel do).
/// </summary>
[ExecuteInEditMode]
public class XmlSprite : MonoBehaviour
{
	public XmlAtlas atlas;

	[SerializeField]
	private string mSpriteName = string.Empty;

	[SerializeField]
	private Color mColor = Color.white;

	[SerializeField]
	private int mWidth = 100;

	[SerializeField]
	private int mHeight = 100;

	[SerializeField]
	private float mFillAmount = 1f;

	[SerializeField]
	private int mDepth;

	public string spriteName
	{
		get { return mSpriteName; }
		set
		{
			if (atlas == null && XmlAtlas.lastAtlas != null)
			{
				atlas = XmlAtlas.lastAtlas;
			}
			mSpriteName = atlas != null ? atlas.CheckSprite(value) : value;
		}
	}

	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	public float alpha
	{
		get { return mColor.a; }
		set { mColor.a = Mathf.Clamp01(value); }
	}

	public int width
	{
		get { return mWidth; }
		set { mWidth = Mathf.Max(0, value); }
	}

	public int height
	{
		get { return mHeight; }
		set { mHeight = Mathf.Max(0, value); }
	}

	public float fillAmount
	{
		get { return mFillAmount; }
		set { mFillAmount = Mathf.Clamp01(value); }
	}

	public int depth
	{
		get { return mDepth; }
		set
		{
			if (mDepth != value)
			{
				mDepth = value;
				transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, -mDepth);
			}
		}
	}
}
