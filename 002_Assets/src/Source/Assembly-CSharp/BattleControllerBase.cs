/*
 * Runs one attack battle. It counts down a fixed timer, tracks how many counted buildings are
 * destroyed, moves looted resources from available to collected totals, and derives a 0–3 star
 * rating. It also writes a JSON recording of the battle start, spawn and skill events and final
 * stats, then saves it to PlayerPrefs. Initialize hooks the unit placement's spawn callbacks, and
 * SpawnMapObject places each enemy building and subscribes to its health and resource events. A
 * subclass must call UpdateBattle every frame after StartBattle. FinishBattle runs once, then
 * freezes all characters and saves the recording.
 */
using UnityEngine;
using System.Collections.Generic;
using PathologicalGames;
using SimpleJSON;
using Apex;

namespace OBREZA
{
	public abstract class BattleControllerBase : SceneController, IBattleController
	{
		/* Streaming Recordings */
		protected JSONClass battleInstance { get; private set; }

		protected void StartRecording(string playerId, string enemyId, bool npc = true)
		{
			battleInstance = new JSONClass();
			// The new object is never null, so this guard in effect tests only the map; without a
			// map the recording stays empty and carries none of the keys below.
			if (battleInstance != null && Game.instance.map != null)
			{
				battleInstance.Add("playerId", new JSONData(playerId));
				battleInstance.Add("npc", new JSONData(npc));
				battleInstance.Add("enemyId", new JSONData(enemyId));
				if (!Game.editorMode)
				{
					battleInstance.Add("map", Game.instance.map.ToJSON());
				}
				else
				{
					// In editor mode the map comes from the editor's saved string rather than the
					// live map; if that string is empty, no "map" key is written.
					string mapString = PlayerPrefs.GetString("MapEditorMap", null);
					if (!string.IsNullOrEmpty(mapString))
					{
						JSONNode mapJson = JSON.Parse(mapString);
						Map editorMap = new Map(mapJson);
						battleInstance.Add("map", editorMap.ToJSON());
					}
				}
				// The Record*Event methods append to this array in call order.
				battleInstance.Add("events", new JSONArray());
				battleInstance.Add("startTime", new JSONData(System.DateTime.Now.ToUniversalTime().ToString()));
				battleInstance.Add("complete", new JSONData(false));
			}
		}

		private void RecordBattleStarted()
		{
			if (battleInstance != null)
			{
				battleInstance.Add("startTime", System.DateTime.Now.ToUniversalTime().ToString());
			}
		}

		private void RecordSpawnedTroopEvent(UnitDefinition unitDefinition, Vector3 position)
		{
			if (battleInstance != null)
			{
				JSONClass spawnEvent = new JSONClass();
				spawnEvent.Add("eventType", new JSONData("spawnedTroop"));
				spawnEvent.Add("troopType", new JSONData(unitDefinition.idString));
				// Seconds since the start, taken from battleDuration: with maxBattleDuration 180
				// and timeLeft 150 this stores 30.
				spawnEvent.Add("time", new JSONData(battleDuration));
				spawnEvent.Add("x", new JSONData(position.x));
				// The ground plane is x/z, so world z is stored under "y".
				spawnEvent.Add("y", new JSONData(position.z));
				battleInstance["events"].Add(spawnEvent);
			}
		}

		private void RecordSpawnedHeroEvent(Hero hero, Vector3 position)
		{
			if (battleInstance != null)
			{
				JSONClass spawnEvent = new JSONClass();
				spawnEvent.Add("eventType", new JSONData("spawnedHero"));
				spawnEvent.Add("hero", new JSONData(hero.hero.uniqueId));
				spawnEvent.Add("time", new JSONData(battleDuration));
				spawnEvent.Add("characterId", new JSONData(hero.hero.characterId));
				spawnEvent.Add("x", new JSONData(position.x));
				spawnEvent.Add("y", new JSONData(position.z));
				battleInstance["events"].Add(spawnEvent);
			}
		}

		public void RecordHeroUseSkillEvent(int uniqueId)
		{
			if (battleInstance != null)
			{
				JSONClass heroSkillEvent = new JSONClass();
				heroSkillEvent.Add("eventType", new JSONData("heroUseSkill"));
				heroSkillEvent.Add("uniqueId", new JSONData(uniqueId));
				heroSkillEvent.Add("time", new JSONData(battleDuration));
				battleInstance["events"].Add(heroSkillEvent);
			}
		}

