/*
 * Plays the same nine-page intro comic while streaming pages 1 to 8 in from separate scenes.
 * StartInitialComix launches LoadPages alongside itself and, before showing page n, waits in
 * WaitPage until the static LastLoadedPage reaches n. LoadPages loads each scene additively in
 * turn, finds its ComixPage by name, adds it to the comic and raises LastLoadedPage. The skip-step
 * button shows only when the next page is already loaded or all pages are, and a skip is refused
 * otherwise.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InitialComixPaged : InitialComix
{
    /// <summary>
    /// Pages 1 through this value come from scenes InitialComix1 to InitialComix8; page 0 is not
    /// loaded here.
    /// </summary>
    private const int TotalComixPages = 8;
    /// <summary>
    /// Static, and reset to 0 each time a comic starts. It is the highest page index loaded so
    /// far; page 0 needs no load.
    /// </summary>
    internal static int LastLoadedPage;
    internal GameObject SkipStepButton;
    // Methods
    protected override void StartLevelComix()
    {
        // Reset before anything starts, because the static value would otherwise keep the count
        // from an earlier run and let WaitPage pass pages that are not loaded.
        LastLoadedPage = 0;
        base.StartLevelComix();
        StartCoroutine(this.StartInitialComix());
    }

    private IEnumerator StartInitialComix()
    {
        // Not awaited, so loading runs alongside the pages being shown.
        base.StartCoroutine(this.LoadPages());
        yield return base.StartCoroutine(ShowPage(0, 1f, true));
        yield return base.StartCoroutine(ShowFrame(0, Vector3.zero, true, 0f, 0f, 1f));
        yield return base.StartCoroutine(ShowBubble(0, false, 0f, 10f, 0.6f));
        yield return base.StartCoroutine(WaitPage(1));
        yield return base.StartCoroutine(ShowPage(1, 1f, true));
        yield return base.StartCoroutine(ShowFrame(1, Vector3.zero, true, 0f, 0f, 1f));
        yield return base.StartCoroutine(ShowBubble(1, false, 0f, 15f, 0.6f));
        yield return base.StartCoroutine(WaitPage(2));
        yield return base.StartCoroutine(ShowPage(2, 1f, true));
        yield return base.StartCoroutine(ShowFrame(2, Vector3.zero, true, 0f, 0f, 1f));
        yield return base.StartCoroutine(ShowBubble(2, false, 0f, 20f, 0.6f));
        yield return base.StartCoroutine(WaitPage(3));
        yield return base.StartCoroutine(ShowPage(3, 1f, true));
        yield return base.StartCoroutine(ShowFrame(3, Vector3.zero, true, 0f, 0f, 1f));
        yield return base.StartCoroutine(ShowBubble(3, false, 0f, 20f, 0.6f));
        yield return base.StartCoroutine(WaitPage(4));
        yield return base.StartCoroutine(ShowPage(4, 1f, true));
        yield return base.StartCoroutine(ShowFrame(4, Vector3.zero, true, 0f, 0f, 1f));
        yield return base.StartCoroutine(ShowBubble(4, false, 0f, 20f, 0.6f));
        yield return base.StartCoroutine(WaitPage(5));
        yield return base.StartCoroutine(ShowPage(5, 1f, true));
        yield return base.StartCoroutine(ShowFrame(5, Vector3.zero, true, 0f, 0f, 1f));
        yield return base.StartCoroutine(ShowBubble(5, false, 0f, 20f, 0.6f));
        yield return base.StartCoroutine(WaitPage(6));
        yield return base.StartCoroutine(ShowPage(6, 1f, true));
        yield return base.StartCoroutine(ShowFrame(6, Vector3.zero, true, 0f, 0f, 1f));
        yield return base.StartCoroutine(ShowBubble(6, false, 0f, 20f, 0.6f));
        yield return base.StartCoroutine(WaitPage(7));
        yield return base.StartCoroutine(ShowPage(7, 1f, true));
        yield return base.StartCoroutine(ShowFrame(7, Vector3.zero, true, 0f, 0f, 1f));
        yield return base.StartCoroutine(ShowBubble(7, false, 0f, 20f, 0.6f));
        yield return base.StartCoroutine(WaitPage(8));
        yield return base.StartCoroutine(ShowPage(8, 1f, true));
        yield return base.StartCoroutine(ShowFrame(8, Vector3.zero, true, 0f, 0f, 1f));
        yield return base.StartCoroutine(ShowBubble(8, false, 0f, 20f, 0.6f));
        yield return base.StartCoroutine(base.WaitForPage(3f, "lastWait"));
        this.Finish();
    }

    private IEnumerator WaitPage(int number)
    {
        // Polls once per frame; for number 3 it returns once page 3's scene has loaded and
        // LastLoadedPage is 3 or more.
        while (LastLoadedPage < number)
        {
            yield return null;
        }
    }

    internal override void SkipComixStep()
    {
        // A skip is refused while the next page is still loading; after a skip activePage has
        // changed, so the button state is computed again.
        if (this.CheckSkipButton())
        {
            base.SkipComixStep();
            this.CheckSkipButton();
        }
    }

    private ComixPage FindPage(string name)
    {
        // FindObjectsOfTypeAll also returns inactive objects; the first whose name matches is
        // returned, and null when none does.
        foreach (ComixPage page in Resources.FindObjectsOfTypeAll(typeof(ComixPage)))
        {
            if (page.name == name)
            {
                return page;
            }
        }
        return null;
    }

    private IEnumerator LoadPage(string scene, string page, int index)
    {
        while (!Application.CanStreamedLevelBeLoaded(scene))
        {
            yield return null;
        }
        AsyncOperation progress = Application.LoadLevelAdditiveAsync(scene);
        while (!progress.isDone)
        {
            yield return null;
        }
        yield return null;
        ComixPage comixPage = this.FindPage(page);
        base.AddPage(comixPage);
        // Set only after AddPage, so WaitPage(index) cannot let the comic move on before the page
        // is in it.
        LastLoadedPage = index;
        this.CheckSkipButton();
        yield break;
    }

    internal bool CheckSkipButton()
    {
        // Example: on active page 2 the button shows once LastLoadedPage is 3; at 2 it stays
        // hidden, and it also shows once all 8 pages are in.
        bool showSkipButton = ((LastLoadedPage > this.activePage) || (LastLoadedPage == TotalComixPages));
        NGUITools.SetActive(this.SkipStepButton, showSkipButton);
        return showSkipButton;
    }

    private IEnumerator LoadPages()
    {
        // Each load is awaited, so scenes arrive in order; i = 3 loads scene InitialComix3 and
        // looks for Page3.
        for (int i = 1; i <= TotalComixPages; i++)
        {
            yield return base.StartCoroutine(this.LoadPage(string.Format("InitialComix{0}", i), string.Format("Page{0}", i), i));
        }
    }
}
