// Stand-in for NGUI's UIProgressBar, UISlider and UIScrollBar: keep a 0..1 value (snapped to numberOfSteps);
// a change runs onChange with UIProgressBar.current set; alpha is passed to the widgets below.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
    public static UIProgressBar current;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    public int numberOfSteps;
    float mValue = 1f;
    float mAlpha = 1f;

    public float value
    {
        get => numberOfSteps > 1 ? Mathf.Round(mValue * (numberOfSteps - 1)) / (numberOfSteps - 1) : mValue;
        set
        {
            float before = this.value;
            mValue = Mathf.Clamp01(value);
            if (before == this.value) return;
            var prev = current;
            current = this;
            try { EventDelegate.Execute(onChange); }
            finally { current = prev; }
        }
    }

    public float alpha
    {
        get => mAlpha;
        set { mAlpha = value; foreach (var w in GetComponentsInChildren<UIWidget>(true)) w.alpha = value; }
    }
}

public class UISlider : UIProgressBar { }

public class UIScrollBar : UISlider { }
