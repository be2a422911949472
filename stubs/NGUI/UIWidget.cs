// Stand-in for NGUI's UIRect and UIWidget: the base of widgets and panels (alpha, anchors kept, not applied);
// a widget keeps its colour, alpha, size and pivot, draws nothing.
using System;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    [Serializable]
    public class AnchorPoint { public int absolute; }

    public AnchorPoint topAnchor = new AnchorPoint();
    public abstract float alpha { get; set; }
}

public class UIWidget : UIRect
{
    public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

    public Color color = Color.white;
    public int width = 100;
    public int height = 100;
    public Pivot pivot = Pivot.Center;

    public override float alpha { get => color.a; set => color.a = Mathf.Clamp01(value); }
    public virtual void MakePixelPerfect() { }
    public void MarkAsChanged() { }
    public void SetDirty() { }
}
