// Stand-in for the CameraFade community script: nothing is drawn; a fade waits out its delay and
// duration in game time, then calls back.
using System;
using UnityEngine;

public class CameraFade : MonoBehaviour
{
    private static CameraFade instance;
    private float duration;
    private float delay;
    private float elapsed;
    private Action onFinish;

    public static void StartAlphaFade(Color color, bool isFadeIn, float fadeDuration, float fadeDelay, Action onComplete)
    {
        if (instance == null)
        {
            instance = new GameObject("CameraFade").AddComponent<CameraFade>();
        }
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
        if (elapsed >= duration)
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
