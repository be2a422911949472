// Stand-in for NGUI's TypewriterEffect: ResetToBeginning takes the label's text and reveals it charsPerSecond
// (unscaled time); Finish shows it whole at once; the end runs onFinished.
using System.Collections.Generic;
using UnityEngine;

public class TypewriterEffect : MonoBehaviour
{
    public int charsPerSecond = 20;
    public List<EventDelegate> onFinished = new List<EventDelegate>();
    UILabel mLabel;
    string mFull = "";
    float mShown;
    bool mActive;

    public bool isActive => mActive;

    public void ResetToBeginning()
    {
        mLabel = GetComponent<UILabel>();
        if (mLabel == null) return;
        mFull = mLabel.text ?? "";
        mShown = 0f;
        mActive = true;
        mLabel.text = "";
    }

    public void Finish()
    {
        if (!mActive) return;
        mActive = false;
        if (mLabel != null) mLabel.text = mFull;
        EventDelegate.Execute(onFinished);
    }

    void Update()
    {
        if (!mActive) return;
        mShown += charsPerSecond * Time.unscaledDeltaTime;
        if (mShown >= mFull.Length || mLabel == null) Finish();
        else mLabel.text = mFull.Substring(0, (int)mShown);
    }
}
