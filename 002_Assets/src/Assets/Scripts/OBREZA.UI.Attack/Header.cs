/*
 * Drives the battle header. It shows loot counters, boss tower health, the online opponent's
 * details and the available versus looted resources. OnEnable and OnDisable register the component
 * with the message bus, and Handle routes the start, damage and finish battle messages. Start
 * detects the battle kind once, by which controller singletons exist, and caches the result in
 * isOnlineBattle and isReplayBattle. Update polls those controllers every frame. The mode setter
 * and OnDidStartBattle toggle the same commonGameObjects entries, so the last one to run decides
 * their visibility.
 */
using System;
using UnityEngine;
using Apex.Services;


namespace OBREZA.UI.Attack
{
	public class Header : MonoBehaviour, Apex.Services.IHandleMessage<GameMessage>
	{
		[SerializeField] private UILabel placeLabel;
		[SerializeField] private UILabel deltaGoldLabel;
		[SerializeField] private UILabel deltaElixirLabel;
		[SerializeField] private UILabel deltaDarkElixirLabel;

		private BossTower bossTower;

		[SerializeField] private GameObject bossTowerHUD;
		[SerializeField] private UILabel bossTowerHP;
		[SerializeField] private UISlider hpSlider;
		[SerializeField] private UI2DSprite bossIcon;

		/// <summary>
		/// Entries are matched to Mode by array index.
		/// </summary>
		[SerializeField] private GameObject[] modeGameObjects;
		// the order is the same as Mode
		[SerializeField] private GameObject[] commonGameObjects;
		// 0:ResourcePlace 1:progressPlace
		[SerializeField] private GameObject questPlace;

		[SerializeField] private UILabel playerDisplayName;
		[SerializeField] private UI2DSprite playerSecretary;
		[SerializeField] private UILabel playerSecretaryLevel;
		[SerializeField] private UILabel playerTrophies;
		[SerializeField] private UILabel enemyTrophies;
		[SerializeField] private UISprite leagueIcon;
		
		[SerializeField] private UISlider getGoldSlider;
		[SerializeField] private UISlider getElixirSlider;
		[SerializeField] private UISlider getDarkElixirSlider;

		[SerializeField] private UILabel availableGoldLabel;
		[SerializeField] private UILabel availableElixirLabel;
		[SerializeField] private UILabel availableDarkElixirLabel;

		[SerializeField] private UILabel getGoldLabel;
		[SerializeField] private UILabel getElixirLabel;
		[SerializeField] private UILabel getDarkElixirLabel;

		[SerializeField] private ResourceDisplayWidget[] questResourcesWidgets;
		[SerializeField] private UILabel questGetGoldLabel;
		[SerializeField] private UILabel questGetElixirLabel;
		[SerializeField] private UILabel questGetDarkElixirLabel;

		public Timer attackTimer;
		public UILabel timeLabel;

		[SerializeField] private GameObject onlineEnemyInfo;

		/// <summary>
		/// Set once in Start. Update and UpdateEnemyInfo read the online controller only while this
		/// flag is true.
		/// </summary>
		private bool isOnlineBattle;
		private bool isReplayBattle;

		/// <summary>
		/// Last enemy trophy count written to the label. Update compares it with the parsed label
		/// text to decide whether to refresh.
		/// </summary>
		private int enemyTrophiesInfo;

		public AttackUI.Mode mode
		{
			set 
			{
				int compareReference = 0;
				foreach (var targetGameObject in modeGameObjects)
				{
					if(targetGameObject != null)
						targetGameObject.SetActive(compareReference == (int)value);
					compareReference ++;
				}

				// commonGameObjects uses the same index rule, so entry 0 shows only for mode 0 and
				// entry 1 only for mode 1.
				compareReference = 0;
				foreach (var targetGameObject in commonGameObjects)
				{
					if(targetGameObject != null)
						targetGameObject.SetActive(compareReference == (int)value);
					compareReference ++;
				}
			}
		}

		void OnEnable()
		{
			// Subscribing on enable and unsubscribing on disable keeps messages flowing only while
			// the header is active.
			GameServices.messageBus.Subscribe(this);
		}
		
		void OnDisable()
		{
			GameServices.messageBus.Unsubscribe(this);
		}
		
