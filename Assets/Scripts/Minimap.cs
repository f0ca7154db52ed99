// The minimap strip along the top of the screen: touches inside it steer the camera instead of
// aiming spells or moving the hero.
using UnityEngine;

public class Minimap : MonoBehaviour
{
    private const float Height = 0.12f;

    // In screen fractions (0..1, from the bottom left); empty while no minimap is shown.
    public static Rect MinimapArea = new Rect(0, 0, 0, 0);

    private void Start()
    {
        The.ui.minimap = this;
        ResizeScreen();
    }

    public void ResizeScreen()
    {
        MinimapArea = enabled ? new Rect(0f, 1f - Height, 1f, Height) : new Rect(0, 0, 0, 0);
    }

    private void OnDisable()
    {
        MinimapArea = new Rect(0, 0, 0, 0);
    }

    private void OnEnable()
    {
        ResizeScreen();
    }

    private void Update()
    {
        // A touch on the strip sends the camera to that place of the level.
        foreach (InputManager.Touch touch in The.gameLogic.inputManager.Touches)
        {
            Vector2 p = Utils.PixelToScreen(touch.position);
            if (touch.phase == TouchPhase.Began && MinimapArea.Contains(p))
                The.gameLogic.cameraScroller.ScrollTo(The.gameLogic.cameraScroller.LeftLimit + p.x * The.gameLogic.cameraScroller.SceneWidth);
        }
    }
}
