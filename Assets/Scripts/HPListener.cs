/*
 * Shows the local hero's health as a UISprite or XmlSprite fill, and flashes a blood overlay when
 * health drops. Start registers the listener with the GUI and subscribes to the hero's health bar,
 * which then calls updateHp.
 */
using UnityEngine;

public class HPListener : MonoBehaviour
{
	public GameObject bloodMesh;

	private GameObject bloodMeshCopy;

	/// <summary>
	/// Nonzero while a fade runs. The overlay keeps its orientation until the fade's finish
	/// callback resets this to 0.
	/// </summary>
	private int bloodCount;

	private UISprite uiSprite;

	private XmlSprite uiSpriteXml;

	private void Awake()
	{
		uiSprite = base.transform.GetComponent<UISprite>();
		uiSpriteXml = base.transform.GetComponent<XmlSprite>();
	}

	private void Start()
	{
		if (The.gameLogic.gui != null)
		{
			The.gameLogic.gui.hpListener = this;
		}
		setHero();
		// The overlay starts fully transparent.
		bloodMesh.renderer.material.color = new Color(1f, 1f, 1f, 0f);
		bloodMesh.SetActive(value: true);
		Resize();
	}

	/// <summary>
	/// Runs only after the first hit has set bloodMeshCopy. It picks one of four rotations at
	/// random (Range(1, 5) yields 1 to 4).
	/// </summary>
	public void Resize()
	{
		if (!(bloodMeshCopy != null))
		{
			return;
		}
		// Converts screen pixels into UI units.
		float screenWidth = GuiBase.screenWidth / GuiBase.resizeKoef;
		float screenHeight = GuiBase.screenHeight / GuiBase.resizeKoef;
		switch (Random.Range(1, 4 + 1))
		{
		case 1:
			bloodMeshCopy.transform.localPosition = new Vector3(0f, screenHeight / 2f, -500f);
			bloodMeshCopy.transform.localScale = new Vector3(screenWidth, screenHeight, 1f);
			bloodMeshCopy.transform.eulerAngles = new Vector3(0f, 0f, 0f);
			break;
		case 2:
			bloodMeshCopy.transform.localPosition = new Vector3(0f, screenHeight / 2f, -500f);
			// At 90° and 270°, width and height swap so the rotated quad still covers the screen.
			bloodMeshCopy.transform.localScale = new Vector3(screenHeight, screenWidth, 1f);
			bloodMeshCopy.transform.eulerAngles = new Vector3(0f, 0f, 90f);
			break;
		case 3:
			bloodMeshCopy.transform.localPosition = new Vector3(0f, screenHeight / 2f, -500f);
			bloodMeshCopy.transform.localScale = new Vector3(screenWidth, screenHeight, 1f);
			bloodMeshCopy.transform.eulerAngles = new Vector3(0f, 0f, 180f);
			break;
		case 4:
			bloodMeshCopy.transform.localPosition = new Vector3(0f, screenHeight / 2f, -500f);
			bloodMeshCopy.transform.localScale = new Vector3(screenHeight, screenWidth, 1f);
			bloodMeshCopy.transform.eulerAngles = new Vector3(0f, 0f, 270f);
			break;
		}
	}

	public void setHero()
	{
		if (The.Players.Local.Hero != null)
		{
			The.Players.Local.Hero.healthBar.SetListener(this);
		}
	}

	/// <summary>
	/// Runs the same logic for whichever sprite types are present. hpPercent is shared, so the
	/// XmlSprite branch sees the value left by the first branch.
	/// </summary>
	public void updateHp(float hpPercent)
	{
		if (uiSprite != null)
		{
			if (uiSprite.fillAmount > hpPercent)
			{
				// When the fill is at most 1, the min keeps hpPercent. For example, fill 0.8 and
				// hp 0.5 give min(0.7, 0.5) = 0.5, so the overlay alpha is 0.5.
				hpPercent = Mathf.Min(1f - (uiSprite.fillAmount - hpPercent), hpPercent);
				bloodMeshCopy = bloodMesh;
				// Only the first hit of a fade picks a new orientation.
				if (bloodCount == 0)
				{
					Resize();
					bloodCount++;
				}
				bloodMeshCopy.renderer.material.color = new Color(1f, 1f, 1f, 1f - hpPercent);
				TweenColor tweenColor = TweenColor.Begin(bloodMeshCopy, 0.7f, new Color(1f, 1f, 1f, 0f));
				tweenColor.method = UITweener.Method.EaseIn;
				// The overlay fades to transparent over 0.7 s. The one-shot callback then lets the
				// next hit re-randomize.
				EventDelegate.Set(tweenColor.onFinished, delegate
				{
					bloodCount = 0;
				}, true);
			}
			uiSprite.fillAmount = hpPercent;
		}
		if (!(uiSpriteXml != null))
		{
			return;
		}
		if (uiSpriteXml.fillAmount > hpPercent)
		{
			hpPercent = Mathf.Min(1f - (uiSpriteXml.fillAmount - hpPercent), hpPercent);
			bloodMeshCopy = bloodMesh;
			if (bloodCount == 0)
			{
				Resize();
				bloodCount++;
			}
			bloodMeshCopy.renderer.material.color = new Color(1f, 1f, 1f, 1f - hpPercent);
			TweenColor tweenColor = TweenColor.Begin(bloodMeshCopy, 0.7f, new Color(1f, 1f, 1f, 0f));
			tweenColor.method = UITweener.Method.EaseIn;
			EventDelegate.Set(tweenColor.onFinished, delegate
			{
				bloodCount = 0;
			}, true);
		}
		uiSpriteXml.fillAmount = hpPercent;
	}
}
