using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tutorial comic: pages hold frames and speech bubbles shown in steps; a tap on a page finishes
/// the current animation or typing.
/// </summary>
public abstract class Comix : MonoBehaviour
{
    public List<GameObject> comixPages;
    public UIWidget[] comixFrames;
    public List<UIPanel> comixFramesPanels;
    public List<GameObject> dialogBaloons;
    private bool lastPage;
    /// <summary>
    /// Negative Z moves bubbles toward the camera so they draw above the frames.
    /// </summary>
    private const int DialogOffsetZ = -30;
    internal int activePage = -1;
    private bool finished;
    private TweenPosition tweenPos;
    private bool waitingTime;
    private TweenAlpha tweenAlpha;
    private Action onFinish;
    private TypewriterEffect currentTypewriter;

    protected abstract void StartLevelComix();

    private void Awake()
    {
        lastPage = false;
        foreach (GameObject dialogBaloon in dialogBaloons)
        {
            if (dialogBaloon != null)
            {
                RegisterBaloon(dialogBaloon);
            }
        }
        foreach (UIWidget comixFrame in comixFrames)
        {
            if (comixFrame != null)
            {
                comixFrame.enabled = false;
            }
        }
        foreach (UIPanel comixFrame in comixFramesPanels)
        {
            if (comixFrame != null)
            {
                RegisterFramePanel(comixFrame);
            }
        }
        foreach (GameObject comixPage in comixPages)
        {
            RegisterPage(comixPage);
        }
        GuiBase.onLanguageChange += UpdateLanguage;
    }


    private void OnDestroy()
    {
        GuiBase.onLanguageChange -= UpdateLanguage;
    }

    public void UpdateLanguage()
    {
        CancelTypewriter();
    }

    private static void RegisterFramePanel(UIPanel comixFrame)
    {
        comixFrame.enabled = false;
    }

    private static void RegisterBaloon(GameObject dialogBaloon)
    {
        dialogBaloon.transform.localPosition = dialogBaloon.transform.localPosition + new Vector3(0, 0, DialogOffsetZ);
        dialogBaloon.GetComponent<UIPanel>().enabled = false;
        NGUITools.SetActive(dialogBaloon, false);
    }

    protected void RegisterPage(GameObject comixPage)
    {
        BoxCollider cl = comixPage.AddComponent<BoxCollider>();
        // The collider is twice the screen size so a tap anywhere counts, whatever the page's
        // offset.
        cl.size = new Vector3(GuiBase.screenWidth, GuiBase.screenHeight) * 2;
        UIEventListener.Get(comixPage.gameObject).onPress = (go, isPressed) =>
        {
            // Acts on release, not on press, so one tap advances only once.
            if (!isPressed) SkipComixStep();
        };
        NGUITools.SetActive(comixPage, false);
    }

    public void AddPage(ComixPage comixPagePrefab)
    {
        GameObject comixPage = (GameObject)Instantiate(comixPagePrefab.gameObject, Vector3.zero, Quaternion.identity);
        comixPage.transform.parent = transform;
        comixPage.transform.localScale = Vector3.one;
        comixPages.Add(comixPage);
        RegisterPage(comixPage);

        UIPanel framePanel = comixPage.GetComponent<UIPanel>();
        comixFramesPanels.Add(framePanel);
        RegisterFramePanel(framePanel);

        GameObject bubble = comixPage.GetComponent<ComixPage>().Baloon;
        dialogBaloons.Add(bubble);
        RegisterBaloon(bubble);
    }

    private void Start()
    {
        transform.localScale = new Vector3(0.5f, 0.5f, 1);
    }

    public void StartComix(Action newOnFinish)
    {
        onFinish = newOnFinish;
        StartLevelComix();
    }
    
    /// <summary>
    /// Each tap does one thing: first it completes typing, then it jumps running tweens to their
    /// end, and only on the last page finishes.
    /// </summary>
    internal virtual void SkipComixStep()
    {
        if (currentTypewriter != null)
        {
            CancelTypewriter();
            return;
        }
        if (tweenPos != null && tweenPos.enabled)
        {
            tweenPos.delay = 0;
            // Reset with a near-zero duration makes the tween reach its end on the next update, so
            // its finish callbacks still run.
            tweenPos.Reset();
            tweenPos.duration = 0.001f;
        }
        if (tweenAlpha != null && tweenAlpha.enabled)
        {
            tweenAlpha.delay = 0;
            tweenAlpha.Reset();
            tweenAlpha.duration = 0.001f;
        }
        waitingTime = false;
        // Stopping by name works only because WaitForPage starts this coroutine by its string
        // name.
        StopCoroutine("DisableWaitForPage");
        if (lastPage)
        {
            Finish();
        }
    }

