/*
 * Plays a fixed starring comic of pages 0 to 17. On start it registers its prefab configs, plays
 * the Starring track and launches one coroutine that walks the pages in order. That coroutine
 * shows each page, pauses, then shows the page's frame, and awaits each step before the next.
 * Frame 3 also gets a label-spacing tween. The comic finishes after the last frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StarringComix : Comix
{
    /// <summary>
    /// Set in the Inspector and passed to PrefabLibrary when the comic starts, before any page is
    /// shown.
    /// </summary>
    public List<PrefabConfig> prefabConfig;

    protected override void StartLevelComix()
    {
        // Prefabs and music are set up first; the coroutine then drives playback, so this method
        // returns at once.
        PrefabLibrary.Add(this.prefabConfig);
        Music.Play(MusicTrackKind.Starring, false);
        StartCoroutine(this.StartStarringComix());
    }

    private IEnumerator StartStarringComix()
    {
        // betweenTimeout is the pause between most pages and their frames, beforeStartTimeout the
        // pause before page 0, and oneFrameLength the value passed to most frames.
        float betweenTimeout = 2.2f;
        float beforeStartTimeout = 1.3f;
        float oneFrameLength = 3.6f;
        yield return StartCoroutine(this.WaitForPage(beforeStartTimeout, string.Empty));
        // Page 0 passes 0 as the second argument and has no pause before its frame. Every later
        // page passes 1 and pauses first.
        yield return StartCoroutine(ShowPage(0, 0, true));
        yield return StartCoroutine(ShowFrame(0, Vector2.zero, true, 0f, 4.2f, 0.7f));
        yield return StartCoroutine(ShowPage(1, 1, true));
        yield return StartCoroutine(this.WaitForPage(betweenTimeout, string.Empty));
        yield return StartCoroutine(ShowFrame(1, Vector2.zero, true, 0f, oneFrameLength, 0.7f));
        yield return StartCoroutine(ShowPage(2, 1, true));
        // Pages 2 and 3 pause 2 seconds and page 8 pauses 4 seconds, instead of betweenTimeout.
        yield return StartCoroutine(this.WaitForPage(2f, string.Empty));
        yield return StartCoroutine(ShowFrame(2, Vector2.zero, true, 0f, oneFrameLength, 0.7f));
        yield return StartCoroutine(ShowPage(3, 1, true));
        yield return StartCoroutine(this.WaitForPage(2f, string.Empty));
        // Started before frame 3 is shown and not awaited, so the spacing tween runs while the
        // frame appears. Its length is 3.6 + 3.1 = 6.7 seconds, and it moves the spacing toward
        // (20, 0).
        this.FrameCustomAnimation(3, (float)(oneFrameLength + 3.1), new Vector3(20f, 0f, 0f), new System.Action<float, Vector3, Transform>(this.LineSpacingAnimation));
        // Frame 3 passes 5 where the other frames after frame 0 pass oneFrameLength; frame 0
        // passes 4.2.
        yield return StartCoroutine(ShowFrame(3, Vector2.zero, true, 0f, 5f, 0.7f));
        yield return StartCoroutine(ShowPage(4, 1, true));
        yield return StartCoroutine(this.WaitForPage(betweenTimeout, string.Empty));
        yield return StartCoroutine(ShowFrame(4, Vector2.zero, true, 0f, oneFrameLength, 0.7f));
        yield return StartCoroutine(ShowPage(5, 1, true));
        yield return StartCoroutine(this.WaitForPage(betweenTimeout, string.Empty));
        yield return StartCoroutine(ShowFrame(5, Vector2.zero, true, 0f, oneFrameLength, 0.7f));
        yield return StartCoroutine(ShowPage(6, 1, true));
        yield return StartCoroutine(this.WaitForPage(betweenTimeout, string.Empty));
        yield return StartCoroutine(ShowFrame(6, Vector2.zero, true, 0f, oneFrameLength, 0.7f));
        yield return StartCoroutine(ShowPage(7, 1, true));
        yield return StartCoroutine(this.WaitForPage(betweenTimeout, string.Empty));
        yield return StartCoroutine(ShowFrame(7, Vector2.zero, true, 0f, oneFrameLength, 0.7f));
        yield return StartCoroutine(ShowPage(8, 1, true));
        yield return StartCoroutine(this.WaitForPage(4f, string.Empty));
        yield return StartCoroutine(ShowFrame(8, Vector2.zero, true, 0f, oneFrameLength, 0.7f));
        yield return StartCoroutine(ShowPage(9, 1, true));
        yield return StartCoroutine(this.WaitForPage(betweenTimeout, string.Empty));
        yield return StartCoroutine(ShowFrame(9, Vector2.zero, true, 0f, oneFrameLength, 0.7f));
        yield return StartCoroutine(ShowPage(10, 1, true));
        yield return StartCoroutine(this.WaitForPage(betweenTimeout, string.Empty));
        yield return StartCoroutine(ShowFrame(10, Vector2.zero, true, 0f, oneFrameLength, 0.7f));
        yield return StartCoroutine(ShowPage(11, 1, true));
        yield return StartCoroutine(this.WaitForPage(betweenTimeout, string.Empty));
        yield return StartCoroutine(ShowFrame(11, Vector2.zero, true, 0f, oneFrameLength, 0.7f));
        yield return StartCoroutine(ShowPage(12, 1, true));
        yield return StartCoroutine(this.WaitForPage(betweenTimeout, string.Empty));
        yield return StartCoroutine(ShowFrame(12, Vector2.zero, true, 0f, oneFrameLength, 0.7f));
        yield return StartCoroutine(ShowPage(13, 1, true));
        yield return StartCoroutine(this.WaitForPage(betweenTimeout, string.Empty));
        yield return StartCoroutine(ShowFrame(13, Vector2.zero, true, 0f, oneFrameLength, 0.7f));
        yield return StartCoroutine(ShowPage(14, 1, true));
        yield return StartCoroutine(this.WaitForPage(betweenTimeout, string.Empty));
        yield return StartCoroutine(ShowFrame(14, Vector2.zero, true, 0f, oneFrameLength, 0.7f));
        yield return StartCoroutine(ShowPage(15, 1, true));
        yield return StartCoroutine(this.WaitForPage(betweenTimeout, string.Empty));
        yield return StartCoroutine(ShowFrame(15, Vector2.zero, true, 0f, oneFrameLength, 0.7f));
        yield return StartCoroutine(ShowPage(16, 1, true));
        yield return StartCoroutine(this.WaitForPage(betweenTimeout, string.Empty));
        yield return StartCoroutine(ShowFrame(16, Vector2.zero, true, 0f, oneFrameLength, 0.7f));
        yield return StartCoroutine(ShowPage(17, 1, true));
        yield return StartCoroutine(this.WaitForPage(betweenTimeout, string.Empty));
        yield return StartCoroutine(ShowFrame(17, Vector2.zero, true, 0f, oneFrameLength, 0.7f));
        // Reached only after frame 17 has been shown.
        this.Finish();
    }

    /// <summary>
    /// Tweens the spacing of the first UILabel found on or under the frame toward (value.x,
    /// value.y) over time seconds; value.z is not used. The tween uses EaseOut with steeper curves.
    /// </summary>
    private void LineSpacingAnimation(float time, Vector3 value, Transform frame)
    {
        UILabel label = frame.GetComponentInChildren<UILabel>();
        TweenLabelSpacing spacing = TweenLabelSpacing.Begin(label, time, new Vector2(value.x, value.y));
        spacing.method = UITweener.Method.EaseOut;
        spacing.steeperCurves = true;
    }

    /// <summary>
    /// Looks up the transform of frame frameNr and calls action with it, along with time and value,
    /// so any animation taking those three arguments can be run on a frame.
    /// </summary>
    private void FrameCustomAnimation(int frameNr, float time, Vector3 value, System.Action<float, Vector3, Transform> action)
    {
        action(time, value, GetFrameTransform(frameNr));
    }
}
