/*
 * Animates floating NGUI text. Start sets Timer(2f), and Update destroys the object once it ends.
 * SetText, SetFontSize and StartAnimation start alpha, bounce-scale and upward position tweens,
 * and SetPosition maps a world point to a screen-centred local position.
 */
using UnityEngine;
using System.Linq;

public class TextAnimation : MonoBehaviour {
    public UILabel textNgui;

    internal Vector3 initialPos;

    bool followTarget = false;
    internal Timer destroyTimer;

    void Start () {
        destroyTimer = new Timer(2f);
    }

    /// <summary>
    /// The label fades from 1 to 0.3 and its outline from 0.3 to 0 over 1. Setting the start values
    /// right away makes each call restart the fade from full.
    /// </summary>
    void ResetAlpha() {

        Color c1 = new Color(0f, 0f, 0f, 0.3f);
        Color c2 = new Color(0f, 0f, 0f, 0f);

        float fromValue = 1f;
        float toValue = 0.3f;
        var alphaTween = TweenAlpha.Begin(textNgui.gameObject, 1, toValue);
        alphaTween.from = fromValue;

        var outlineAlpha = TweenLabelEffectColor.Begin(textNgui.gameObject, 1, c2);
        outlineAlpha.from = c1;

        textNgui.alpha = fromValue;
        textNgui.effectColor = c1;
    }

    void Update () {
        if (destroyTimer.IsEnded()) {
		    Destroy(gameObject);
        }
    }

    public void SetText(string newText, bool resetAlpha = false) {
        if (resetAlpha) {
            ResetAlpha();
        }
        textNgui.text = newText;
    }

    public void SetFontSize(float fontSize) {
        // The cast truncates, so 27.9 becomes 27.
        textNgui.fontSize = (int)fontSize;
        var sizeTween = TweenScale.Begin(textNgui.gameObject, 1f, Vector3.one);
        sizeTween.from = Vector3.one * 1.3f;
        sizeTween.method = UITweener.Method.BounceIn;
    }

    public void SetPosition(Vector3 position) {
        Vector3 point = The.camera.WorldToScreenPoint(position);

        // Subtracting half the screen assumes a centred origin. On a 1920x1080 screen, point
        // (960,540) maps to (0,0).
        point.y -= Screen.height / 2f;
        point.x -= Screen.width / 2f;

        transform.localPosition = point;
    }

    public void StartAnimation(bool follow = true) {
        followTarget = follow;

        // Over 1, the label rises from local zero to 100 units up.
        var tween = TweenPosition.Begin(textNgui.gameObject, 1f, new Vector3(0, 100f, 0));
        tween.from = Vector3.zero;
    }

    public void UpdateInitialPosition(Vector3 position) {
        SetPosition(position);
    }
}
