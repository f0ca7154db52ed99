/*
 * Plays the intro comic as one fixed sequence. For each page index from 0 through 8 it shows the
 * page, then its frame, then its bubble, and at the end it waits 3 s before calling Finish. Each
 * step is started with StartCoroutine and awaited with yield return, so a step begins only after
 * the previous one ends. Nothing here loads pages, so all nine must already be reachable by index
 * when their turn comes.
 */
using System.Collections;
using UnityEngine;

public class InitialComixOriginal : InitialComix {
    protected override void StartLevelComix()
    {
        // InitialComix's override is empty, so only the coroutine started below does work.
        base.StartLevelComix();
        StartCoroutine(this.StartInitialComix());
    }

    private IEnumerator StartInitialComix()
    {
        yield return StartCoroutine(ShowPage(0, 1f, true));
        yield return StartCoroutine(ShowFrame(0, Vector3.zero, true, 0f, 0f, 1f));
        // The fourth argument rises from 10 for page 0 to 15 for page 1 and 20 for every later
        // page.
        yield return StartCoroutine(ShowBubble(0, false, 0f, 10f, 0.6f));
        yield return StartCoroutine(ShowPage(1, 1f, true));
        yield return StartCoroutine(ShowFrame(1, Vector3.zero, true, 0f, 0f, 1f));
        yield return StartCoroutine(ShowBubble(1, false, 0f, 15f, 0.6f));
        yield return StartCoroutine(ShowPage(2, 1f, true));
        yield return StartCoroutine(ShowFrame(2, Vector3.zero, true, 0f, 0f, 1f));
        yield return StartCoroutine(ShowBubble(2, false, 0f, 20f, 0.6f));
        yield return StartCoroutine(ShowPage(3, 1f, true));
        yield return StartCoroutine(ShowFrame(3, Vector3.zero, true, 0f, 0f, 1f));
        yield return StartCoroutine(ShowBubble(3, false, 0f, 20f, 0.6f));
        yield return StartCoroutine(ShowPage(4, 1f, true));
        yield return StartCoroutine(ShowFrame(4, Vector3.zero, true, 0f, 0f, 1f));
        yield return StartCoroutine(ShowBubble(4, false, 0f, 20f, 0.6f));
        yield return StartCoroutine(ShowPage(5, 1f, true));
        yield return StartCoroutine(ShowFrame(5, Vector3.zero, true, 0f, 0f, 1f));
        yield return StartCoroutine(ShowBubble(5, false, 0f, 20f, 0.6f));
        yield return StartCoroutine(ShowPage(6, 1f, true));
        yield return StartCoroutine(ShowFrame(6, Vector3.zero, true, 0f, 0f, 1f));
        yield return StartCoroutine(ShowBubble(6, false, 0f, 20f, 0.6f));
        yield return StartCoroutine(ShowPage(7, 1f, true));
        yield return StartCoroutine(ShowFrame(7, Vector3.zero, true, 0f, 0f, 1f));
        yield return StartCoroutine(ShowBubble(7, false, 0f, 20f, 0.6f));
        yield return StartCoroutine(ShowPage(8, 1f, true));
        yield return StartCoroutine(ShowFrame(8, Vector3.zero, true, 0f, 0f, 1f));
        yield return StartCoroutine(ShowBubble(8, false, 0f, 20f, 0.6f));
        yield return StartCoroutine(WaitForPage(3f, "lastWait"));
        Finish();
    }
}
