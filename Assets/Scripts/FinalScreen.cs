/*
 * Builds and animates the end-of-campaign screen. Start makes sure a UI root exists and adds the
 * win screen prefab under the center panel unless one is already set. It then puts MainMenu a
 * screen width to the left, StatsWindow a screen height below, and the logo at 12x scale. Over 0.5
 * s the logo shrinks to normal size as its text fades in; when that ends, all three slide into
 * place over 1 s. Clicking MainMenu loads the main menu scene.
 */
using UnityEngine;

public class FinalScreen : Script {
    public GameObject winScreenPrefab;
    internal Transform winScreen;

    public FinalScreen()
    {
    }

    private void Start()
    {
        GuiBase.CheckOrAddUIRoot();
        if (winScreen == null)
        {
            winScreen = NGUITools.AddChild(GuiBase.PanelCenter, winScreenPrefab).transform;
        }
        winScreen.localPosition = new Vector3(0f, 0f, 0f);
        winScreen.localRotation = Quaternion.Euler(0f, 0f, 0f);
        winScreen.FindChild("MainMenu").localPosition = new Vector3(-GuiBase.screenWidth, -290f, 30f);
        winScreen.FindChild("StatsWindow").localPosition = new Vector3(0f, -GuiBase.screenHeight, 0f);
        winScreen.FindChild("Logo").localPosition = new Vector3(0f, 0f, 0f);
        winScreen.FindChild("Logo").localScale = new Vector3(12f, 12f, 12f);
        float time = 0.5f;
        float logo2nd = 1f;
        TweenAlpha.Begin(winScreen.FindChild("Logo").FindChild("Text").gameObject, time, 1f).from = 0f;
        TweenScale tw = TweenScale.Begin(winScreen.FindChild("Logo").gameObject, time, new Vector3(1f, 1f, 1f));
        tw.method = UITweener.Method.EaseIn;
        EventDelegate.Set(tw.onFinished, new EventDelegate.Callback(() => {
            TweenPosition.Begin(this.winScreen.FindChild("MainMenu").gameObject, logo2nd, new Vector3(0f, -290f, 30f)).method = UITweener.Method.EaseInOut;
            // UITweener.current is the tween whose finish fired this callback, which is the logo
            // scale tween, so this lifts the logo to y 212.
            TweenPosition.Begin(UITweener.current.gameObject, logo2nd, new Vector3(0f, 212f, 0f)).method = UITweener.Method.EaseInOut;
            TweenPosition.Begin(this.winScreen.FindChild("StatsWindow").gameObject, logo2nd, new Vector3(0f, -25f, 0f)).method = UITweener.Method.EaseInOut;
        }), true);
        UILabel label = winScreen.FindChild("StatsWindow").FindChild("Label").GetComponent<UILabel>();
        // With no campaign config both texts are skipped and the label keeps the prefab's text.
        if (Session.CurrentCampaignConfig != null)
        {
            label.text = Utils.LocalizeFormat(Session.CurrentCampaignConfig.Campaign + "Completed", new object[0]);
        }
        if ((Session.CurrentCampaignConfig != null) && Session.CurrentCampaignConfig.IsEndlessEnabled())
        {
            label.text = label.text + "\n[FFFF00]" + Localization.Get("EndlessModeUnlocked") + "[-]";
        }
        UIEventListener.Get(winScreen.FindChild("MainMenu").gameObject).onClick = delegate (GameObject go) {
            Session.LoadScene("MainMenu", false);
        };
    }
}
