/*
 * Shows and hides a panel by playing every UITweener under it forward or in reverse, and reports
 * completion once all of them have stopped. The tweens are collected on first access, and each one
 * gets TweensFinished as its finish callback. That callback returns while any tween is still
 * enabled, so only the last tween to end clears animating. It then calls PanelDidShow, or sets
 * alpha to 0 and calls PanelDidHide.
 */
using UnityEngine;

/// <summary>
/// A simple alternative to PanelController.
/// Uses UITweeners to animate panels.
/// </summary>
public class TransitionPanel : PanelController
{
	private UITweener[] _tweens;
	public UITweener[] tweens
	{
		get
		{
			if( _tweens == null)
			{
				_tweens = gameObject.GetComponentsInChildren<UITweener>();
				foreach (UITweener tween in tweens)
				{
					tween.AddOnFinished( new EventDelegate.Callback( TweensFinished ) );
				}
			}
			return _tweens;
		}
	}

	bool showing = false;
	bool animating = false;

	public bool isAnimating { get { return animating; } }

	[ContextMenu("Show")]
	public override void Show()
	{
		panel.alpha = 1f;
		showing = true;
		PanelWillShow();
		PlayTweensForward();
	}

	[ContextMenu("Hide")]
	public override void Hide()
	{
		showing = false;
		PanelWillHide ();
		PlayTweensReverse();
	}

	void PlayTweensForward()
	{
		animating = true;
		foreach (UITweener tween in tweens)
		{
			tween.PlayForward();
		}
	}

	void PlayTweensReverse()
	{
		animating = true;
		foreach (UITweener tween in tweens)
		{
			tween.PlayReverse();
		}
	}

	void ToggleTweens()
	{
		animating = true;
		foreach (UITweener tween in tweens)
		{
			tween.Toggle();
		}
	}

	void TweensFinished()
	{
		foreach (UITweener tween in tweens)
		{
			if (tween.enabled)
			{
				return;
			}
		}

		animating = false;

		if (showing)
		{
			PanelDidShow();
		}
		else
		{
			panel.alpha = 0f;
			PanelDidHide();
		}
	}
}
