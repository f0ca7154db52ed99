using System; //dlya Action
using System.Collections; //dlya Coroutine
using UnityEngine;

/// <summary>
/// Letterbox bars shown around cut scenes, with a skip button that fades to black and runs time at
/// ten times speed until cancelled.
/// </summary>
public class Cinematic : MonoBehaviour
{
    public GameObject cinematicLineUpPanel;
    public GameObject cinematicLineDownPanel;
    private DialogCloudCinematic dialogPanel;
    public UISprite cinematicLineUpSprite;
    public UISprite cinematicLineDownSprite;
    public UIButton cinematicSkipButton;
    public GameObject dialogCloudPanel;
    public DialogCloudCinematic dialogCloudCinematicPrefab;

    internal bool cinematicEnabled;
    private float cameraH;
    private bool fadeStarted;
    private bool fastForward;

    private void Start()
    {
        UIEventListener.Get(cinematicSkipButton.gameObject).onClick = SkipCinematics;
        RemoveDialogPanel();
        ResizeLines();
    }

    private void OnDestroy()
    {
        cinematicEnabled = false;
    }

    private void OnDisable()
    {
        cinematicEnabled = false;
    }

    public void RemoveCinematicLines()
    {
        CancelFastForward();
        cinematicEnabled = false;
        NGUITools.SetActive(gameObject, false);
        BottomPanel.GetInstance().RemoveCinematicLines();
    }

    internal void ResizeLines()
    {
        if(The.gameLogic != null) //esli vidim igri to beretsa realnaja viisota nizhnej paneli, inache zadaetsa 150. Vo vremja igri tolko takaja zadacha.
            cameraH = BottomPanel.GetInstance().GetBottomPanelHeight();
        else
            cameraH = 150; //v GameLogic dlina panei est', a v menju ee netu i predpolagaetsa chto v kino panel tozhe pustaja. Vot i zadaetsa dlina kino dlja menjushki.
        //esli naraschivat' spisok igr v nizhnej paneli to otredaktirovat' zdes'
        cinematicLineDownSprite.width = (int)(GuiBase.screenWidth / GuiBase.resizeKoef +4);
        // Sizes are divided by resizeKoef to turn screen pixels into UI units; the extra 4 and 2
        // units overlap the edges so no gap shows.
        cinematicLineDownSprite.height = (int)(cameraH / GuiBase.resizeKoef + 2);
    }

    private void RemoveDialogPanel()
    {
        if(dialogPanel != null)
        {
            dialogPanel.GetComponent<SimpleDialog>().Close();
        }
    }

    public void AddCinematicLines(bool instant)
    {
        Debug.Log("Cinematic: Adding cinematic lines");
        RemoveDialogPanel();
        cinematicEnabled = true;
        float animationTime = 0.05f;
        if(instant) animationTime = 0.001f;
        BottomPanel.GetInstance().AddCinematicLines(animationTime);
        // The skip button slides in from 62 units to the right of and above its final corner
        // position, over the same time as the bars.
        TweenPosition.Begin(cinematicSkipButton.gameObject, animationTime, new Vector2(GuiBase.ScreenWidthDiv2 / GuiBase.resizeKoef + 2, GuiBase.ScreenHeightDiv2 / GuiBase.resizeKoef + 2)).@from = new Vector2(GuiBase.ScreenWidthDiv2 / GuiBase.resizeKoef + 64, GuiBase.ScreenHeightDiv2 / GuiBase.resizeKoef + 64);
        NGUITools.SetActive(cinematicSkipButton.gameObject, true);
        // The lower bar starts one bar height below its rest place and eases up to zero, so
        // cameraH must be set by ResizeLines first.
        cinematicLineDownSprite.transform.localPosition = new Vector3(0, -cameraH);
        NGUITools.SetActive(this.gameObject, true);
        NGUITools.SetActive(cinematicLineDownPanel, true);
        TweenPosition.Begin(this.cinematicLineDownSprite.gameObject, animationTime, new Vector3(0, 0)).method = UITweener.Method.EaseOut;
        this.cinematicLineDownSprite.MarkAsChanged();
        // Changing the width after MarkAsChanged makes NGUI rebuild the sprite this frame; each
        // call widens the bar by one more unit.
        this.cinematicLineDownSprite.width += 1;
    }

    public void SkipCinematics()
    {
        SkipCinematics(null);
    }

    public void SkipCinematics(GameObject go)
    {
        // Set before the fade so CancelFastForward later fades back in and ends the dialog
        // session.
        fadeStarted = true;
        if (The.ui.CustomSkipCinematic != null)
        {
            // A custom skip handler is used once and then cleared, so a second skip takes the
            // default paths.
            CameraFade.StartAlphaFade(Color.black, false, 2f, 0, () =>
                {
                    The.ui.CustomSkipCinematic();
                    The.ui.CustomSkipCinematic = null;
                    Dialogs.SkipCurrentSession();
                    CancelFastForward();
                });
        }
        else if (The.gameLogic.PreWinCalled && !The.gameLogic.GameEnded)
        {
            FastForward();
            // After the pre-win point the level is finished as a win at once, with no fade.
            Session.FinishLevel(FinishState.Win);
        }
        else
        {
            CameraFade.StartAlphaFade(Color.black, false, 2f, 0, () =>
                 {
                     FastForward();
                     Dialogs.SkipCurrentSession();
                 });
        }
    }

    /// <summary>
    /// unskipAfter is passed to Utils.SetTimeout after the fade, which is when normal speed
    /// returns.
    /// </summary>
    public void SkipCinematicsWithTimeout(int unskipAfter, float delay = 0)
    {
        fadeStarted = true;
        CameraFade.StartAlphaFade(Color.black, false, 2f, delay, () =>
        {
            FastForward();
            Utils.SetTimeout(() => { CancelFastForward(); }, unskipAfter);
        });
    }

    private void FastForward()
    {
        fastForward = true;
        SdUtils.SetTimeScale(10);
    }

    internal void CancelFastForward(bool instant = false)
    {
        The.ui.CustomSkipCinematic = null;
        // Time scale is reset only if this component raised it, so a scale set elsewhere is left
        // alone.
        if (fastForward)
        {
            SdUtils.SetTimeScale(1);
            fastForward = false;
        }
        if (fadeStarted)
        {
            if (instant)
            {
                // Zero duration makes the fade-in immediate; either way the current dialog session
                // is skipped when it ends.
                CameraFade.StartAlphaFade(Color.black, true, 0, 0, Dialogs.SkipCurrentSession);
            }
            else
            {
                CameraFade.StartAlphaFade(Color.black, true, 2f, 0, Dialogs.SkipCurrentSession);
            }
            fadeStarted = false;
        }
    }

    //if cinematic executed without this dialog, it will be added
    public DialogCloudCinematic GetDialogPanel()
    {
        if(!cinematicEnabled)
        {
            AddCinematicLines(false);
        }
        RemoveDialogPanel();
        // Any earlier cloud is closed first, so only one dialog cloud exists; the new one starts
        // invisible for the caller to fade in.
        dialogPanel = NGUITools.AddChild(dialogCloudPanel, dialogCloudCinematicPrefab.gameObject).GetComponent<DialogCloudCinematic>();
        dialogPanel.GetComponent<UIPanel>().alpha = 0;
        return dialogPanel;
    }
}
