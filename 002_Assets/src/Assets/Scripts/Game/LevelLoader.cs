// The loading scene's controller, kept across scenes: signs in, then loads the scenes and their GUI behind the loading panels.
using System.Collections;
using UnityEngine;
using GameSparks.Api.Requests;

public class LevelLoader : MonoBehaviour
{
	public static LevelLoader instance;
	public static bool reloadOnPause = true;

	public bool offline;
	public bool disconnectForMaintenance;
	public LoadingPanel loadingPanel;
	public LoadTransitionPanel loadTransitionPanel;
	public SetPlayerInfoPanel setPlayerInfoPanel;

	void Awake()
	{
		if (instance != null && instance != this)
		{
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);
		GameClient.OnConnected += HandleConnected;
		GameClient.OnAuthenticated += HandleAuthenticated;
		GameClient.OnDisconnected += HandleDisconnected;
		GameClient.OnLoginError += HandleLoginError;
	}

	void Start()
	{
		if (offline)
		{
			StartCoroutine(LoadFirstLevel());
		}
	}

	void OnDestroy()
	{
		GameClient.OnConnected -= HandleConnected;
		GameClient.OnAuthenticated -= HandleAuthenticated;
		GameClient.OnDisconnected -= HandleDisconnected;
		GameClient.OnLoginError -= HandleLoginError;
	}

	void OnApplicationPause(bool paused)
	{
		if (reloadOnPause && !paused)
		{
			Restart();
		}
	}

	// GameClient reports the server connection: sign in with this device.
	void HandleConnected()
	{
		if (!GameClient.IsAuthenticated)
		{
			GameClient.RequestDeviceAuthentication();
		}
	}

	void HandleAuthenticated(bool authenticated)
	{
		if (authenticated && Application.loadedLevelName == "LoadingGui")
		{
			StartCoroutine(LoadFirstLevel());
		}
	}

	void HandleDisconnected()
	{
		if (disconnectForMaintenance)
		{
			AlertPanel.Show("メンテナンス", "ただいまメンテナンス中です。しばらくしてから再度お試しください。", ok => Restart());
		}
	}

	void HandleLoginError()
	{
		AlertPanel.LocalizedShow("alertServerError", "alertServerErrorText", ok => GameClient.RequestDeviceAuthentication());
	}

	// After sign-in: the player's data, then the village, or the use agreement and the tutorial for a new player.
	IEnumerator LoadFirstLevel()
	{
		loadingPanel.ShowCharacter();
		loadingPanel.progress = 0.5f;
		if (!offline)
		{
			bool syncing = true;
			new AccountDetailsRequest().Send(response =>
			{
				Game.instance.AccountDetailsUpdate(response);
				Game.instance.SyncData(response.ScriptData);
				Game.instance.SyncVirtualGoods(response.VirtualGoods);
				syncing = false;
			});
			while (syncing)
			{
				yield return null;
			}
		}
		loadingPanel.progress = 1f;
		Application.LoadLevel(Game.instance.GetFlag("tutorialIntro") == null ? "UseAgreement" : "Main");
	}

	public static void LoadLevel(string name, bool transition = false, bool showLoadingPanel = false)
	{
		instance.StartCoroutine(instance.DoLoadLevel(name, transition, showLoadingPanel));
	}

	IEnumerator DoLoadLevel(string name, bool transition, bool showLoadingPanel)
	{
		if (showLoadingPanel)
		{
			loadingPanel.Show();
			loadingPanel.ShowCharacter();
		}
		else if (transition)
		{
			loadTransitionPanel.Show();
			while (loadTransitionPanel.isAnimating)
			{
				yield return null;
			}
		}
		Application.LoadLevel(name);
	}

	// Adds a scene's GUI to it, then takes the loading panels away.
	public static IEnumerator LoadGui(string name)
	{
		Application.LoadLevelAdditive(name);
		yield return null;
		if (instance != null)
		{
			instance.DismissLoadingPanels();
		}
	}

	// For a scene started on its own: adds the loading scene and waits for the sign-in.
	public static IEnumerator LoadLevelLoader()
	{
		Application.LoadLevelAdditive("LoadingGui");
		yield return null;
		while (!instance.offline && !GameClient.IsAuthenticated)
		{
			yield return null;
		}
	}

	public void DismissLoadingPanels()
	{
		loadingPanel.Hide();
		loadTransitionPanel.Hide();
	}

	// Starts the game again from the loading scene, signing in anew.
	public void Restart()
	{
		GameClient.instance.Reset();
		Destroy(gameObject);
		instance = null;
		Application.LoadLevel("LoadingGui");
	}
}
