/*
 * Plays one level's comic: two pages are shown in turn, each with its frames and speech bubbles
 * revealed one by one. Every step is awaited, so each page, frame or bubble appears only after the
 * previous one finishes. Finish is called only after a final WaitForPage(2f).
 */
using UnityEngine;
using System.Collections;

public class Level21ComixScript : Comix
{	
	protected override void StartLevelComix()
	{
		StartCoroutine(StartLevel21Comix());
	}
	
	
	
	private IEnumerator StartLevel21Comix()
	{
		
		yield return StartCoroutine(ShowPage(0, 0.6f));
		
		// Frame 1 is shown before frame 0. Every frame here uses the same position vector and
		// timing arguments, and every bubble uses the same arguments as the others.
		yield return StartCoroutine(ShowFrame(1, new Vector2(-2000, 775), false, 0f, 1f, 0.6f));
		yield return StartCoroutine(ShowFrame(0, new Vector2(-2000, 775), false, 0f, 1f, 0.6f));
		
		yield return StartCoroutine(ShowBubble(0, true, 0f, 4f, 0.6f));
		
		
		yield return StartCoroutine(ShowFrame(2, new Vector2(-2000, 775), false, 0f, 1f, 0.6f));
		yield return StartCoroutine(ShowBubble(1, true, 0f, 4f, 0.6f));
		
		yield return StartCoroutine(ShowFrame(3, new Vector2(-2000, 775), false, 0f, 1f, 0.6f));
		yield return StartCoroutine(ShowBubble(2, true, 0f, 4f, 0.6f));
		// Frame 3 has three bubbles in a row (2, 3 and 4). Frame and bubble indices keep counting
		// up across pages instead of restarting at zero.
		yield return StartCoroutine(ShowBubble(3, true, 0f, 4f, 0.6f));
		yield return StartCoroutine(ShowBubble(4, true, 0f, 4f, 0.6f));
		yield return StartCoroutine(ShowFrame(4, new Vector2(-2000, 775), false, 0f, 1f, 0.6f));
		yield return StartCoroutine(ShowBubble(5, true, 0f, 4f, 0.6f));
		
		yield return StartCoroutine(ShowPage(1, 0.6f));
		
		yield return StartCoroutine(ShowFrame(5, new Vector2(-2000, 775), false, 0f, 1f, 0.6f));
		yield return StartCoroutine(ShowBubble(6, true, 0f, 4f, 0.6f));
			
		yield return StartCoroutine(ShowFrame(6, new Vector2(-2000, 775), false, 0f, 1f, 0.6f));
		yield return StartCoroutine(ShowBubble(7, true, 0f, 4f, 0.6f));

		yield return StartCoroutine(ShowFrame(7, new Vector2(-2000, 775), false, 0f, 1f, 0.6f));
		yield return StartCoroutine(ShowBubble(8, true, 0f, 4f, 0.6f));

		yield return StartCoroutine(ShowFrame(8, new Vector2(-2000, 775), false, 0f, 1f, 0.6f));
		yield return StartCoroutine(ShowBubble(9, true, 0f, 4f, 0.6f));
		yield return StartCoroutine(WaitForPage(2f));
		Finish();
	}
}
