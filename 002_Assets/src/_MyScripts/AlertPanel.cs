// The message box: a title and a text with a back button, or yes/no buttons (hideBack); the callback gets the answer.
using System;
using UnityEngine;

public class AlertPanel : AnimatedPanel
{
	/// <summary>
	/// Set in Awake, so the static Show methods need a panel that has already awakened.
	/// </summary>
	private static AlertPanel _instance;
	/// <summary>
	/// Static and kept between openings: SetCost must come before a LocalizedShow with showCost, or
	/// the last cost is shown.
	/// </summary>
	private static int cost;

	public UILabel titleLabel;
	public UILabel textLabel;
	public UILabel costLabel;
	public UIButton okButton;
	public UIButton cancelButton;
	public UIButton backButton;

	private Action<bool> callback;

	void Awake()
	{
		_instance = this;
		panel.alpha = 0f;
		// The back button answers false, just like cancel.
		EventDelegate.Add(okButton.onClick, () => Answer(true));
		EventDelegate.Add(cancelButton.onClick, () => Answer(false));
		EventDelegate.Add(backButton.onClick, () => Answer(false));
	}

	public static void Show(string title, string text, Action<bool> callback = null, bool hideBack = false)
	{
		_instance.Open(title, text, callback, hideBack, false);
	}

	public static void LocalizedShow(string title, string text, Action<bool> callback = null, bool hideBack = false)
	{
		Show(Language.Get(title, "UIStrings"), Language.Get(text, "UIStrings"), callback, hideBack);
	}

	public static void LocalizedShow(string title, string text, object value, Action<bool> callback, bool hideBack = false, bool showCost = false)
	{
		// The text entry is a format string whose {0} is replaced by value.
		_instance.Open(Language.Get(title, "UIStrings"), string.Format(Language.Get(text, "UIStrings"), value), callback, hideBack, showCost);
	}

	public static void SetCost(int value)
	{
		cost = value;
	}

	private void Open(string title, string text, Action<bool> callback, bool hideBack, bool showCost)
	{
		this.callback = callback;
		titleLabel.text = title;
		textLabel.text = text;
		costLabel.text = cost.ToString();
		costLabel.gameObject.SetActive(showCost);
		// hideBack true shows the yes/no pair; false shows only the back button.
		okButton.gameObject.SetActive(hideBack);
		cancelButton.gameObject.SetActive(hideBack);
		backButton.gameObject.SetActive(!hideBack);
		Show();
	}

	private void Answer(bool ok)
	{
		// The callback is cleared before it runs, so a second click answers nothing, and a
		// callback that opens a new alert keeps the new callback.
		Action<bool> answered = callback;
		callback = null;
		Hide();
		if (answered != null)
		{
			answered(ok);
		}
	}
}
