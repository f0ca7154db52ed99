// Stand-in for NGUI's tweens: UITweener, TweenAlpha/Position/Scale/Color/Rotation/Width/Height, IgnoreTimeScale.
using System;
using System.Collections.Generic;
using UnityEngine;

// Drives a factor from 0 to 1 over the duration (after the delay) and hands the eased value
// to OnUpdate. In real time by default, so a paused game still animates its interface.
public abstract class UITweener : MonoBehaviour
{
    public enum Method
    {
        Linear,
        EaseIn,
        EaseOut,
        EaseInOut,
        BounceIn,
        BounceOut,
    }

    public enum Style
    {
        Once,
        Loop,
        PingPong,
    }

    // The tween whose onFinished is running.
    public static UITweener current;

    // Set by the game (QualityDetection) to its quality test; kept for the game's use.
    public static Func<Quality, bool> QualityIsAtmost;

    public Method method = Method.Linear;
    public Style style = Style.Once;
    public float delay = 0f;
    public float duration = 1f;
    public bool steeperCurves = false;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    [NonSerialized] bool mStarted = false;
    [NonSerialized] float mStartTime = 0f;
    [NonSerialized] float mLastReal = -1f;
    [NonSerialized] float mDuration = 0f;
    [NonSerialized] float mAmountPerDelta = 1000f;
    [NonSerialized] float mFactor = 0f;

    // Signed change of the factor per second: negative when playing in reverse.
    public float amountPerDelta
    {
        get
        {
            if (mDuration != duration)
            {
                mDuration = duration;
                mAmountPerDelta = Mathf.Abs(duration > 0f ? 1f / duration : 1000f) * Mathf.Sign(mAmountPerDelta);
            }
            return mAmountPerDelta;
        }
    }

    public float tweenFactor
    {
        get { return mFactor; }
        set { mFactor = Mathf.Clamp01(value); }
    }

    /// <summary>
    /// Always real time in this stub. NGUI's UITweener has an ignoreTimeScale flag and follows the
    /// scaled game clock when that flag is off, so a tween here keeps running while Time.timeScale
    /// is zero.
    /// </summary>
    float Now
    {
        get { return Time.realtimeSinceStartup; }
    }

    float Delta()
    {
        float now = Time.realtimeSinceStartup;
        float d = mLastReal < 0f ? 0f : Mathf.Max(0f, now - mLastReal);
        mLastReal = now;
        return d;
    }

    protected virtual void OnEnable()
    {
        mLastReal = Time.realtimeSinceStartup;
    }

    protected virtual void Start()
    {
        Update();
    }

    protected virtual void OnDisable()
    {
        mStarted = false;
    }

    protected virtual void Update()
    {
        float delta = Delta();
        if (!mStarted)
        {
            mStarted = true;
            mStartTime = Now + delay;
        }
        if (Now < mStartTime)
        {
            return;
        }
        mFactor += amountPerDelta * delta;

        if (style == Style.Loop)
        {
            if (mFactor > 1f) mFactor -= Mathf.Floor(mFactor);
        }
        else if (style == Style.PingPong)
        {
            if (mFactor > 1f)
            {
                mFactor = 1f - (mFactor - Mathf.Floor(mFactor));
                mAmountPerDelta = -mAmountPerDelta;
            }
            else if (mFactor < 0f)
            {
                mFactor = -mFactor;
                mFactor -= Mathf.Floor(mFactor);
                mAmountPerDelta = -mAmountPerDelta;
            }
        }

        if (style == Style.Once && (duration == 0f || mFactor > 1f || mFactor < 0f))
        {
            mFactor = Mathf.Clamp01(mFactor);
            Sample(mFactor, true);
            if (duration == 0f || (mFactor == 1f && mAmountPerDelta > 0f) || (mFactor == 0f && mAmountPerDelta < 0f))
            {
                enabled = false;
            }
            Finish();
        }
        else
        {
            Sample(mFactor, false);
        }
    }

    // Runs onFinished once with current set; delegates that are not one-shot stay for next time.
    void Finish()
    {
        if (current != null)
        {
            return;
        }
        current = this;
        List<EventDelegate> list = onFinished;
        if (list != null)
        {
            onFinished = new List<EventDelegate>();
            EventDelegate.Execute(list);
            foreach (EventDelegate ed in list)
            {
                if (ed != null && !ed.oneShot && !onFinished.Contains(ed)) onFinished.Add(ed);
            }
        }
        current = null;
    }

