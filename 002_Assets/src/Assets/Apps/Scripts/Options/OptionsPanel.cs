/*
 * Runs the options screen. Awake loads the music and sound toggles from SoundPrefs, and the change
 * handlers save them back and apply them to MasterAudio and the PlaylistController. Start shows
 * and copies the player id and subscribes to the USE_SPECIAL_CODE event, and OnDestroy
 * unsubscribes. ConfirmUsingCode sends the typed code, and a returned hero is added to
 * Game.instance.heroes and shown in the gacha result panel. The other buttons confirm in an alert
 * before checking purchases, opening a web page or running the reset request.
 */
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using UnityEngine;

public class OptionsPanel : AnimatedPanel
{
	public UIToggle musicToggle;
	public UIToggle soundFxToggle;

	[SerializeField]
	private UIPanel useSpecialCodePanel;

	[SerializeField]
	private UIInput specialCodeInput;

	[SerializeField]
	private UILabel lb_MyPlayerId;

	[SerializeField]
	private AnimatedPanel codePanel;

	/// <summary>
	/// Stays true until Start runs. While it is true, the toggle handlers skip writing SoundPrefs
	/// and only apply the setting already stored, so the values set in Awake are never written
	/// back.
	/// </summary>
	private bool setFromAwake = true;

	public override string placeName
	{
		get
		{
			return Language.Get("Options", "PageName");
		}
	}

	private void Awake()
	{
		this.musicToggle.value = SoundPrefs.music;
		this.soundFxToggle.value = SoundPrefs.soundFx;
	}

	private void Start()
	{
		this.setFromAwake = false;
		this.lb_MyPlayerId.text = "プレイヤーID: " + Game.instance.playerId;
		GameClient.SubscribeEvent(new GameClient.EventDelegate(this.UseSpecialCodeResponse), "USE_SPECIAL_CODE");
	}

	protected override void PanelDidShow()
	{
		// Runs the option tutorial series once, then sets the flag so later shows skip it.
		if (Game.instance.GetFlag("optionTutorial") == null)
		{
			Tutorial.DoTutorialSeries("option", 1);
			Game.instance.SetFlag("optionTutorial");
		}
	}

	private void OnDestroy()
	{
		// Builds a new delegate over the same method that Start subscribed.
		GameClient.UnsubscribeEvent(new GameClient.EventDelegate(this.UseSpecialCodeResponse), "USE_SPECIAL_CODE");
	}

	public void CopyPlayerId()
	{
		UniPasteBoard.SetClipBoardString(Game.instance.playerId);
		AlertPanel.Show("コピー", "プレイヤーIDをコピーしました。", delegate(bool ok)
		{
		}, false);
	}

	private void UseSpecialCodeResponse(GSData data)
	{
		// A null payload is ignored.
		if (data == null)
		{
			return;
		}
		GSData error = data.GetObject("error");
		if (error != null)
		{
			string errorMessage = error.GetString("errorMessage");
			// The code-invalid alert shows only when an error object exists and its message is not
			// the "[none]" marker. Success needs no handling here because ConfirmUsingCode's
			// callback deals with it.
			if (errorMessage != "[none]")
			{
				AlertPanel.LocalizedShow("alertServerError", "codeInvalid", delegate(bool ok)
				{
				}, false);
				return;
			}
		}
	}

	public void ShowUseCodePanel()
	{
		this.codePanel.Show();
	}

	public void HideUseCodePanel()
	{
		this.codePanel.Hide();
	}

	public void ConfirmUsingCode()
	{
		GSRequestData requestData = new GSRequestData();
		requestData.AddString("codeName", this.specialCodeInput.value);

		// Only a success reply whose ScriptData holds "heroInstance" changes game state. The
		// result panel is pushed before GotHero, and the parsed hero is added to the local hero
		// list.
		GameClient.SendEventRequest("USE_SPECIAL_CODE", "EVENT_DATA", requestData, delegate(LogEventResponse response)
		{
			GSData scriptData = response.ScriptData;
			bool hasHero = scriptData.ContainsKey("heroInstance");
			if (hasHero)
			{
				GSData heroData = scriptData.GetObject("heroInstance");
				GuiController.instance.PushPanelOnTop(GuiController.instance.gachaResultPanel);
				HeroInstance heroInstance = new HeroInstance();
				SimpleJSON.JSONNode heroInstanceJSON = SimpleJSON.JSON.Parse(heroData.JSON);
				heroInstance.FromJSON(heroInstanceJSON);
				Game.instance.heroes.Add(heroInstance);
				GuiController.instance.gachaResultPanel.GotHero(heroInstance, false);
			}
		}, delegate(LogEventResponse errorResponse)
		{
			AlertPanel.Show("コード", "このコードは使用できません。", null, false);
		}, true);
		// The code panel closes as soon as the request is sent, without waiting for the reply.
		this.HideUseCodePanel();
	}

