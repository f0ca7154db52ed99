/*
 * Plays a two-page comic by chaining page, frame and speech-bubble reveals from the Comix base
 * class in a fixed order, then calls Finish. Page 0 holds frames 0–3 and page 1 holds frames 4–6,
 * with bubbles 0–9 spread across them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HumanFinishComixScript : Comix
{
	protected override void StartLevelComix()
	{
		StartCoroutine(StartHumanFinishComix());
	}

	private IEnumerator StartHumanFinishComix()
	{
		// Each yield return StartCoroutine suspends this sequence until that reveal's coroutine
		// ends, so the order of these calls is also the on-screen order.
		yield return StartCoroutine(ShowPage(0));
		yield return StartCoroutine(ShowFrame(0));
		yield return StartCoroutine(ShowBubble(0));
		yield return StartCoroutine(ShowBubble(1));
		yield return StartCoroutine(ShowFrame(1));
		yield return StartCoroutine(ShowBubble(2));
		yield return StartCoroutine(ShowBubble(3));
		yield return StartCoroutine(ShowFrame(2));
		yield return StartCoroutine(ShowBubble(4));
		yield return StartCoroutine(ShowFrame(3));
		yield return StartCoroutine(ShowBubble(5));
		yield return StartCoroutine(ShowPage(1));
		yield return StartCoroutine(ShowFrame(4));
		yield return StartCoroutine(ShowBubble(6));
		yield return StartCoroutine(ShowFrame(5));
		yield return StartCoroutine(ShowBubble(7));
		yield return StartCoroutine(ShowBubble(8));
		yield return StartCoroutine(ShowFrame(6));
		yield return StartCoroutine(ShowBubble(9));
		yield return StartCoroutine(WaitForPage(float.MaxValue));
		Finish();
	}
}