    public void Sample(float factor, bool isFinished)
    {
        float val = Mathf.Clamp01(factor);
        switch (method)
        {
            case Method.EaseIn:
                val = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - val));
                if (steeperCurves) val *= val;
                break;
            case Method.EaseOut:
                val = Mathf.Sin(0.5f * Mathf.PI * val);
                if (steeperCurves)
                {
                    val = 1f - val;
                    val = 1f - val * val;
                }
                break;
            case Method.EaseInOut:
                val = val - Mathf.Sin(val * 2f * Mathf.PI) / (2f * Mathf.PI);
                if (steeperCurves)
                {
                    val = val * 2f - 1f;
                    float sign = Mathf.Sign(val);
                    val = 1f - Mathf.Abs(val);
                    val = 1f - val * val;
                    val = sign * val * 0.5f + 0.5f;
                }
                break;
            case Method.BounceIn:
                val = Bounce(val);
                break;
            case Method.BounceOut:
                val = 1f - Bounce(1f - val);
                break;
        }
        // NGUI passes the eased value through the tweener's animationCurve before OnUpdate. This
        // stub has no curve, so OnUpdate receives the eased value directly.
        OnUpdate(val, isFinished);
    }

    static float Bounce(float val)
    {
        if (val < 0.363636f) return 7.5685f * val * val;
        if (val < 0.727272f) { val -= 0.545454f; return 7.5625f * val * val + 0.75f; }
        if (val < 0.90909f) { val -= 0.818181f; return 7.5625f * val * val + 0.9375f; }
        val -= 0.9545454f;
        return 7.5625f * val * val + 0.984375f;
    }

    public void Play(bool forward)
    {
        mAmountPerDelta = Mathf.Abs(amountPerDelta);
        if (!forward) mAmountPerDelta = -mAmountPerDelta;
        mLastReal = Time.realtimeSinceStartup;
        enabled = true;
        Update();
    }

    public void PlayForward()
    {
        Play(true);
    }

    // Back to the start of the current direction, to play again from there.
    public void ResetToBeginning()
    {
        mStarted = false;
        mFactor = amountPerDelta < 0f ? 1f : 0f;
        Sample(mFactor, false);
    }

    public void Reset()
    {
        ResetToBeginning();
    }

    protected abstract void OnUpdate(float factor, bool isFinished);

    // Adds the tween to the object (or reuses its one) and starts it from the beginning.
    public static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T comp = go.GetComponent<T>();
        if (comp == null)
        {
            comp = go.AddComponent<T>();
        }
        // NGUI's Begin also sets delay to zero and clears onFinished. This stub keeps both, so a
        // delay or finish delegate left from an earlier run still applies to the restarted tween.
        comp.mStarted = false;
        comp.duration = duration;
        comp.mFactor = 0f;
        comp.mAmountPerDelta = Mathf.Abs(comp.amountPerDelta);
        comp.mLastReal = Time.realtimeSinceStartup;
        comp.style = Style.Once;
        comp.enabled = true;
        return EndAtOnce(comp, duration);
    }

    // A tween of no duration shows its end value at once and stops.
    protected static T EndAtOnce<T>(T comp, float duration) where T : UITweener
    {
        if (duration <= 0f)
        {
            comp.Sample(1f, true);
            comp.enabled = false;
        }
        return comp;
    }
}

// Alpha of the panel on the object, else its widget, else the first widget below it.
public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    [NonSerialized] UIPanel mPanel;
    [NonSerialized] UIWidget mWidget;
    [NonSerialized] bool mCached;

    void Cache()
    {
        mCached = true;
        mPanel = GetComponent<UIPanel>();
        if (mPanel == null) mWidget = GetComponent<UIWidget>();
        // NGUI's TweenAlpha also falls back to a SpriteRenderer or the renderer's material before
        // searching the children. This stub looks only for a panel or widget, and when it finds
        // neither it reads 1 and writes nothing.
        if (mPanel == null && mWidget == null) mWidget = GetComponentInChildren<UIWidget>();
    }

    public float value
    {
        get
        {
            if (!mCached) Cache();
            if (mPanel != null) return mPanel.alpha;
            return mWidget != null ? mWidget.alpha : 1f;
        }
        set
        {
            if (!mCached) Cache();
            if (mPanel != null) mPanel.alpha = value;
            else if (mWidget != null) mWidget.alpha = value;
        }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = Mathf.Lerp(from, to, factor);
    }

    public static TweenAlpha Begin(GameObject go, float duration, float alpha)
    {
        TweenAlpha comp = UITweener.Begin<TweenAlpha>(go, duration);
        comp.from = comp.value;
        comp.to = alpha;
        return EndAtOnce(comp, duration);
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    public Vector3 value
    {
        get { return transform.localPosition; }
        set { transform.localPosition = value; }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = from * (1f - factor) + to * factor;
    }

    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        TweenPosition comp = UITweener.Begin<TweenPosition>(go, duration);
        comp.from = comp.value;
        comp.to = pos;
        return EndAtOnce(comp, duration);
    }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    public Vector3 value
    {
        get { return transform.localScale; }
        set { transform.localScale = value; }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = from * (1f - factor) + to * factor;
    }

    public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
    {
        TweenScale comp = UITweener.Begin<TweenScale>(go, duration);
        comp.from = comp.value;
        comp.to = scale;
        return EndAtOnce(comp, duration);
    }
}

