/*
 * Asks the player for a display name and sends it to GameSparks. DoRegistration shows the panel
 * and waits until a request succeeds, so callers can yield on it. Outside the tutorial, the busy
 * overlay blocks input while the request runs.
 */
using UnityEngine;

using System.Collections;

using GameSparks.Api.Requests; 
using GameSparks.Api.Responses;

public class SetPlayerInfoPanel : AnimatedPanel { 

	[SerializeField]
	private UIInput username;

	[SerializeField]
	private UIInput displayName;

	[SerializeField]
	private UILabel errorLabel;

	[SerializeField]
	private bool tutorial;

	private bool registering;

	private void Start () {
		errorLabel.text = string.Empty;
	}

	public void Register () {
		// Rejects empty input and the fixed default text with an error before any request is sent.
		if(string.IsNullOrEmpty(displayName.value) || displayName.value.Equals("村の名前")) {
			errorLabel.text = "Error";
			return;
		}
		
		Hide ();

		if(!tutorial) {
			BusyPanel.Block();
		}
		
		new ChangeUserDetailsRequest()
		.SetDisplayName(displayName.value)
			.Send((response) =>
		{
			Game.instance.displayName = displayName.value;
			registering = false;
			if(!tutorial) {
				BusyPanel.Unblock();
				GuiController.instance.headerPanel.GetComponent<HeaderPanel>().UpdatePlayerInfo();
				if(GuiController.instance.currentPanel == this) GuiController.instance.PopPanel();
			}
		}, (response) =>
		{
			if(!tutorial) {
				BusyPanel.Unblock();
			}
			Show ();
			errorLabel.text = response.Errors.JSON;
		}
		);
	}

	/// <summary>
	/// Coroutine that yields every frame until the success callback clears registering.
	/// </summary>
	public IEnumerator DoRegistration () {
		registering = true;
		Show ();
		while (registering) {
			yield return null;
		}
	}
} 
