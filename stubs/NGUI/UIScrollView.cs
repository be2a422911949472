// Stand-in for NGUI's UIScrollView, UIDragScrollView and SpringPanel: a scroll view remembers where its panel started and
// ResetPosition moves it back; a SpringPanel moves its panel toward target over time (shifting the clip offset
// the other way, as NGUI does) and disables itself on arrival.
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class UIScrollView : MonoBehaviour
{
    Vector3 mStartPos;
    Vector2 mStartClip;
    bool mInit;

    void Awake() => Init();

    void Init()
    {
        if (mInit) return;
        mInit = true;
        mStartPos = transform.localPosition;
        var p = GetComponent<UIPanel>();
        if (p != null) mStartClip = p.clipOffset;
    }

    public void ResetPosition()
    {
        Init();
        var s = GetComponent<SpringPanel>();
        if (s != null) s.enabled = false;
        transform.localPosition = mStartPos;
        var p = GetComponent<UIPanel>();
        if (p != null) p.clipOffset = mStartClip;
    }
}

public class UIDragScrollView : MonoBehaviour
{
    public UIScrollView scrollView;
}

public class SpringPanel : MonoBehaviour
{
    public Vector3 target = Vector3.zero;
    public float strength = 10f;

    void Update()
    {
        var before = transform.localPosition;
        var after = Vector3.Lerp(before, target, 1f - Mathf.Exp(-strength * Time.unscaledDeltaTime));
        if ((after - target).sqrMagnitude < 0.01f) { after = target; enabled = false; }
        transform.localPosition = after;
        var p = GetComponent<UIPanel>();
        if (p != null) p.clipOffset -= new Vector2(after.x - before.x, after.y - before.y);
    }
}