// Colour of the widget on the object, else of its renderer's material.
public class TweenColor : UITweener
{
    public Color from = Color.white;
    public Color to = Color.white;

    [NonSerialized] UIWidget mWidget;
    [NonSerialized] bool mCached;

    void Cache()
    {
        mCached = true;
        mWidget = GetComponent<UIWidget>();
    }

    public Color value
    {
        get
        {
            if (!mCached) Cache();
            if (mWidget != null) return mWidget.color;
            Renderer ren = GetComponent<Renderer>();
            return ren != null && ren.material != null ? ren.material.color : Color.white;
        }
        set
        {
            if (!mCached) Cache();
            if (mWidget != null)
            {
                mWidget.color = value;
                return;
            }
            Renderer ren = GetComponent<Renderer>();
            if (ren != null && ren.material != null) ren.material.color = value;
        }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = new Color(Mathf.Lerp(from.r, to.r, factor), Mathf.Lerp(from.g, to.g, factor),
            Mathf.Lerp(from.b, to.b, factor), Mathf.Lerp(from.a, to.a, factor));
    }

    public static TweenColor Begin(GameObject go, float duration, Color color)
    {
        TweenColor comp = UITweener.Begin<TweenColor>(go, duration);
        comp.from = comp.value;
        comp.to = color;
        return EndAtOnce(comp, duration);
    }
}

// Euler angles, each lerped.
public class TweenRotation : UITweener
{
    public Vector3 from;
    public Vector3 to;

    public Quaternion value
    {
        get { return transform.localRotation; }
        set { transform.localRotation = value; }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = Quaternion.Euler(Mathf.Lerp(from.x, to.x, factor), Mathf.Lerp(from.y, to.y, factor), Mathf.Lerp(from.z, to.z, factor));
    }

    public static TweenRotation Begin(GameObject go, float duration, Quaternion rot)
    {
        TweenRotation comp = UITweener.Begin<TweenRotation>(go, duration);
        comp.from = comp.value.eulerAngles;
        comp.to = rot.eulerAngles;
        return EndAtOnce(comp, duration);
    }
}

public class TweenWidth : UITweener
{
    public int from = 100;
    public int to = 100;

    [NonSerialized] UIWidget mWidget;

    public int value
    {
        get { if (mWidget == null) mWidget = GetComponent<UIWidget>(); return mWidget != null ? mWidget.width : 0; }
        set { if (mWidget == null) mWidget = GetComponent<UIWidget>(); if (mWidget != null) mWidget.width = value; }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = Mathf.RoundToInt(from * (1f - factor) + to * factor);
    }

    public static TweenWidth Begin(UIWidget widget, float duration, int width)
    {
        TweenWidth comp = UITweener.Begin<TweenWidth>(widget.gameObject, duration);
        comp.mWidget = widget;
        comp.from = widget.width;
        comp.to = width;
        return EndAtOnce(comp, duration);
    }
}

public class TweenHeight : UITweener
{
    public int from = 100;
    public int to = 100;

    [NonSerialized] UIWidget mWidget;

    public int value
    {
        get { if (mWidget == null) mWidget = GetComponent<UIWidget>(); return mWidget != null ? mWidget.height : 0; }
        set { if (mWidget == null) mWidget = GetComponent<UIWidget>(); if (mWidget != null) mWidget.height = value; }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = Mathf.RoundToInt(from * (1f - factor) + to * factor);
    }

    public static TweenHeight Begin(UIWidget widget, float duration, int height)
    {
        TweenHeight comp = UITweener.Begin<TweenHeight>(widget.gameObject, duration);
        comp.mWidget = widget;
        comp.from = widget.height;
        comp.to = height;
        return EndAtOnce(comp, duration);
    }
}

// Base for scripts that count real time whatever the time scale.
public class IgnoreTimeScale : MonoBehaviour
{
    [NonSerialized] float mTimeStart = -1f;
    [NonSerialized] float mTimeDelta = 0f;

    protected virtual void OnEnable()
    {
        mTimeStart = Time.realtimeSinceStartup;
        mTimeDelta = 0f;
    }

    // Real seconds since the previous call (or since the script was enabled).
    protected float UpdateRealTimeDelta()
    {
        float now = Time.realtimeSinceStartup;
        mTimeDelta = mTimeStart < 0f ? 0f : Mathf.Max(0f, now - mTimeStart);
        mTimeStart = now;
        return mTimeDelta;
    }
}
