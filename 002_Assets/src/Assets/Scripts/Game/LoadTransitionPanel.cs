/*
 * A fade panel for load transitions that starts and ends transparent. It overrides the show and
 * hide completion steps so both release the touch blocker and clear _isAnimating. Hiding resets
 * alpha to 0 before PanelDidHide runs.
 */
using UnityEngine;


public class LoadTransitionPanel : AnimatedPanel 
{
	public UISprite mushroom;

	// Use this for initialization
	void Start () 
	{
		panel.alpha = 0f;
	}


	protected override void PanelWillShow()
	{	
		base.PanelWillShow();
	}

	protected override void PanelDidShow()
	{
		base.PanelDidShow();
	}

	protected override void PanelWillHide()
	{
		base.PanelWillHide();
	}

	protected override void PanelDidHide()
	{
		base.PanelDidHide();
	}



	protected override void OnShowFinished()
	{
		PanelDidShow();
		TouchBlockerPanel.Unblock();

		panel.SetDirty();
	
		_isAnimating = false;
	}

	
	protected override void OnHideFinished()
	{
		TouchBlockerPanel.Unblock();
		panel.alpha = 0f;

		PanelDidHide();
	
		_isAnimating = false;
	}
}
