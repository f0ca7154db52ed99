using UnityEngine;

/// <summary>
/// Sticky position. When attached to a game object, this will ensure that it always remains locked to the specified edge of the screen.
/// </summary>
[ExecuteInEditMode]
public class UIOptimizedAnchor : UIAnchor
{

    void Start()
    {
        // Set before base.Start so the anchor positions once. Later updates come only through
        // UpdateAnchor.
        runOnlyOnce = true;
        base.Start();
    }

    public void UpdateAnchor()
    {
        ScreenSizeChanged();
    }

	/// <summary>
	/// Raises NGUI's screen-resize event for all listeners; does nothing when there are none.
	/// </summary>
	static public void OnResize ()
	{
		if (UICamera.onScreenResize != null) UICamera.onScreenResize();
	}
}
