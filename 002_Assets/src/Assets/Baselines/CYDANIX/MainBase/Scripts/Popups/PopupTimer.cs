/*
 * Drives a HUD popup with a time label and a slider that fades in and out through a TweenAlpha.
 * Setting time rewrites the label as days, hours, minutes and seconds, and rate passes straight
 * through to the slider. Start hides the popup once, so it starts faded out until ShowTimer is
 * called.
 */
using UnityEngine;

public class PopupTimer : PopupHudWidget {
    [SerializeField]
    private UILabel timerLabel = null;
    [SerializeField]
    private UISlider slider = null;
    [SerializeField]
    private TweenAlpha timerAlphaTween;

    private float _time = 0.0f;
    
    // Is this being shown? Since we need access to this.
    private bool _isShowingTimer = true;

    public bool isShowingTimer {
        get { return _isShowingTimer; }
    }
    
    public float time {
        get { return _time; }
        set{
            _time = value;
            if (timerLabel) {
                // Whole seconds are split into units. For example, 90061.7 truncates to 90061,
                // which is 1d 01h 01m 01s and shows as "01d01h01m01s". Any unit above seconds that
                // is zero is left out, even in the middle: 86401 gives "01d01s" and 59 gives
                // "59s".
                int t = (int)_time;
                int s = t % 60;
			    t /= 60;
			    int m = t % 60;
			    t /= 60;
			    int h = t % 24;
			    t /= 24;
			    int d = t;
			
			    System.Text.StringBuilder builder = new System.Text.StringBuilder();
			    if (d > 0) { builder.Append(d.ToString("D2")); builder.Append("d"); }
			    if (h > 0) { builder.Append(h.ToString("D2")); builder.Append("h"); }
			    if (m > 0) { builder.Append(m.ToString("D2")); builder.Append("m"); }
			    builder.Append(s.ToString("D2")); builder.Append("s");
			    timerLabel.text = builder.ToString();
            }
        }
    }

    public float rate {
        get { return slider.value; }
        set { slider.value = value; }
    }

	public void ShowTimer() {
        // If no tween was set in the inspector, one is looked up on this object the first time it
        // is needed.
        if (!timerAlphaTween) {
            timerAlphaTween = GetComponent<TweenAlpha>();
        }
        if (timerAlphaTween) {
            timerAlphaTween.PlayForward();
        }
		_isShowingTimer = true;
	}
	
	public void HideTimer() {
        if (!timerAlphaTween) {
            timerAlphaTween = GetComponent<TweenAlpha>();
        }
        if (timerAlphaTween) {
            timerAlphaTween.PlayReverse();
        }
		_isShowingTimer = false;
	}

    void Start() {
        // _isShowingTimer starts true, so this hides the popup unless HideTimer already ran.
        if (_isShowingTimer) {
            HideTimer();
        }
    }
}