    public void Finish()
    {
        StartCoroutine(FinishCoroutine());
    }

    private IEnumerator FinishCoroutine()
    {
        // finished guards against a second Finish call running onFinish twice.
        if (!finished)
        {
            finished = true;
            yield return StartCoroutine(ShowPage(-1, 0.6f, true));
            if (onFinish != null) onFinish();
        }
        // Ends every coroutine of this comic, including the sequence that called Finish.
        StopAllCoroutines();
    }

    protected IEnumerator WaitForPage(float timeToWait, string waitName = "")
    {
        waitingTime = true;
        StartCoroutine("DisableWaitForPage", timeToWait);
        while (waitingTime)
        {
            yield return null;
        }
    }
    private IEnumerator DisableWaitForPage(float timeToWait)
    {
        yield return new WaitForSeconds(timeToWait);
        waitingTime = false;
    }
    /// <summary>
    /// A page index of -1 hides the current page and shows none; that is how Finish clears the
    /// screen.
    /// </summary>
    protected IEnumerator ShowPage(int pageNr, float animTime = 0.6f, bool alpha = false)
    {
        if (activePage >= 0)
        {
            if (!alpha)
            {
                if (tweenPos != null)
                {
                    tweenPos.onFinished = null;
                }
                // The old page flies 2000 units up and is also faded and destroyed by
                // SetTweenAlpha.
                tweenPos = TweenPosition.Begin(comixPages[activePage], animTime, new Vector2(0, 2000));
            }
            SetTweenAlpha(comixPages[activePage], animTime);
        }
        if (pageNr >= 0)
        {
            comixPages[pageNr].transform.localPosition = new Vector2(0, 0);
            NGUITools.SetActive(comixPages[pageNr].gameObject, true);
        }
        activePage = pageNr;
        OnCheckSkipStepButton();
        // Waits until the last started tweens and any delay end; a tap shortens all of them.
        while ((tweenPos != null && tweenPos.enabled) || (tweenAlpha != null && tweenAlpha.enabled) || waitingTime)
        {
            yield return null;
        }
    }

    protected virtual void OnCheckSkipStepButton()
    {
    }


    private void SetTweenAlpha(GameObject comixPage, float animTime)
    {
        foreach (UIPanel panel in comixPage.GetComponentsInChildren<UIPanel>())
        {
            // Only the last panel's tween is kept in tweenAlpha, so waiting covers only that one.
            tweenAlpha = TweenAlpha.Begin(panel.gameObject, animTime, 0);
            tweenAlpha.method = UITweener.Method.EaseIn;
            EventDelegate.Set(tweenAlpha.onFinished, () => { NGUITools.Destroy(UITweener.current.gameObject); }, true);
        }
        DisableParticles(comixPage);
    }

    private void DisableParticles(GameObject comixPage)
    {
        foreach (ParticleSystem particle in comixPage.GetComponentsInChildren<ParticleSystem>())
        {
            // Transparent start colour hides only new particles; ones already emitted play out.
            particle.startColor = new Color(0, 0, 0, 0);
        }
    }

    internal Transform GetFrameTransform(int frameNr)
    {
        // A frame index may point at a widget or at a panel; the widget array is checked first.
        if (comixFrames[frameNr] != null)
        {
            return comixFrames[frameNr].transform;
        }
        else if (comixFramesPanels[frameNr] != null)
        {
            return comixFramesPanels[frameNr].transform;
        }
        return null;
    }

    protected IEnumerator ShowFrame(int frameNr)
    {
        // By default a frame flies in from far off to the left and up.
        return ShowFrame(frameNr, new Vector2(-2000, 775));
    }

