/*
 * Keeps a target 1024×768 area in view. When the screen is narrower than the target aspect,
 * ResizeRoot raises UIRoot.manualHeight by the ratio; e.g. a square screen gives 768·1.333 = 1024,
 * while 1280×720 keeps 768.
 */
using UnityEngine;

[RequireComponent(typeof(UIRoot))]
public class UIRootAdjustment : MonoBehaviour
{
	private UIRoot mRoot;
	private static UIRootAdjustment instance;

	public int targetHeight = 768;
	public int targetWidth = 1024;

	void Awake()
	{
		mRoot = GetComponent<UIRoot>();
		instance = this;
	}

	void ResizeRoot()
	{
		float scaledRatio = ((float)targetWidth / (float)Screen.width) / ((float)targetHeight / (float)Screen.height);

		if (scaledRatio > 1)
		{
			mRoot.manualHeight = Mathf.RoundToInt(targetHeight * scaledRatio);
		}
		else
		{
			mRoot.manualHeight = targetHeight;
		}
	}

	static public void OnResize ()
	{
		if (instance != null)
		{
			instance.ResizeRoot();
		}
	}
}