		private void Start()
		{
			if(BattleReplayController.instance != null)
			{
				isReplayBattle = true;
			}
			else
				isReplayBattle = false;

			// Null when the scene has no BossTower. In that case the boss HUD and icon are hidden
			// and Update skips the health display.
			bossTower = FindObjectOfType<BossTower>();

			if (placeLabel && Game.instance.map != null && Game.instance.map.metadata.ContainsKey("mapName")) 
			{
				placeLabel.text = Game.instance.map.metadata["mapName"];
			}
			if (deltaGoldLabel) {
				deltaGoldLabel.text = "GET: 0";
			}
			if (deltaElixirLabel) {
				deltaElixirLabel.text = "GET: 0";
			}
			if(deltaDarkElixirLabel){
				deltaDarkElixirLabel.text = "GET: 0";
			}

			// The opponent panel's active state then stands in as the online-battle test.
			onlineEnemyInfo.SetActive(OnlineBattleController.instance != null);

			if(onlineEnemyInfo.activeSelf)
			{
				isOnlineBattle = true;
				UpdateEnemyInfo();
			}
			else
				isOnlineBattle = false;
			
			if(bossTower == null)
			{
				bossTowerHUD.gameObject.SetActive(false);
				bossIcon.transform.parent.gameObject.SetActive(false);
			}
			else
			{
				bossIcon.transform.parent.gameObject.SetActive(true);
				bossTowerHUD.gameObject.SetActive(true);
				// Reaches the boss sprite through the tower's hero altar and its hero's
				// definition.
				var sprite = bossTower.heroAltar.heroInstance.definition.LoadIconSprite();

				if(sprite == null)
				{
					Debug.LogError("Boss Sprite: is null");
				}
				else
					bossIcon.sprite2D = sprite;
			}
		}
		
		private void Update()
		{
			if(bossTower != null)
			{
				// The "000" format pads to three digits, for example 45 of 300 shows as "045/300".
				bossTowerHP.text = bossTower.GetComponent<Health>().hitpoints.ToString("000") + "/" + bossTower.GetComponent<Health>().maxHitpoints.ToString("000");
				hpSlider.value = bossTower.gameObject.GetComponent<Health>().percent;
			}

			if(isReplayBattle)
			{
				questGetGoldLabel.text = "GET:" + BattleReplayController.instance.totalGold.ToString("0");
				questGetElixirLabel.text = "GET:" + BattleReplayController.instance.totalElixir.ToString("0");
				questGetDarkElixirLabel.text = "GET:" + BattleReplayController.instance.totalDarkElixir.ToString("0");
			}

			if(isOnlineBattle)
			{
				// During online battles the resource panel is forced back on each frame, whatever
				// the mode setter did.
				if(commonGameObjects[0].activeSelf == false){
					commonGameObjects[0].SetActive(true);
				}

				// The total the player can loot is the base amount plus the addition amount.
				var _availableGold = OnlineBattleController.instance.availableGold + OnlineBattleController.instance.additionGold;
				var _availableElixir = OnlineBattleController.instance.availableElixir + OnlineBattleController.instance.additionElixir;
				var _availableDarkElixir = OnlineBattleController.instance.availableDarkElixir + OnlineBattleController.instance.additionDarkElixir;

				// A NaN total is detected by its string form and treated as 0, so it reaches the
				// zero branch below instead of the division.
				if(_availableGold.ToString() == "NaN") _availableGold = 0;
				if(_availableElixir.ToString() == "NaN") _availableElixir = 0;
				if(_availableDarkElixir.ToString() == "NaN") _availableDarkElixir = 0;

				availableGoldLabel.text = _availableGold.ToString("0");
				availableElixirLabel.text = _availableElixir.ToString("0");
				availableDarkElixirLabel.text = _availableDarkElixir.ToString("0");

				getGoldLabel.text = "GET:" + OnlineBattleController.instance.totalGold.ToString("0");
				getElixirLabel.text = "GET:" + OnlineBattleController.instance.totalElixir.ToString("0");
				getDarkElixirLabel.text = "GET:" + OnlineBattleController.instance.totalDarkElixir.ToString("0");

				// The slider shows the share still left. For example, 250 looted of 1000 gives
				// 0.75. A total of 0 shows an empty bar.
				if(_availableGold != 0)
					getGoldSlider.value = (float)(1 - OnlineBattleController.instance.totalGold/_availableGold);
				else
					getGoldSlider.value = 0;

				if(_availableElixir != 0)
					getElixirSlider.value = (float)(1f - OnlineBattleController.instance.totalElixir/_availableElixir);
				else
					getElixirSlider.value = 0;

				if(_availableDarkElixir != 0)
				{
					// Dark elixir is also clamped to 0–1 and checked for NaN before it reaches the
					// slider.
					var tmp = Mathf.Clamp01((float)(1 - OnlineBattleController.instance.totalDarkElixir/_availableDarkElixir));
					if(Single.IsNaN(tmp))
					{
						tmp = 0f;
					}
						getDarkElixirSlider.value = tmp;
				}
				else{
					getDarkElixirSlider.value = 0;
				}


			}

			// This parses the label every frame and refreshes when it no longer matches the last
			// value written.
			if(int.Parse(enemyTrophies.text) != enemyTrophiesInfo)
				UpdateEnemyInfo();
		}

