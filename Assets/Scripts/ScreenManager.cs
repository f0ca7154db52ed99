// Watches the screen size and tells its listener (the scene's interface) when it changes.
using UnityEngine;

public class ScreenManager : MonoBehaviour
{
    public OnScreenSizeChange onScreenSizeChanged;
    private int width;
    private int height;

    public void ResizeScreen()
    {
        width = Screen.width;
        height = Screen.height;
        if (onScreenSizeChanged != null)
            onScreenSizeChanged(new Vector2(width, height), false);
    }

    private void Update()
    {
        if (Screen.width != width || Screen.height != height)
            ResizeScreen();
    }
}