		private void RecordBattleFinished()
		{
			if (battleInstance != null)
			{
				// Replaces the false written by StartRecording; the values below are the stats at
				// the moment the battle finishes.
				battleInstance["complete"] = new JSONData(true);
				battleInstance.Add("finishTime", new JSONData(System.DateTime.Now.ToUniversalTime().ToString()));
				battleInstance.Add("duration", new JSONData(battleDuration));
				// Reading starRating recomputes it first, so this reflects the final destruction
				// state.
				battleInstance.Add("stars", new JSONData(starRating));
				battleInstance.Add("gold", new JSONData(totalGold));
				battleInstance.Add("elixir", new JSONData(totalElixir));
				battleInstance.Add("darkElixir", new JSONData(totalDarkElixir));
				battleInstance.Add("damagePercent", new JSONData(damageRate));
			}
		}

		private void SaveRecording()
		{
			if (battleInstance != null)
			{
				string battleInstanceString = battleInstance.ToString();
				// Only one recording is kept; each save overwrites the previous one under the same
				// key.
				PlayerPrefs.SetString("battleInstance", battleInstanceString);
			}
		}

		protected bool LoadRecording()
		{
			// Cleared first, so a failed load never leaves an older recording in place; the method
			// returns false when nothing was loaded.
			battleInstance = null;
			string battleInstanceString = PlayerPrefs.GetString("battleInstance", null);
			if (battleInstanceString != null)
			{
				battleInstance = (JSONClass)JSON.Parse(battleInstanceString);
			}

			return battleInstance != null;
		}

		private static BattleControllerBase _instance;

