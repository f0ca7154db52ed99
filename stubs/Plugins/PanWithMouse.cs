// Stand-in for NGUI's PanWithMouse example script: tilts its transform a few degrees toward the mouse.
using UnityEngine;

public class PanWithMouse : MonoBehaviour
{
    public Vector2 degrees = new Vector2(5f, 3f);
    public float range = 1f;
    private Quaternion start;
    private Vector2 tilt;
    private float lastTime;

    void Start()
    {
        start = transform.localRotation;
        lastTime = Time.realtimeSinceStartup;
    }

    // Unscaled time, so the panel still follows the mouse while the game is paused.
    void Update()
    {
        float delta = Time.realtimeSinceStartup - lastTime;
        lastTime = Time.realtimeSinceStartup;
        Vector3 mouse = Input.mousePosition;
        float halfWidth = Screen.width * 0.5f;
        float halfHeight = Screen.height * 0.5f;
        float reach = Mathf.Max(range, 0.1f);
        Vector2 aim = new Vector2(Mathf.Clamp((mouse.x - halfWidth) / halfWidth / reach, -1f, 1f),
                                  Mathf.Clamp((mouse.y - halfHeight) / halfHeight / reach, -1f, 1f));
        tilt = Vector2.Lerp(tilt, aim, Mathf.Clamp01(delta * 5f));
        transform.localRotation = start * Quaternion.Euler(-tilt.y * degrees.y, tilt.x * degrees.x, 0f);
    }
}
