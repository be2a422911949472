// Stand-in for NGUI's UIToggle: keeps its value; a change runs onChange with UIToggle.current set; toggles sharing a
// non-zero group are exclusive; activeSprite (the check mark) shows only when checked; a click (OnClick) flips the
// value (a checked group member stays checked).
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : MonoBehaviour
{
    public static UIToggle current;
    public int group;
    public UIWidget activeSprite;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    bool mValue;

    public bool value
    {
        get => mValue;
        set
        {
            if (mValue == value) return;
            if (value && group != 0)
                foreach (var t in FindObjectsOfType<UIToggle>())
                    if (t != this && t.group == group) t.value = false;
            mValue = value;
            if (activeSprite != null) activeSprite.alpha = value ? 1f : 0f;
            var prev = current;
            current = this;
            try { EventDelegate.Execute(onChange); }
            finally { current = prev; }
        }
    }

    public void OnClick()
    {
        if (enabled && (group == 0 || !mValue)) value = !mValue;
    }
}
