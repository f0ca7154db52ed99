/*
 * Keeps a running total shown by a sibling TextAnimation. Each Add grows the total, rescales the
 * font, restarts the destroy timer and redraws the text, so repeated additions merge into one
 * number.
 */
using UnityEngine;

public class AccumulatedNumber : MonoBehaviour {
    public string format = "-{0:0.}";

    private float number;
    TextAnimation textAnimation = null;

    private void Awake() {
        textAnimation = GetComponent<TextAnimation>();
        format = Localization.Get(format);
    }

    public bool IsExpired() {
        return textAnimation.destroyTimer.IsEnded();
    }

    public void Add(float add) {
        number += add;

        if (number > float.Epsilon) {
            // Size grows by 5 per doubling of the total: 5 gives 20, 20 gives 30.
            textAnimation.SetFontSize(20 + 5 * Mathf.Log(number / 5, 2));
        }

        textAnimation.destroyTimer = new Timer(1);
        textAnimation.SetText(string.Format(format, number), true);
    }

    public void UpdatePosition(Vector3 position) {
        textAnimation.UpdateInitialPosition(position);
    }
}
