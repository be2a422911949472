// Stand-in for NGUI's UIPanel: keeps its alpha and clip offset; draws nothing.
using UnityEngine;

public class UIPanel : UIRect
{
    float mAlpha = 1f;
    public Vector2 clipOffset;

    public override float alpha { get => mAlpha; set => mAlpha = Mathf.Clamp01(value); }
    public void Refresh() { }
    public void SetDirty() { }
}
