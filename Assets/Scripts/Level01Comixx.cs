/*
 * Plays the first level's comic as one scripted coroutine: three pages, each followed by its
 * frames and speech bubbles, then Finish. Every ShowPage, ShowFrame, ShowBubble and WaitForPage
 * call is started and then yielded on. Each step therefore completes before the next begins, and
 * the order of calls here is the order seen on screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Level01Comixx : Comix {
    /// <summary>
    /// This is the entry hook from the Comix base. It only launches the sequence coroutine and
    /// returns at once, so the caller does not wait for the comic to end.
    /// </summary>
    protected override void StartLevelComix() {
        StartCoroutine(StartLevel01Comix());
    }

    private IEnumerator StartLevel01Comix() {
        yield return StartCoroutine(ShowPage(0, 0.6f, false));
        yield return StartCoroutine(ShowFrame(0, new Vector2(-2000, 775), false, 0.0f, 1.0f, 0.6f));
        yield return StartCoroutine(ShowFrame(1, new Vector2(2263, 775), false, 0.0f, 1.0f, 0.6f));
        yield return StartCoroutine(ShowFrame(2, new Vector2(-1031, -1882), false, 0.0f, 1.0f, 0.6f));
        yield return StartCoroutine(ShowFrame(3, new Vector2(1031, 768), false, 0.0f, 1.0f, 0.6f));
        yield return StartCoroutine(ShowFrame(4, new Vector2(-1031, -1882), false, 0.0f, 1.0f, 0.6f));

        // Bubbles are addressed by index, so the order of these calls decides the display order,
        // not the indices themselves. For example, bubble 9 appears before bubbles 3 to 6 on the
        // second page.
        yield return StartCoroutine(ShowBubble(0, true, 0.0f, 4.0f, 0.6f));
        yield return StartCoroutine(WaitForPage(3.0f));

        yield return StartCoroutine(ShowPage(1, 0.6f, false));
        yield return StartCoroutine(ShowFrame(5, new Vector2(-2000, 775), false, 0.0f, 1.0f, 0.6f));

        yield return StartCoroutine(ShowBubble(1, true, 0.0f, 4.0f, 0.6f));
        yield return StartCoroutine(ShowBubble(2, true, 0.0f, 4.0f, 0.6f));

        yield return StartCoroutine(ShowFrame(6, new Vector2(-1024, -1670), false, 0.0f, 1.0f, 0.6f));
        yield return StartCoroutine(ShowBubble(9, true, 0.0f, 4.0f, 0.6f));

        yield return StartCoroutine(ShowFrame(7, new Vector2(2263, 775), false, 0.0f, 1.0f, 0.6f));
        yield return StartCoroutine(ShowBubble(3, true, 0.0f, 4.0f, 0.6f));
        yield return StartCoroutine(ShowBubble(4, true, 0.0f, 4.0f, 0.6f));

        yield return StartCoroutine(ShowFrame(8, new Vector2(-1031, -1882), false, 0.0f, 1.0f, 0.6f));
        yield return StartCoroutine(ShowBubble(5, true, 0.0f, 4.0f, 0.6f));
        yield return StartCoroutine(ShowBubble(6, true, 0.0f, 4.0f, 0.6f));

        yield return StartCoroutine(ShowPage(2, 0.6f, false));
        yield return StartCoroutine(ShowFrame(9, new Vector2(-1600, -17), false, 0.0f, 1.0f, 0.6f));

        yield return StartCoroutine(ShowBubble(8, true, 0.0f, 4.0f, 0.6f));
        // The last page waits 0 here, compared with 3.0f after the first page. Finish runs only
        // after this wait returns.
        yield return StartCoroutine(WaitForPage(0.0f));

        Finish();
    }
}
