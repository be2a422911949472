// Stand-in for NGUI's UITweener, TweenAlpha and TweenScale: a tween moves its value from `from` to `to` over duration
// (after delay) in Update, on game time or unscaled time; Once tweens then disable themselves and run onFinished.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public enum Style { Once, Loop, PingPong }

    public Style style = Style.Once;
    public float duration = 1f;
    public float delay;
    public bool ignoreTimeScale = true;
    public List<EventDelegate> onFinished = new List<EventDelegate>();
    float mFactor, mDir = 1f, mWait;
    bool mStarted;

    /// <summary>
    /// OnUpdate gets the raw linear factor here, while NGUI's tweener first shapes it by its method
    /// and animationCurve before passing it on.
    /// </summary>
    protected abstract void OnUpdate(float factor);

    protected void Update()
    {
        float dt = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        if (!mStarted) { mStarted = true; mWait = delay; }
        if (mWait > 0f) { mWait -= dt; return; }
        mFactor += (duration > 0f ? dt / duration : 1f) * mDir;
        if (style == Style.Loop && mFactor > 1f) mFactor -= Mathf.Floor(mFactor);
        else if (style == Style.PingPong && (mFactor > 1f || mFactor < 0f))
        {
            mFactor = mFactor > 1f ? 2f - mFactor : -mFactor;
            mDir = -mDir;
        }
        if (style == Style.Once && (mDir > 0f ? mFactor >= 1f : mFactor <= 0f))
        {
            mFactor = Mathf.Clamp01(mFactor);
            OnUpdate(mFactor);
            enabled = false;
            EventDelegate.Execute(onFinished);
        }
        else OnUpdate(mFactor);
    }

    public void Play(bool forward)
    {
        mDir = forward ? 1f : -1f;
        enabled = true;
    }

    public void PlayForward() => Play(true);
    public void PlayReverse() => Play(false);
    public void Toggle() => Play(mFactor <= 0f);

    public void ResetToBeginning()
    {
        mStarted = false;
        mFactor = mDir < 0f ? 1f : 0f;
        OnUpdate(mFactor);
    }

    public void AddOnFinished(EventDelegate.Callback callback) => EventDelegate.Add(onFinished, callback);
}

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    protected override void OnUpdate(float factor)
    {
        var r = GetComponent<UIRect>();
        if (r != null) r.alpha = Mathf.Lerp(from, to, factor);
    }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    protected override void OnUpdate(float factor) => transform.localScale = Vector3.Lerp(from, to, factor);
}
