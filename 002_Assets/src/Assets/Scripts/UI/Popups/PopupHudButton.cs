/*
 * A pooled HUD button that fades and scales in or out with its alpha and scale tweens and records
 * whether it is showing. Show and Hide fetch missing tweens from the same object and skip any that
 * are still absent. The HUDText component is looked up on first use and cached.
 */
using UnityEngine;

using OBREZA.UI;

public class PopupHudButton : PopupHudWidget
{

	private HUDText _hudText;
	public HUDText hudText
	{
		get
		{
			if( _hudText == null )			
				_hudText = gameObject.GetComponent<HUDText>();
			return _hudText;
		}
	}

	public UIButton button;

	public TweenAlpha alphaTween;
	public TweenScale scaleTween;

	public ResourceTypeIcon resourceIcon;

	bool showing = true;

	public bool IsShowing { get { return showing; } }

	public void Show()
	{
		if( alphaTween == null ) alphaTween = GetComponent<TweenAlpha>();
		if( scaleTween == null ) scaleTween = GetComponent<TweenScale>();

		if( alphaTween != null )
			alphaTween.PlayForward();
		if( scaleTween != null )
			scaleTween.PlayForward();

		showing = true;
	}

	public void Hide()
	{
		if( alphaTween == null ) alphaTween = GetComponent<TweenAlpha>();
		if( scaleTween == null ) scaleTween = GetComponent<TweenScale>();

		if( alphaTween != null )
			alphaTween.PlayReverse();
		if( scaleTween != null )
			scaleTween.PlayReverse();

		showing = false;
	}
}