		/// <summary>
		/// Scene lookup on first access; Initialize assigns _instance directly, so the search only
		/// runs if this is read before that.
		/// </summary>
		public static BattleControllerBase instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = FindObjectOfType<BattleControllerBase>();
				}
				return _instance;
			}
		}

		public float maxBattleDuration = 180f;
		protected bool finished = false;
		public bool started = false;

		protected float totalDamage = 0f;
		protected float totalMapHealth = 0f;
		protected float totalBuildingsDestroyed = 0f;
		protected float totalBuildings = 0f;
		
		public virtual bool shouldShowExpGet { get { return true; } }
		public virtual float expAward { get { return 0; } }

		public float timeLeft
		{
			get;
			protected set;
		}

		public float battleDuration
		{
			get
			{
				// Elapsed seconds. Before StartBattle, timeLeft is 0, so this reports the full
				// maximum.
				return maxBattleDuration - timeLeft;
			}
		}

		public virtual BattleMode mode
		{
			get
			{
				return BattleMode.None;
			}
		}

		public virtual void StartBattle()
		{

			// Only the first call sets the timer, switches music and posts DidStartBattle; later
			// calls do nothing.
			if (!started) 
			{
				Debug.Log ("Starting!");
				timeLeft = maxBattleDuration;
				started = true;
				RecordBattleStarted();

				if (PlaylistController.Instances.Count > 0)
				{
					PlaylistController.Instances[0].ChangePlaylist("Battle", true);
				}

				Apex.Services.GameServices.messageBus.Post<GameMessage>(new GameMessage() { type = GameMessage.Type.DidStartBattle });
			}
		}

		/// <summary>
		/// Must be called every frame by the subclass; nothing else in this class decrements
		/// timeLeft.
		/// </summary>
		protected void UpdateBattle()
		{
			if (started && finished == false) 
			{
				timeLeft -= GameTime.deltaTime;

				// Ends on timeout or full destruction; Approximately tolerates float rounding in
				// the ratio. With no counted buildings, damageRate is 1, so the battle ends on the
				// first update.
				if (timeLeft <= 0f || Mathf.Approximately (damageRate, 1f)) {
					// The last frame's deltaTime can push timeLeft below zero; clamping keeps
					// battleDuration at exactly the maximum.
					timeLeft = 0f;
					FinishBattle ();
				}
			}
		}

		public virtual bool battleIsRunning
		{
			get
			{
				return started && !finished;
			}
		}

		public virtual void FinishBattle()
		{
			// The finished flag makes this run once, whether it is reached from the timer or
			// called directly.
			if (started && finished == false) 
			{
				finished = true;
				// Stats are recorded and saved before characters are stopped.
				RecordBattleFinished();
				SaveRecording();

				List<Character> allCharacters = Character.AllInstances;
				// Every character is disabled and its ability cancelled, so units stop acting once
				// the battle is over.
				for (int i = 0; i < allCharacters.Count; ++i)
				{
					Character c = allCharacters[i];
					c.enabled = false;
					c.ability.Cancel();
				}
				
				Apex.Services.GameServices.messageBus.Post<GameMessage>(new GameMessage() { type = GameMessage.Type.DidFinishBattle });
			}
		}

		protected void Initialize()
		{
			_instance = this;
			// The starting pools come from Game. SpawnMapObject then adds each building's amounts,
			// and each award subtracts from them.
			availableGold = Game.instance.availableGold;
			availableElixir = Game.instance.availableElixir;
			availableDarkElixir = Game.instance.availableDarkElixir;
			
			AttackUnitPlacement unitPlacement = Object.FindObjectOfType<AttackUnitPlacement>();
			// Without an AttackUnitPlacement, no spawns are counted or recorded.
			if (unitPlacement)
			{
				unitPlacement.OnTroopSpawn += OnTroopSpawn;
				unitPlacement.OnHeroSpawn += OnHeroSpawn;
			}
			else 
			{
				Debug.LogError("No AttackUnitPlacement Object Found! Cannot track unit spawns.");
			}
		}

		// Stats
		public float totalGold
		{
			get;
			protected set;
		}

		public float totalElixir
		{
			get;
			protected set;
		}

		public float totalDarkElixir
		{
			get;
			protected set;
		}

		public float availableGold
		{
			get;
			protected set;
		}

		public float availableElixir
		{
			get;
			protected set;
		}

		public float availableDarkElixir
		{
			get;
			protected set;
		}

		public float damageRate
		{
			get
			{
				// Zero before the start, so no stars are earned and no auto-finish happens before
				// the battle begins.
				if(!started)
				{
					return 0.0f;
				}

				// An empty base counts as fully destroyed, which also avoids dividing by zero.
				if (totalBuildings == 0)
				{
					return 1.0f;
				}
				// Example: 3 of 8 counted buildings destroyed gives 0.375.
				return Mathf.Clamp01(totalBuildingsDestroyed / totalBuildings);
			}
		}

		public bool didDestroyStarBuilding
		{
			get;
			private set;
		}
		
		protected void OnBuildingStart(Health target)
		{
			GridObject gridObject = target.As<GridObject>();
			if (gridObject)
			{
				// Each building is reset to full health at start, and that health is added to
				// totalMapHealth.
				target.hitpoints = target.maxHitpoints;
				totalMapHealth += target.hitpoints;
				if (gridObject.includeInBattleCalculation)
				{
					++totalBuildings;
				}
			}
		}
		
		protected void OnBuildingDamaged(Health target, float damage)
		{
			GridObject gridObject = target.As<GridObject>();
			if (gridObject)
			{
				MapObject mapObject = gridObject.mapObject;
				if (mapObject)
				{
					// Writes the current hitpoints back into the building's map data.
					mapObject.health = target.hitpoints;
				}
			}

			totalDamage += damage;
			Apex.Services.GameServices.messageBus.Post<GameMessage>(new GameMessage() { type = GameMessage.Type.DidDamage });
		}
		
		protected virtual void OnBuildingDestroyed(Health target)
		{
			GridObject gridObject = target.GetComponent<GridObject>();
			if (gridObject)
			{
				// The flag is set by any destroyed awardStar building and stays set for the rest
				// of the battle.
				if(gridObject.awardStar)
				{
					didDestroyStarBuilding = true;
				}

				if (gridObject.includeInBattleCalculation)
				{
					++totalBuildingsDestroyed;
				}

				// Recomputed right after the count rises, so the star sound plays as soon as a
				// threshold is crossed.
				UpdateStarRating();
				Apex.Services.GameServices.messageBus.Post<GameMessage>(new GameMessage() { type = GameMessage.Type.DidDamage });

				// Defense Mission Event
				GameSparks.Core.GSRequestData data = new GameSparks.Core.GSRequestData();
				bool report = false;
				// Only these three building types bump a destroyed counter in Game and queue a
				// MISSION_UPDATE event; other types report nothing.
				switch(gridObject.unitDefinition.idString)
				{
				case "mortar":
					Game.instance.mortalDestroyedCount++;
					data.AddNumber("mortalDestroyedCount", Game.instance.mortalDestroyedCount);
					report = true;
					break;
				case "crossbow":
					Game.instance.crossbowDestroyedCount++;
					data.AddNumber("crossbowDestroyedCount", Game.instance.crossbowDestroyedCount);
					report = true;
					break;
				case "inferno_tower":
					Game.instance.infernoDestroyedCount++;
					data.AddNumber("infernoDestroyedCount", Game.instance.infernoDestroyedCount);
					report = true;
					break;
				default:
					break;
				}

				if(report)
				{
					GameClient.QueueEventRequest("MISSION_UPDATE", "EVENT_DATA", data);
				}
			}
		}

		protected virtual void OnStorageResourceAward(ResourceStorage storage, float amount)
		{
			// Loot moves from available to collected. For example, a gold award of 200 with
			// availableGold 1000 adds 200 to totalGold and leaves 800 available. Other resource
			// types are ignored.
			switch (storage.resourceType)
			{
			case ResourceType.Gold:
				totalGold += amount;
				availableGold -= amount;
				break;
			case ResourceType.Elixir:
				totalElixir += amount;
				availableElixir -= amount;
				break;
			case ResourceType.DarkElixir:
				totalDarkElixir += amount;
				availableDarkElixir -= amount;
				break;
			}
		}

		protected void OnProducerResourceAward(ResourceProducer producer, float amount)
		{
			Debug.Log("Resource Producer Award: " + amount);
			// Same bookkeeping as storage awards.
			switch(producer.resourceType)
			{
			case ResourceType.Gold:
				totalGold += amount;
				availableGold -= amount;
				break;
			case ResourceType.Elixir:
				totalElixir += amount;
				availableElixir -= amount;
				break;
			case ResourceType.DarkElixir:
				totalDarkElixir += amount;
				availableDarkElixir -= amount;
				break;
			}
		}
		
		private int _starRating = 0;
		
		public int starRating
		{
			get
			{
				// Every read recomputes the rating and may play the star sound; a value assigned
				// through the setter is replaced on the next read.
				UpdateStarRating();
				return _starRating;
			}
			set
			{
				_starRating = value;
			}
		}
		
		public void UpdateStarRating()
		{
			// One star for a destroyed star building, one at 50% destruction and one at 100%: a
			// star building plus 60% destruction gives 2.
			int stars = 0;
			if (didDestroyStarBuilding)
			{
				++stars;
			}
			if (damageRate >= 0.5f)
			{
				++stars;
			}
			if (damageRate >= 1.0f)
			{
				++stars;
			}
			// The sound plays whenever the count changes to a non-zero value.
			if (stars != _starRating && stars != 0)
			{
				MasterAudio.PlaySoundAndForget("se_081");
			}
			_starRating = stars;
		}

		private Grid _grid;
		protected Grid grid
		{
			get
			{
				// Cached after the first scene lookup.
				if (!_grid)
				{
					_grid = FindObjectOfType<Grid>();
				}
				return _grid;
			}
		}
		
		protected virtual GridObject SpawnMapObject(MapObject mapObject)
		{
			GridObject gridObject = null;
			UnitDatabase db = UnitDatabase.instance;
			UnitDefinition id = db.GetUnitById(mapObject.idString);
			// Unknown ids log an error and return null, so callers must handle null.
			if (id)
			{
				GameObject unitObject = BuildingPool.Spawn(id, new Vector3(), Quaternion.identity);
				gridObject = unitObject.GetComponent<GridObject>();
				// Centres the footprint on the tile origin: x 10 with size.x 3 gives 11.5.
				gridObject.transform.position = new Vector3(mapObject.x + gridObject.size.x * 0.5f, 0, mapObject.y + gridObject.size.y * 0.5f);
				gridObject.mapObject = mapObject;
				gridObject.gameObject.layer = GameConfig.EnemyUnitLayer;
				gridObject.selectable = false;
				gridObject.SnapToGrid();
				grid.Add(gridObject);
				// Health events are wired only for counted buildings, so other buildings never
				// affect damageRate or stars.
				if (gridObject.includeInBattleCalculation)
				{
					Health health = gridObject.GetComponent<Health>();
					if (health != null)
					{
						health.OnStart += OnBuildingStart;
						health.OnDamaged += OnBuildingDamaged;
						health.OnDeath += OnBuildingDestroyed;
					}
				}

				ResourceStorage[] storages = gridObject.GetComponents<ResourceStorage>();
				foreach(ResourceStorage storage in storages)
				{
					storage.OnResourceAward += OnStorageResourceAward;
				}
					
				ResourceProducer[] producers = gridObject.GetComponents<ResourceProducer>();
				foreach(ResourceProducer producer in producers)
				{
					producer.OnResourceAward += OnProducerResourceAward;
				}

				// Each building's stored loot, read from its map data, is added to the available
				// pools.
				availableGold += mapObject["gold"];
				availableElixir += mapObject["elixir"];
				availableDarkElixir += mapObject["darkElixir"];
				// Components that handle EnterAttackMode switch over; an object with no receiver
				// raises no error.
				gridObject.SendMessage("EnterAttackMode", SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				Debug.LogError("No Building Definition with id: " + mapObject.idString);
			}
			return gridObject;
		}


		protected List<TroopValuePair> spawnedTroopList = new List<TroopValuePair>();
		/// <summary>
		/// Returns a new array copy on each read.
		/// </summary>
		public TroopValuePair[] spawnedTroops { get { return spawnedTroopList.ToArray(); } }

		protected List<HeroValuePair> spawnedHeroList = new List<HeroValuePair>();
		public HeroValuePair[] spawnedHeroes { get { return spawnedHeroList.ToArray(); } }

		protected virtual void OnTroopSpawn(UnitDefinition unitDefinition, Character character, Vector3 position)
		{
			// A spawn before the start only requests a start through the message bus; it does not
			// call StartBattle.
			if(!started)
			{
				Apex.Services.GameServices.messageBus.Post<GameMessage>(new GameMessage() { type = GameMessage.Type.RequestStartBattle });
			}

			// The spawn effect needs a definition, but counting and recording run regardless.
			if ((unitDefinition) != null)
			{
				PoolManager.Pools["main"].Spawn("Troop_Spawned", position, Quaternion.identity);
			}
			
			AddSpawnedTroops(unitDefinition, 1);
			RecordSpawnedTroopEvent(unitDefinition, position);
		}
		
		protected virtual void OnHeroSpawn(Hero hero, Vector3 position)
		{
			if(!started)
			{
				Apex.Services.GameServices.messageBus.Post<GameMessage>(new GameMessage() { type = GameMessage.Type.RequestStartBattle });
			}
			
			if ((hero) != null)
			{
				PoolManager.Pools["main"].Spawn("HeroSpawned", position, Quaternion.identity);
			}
			
			AddSpawnedHeroes(hero, 1);
			RecordSpawnedHeroEvent(hero, position);
		}

		protected int GetSpawnedTroops(UnitDefinition unitDefinition)
		{
			int troopCount = 0;
			// Set and Add keep at most one entry per definition, so the first match is the whole
			// count; returns 0 when there is none.
			foreach (TroopValuePair spawnedTroop in spawnedTroopList)
			{
				if (spawnedTroop.troopUnitDefinition == unitDefinition)
				{
					troopCount += spawnedTroop.count;
					break;
				}
			}
			return troopCount;
		}

		protected void SetSpawnedTroops(UnitDefinition unitDefinition, int count)
		{
			// Overwrites the matching entry's count, or appends a new entry if there is none.
			foreach (TroopValuePair spawnedTroop in spawnedTroopList)
			{
				if (spawnedTroop.troopUnitDefinition == unitDefinition)
				{
					spawnedTroop.count = count;
					return;
				}
			}

			TroopValuePair troop = new TroopValuePair();
			troop.troopUnitDefinition = unitDefinition;
			troop.count = count;
			spawnedTroopList.Add(troop);
		}

		protected virtual void AddSpawnedTroops(UnitDefinition unitDefinition, int count)
		{
			// Increments the matching entry, or appends a new one, keeping one entry per
			// definition.
			foreach (TroopValuePair spawnedTroop in spawnedTroopList)
			{
				if (spawnedTroop.troopUnitDefinition == unitDefinition)
				{
					spawnedTroop.count += count;
					return;
				}
			}
			
			TroopValuePair troop = new TroopValuePair();
			troop.troopUnitDefinition = unitDefinition;
			troop.count = count;
			spawnedTroopList.Add(troop);
		}
		
		protected virtual HeroValuePair AddSpawnedHeroes(Hero hero, int count)
		{
			// Every call appends a new entry, even for a hero already listed, and count is not
			// used; exp starts at 0.
			HeroValuePair heroValuePair = new HeroValuePair();
			heroValuePair.hero = hero.hero;
			heroValuePair.exp = 0.0f;
			
			spawnedHeroList.Add(heroValuePair);

			return heroValuePair;
		}
	}
}
