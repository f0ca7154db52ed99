// Counts frames per second of real time, for the tool console.
using UnityEngine;

public class FPS : MonoBehaviour
{
    internal string stringFPS = "";
    private int frames;
    private float since;

    private void Update()
    {
        frames++;
        float now = Time.realtimeSinceStartup;
        if (now - since >= 0.5f)
        {
            stringFPS = (frames / (now - since)).ToString("0.0");
            frames = 0;
            since = now;
        }
    }
}