		/// <summary>
		/// Fills the opponent panel from the online controller. It does nothing outside online
		/// battles.
		/// </summary>
		public void UpdateEnemyInfo()
		{
			if(isOnlineBattle)
			{
				playerDisplayName.text = OnlineBattleController.instance.enemyDisplayName;
				
				// The secretary icon and level are updated only when a secretary id is set.
				// Otherwise the previous values stay.
				if(OnlineBattleController.instance.enemySecretary != null && OnlineBattleController.instance.enemySecretary != string.Empty)
				{
					var secretary = CharacterDatabase.instance.GetCharacter(OnlineBattleController.instance.enemySecretary);

					playerSecretary.sprite2D = secretary.LoadIconSprite ();
					playerSecretaryLevel.text = OnlineBattleController.instance.enemySecretaryLevel.ToString();
				}

				// Shows the trophies gained on a win and lost on a loss. Mathf.Abs strips the sign
				// of the loss value.
				playerTrophies.text = "勝利 +" + OnlineBattleController.instance.battleTrophiesWin + "/敗北 -" + Mathf.Abs(OnlineBattleController.instance.battleTrophiesLose);

				enemyTrophiesInfo = OnlineBattleController.instance.enemyTrophies;
				enemyTrophies.text = OnlineBattleController.instance.enemyTrophies.ToString();
				Debug.LogError("enemyTrophiesInfo: " + enemyTrophiesInfo);


				leagueIcon.gameObject.SetActive(true);
				leagueIcon.alpha = 1f;

				// Known league names map to their icon. Any other name shows the first icon at
				// half opacity.
				switch(OnlineBattleController.instance.enemyLeagueName)
				{
					case "Bronze":
						leagueIcon.spriteName = "mark_league_001_60";
						break;
					case "Silver":
						leagueIcon.spriteName = "mark_league_002_60";
						break;
					case "Gold":
						leagueIcon.spriteName = "mark_league_003_60";
						break;
					case "Elite":
						leagueIcon.spriteName = "mark_league_004_60";
						break;
					case "Challenger":
						leagueIcon.spriteName = "mark_league_005_60";
						break;
					case "Expert":
						leagueIcon.spriteName = "mark_league_006_60";
						break;
					default:
						leagueIcon.spriteName = "mark_league_001_60";
						leagueIcon.alpha = 0.5f;
						break;
				}

				// Clears the controller's flag once the panel has been updated from it.
				OnlineBattleController.instance.enemyInfoReceived = false;
			}

		}

		public void Handle(GameMessage message)
		{
			// Message types other than these three are ignored.
			switch (message.type)
			{
				case GameMessage.Type.DidStartBattle:
					OnDidStartBattle();
					break;
				case GameMessage.Type.DidDamage:
					OnDidDamage();
					break;
				case GameMessage.Type.DidFinishBattle:
					OnDidFinishBattle();
					break;
			}
		}		
		
		private void OnDidStartBattle()
		{
			if(bossTower != null)
			{
				bossTowerHUD.SetActive(true);
			}
			else
				bossTowerHUD.SetActive(false);

			// The progress place (common entry 1) shows only in replays, and the quest place is
			// hidden once the battle starts.
			commonGameObjects[1].SetActive(BattleReplayController.instance != null);
			questPlace.SetActive(false);

			var battleController = Game.instance.battleController;
			if (battleController != null)
			{
			}
		}

		/// <summary>
		/// Refreshes the loot counters from the battle controller's running totals after each
		/// damage message.
		/// </summary>
		private void OnDidDamage()
		{
			var battleController = Game.instance.battleController;
			if (battleController != null) 
			{
				if (deltaGoldLabel) {
					deltaGoldLabel.text = "GET:" + battleController.totalGold.ToString("0");
				}
				if (deltaElixirLabel) {
					deltaElixirLabel.text = "GET:" + battleController.totalElixir.ToString("0");
				}
				if (deltaDarkElixirLabel) {
					deltaDarkElixirLabel.text = "GET:" + battleController.totalDarkElixir.ToString("0");
				}
			}
		}

		private void OnDidFinishBattle()
		{
			var battleController = Game.instance.battleController;
			if (battleController != null)
			{
			}
		}

		/// <summary>
		/// Logs every map metadata pair on its own line, followed by the current scene name.
		/// </summary>
		private void DumpMapMetadata() 
		{
			var message = "Map metadata:";
			foreach (var pair in Game.instance.map.metadata) 
			{
				message += "\n" + pair.Key + " = " + pair.Value;
			}
			message += "\n(in scene " + Application.loadedLevelName + ")";
			Debug.Log(message);
		}
		
		public Header ()
		{
		}
	}
}
