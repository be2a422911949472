// Stand-in for NGUI's UIButton: OnClick (sent by a click) runs the onClick list with UIButton.current set, when enabled;
// normalSprite, normalSprite2D and defaultColor are applied to the button's own sprite/widget.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
    public static UIButton current;
    public List<EventDelegate> onClick = new List<EventDelegate>();
    string mNormalSprite;
    Color mDefaultColor = Color.white;

    public string normalSprite
    {
        get => mNormalSprite;
        set { mNormalSprite = value; var s = GetComponent<UISprite>(); if (s != null) s.spriteName = value; }
    }

    public Sprite normalSprite2D
    {
        get { var s = GetComponent<UI2DSprite>(); return s != null ? s.sprite2D : null; }
        set { var s = GetComponent<UI2DSprite>(); if (s != null) s.sprite2D = value; }
    }

    public Color defaultColor
    {
        get => mDefaultColor;
        set { mDefaultColor = value; var w = GetComponent<UIWidget>(); if (w != null) w.color = value; }
    }

    // A button with a collider is enabled when both it and its collider are.
    public bool isEnabled
    {
        get { var c = GetComponent<Collider>(); return enabled && (c == null || c.enabled); }
        set { var c = GetComponent<Collider>(); if (c != null) c.enabled = value; else enabled = value; }
    }

    public void OnClick()
    {
        if (current != null || !isEnabled) return;
        current = this;
        try { EventDelegate.Execute(onClick); }
        finally { current = null; }
    }
}
