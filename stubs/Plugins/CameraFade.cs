// Stand-in for the CameraFade community script: a screen overlay colour faded over game time, then a callback.
using System;
using UnityEngine;

public class CameraFade : MonoBehaviour
{
    private static CameraFade instance;
    private Color current = new Color(0f, 0f, 0f, 0f);
    private Color from;
    private Color target = new Color(0f, 0f, 0f, 0f);
    private float duration;
    private float delay;
    private float elapsed;
    private Action onFinish;

    // The overlay colour now on screen (alpha 0: nothing covers the view).
    public static Color CurrentColor
    {
        get { return instance == null ? new Color(0f, 0f, 0f, 0f) : instance.current; }
    }

    // A fade-in goes from the colour to clear, a fade-out from clear to the colour.
    public static void StartAlphaFade(Color color, bool isFadeIn, float fadeDuration, float fadeDelay, Action onComplete)
    {
        if (instance == null)
        {
            instance = new GameObject("CameraFade").AddComponent<CameraFade>();
        }
        Color clear = new Color(color.r, color.g, color.b, 0f);
        instance.from = isFadeIn ? color : clear;
        instance.target = isFadeIn ? clear : color;
        instance.current = instance.from;
        instance.duration = fadeDuration;
        instance.delay = fadeDelay;
        instance.elapsed = 0f;
        instance.onFinish = onComplete;
        instance.enabled = true;
    }

    void Update()
    {
        if (delay > 0f)
        {
            delay -= Time.deltaTime;
            return;
        }
        elapsed += Time.deltaTime;
        float t = duration <= 0f ? 1f : Mathf.Clamp01(elapsed / duration);
        current = Color.Lerp(from, target, t);
        if (t >= 1f)
        {
            enabled = false;
            Action finish = onFinish;
            onFinish = null;
            if (finish != null)
            {
                finish();
            }
        }
    }
}
