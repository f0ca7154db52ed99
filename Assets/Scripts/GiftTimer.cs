/*
 * Starts a CountDown on this object, adding one if it is missing, from the gift time left in the
 * session's login data, or shows 00:00 when no time is left. Set onTimerFinish before enabling,
 * since it is read only here.
 */
using System;

public class GiftTimer : UnityEngine.MonoBehaviour
{
    internal Action onTimerFinish;
    public bool hideSeconds = false;

    void OnEnable()
    {
        if (Session.IntegrationServiceExists() == false) return;
        var countDown = GetComponent<CountDown>() ?? gameObject.AddComponent<CountDown>();

        if (countDown != null)
        {
            float secondsLeft = 0;
            if(Session.IntegrationService.LoginData.giftTimer != null) secondsLeft = Session.IntegrationService.LoginData.giftTimer.Left();

            if (secondsLeft > 0)
            {
                countDown.SetTimer(secondsLeft, 0, hideSeconds);

                if (onTimerFinish != null) countDown.action = onTimerFinish;
                else UnityEngine.Debug.Log("Timer finish!");
            }
            else
            {
                UnityEngine.Debug.LogWarning("Gift timer = 0");
                // Assumes a UILabel sits on the same object as the CountDown.
                countDown.GetComponent<UILabel>().text = "00:00";
            }
        }
    }
}
