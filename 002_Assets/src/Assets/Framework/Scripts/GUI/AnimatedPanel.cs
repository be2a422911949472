// A panel that fades in and out over `duration` seconds, blocking touches meanwhile, with the PanelController hooks around it.
using System.Collections;
using UnityEngine;

public class AnimatedPanel : PanelController
{
	public float duration = 0.2f;
	public string sfxDidHide;

	protected bool _isAnimating;
	private IEnumerator fading;

	public bool isAnimating
	{
		get { return _isAnimating; }
	}

	public override void Show()
	{
		// A panel that is already fully shown with no fade running is left alone. During a fade,
		// Show turns it around from the current alpha.
		if (panel.alpha == 1f && !_isAnimating)
		{
			return;
		}
		gameObject.SetActive(true);
		StartFade();
		PanelWillShow();
		StartCoroutine(fading = Fade(1f));
	}

	public override void Hide()
	{
		if (panel.alpha == 0f && !_isAnimating)
		{
			return;
		}
		StartFade();
		PanelWillHide();
		StartCoroutine(fading = Fade(0f));
	}

	private void StartFade()
	{
		// When a fade is still running, it is stopped and keeps the touch block it already took.
		// Block and Unblock therefore pair up once per whole animation, not once per call.
		if (_isAnimating)
		{
			StopCoroutine(fading);
		}
		else
		{
			TouchBlockerPanel.Block();
		}
		_isAnimating = true;
	}

	private IEnumerator Fade(float to)
	{
		float from = panel.alpha;
		// Uses unscaled time, so the fade still runs when the time scale is zero. With duration
		// 0.2 and a start alpha of 0.5, alpha is 0.75 after 0.1 s of a Show.
		for (float t = 0f; t < duration; t += Time.unscaledDeltaTime)
		{
			panel.alpha = Mathf.Lerp(from, to, t / duration);
			yield return null;
		}
		panel.alpha = to;
		if (to == 1f)
		{
			OnShowFinished();
		}
		else
		{
			OnHideFinished();
		}
	}

	protected virtual void OnShowFinished()
	{
		PanelDidShow();
		TouchBlockerPanel.Unblock();
		_isAnimating = false;
	}

	protected virtual void OnHideFinished()
	{
		if (!string.IsNullOrEmpty(sfxDidHide))
			MasterAudio.PlaySoundAndForget(sfxDidHide);

		TouchBlockerPanel.Unblock();
		panel.alpha = 0f;
		_isAnimating = false;
		PanelDidHide();
	}
}
