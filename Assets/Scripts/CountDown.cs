using System;
using UnityEngine;

/// <summary>
/// Counts down in real time, so slowed or sped-up game time does not change it.
/// </summary>
public class CountDown : IgnoreTimeScale
{
    private UILabel myLabel;
    public float myTimer = 20;
    private bool timerEnabled;
    private bool invisibleTimerEnabled;
    private bool hideSeconds;

    public Action action = null;

    // Use this for initialization
    void Start()
    {

        if (transform.GetComponent<UILabel>() != null)
        {
            myLabel = transform.GetComponent<UILabel>();
        }
        else
        {
            Debug.LogWarning("CountDown trebujet UILabel dlja raboti");
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (timerEnabled)
        {
            float delta = UpdateRealTimeDelta();
            myTimer -= delta;

            var hh = 0;
            var mm = 0;
            var ss = 0;
            if (myTimer > 0)
            {
                // Example: 3725 seconds gives 1 hour, 2 minutes and 5 seconds, shown as 1:02:05.
                hh = Mathf.FloorToInt(myTimer / 3600);
                mm = Mathf.FloorToInt((myTimer / 60) - (hh * 60));
                ss = Mathf.FloorToInt(myTimer - (mm * 60) - (hh * 3600));
            }
            else
            {
                // The action runs once, on the first frame at or below zero; the label then reads
                // 0:00.
                timerEnabled = false;
                if (action != null) action.Invoke();
            }

            if (hh > 0)
            {
                if (hideSeconds)
                {                    
                    myLabel.text = string.Format("{0:0}:{1:00}", hh, mm);
                }
                else
                {
                    myLabel.text = string.Format("{0:0}:{1:00}:{2:00}", hh, mm, ss);
                }
            }
            else
            {
                myLabel.text = string.Format("{0:0}:{1:00}", mm, ss);
            }
        }
        else if (invisibleTimerEnabled)
        {
            // The hidden timer uses scaled time, unlike the visible one, so fast-forward shortens
            // it.
            myTimer -= Time.deltaTime;
            if (myTimer <= 0)
            {
                invisibleTimerEnabled = false;
                if (action != null) action.Invoke();
            }
            myLabel.text = string.Format("{0:0}:{1:00}", 0, 0);
        }
    }

    /// <summary>
    /// A positive timer runs visibly; otherwise a positive invisibleTimeout runs hidden, and if
    /// both are zero or less nothing starts.
    /// </summary>
    public void SetTimer(float timer, int invisibleTimeout = 0, bool hideSeconds = false)
    {
        this.hideSeconds = hideSeconds;

        myTimer = timer;
        if (timer > 0)
        {
            timerEnabled = true;
            invisibleTimerEnabled = false;
        }
        else if (invisibleTimeout > 0)
        {
            myTimer = invisibleTimeout;
            timerEnabled = false;
            invisibleTimerEnabled = true;
        }
    }
}