    protected IEnumerator ShowFrame(int frameNr, Vector2 startPosition, bool alpha = false, float delayBefore = 0, float delayAfter = 1, float animTime = 0.6f)
    {
        Transform frameTransform = GetFrameTransform(frameNr);
        Vector3 endPosition = frameTransform.localPosition;
        // The end Z is kept so the frame does not change its draw depth during the slide.
        Vector3 startPosition3 = new Vector3(startPosition.x, startPosition.y, endPosition.z); ;
        NGUITools.SetActive(frameTransform.gameObject, true);
        if (frameTransform.GetComponent<CustomUITexture>() != null)
        {
            if (alpha)
            {
                frameTransform.GetComponent<CustomUITexture>().alpha = 0;
            }
            frameTransform.GetComponent<CustomUITexture>().enabled = true;
        }
        else if (frameTransform.GetComponent<UITexture>() != null)
        {
            if (alpha)
            {
                frameTransform.GetComponent<UITexture>().alpha = 0;
            }
            frameTransform.GetComponent<UITexture>().enabled = true;
        }
        if (frameTransform.GetComponent<UIPanel>() != null)
        {
            if (alpha)
            {
                frameTransform.GetComponent<UIPanel>().alpha = 0;
            }
            frameTransform.GetComponent<UIPanel>().enabled = true;
        }
        if (alpha)
        {
            if (tweenAlpha != null)
            {
                tweenAlpha.onFinished = null;
            }
            tweenAlpha = TweenAlpha.Begin(frameTransform.gameObject, animTime, 1);
            tweenAlpha.delay = delayBefore;
            tweenAlpha.from = 0;
            EventDelegate.Set(tweenAlpha.onFinished, () =>
            {
                // The pause after the frame is skipped when a tap has shrunk the duration to
                // 0.001, so a skipped frame does not wait again.
                if (delayAfter > 0 && tweenAlpha.duration > 0.01f)
                {
                    waitingTime = true;
                    StartCoroutine(WaitForPage(delayAfter, "FarmeAlphaAfter"));
                }
            }, true);
            while (tweenAlpha.enabled || waitingTime)
            {
                yield return null;
            }

        }
        else
        {

            frameTransform.localPosition = startPosition3;
            if (tweenPos != null)
            {
                tweenPos.onFinished = null;
            }
            tweenPos = TweenPosition.Begin(frameTransform.gameObject, animTime, endPosition);
            tweenPos.delay = delayBefore;
            tweenPos.from = startPosition3;
            EventDelegate.Set(tweenPos.onFinished, () =>
            {
                if (delayAfter > 0 && tweenPos.duration > 0.01f)
                {
                    waitingTime = true;
                    StartCoroutine(WaitForPage(delayAfter, "FarmePosAfter"));
                }
            }, true);
            while (tweenPos.enabled || waitingTime)
            {
                yield return null;
            }


        }
    }

    protected IEnumerator ShowBubble(int bubbleNr, bool tweenBubble = true, float delayBefore = 0, float delayAfter = 4, float animTime = 0.6f)
    {
        GameObject dialogBaloon = dialogBaloons[bubbleNr];
        if (dialogBaloon != null)
        {
            Vector3 endPosition = dialogBaloon.transform.localPosition;
            Vector3 startPosition = dialogBaloon.transform.localPosition;
            if (tweenBubble) startPosition = dialogBaloon.transform.localPosition + new Vector3(0, -50, 0);
            Transform bubbleLabel = dialogBaloon.transform.FindChild("Label");
            // Each call moves the label five more units forward, so showing one bubble twice
            // stacks the offset.
            bubbleLabel.localPosition += new Vector3(0, 0, -5);
            if (bubbleLabel.GetComponent<TypewriterEffect>() != null)
                SetTypewriter(bubbleLabel.GetComponent<TypewriterEffect>());
            else
                CancelTypewriter();
            dialogBaloon.GetComponent<UIPanel>().alpha = 0;
            tweenAlpha = TweenAlpha.Begin(dialogBaloon, animTime, 1);
            tweenAlpha.from = 0;
            tweenAlpha.delay = delayBefore;
            dialogBaloon.transform.localPosition = startPosition;
            if (tweenPos != null)
            {
                tweenPos.onFinished = null;
            }
            tweenPos = TweenPosition.Begin(dialogBaloon, animTime, endPosition);
            tweenPos.from = startPosition;
            tweenPos.delay = delayBefore;
            // The pause starts from the alpha tween but checks the position tween's duration; both
            // run over the same time.
            EventDelegate.Set(tweenAlpha.onFinished, () =>
            {
                if (delayAfter > 0 && tweenPos.duration > 0.01f)
                {
                    waitingTime = true;
                    StartCoroutine(WaitForPage(delayAfter, "BubbleAfter"));
                }
            }, true);
            dialogBaloon.GetComponent<UIPanel>().enabled = true;
            NGUITools.SetActive(dialogBaloon, true);
            while (tweenPos.enabled || waitingTime)
            {
                yield return null;
            }
        }
    }

    private void SetTypewriter(TypewriterEffect typewriterEffect)
    {
        if (currentTypewriter != null)
            CancelTypewriter();
        currentTypewriter = typewriterEffect;
    }

    public void CancelTypewriter()
    {
        if (currentTypewriter != null)
        {
            currentTypewriter.enabled = false;
            // Stopping the effect and setting the full text shows the whole line at once; the
            // effect is then removed so it cannot run again.
            currentTypewriter.GetComponent<UILabel>().text = currentTypewriter.GetText();
            Destroy(currentTypewriter);
            currentTypewriter = null;
        }
    }
}
