/*
 * A pooled HUD health bar whose value setter clamps to the range 0 to 1 before writing the slider,
 * so 1.4 shows as full.
 */
using UnityEngine;

using OBREZA.UI;

public class PopupHealthBar : PopupHudWidget
{
	public UISlider slider;
	public UISprite fillSprite;
	public UISprite levelSprite;
	public UILabel level;

	public TweenAlpha tweenAlpha;

	public float value
	{
		set { slider.value = Mathf.Clamp01(value); }
		get { return slider.value; }
	}

	void Start()
	{
	}
}