	public void CheckPurchases()
	{
		// The device purchase check runs only when the player confirms.
		AlertPanel.Show("Check Transactions?", "Confirm transactions? This may take a minute.", delegate(bool ok)
		{
			if (ok)
			{
				ShopPanel.instance.CheckAllPurchasesFromThisDevice();
			}
		}, true);
	}

	public void Cheat()
	{
		// A successful reply clears every PlayerPrefs key, disconnects, resets Game and
		// reconnects, in that order. A failed reply does nothing.
		GameClient.SendEventRequest("CHEATER", null, null, delegate(LogEventResponse response)
		{
			PlayerPrefs.DeleteAll();
			GS.Disconnect();
			Game.Reset();
			GS.Reconnect();
		}, delegate(LogEventResponse errorResponse)
		{
		}, true);
	}

	public void MusicToggleChange()
	{
		if (!this.setFromAwake)
		{
			SoundPrefs.music = this.musicToggle.value;
			Debug.Log("Music: " + SoundPrefs.music);
		}
		this.UpdateMusic();
	}

	public void UpdateMusic()
	{
		// Needs a MasterAudio and a PlaylistController in the scene. The playlist is muted first
		// and unmuted only when music is on, so the volume and the mute flags always end up
		// matching SoundPrefs.music.
		MasterAudio masterAudio = UnityEngine.Object.FindObjectOfType<MasterAudio>();
		PlaylistController playlistController = UnityEngine.Object.FindObjectOfType<PlaylistController>();
		playlistController.MutePlaylist();
		if (SoundPrefs.music)
		{
			playlistController.playlistVolume = 1f;
			playlistController.UnmutePlaylist();
		}
		else
		{
			playlistController.playlistVolume = 0f;
			playlistController.MutePlaylist();
		}
		playlistController.isMuted = !SoundPrefs.music;
		masterAudio.playlistsMuted = !SoundPrefs.music;
	}

	public void SoundFxToggleChange()
	{
		if (!this.setFromAwake)
		{
			SoundPrefs.soundFx = this.soundFxToggle.value;
			Debug.Log("Sound: " + SoundPrefs.soundFx);
		}
		this.UpdateSoundFx();
	}

	public void UpdateSoundFx()
	{
		MasterAudio masterAudio = UnityEngine.Object.FindObjectOfType<MasterAudio>();
		// Muting the mixer and every group bus together turns all sound effects on or off in one
		// step.
		masterAudio.mixerMuted = !SoundPrefs.soundFx;
		foreach (GroupBus groupBus in masterAudio.groupBuses)
		{
			groupBus.isMuted = !SoundPrefs.soundFx;
		}
	}

	public void OpenLinkPrivacy()
	{
		// Each link button asks for confirmation with the localized browser alert and opens its
		// page on the game site only when the player agrees.
		AlertPanel.LocalizedShow("willOpenBrowser", "willOpenBrowserText", delegate(bool ok)
		{
			if (ok)
			{
				Application.OpenURL(string.Concat(new object[]
				{
					"http://",
					"games.example",
					"/kinokore/Privacy.html"
				}));
			}
		}, true);
	}

	public void OpenLinkAgreement()
	{
		AlertPanel.LocalizedShow("willOpenBrowser", "willOpenBrowserText", delegate(bool ok)
		{
			if (ok)
			{
				Application.OpenURL(string.Concat(new object[]
				{
					"http://",
					"games.example",
					"/kinokore/Agree.html"
				}));
			}
		}, true);
	}

	public void OpenLinkContact()
	{
		AlertPanel.LocalizedShow("willOpenBrowser", "willOpenBrowserText", delegate(bool ok)
		{
			if (ok)
			{
				Application.OpenURL(string.Concat(new object[]
				{
					"http://",
					"games.example",
					"/kinokore/contact.php"
				}));
			}
		}, true);
	}

	public void ChangeDisplayName()
	{
		// Opens the player-info panel as a home panel, where the display name is set.
		GuiController.instance.PushHomePanel(LevelLoader.instance.setPlayerInfoPanel);
	}

	public void LoadEventMap()
	{
		LevelLoader.LoadLevel("RescueEventMap", true);
	}
}
