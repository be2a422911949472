/*
 * Drives the scripted tutorial dialogue panel through one scene instance, which Awake registers
 * and every static entry point uses. DoTutorial and the DoTutorialSeries overloads show the panel,
 * then run coroutines that type out localized lines and wait for taps; Dismiss is the tap handler
 * that advances them. ShowTutorialArrow separately limits UI input to a single button by moving it
 * to the "Tutorial" layer and masking the event camera. Its coroutine ends only after that button
 * is clicked and input is restored. The fields doingTutorial and waitingForDismiss, together with
 * the typewriter's state, decide what each tap does.
 */
using OBREZA.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Tutorial : AnimatedPanel {
	private static Tutorial _instance;
	
	[SerializeField] private Animator characterRootAnimator;
	[SerializeField] private TypewriterEffect typeEffect;
	[SerializeField] private UILabel dialogueLabel;
	[SerializeField] private UISprite eyesAnimation;
	[SerializeField] private UITweener arrowTween;
	[SerializeField] private Transform arrow;
	
	private bool doingTutorial;
	private string savedText = string.Empty;
	private UICamera _eventCamera;
	private UICamera _mainCamera;
	private UIButton tutorialButton;
	
	public static Tutorial instance {
		get {
			return _instance;
		}
	}

	public UICamera eventCamera
	{
		get
		{
			// Looked up lazily from the NGUI camera that renders this panel's layer; it stays null
			// until such a camera exists.
			if (_eventCamera == null){
				var eventCamera = NGUITools.FindCameraForLayer(gameObject.layer);
				if ( eventCamera != null ){
					_eventCamera = eventCamera.GetComponent<UICamera>();
				}
			}
			return _eventCamera;
		}
	}

	public UICamera mainCamera
	{
		get
		{
			if (_mainCamera == null)
			{
				var mainCamera = Camera.main;
				if (mainCamera != null)
				{
					_mainCamera = mainCamera.GetComponent<UICamera>();
				}
			}
			return _mainCamera;
		}
	}
	
	/// <summary>
	/// Every static method dereferences _instance, so this panel must have awoken before any of
	/// them is called. It starts fully transparent with empty text.
	/// </summary>
	private void Awake() {
		_instance = this;
		
		panel.alpha = 0;
		dialogueLabel.text = string.Empty;
	}
	
	protected override void PanelWillShow() {
		if ( GameConfig.IsHiDef ) {
			eyesAnimation.transform.localPosition = new Vector3(-31, 55, 0);
		}
		else {
			eyesAnimation.transform.localPosition = new Vector3(-15, 58, 0);
		}
	}

	protected override void PanelDidShow()
	{
		if (characterRootAnimator)
		{
			characterRootAnimator.enabled = true;
		}
	}
	
	protected override void PanelWillHide() {
		if (characterRootAnimator)
		{
			characterRootAnimator.enabled = false;
		}
	}
	
	/// <summary>
	/// The previously highlighted button is returned to the "UI" layer first, so at most one button
	/// sits on the tutorial layer at a time.
	/// </summary>
	private void _ShowTutorialArrow(UIButton button, Vector3 offset, float rotation){
		
		//前の矢印削除
		if (tutorialButton!=null)
		{
			var defaultLayer = LayerMask.NameToLayer("UI");	
			tutorialButton.gameObject.layer = defaultLayer;
			
			tutorialButton = null;
		}
		
		if (button != null){
			tutorialButton = button;
			
			//表示
			var tutorialLayer = LayerMask.NameToLayer("Tutorial");
			
			button.gameObject.layer = tutorialLayer;
			
			UIEventListener.Get(button.gameObject).onClick += TutorialButtonClick;
			
			// The mask has only the tutorial layer's bit set, so the event camera ignores every
			// other UI element until the button is clicked.
			eventCamera.eventReceiverMask = 1 << tutorialLayer; 
			
			//メインのカメラだけ受付しない
			if (mainCamera != null){
				mainCamera.enabled = false;
			}
			
			//矢印を置く
			Vector3 trg = button.transform.position;
			arrow.transform.position = trg;
			arrow.transform.localPosition += offset;
			
			arrow.transform.localEulerAngles = new Vector3(0, 0, rotation);
			
			arrowTween.PlayForward();
		}else{
			Debug.LogError("TutorialArrow: Button is null!");
		}
	}
	
	/// <summary>
	/// Reverses _ShowTutorialArrow: it unhooks itself, puts the button back on "UI", reopens the
	/// mask to the UI layer, re-enables the main UICamera and plays the arrow tween backwards.
	/// Clearing tutorialButton is what ends the wait loop in ShowTutorialArrow.
	/// </summary>
	private void TutorialButtonClick(GameObject gobj){
		UIEventListener.Get(tutorialButton.gameObject).onClick -= TutorialButtonClick;
			
		var defaultLayer = LayerMask.NameToLayer("UI");	
		tutorialButton.gameObject.layer = defaultLayer;
		
		tutorialButton = null;
		
		eventCamera.eventReceiverMask = 1 << defaultLayer;

		if (mainCamera != null){
			mainCamera.enabled = true;
		}
		
		arrowTween.PlayReverse();
	}
	
	/// <summary>
	/// Callers yield on this coroutine; it finishes on the first frame after the highlighted button
	/// is clicked.
	/// </summary>
	public static IEnumerator ShowTutorialArrow(UIButton button, Vector3 offset, float rotation = 0){
		_instance._ShowTutorialArrow(button, offset, rotation);
		
		while(_instance.tutorialButton != null){
			yield return null;
		}
	}
	
	public static void ShowTutorial(string text = "") {
		
		_instance.savedText = text;
		_instance.gameObject.SetActive(true);
		_instance.Show();
	}
	
	public static Coroutine DoTutorial(string text) {
		ShowTutorial(text);
		return _instance.StartCoroutine(_instance._DoTutorial());
	}
	
	public static Coroutine DoTutorialSeries(string prefix, int count = 1) {
		ShowTutorial(string.Empty);
		return _instance.StartCoroutine(_instance._DoTutorialSeries(prefix, count));
	}
	
	public static Coroutine DoTutorialSeries(string prefix, int start, int end) {
		ShowTutorial(string.Empty);
		return _instance.StartCoroutine(_instance._DoTutorialSeries(prefix, start, end));
	}
	
	/// <summary>
	/// After one tap it shows a fixed closing line and ends once the typewriter has finished.
	/// </summary>
	private IEnumerator _DoTutorial() {
		doingTutorial = true;
		
		yield return WaitForTap();
		
		dialogueLabel.text = "これでテストがおわります。";
		typeEffect.ResetToBeginning();
		
		while (typeEffect.isActive) {
			yield return null;
		}
		
		doingTutorial = false;
	}
	
	/// <summary>
	/// Shows keys prefix_01 up to prefix_count, with the number formatted as two digits. Every line
	/// except the last waits for a tap; the last only waits for typing to finish. Example:
	/// ("quest", 2) shows quest_01, waits for a tap, then types quest_02 and returns. A count of 1
	/// or less shows only prefix_01.
	/// </summary>
	private IEnumerator _DoTutorialSeries(string prefix, int count) {
		typeEffect.Finish();
		dialogueLabel.text = string.Empty;

		doingTutorial = true;

		// Waits for the panel's show animation to end so the first line isn't typed while the
		// panel is still fading in.
		while (isAnimating) {
			yield return null;
		}

		int i = 1;
		for (; i < count; i++) {
			dialogueLabel.text = ReplaceTags(Language.Get(prefix + "_" + i.ToString("00"), "Tutorial"));
			typeEffect.ResetToBeginning();
			
			yield return WaitForTap();
		}
		dialogueLabel.text = ReplaceTags(Language.Get(prefix + "_" + i.ToString("00"), "Tutorial"));
		typeEffect.ResetToBeginning();

		while (typeEffect.isActive) {
			yield return null;
		}
		
		doingTutorial = false;
	}
	
	/// <summary>
	/// Works like the count overload but over start..end inclusive. For example, (p, 3, 5) shows
	/// p_03 and p_04 with a tap after each, then types p_05.
	/// </summary>
	private IEnumerator _DoTutorialSeries(string prefix, int start, int end) {
		typeEffect.Finish();
		dialogueLabel.text = string.Empty;

		doingTutorial = true;

		while (isAnimating) {
			yield return null;
		}

		int i = start;
		for (; i < end; i++) {
			dialogueLabel.text = ReplaceTags(Language.Get(prefix + "_" + i.ToString("00"), "Tutorial"));
			typeEffect.ResetToBeginning();
			
			yield return WaitForTap();
		}
		dialogueLabel.text = ReplaceTags(Language.Get(prefix + "_" + i.ToString("00"), "Tutorial"));
		typeEffect.ResetToBeginning();

		while (typeEffect.isActive) {
			yield return null;
		}
		
		doingTutorial = false;
	}
	
	/// <summary>
	/// Every "{mura}" placeholder is replaced with the player's display name.
	/// </summary>
	private string ReplaceTags(string rawText) {
		return rawText.Replace("{mura}", Game.instance.displayName);
	}
	
	/// <summary>
	/// Each tap does exactly one thing, in this order of priority: hide the panel when no tutorial
	/// is running, otherwise complete the line being typed, otherwise release a pending WaitForTap.
	/// </summary>
	public void Dismiss() {
		if (!doingTutorial) {
			Hide();
		}
		else if (typeEffect.isActive) {
			typeEffect.Finish();
		}
		else if (waitingForDismiss) {
			waitingForDismiss = false;
		}
	}
	
	private bool waitingForDismiss;
	private Coroutine WaitForTap() {
		return StartCoroutine(_WaitForTap());
	}
	
	private IEnumerator _WaitForTap() {
		waitingForDismiss = true;
		while (waitingForDismiss) {
			yield return null;
		}
	}
}
