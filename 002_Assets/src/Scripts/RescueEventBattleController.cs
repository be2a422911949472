/*
 * Runs a rescue-event battle. Start loads the map JSON from persistent storage and spawns its
 * objects, then subtracts loot already taken on earlier runs of this event map. It then loads the
 * attack GUI and records the troop counts. During play, Update watches for every unit being spent
 * and offers up to three paid continues, which refill the tray from that record. Destroyed
 * buildings add rescue points, raised by the secretary hero's PointBonus ability. FinishBattle
 * sends stars, points, loot and hero state to the server, and any hero the server awards is handed
 * to the attack UI.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using OBREZA;
using OBREZA.UI.Attack;
using GameSparks.Api.Responses;

public class RescueEventBattleController : BattleControllerBase, IVillageInfoSource {

  /// <summary>
  /// Set in Awake, so it points at whichever controller awoke last.
  /// </summary>
  private static RescueEventBattleController _instance;

  public static RescueEventBattleController instance {
    get { return _instance; }
  }


  private static TextAsset _mapTextAsset;
  public static TextAsset mapTextAsset {
    set { _mapTextAsset = value; }
  }

  private Map _map;
  public Map map {
    get { return _map; }
  }

  public TextAsset testMap;

  /// <summary>
  /// rescuePoints begins at the event's stored total in StartBattle and grows in
  /// OnBuildingDestroyed. startRescuePoints keeps the starting value so FinishBattle can work out
  /// what this battle earned.
  /// </summary>
  public int rescuePoints = 0;
  public int startRescuePoints = 0;

  /// <summary>
  /// Fraction of each building's points added on top; it stays 0 unless the secretary's PointBonus
  /// ability applies.
  /// </summary>
  private float _pointOffset;
  /// <summary>
  /// Set in LoadMap. When true, troop counts and levels come from map.metadata, and heroes come
  /// from map.heroes instead of the player's save in Game.instance.
  /// </summary>
  private bool troopOverride;
  private bool heroOverride;
  /// <summary>
  /// Goes up in OnTroopSpawn and down in OnTroopDeath; isUsedAllUnits reads it.
  /// </summary>
  private int livingTroops;
  /// <summary>
  /// Becomes true after the first paid continue. From then on, new spawns are left out of the
  /// spawned lists reported in FinishBattle.
  /// </summary>
  private bool hasUsedContinue;

  private List<HeroInstance> _heroes = new List<HeroInstance>();
  /// <summary>
  /// Stored loot record for this event map, filled in Start and read again in FinishBattle.
  /// </summary>
  private SimpleJSON.JSONNode _selectedEventMapData = new SimpleJSON.JSONNode();

	/// <summary>
	/// Returns the map metadata "exp" value, or 0 when there is no map, no key, a null value or
	/// unparseable text. shouldShowExpGet uses it to hide the exp display on maps without exp.
	/// </summary>
	public float baseExp {
		get {
			float exp = 0f;
			if (map == null) {
				Debug.LogError("No Map, cannot get exp");
				exp = 0f;
				return exp;
			}


			if (map.metadata.ContainsKey("exp")) {
				string expStr = map.metadata["exp"];
				if (expStr != null) {
					try {
						exp = float.Parse(expStr);
					} catch {
						Debug.LogError("Failed to parse exp value");
						exp = 0f;
					}
				}
				else {
					Debug.Log("No Exp in map metadata");
					exp = 0f;
				}
			}
			return exp;
		}
	}
	public override float expAward {			//ミッションの最終報酬
		get {
			return 10f;
		}
	}
	private bool showExp = true;
	public string eventMapCode = string.Empty;

	public SimpleJSON.JSONNode eventData {
		get {
      return Game.instance.GetActiveEvent ("Rescue", GameConfig.eventName);
		}
	}
	public SimpleJSON.JSONArray mapList {
		get {
			return eventData ["mapIDs"].AsArray;
		}
	}
	public SimpleJSON.JSONArray specialCharacters {
		get {
			if (eventData ["specialCharacters"] != null) {
				return eventData ["specialCharacters"].AsArray;
			}
			return null;
		}
	}
	/// <summary>
	/// Finds the specialCharacters entry whose characterId matches the player's Secretary leader
	/// hero. Returns null when the event has no list, there is no secretary, or nothing matches.
	/// </summary>
	public SimpleJSON.JSONNode specialAbility {
		get {
			var characters = specialCharacters;
			if (characters != null) {
				var altarHero = Game.instance.GetHeroLeader(LeaderType.Secretary);
				if (altarHero == null) {
					return null;
				}
				for (int i = 0; i < characters.Count; i++) {
					var character = characters [i];
					if (character ["characterId"].Value.Equals (altarHero.characterId)) {
						return character;
					}
				}
			}
			return null;
		}
	}
	/// <summary>
	/// Same search as specialAbility, but for any character id; OnHeroSpawn calls it with the
	/// secretary's id.
	/// </summary>
	public SimpleJSON.JSONNode GetSpecialAbilityByHero(string characterId){
		var characters = specialCharacters;
    if (characters != null) {
      for (int i = 0; i < characters.Count; i++) {
        var character = characters [i];
        if (character ["characterId"].Value.Equals (characterId)) {
          return character;
        }
      }
    }
    return null;
	}

	public override BattleMode mode{
		get {
			return BattleMode.Quest;
		}
	}

  /// <summary>
  /// While enabled, Game's village-info, troop and altar-hero queries are answered by this battle;
  /// OnDisable hands them back.
  /// </summary>
  private void OnEnable() {
    Game.instance.villageInfoSource = this;
    Game.instance.troopSource = this;
    Game.instance.altarHeroSource = this;
  }

  private void OnDisable() {
    Game.instance.villageInfoSource = null;
    Game.instance.troopSource = null;
    Game.instance.altarHeroSource = null;
  }
  public override bool shouldShowExpGet {
	  get {
		  // Exp is shown only for 0 or 3 stars on a map with nonzero exp, and not once
		  // FinishBattle has turned showExp off.
		  return showExp && (starRating == 3 || starRating == 0) && baseExp != 0;
		}
  }
	/// <summary>
	/// With a PointBonus parameter of 0.2, every destroyed building later gives 20% extra points.
	/// </summary>
	public override void StartBattle(){
		base.StartBattle ();
		rescuePoints = Game.instance.GetRescuePoints (GameConfig.eventName);
		startRescuePoints = rescuePoints;
		if (specialAbility != null) {
			if (specialAbility ["ability"].Value == "PointBonus") {
				_pointOffset = specialAbility["parameter"].AsFloat;
			}
		}

		// Each boss tower's cutin finishes before the next one starts.
		StartCoroutine (BossStartCutin ());
	}
	public override void FinishBattle(){
	  // In editor mode, nothing is sent or stored and only the base finish runs.
	  if (!Game.editorMode) {
	    var rsd = new GameSparks.Core.GSRequestData ();
	    rsd.AddString ("eventMapCode", this.eventMapCode);

      var mapRewards = eventData ["mapRewards"].AsArray;
      // The reward entry is picked by GameConfig.eventMapIndex and sent as JSON text.
      var mapReward = mapRewards [GameConfig.eventMapIndex];

	    if (this.starRating == 3) {
	      // A three-star clear counts this battle's gain twice: start 100, now 160, gain 60, sent
	      // as 220.
	      int pointDiff = this.rescuePoints - this.startRescuePoints;
	      this.rescuePoints += pointDiff;
	    }
	    rsd.AddString ("eventName", GameConfig.eventName);
	    rsd.AddNumber ("startRescuePoints", this.startRescuePoints);
	    rsd.AddNumber ("rescuePoints", this.rescuePoints);
			rsd.AddString ("reward", mapReward.ToString ());
			rsd.AddNumber ("stars", this.starRating);

	    var finalGold = totalGold;
	    var finalElixir = totalElixir;
	    var finalDarkElixir = totalDarkElixir;

	    // The amounts sent to the server and stored locally are these rounded copies, taken before
	    // the totals are adjusted below.
	    finalGold = Mathf.Round (finalGold);
	    finalElixir = Mathf.Round (finalElixir);
	    finalDarkElixir = Mathf.Round (finalDarkElixir);

			// Removes the loot already recorded for this map from the running totals, clamping
			// each at zero.
			if (_selectedEventMapData != null && _selectedEventMapData["gold"] != null) {
				totalGold -= _selectedEventMapData["gold"].AsFloat;
				totalElixir -= _selectedEventMapData["elixir"].AsFloat;
				totalDarkElixir -= _selectedEventMapData["darkElixir"].AsFloat;
			}
			if (totalGold < 0) {
				totalGold = 0;
			}
			if (totalElixir < 0) {
				totalElixir = 0;
			}
			if (totalDarkElixir < 0) {
				totalDarkElixir = 0;
			}
	        
	    rsd.AddNumber ("gold", (int)finalGold);
	    rsd.AddNumber ("elixir", (int)finalElixir);
	    rsd.AddNumber ("darkElixir", (int)finalDarkElixir);
	    rsd.AddNumber ("expForHero", (int)this.expAward);

	    if (expAward <= 0) {
	      showExp = false;
	    }

	    if (OBREZA.UI.Attack.AttackUI.instance != null) {
	      OBREZA.UI.Attack.AttackUI.instance.SetExperience(Mathf.RoundToInt(this.expAward));
	    }
        var spawnedHeroesObject = new SimpleJSON.JSONClass();
	    foreach(HeroValuePair heroPair in spawnedHeroes) {
        var heroObject = new SimpleJSON.JSONClass();

	      heroObject.Add("health", new SimpleJSON.JSONData(heroPair.hero.health));
	      // Revive time scales with missing health: maxHealth 100, health 25 and a 60-second
	      // revive time give 45 seconds.
	      float timeTillRevive = (heroPair.hero.maxHealth-heroPair.hero.health)/heroPair.hero.maxHealth*(heroPair.hero.definition.GetReviveTime(heroPair.hero.level));
	      heroObject.Add("timeTillRevive", new SimpleJSON.JSONData(timeTillRevive));
        spawnedHeroesObject.Add(heroPair.hero.uniqueId.ToString(), heroObject);

	      for (int i = 0; i < Game.instance.heroes.Count; i++) {
	        if (Game.instance.heroes[i].uniqueId == heroPair.hero.uniqueId) {
	          // heroPair.exp keeps the experience from before this battle's award.
	          heroPair.exp = Game.instance.heroes[i].experience;
	          Game.instance.heroes[i].timeTillRevive = timeTillRevive;
						// The Secretary hero gets one and a half times the award: 10 becomes 15.
						if (Game.instance.heroes[i].leaderType == LeaderType.Secretary) {
							Game.instance.heroes[i].experience += (int)(this.expAward*1.5f);
						} else {
							Game.instance.heroes[i].experience += (int)this.expAward;
						}
						// Experience is capped at expForLevelUp, so one battle never carries a
						// hero past the next level threshold.
						if (Game.instance.heroes[i].experience > Game.instance.heroes[i].expForLevelUp) {
							Game.instance.heroes[i].experience = Game.instance.heroes[i].expForLevelUp;
						}
	        }
	      }
	    }

      var spawnedTroopsObject = new SimpleJSON.JSONClass();
      foreach (TroopValuePair troopPair in spawnedTroops) {
        // Keys are unit id strings and values are counts written as text.
        spawnedTroopsObject.Add(troopPair.troopUnitDefinition.idString, troopPair.count.ToString());
      }

      rsd.AddString("spawnedHeroes", spawnedHeroesObject.ToString());
      rsd.AddString("spawnedTroops", spawnedTroopsObject.ToString());		    	

	    // On success, the stars and rounded loot are saved for this map. If the script data holds
	    // a "hero", a new HeroInstance with no leader role becomes the award shown by AttackUI;
	    // otherwise the award is cleared.
	    GameClient.SendEventRequest ("RESCUE_BATTLE_END", "EVENT_DATA", rsd, (LogEventResponse response) => {
	      Game.instance.SetRescueMapData(this.eventMapCode, this.starRating, (int)finalGold, (int)finalElixir, (int)finalDarkElixir);

				var scriptObject = response.ScriptData;

				if (scriptObject.ContainsKey("hero")) {

					var heroObject = scriptObject.GetObject("hero");

					HeroInstance heroInstance = new HeroInstance();

					int uniqueId = heroObject.GetInt("uniqueId").Value;
					int altarId = heroObject.GetInt("altarId").Value;
					int experience = heroObject.GetInt("experience").Value;
					int level = heroObject.GetInt("level").Value;
					int synthCount = heroObject.GetInt("synthCount").Value;
					string characterId = heroObject.GetString("characterId");
					float health = heroObject.GetFloat("health").Value;

					heroInstance.uniqueId = uniqueId;
					heroInstance.altarId = altarId;
					heroInstance.experience = experience;
					heroInstance.level = level;
					heroInstance.synthCount = synthCount;
					heroInstance.health = health;
					heroInstance.characterId = characterId;
					heroInstance.leaderType = LeaderType.None;
					heroInstance.isTakenoko = false;
					AttackUI.instance.awardHeroInstance = heroInstance;
				}
				else {
					AttackUI.instance.awardHeroInstance = null;
				}
	    }, (LogEventResponse errorResponse) => {
				Debug.LogError ("Error Sending");
				AlertPanel.LocalizedShow("alertServerError", "alertServerErrorText", null, true);
	    }, false);
	  }

		// Runs right after the request is queued, without waiting for the server reply.
		base.FinishBattle ();
	}

  IEnumerator BossStartCutin() {
    var towers = BossTower.bossTowers;
    foreach (var tower in towers)
    {
      yield return StartCoroutine(tower.BattleStartCutin());  
    }
  }

  /// <summary>
  /// Only the first boss tower's hero speaks, because the loop breaks after one pass: voice 3 on a
  /// win, 4 on a loss.
  /// </summary>
  IEnumerator BossFinishSpeech(bool win) {
    var towers = BossTower.bossTowers;
    foreach (var tower in towers)
    {
      if (win) {
        tower.heroAltar.heroInstance.definition.PlayVoice(3);  
      } else {
        tower.heroAltar.heroInstance.definition.PlayVoice(4);  
      }
      break;
    }
    yield break;
  }


  /// <summary>
  /// The name and clan fields of the village info display return the fixed text "undefined" in this
  /// battle.
  /// </summary>
  public string playerDisplayName {
    get {
      return "undefined";
    }
  }

  public string playerClanName {
    get {
      return "undefined";
    }
  }

  public string playerClanIconSpriteName {
    get {
      return "undefined";
    }
  }

  public float gold {
    get {
      return availableGold;
    }
  }

  public float elixir {
    get {
      return availableElixir;
    }
  }

  public float darkElixir {
    get {
      return availableDarkElixir;
    }
  }

  public float gems {
    get {
      return 0;
    }
  }

  /// <summary>
  /// The maximum is what is still lootable plus what has been looted, e.g. available 300 and looted
  /// 700 give 1000.
  /// </summary>
  public float maxGold {
    get {
      return availableGold + totalGold;
    }
  }

  public float maxElixir {
    get {
      return availableElixir + totalElixir;
    }
  }

  public float maxDarkElixir {
    get {
      return availableDarkElixir + totalDarkElixir;
    }
  }

  public float maxGems {
    get {
      return 0;
    }
  }

  public int medals {
    get {
      return 0;
    }
  }
  public int trophies {
    get {
      return 0;
    }
  }


  /// <summary>
  /// Resource types other than gold, elixir and dark elixir give 0.
  /// </summary>
  public float GetResource(ResourceType resourceType) {
    var resource = 0f;
    switch (resourceType) {
      case ResourceType.Gold:
      resource = gold;
      break;
      case ResourceType.Elixir:
      resource = elixir;
      break;
      case ResourceType.DarkElixir:
      resource = darkElixir;
      break;
    }
    return resource;
  }

  public float GetResourceMax(ResourceType resourceType) {
    var resource = 0f;
    switch (resourceType) {
      case ResourceType.Gold:
      resource = maxGold;
      break;
      case ResourceType.Elixir:
      resource = maxElixir;
      break;
      case ResourceType.DarkElixir:
      resource = maxDarkElixir;
      break;
    }
    return resource;
  }
  /// <summary>
  /// With the override on, the count comes from the metadata key equal to the unit's idString; a
  /// null definition or a missing key gives 0.
  /// </summary>
  public override int GetTroops(UnitDefinition unitDefiniton) {
    int count = 0;
    if (troopOverride) {
      if (unitDefiniton != null && map.metadata.ContainsKey(unitDefiniton.idString)) {
        count = int.Parse(map.metadata[unitDefiniton.idString]);
      }
    } else {
      count = Game.instance.GetTroops(unitDefiniton);
    }
    return count;
  }

  public override void SetTroops(UnitDefinition unitDefiniton, int count) {
    if (troopOverride) {
      // Writing back into the metadata means later GetTroops calls see the new count.
      map.metadata[unitDefiniton.idString] = count.ToString();
    } else {
      Game.instance.SetTroops(unitDefiniton, count);
    }
  }

  /// <summary>
  /// With the override on, asking for more than is held returns false and leaves the count
  /// unchanged.
  /// </summary>
  public override bool ConsumeTroops(UnitDefinition unitDefiniton, int count) {
    bool result = false;
    if (troopOverride) {
      int current = GetTroops(unitDefiniton);
      if (count <= current) {
        SetTroops(unitDefiniton, current - count);  
        result = true;
      }
    } else {
      result = Game.instance.ConsumeTroops(unitDefiniton, count);  
    }
    return result;
  }

  /// <summary>
  /// With the override on, the level is read from "&lt;idString&gt;_level" and defaults to 1 when
  /// the key is missing or cannot be parsed.
  /// </summary>
  public override int GetTroopLevel(UnitDefinition unitDefintion) {
    if (troopOverride) {
      string key = unitDefintion.idString + "_level";
      if (map.metadata.ContainsKey(key)) { 
        try {
          return int.Parse(map.metadata[key]);
        } catch {
          Debug.LogError("Failed to parse map metadata for unit level");
          return 1;
        }
      } else {
        return 1;
      }
    } else {
      return Game.instance.GetTroopLevel(unitDefintion);
    }
  }

	protected override void AddSpawnedTroops(UnitDefinition unitDefinition, int count) {
    if (!hasUsedContinue) {
      base.AddSpawnedTroops(unitDefinition, count);
    }
	}
  /// <summary>
  /// Returns the first hero on that altar, or null when the altar is empty.
  /// </summary>
  public override HeroInstance GetHeroForAltarId(int altarId) {
    HeroInstance match = null;
    foreach (var hero in heroes) {
      if (hero.altarId == altarId) {
        match = hero;
        break;
      }
    }
    return match;
  }

  /// <summary>
  /// altarId 0 means the hero is not placed on any altar.
  /// </summary>
  public override List<HeroInstance> GetAltarHeroes() {
    var altarHeroes = new List<HeroInstance>();
    foreach (var hero in heroes) {
      if (hero.altarId != 0) {
        altarHeroes.Add(hero);
      }
    }
    return altarHeroes;
  }

  HeroInstance GetHeroInstance(int uniqueId) {
    HeroInstance match = null;
    foreach (var hero in heroes) {
      if (hero.uniqueId == uniqueId) {
        match = hero;
        break;
      }
    }
    return match;
  }

  /// <summary>
  /// Chooses the map's own heroes when heroOverride is set, otherwise the player's heroes.
  /// </summary>
  List<HeroInstance> heroes {
    get {
      return heroOverride ? map.heroes : Game.instance.heroes;
    }
  }

  /// <summary>
  /// Any hero already on the altar is moved off (altarId 0) before the new one is placed.
  /// </summary>
  public override bool SetHeroToAltar(int uniqueId, int altarId) {
    var hero = GetHeroInstance(uniqueId);
    var currentAtAltar = GetHeroForAltarId(altarId);
    if (currentAtAltar != null) {
      currentAtAltar.altarId = 0;
    }
    hero.altarId = altarId;
    return true;
  }

	/// <summary>
	/// Number of the continue being offered; it starts at 1, and offers stop after the third.
	/// </summary>
	private int _continueTurn = 1;
	protected override HeroValuePair AddSpawnedHeroes(Hero hero, int count) {
		if (!hasUsedContinue) {
			var result = base.AddSpawnedHeroes (hero, count);
			return result;
		}
		return null;
	}

  protected override void OnTroopSpawn(UnitDefinition unitDefinition, Character character, Vector3 position) {
    base.OnTroopSpawn(unitDefinition, character, position);

    character.health.OnDeath += OnTroopDeath;
    livingTroops++;
  }
	void OnTroopDeath(Health health){
		livingTroops--;
	}

	/// <summary>
	/// Only the secretary's non-PointBonus ability acts here. EventAttackBonus attaches a component
	/// to each spawned hero carrying the parameter; other ability names add nothing.
	/// </summary>
	protected override void OnHeroSpawn(Hero hero, Vector3 position) {
		base.OnHeroSpawn (hero, position);
		var altarHero = Game.instance.GetHeroLeader(LeaderType.Secretary);
		if (altarHero != null) {
			var character = GetSpecialAbilityByHero(altarHero.characterId);
			if (character != null && !character ["ability"].Value.Equals ("PointBonus")) {
				switch (character ["ability"].Value) {
				case "EventAttackBonus":
					EventAttackBonus ability = hero.gameObject.AddComponent ("EventAttackBonus") as EventAttackBonus;
					ability.bonusParameter = character ["parameter"].AsFloat;
					break;
				}
			}
		}
	}
  void Awake() {
    _instance = this;
    Game.instance.battleController = this;
  }

  /// <summary>
  /// Order matters: the map must be loaded before the loot record is subtracted and before troop
  /// counts are recorded, since both depend on the loaded map and override flags.
  /// </summary>
  IEnumerator Start() {
    if (LevelLoader.instance == null) {
      yield return StartCoroutine(LevelLoader.LoadLevelLoader());
    }
    Debug.Log("Init");
    Initialize();
    Debug.Log("Load Map");
    var tStart = Time.realtimeSinceStartup;
    yield return StartCoroutine(LoadMap());
    Debug.Log("Load Map: " + (Time.realtimeSinceStartup - tStart));
    Debug.Log("Start Record");
    StartRecording(playerDisplayName, "AI", true);
		if (eventMapCode != string.Empty && !Game.editorMode) {
			_selectedEventMapData = Game.instance.GetRescueMapData (eventMapCode);
			// When a record exists, what was already taken is subtracted from what can be looted:
			// available gold 1000 with 400 recorded leaves 600.
			if (_selectedEventMapData != null) {
				availableGold -= _selectedEventMapData ["gold"].AsFloat;
				availableElixir -= _selectedEventMapData ["elixir"].AsFloat;
				availableDarkElixir -= _selectedEventMapData ["darkElixir"].AsFloat;
			} else {
				// On a first visit, a zeroed record is created and read back so FinishBattle
				// always has one.
				Game.instance.SetRescueMapData (eventMapCode, 0, 0, 0, 0);
				_selectedEventMapData = Game.instance.GetRescueMapData (eventMapCode);
			}
		}
	  
    Debug.Log("Load Gui");
    tStart = Time.realtimeSinceStartup;
    yield return LevelLoader.LoadGui("AttackGui");
    Debug.Log("Load Gui: " + (Time.realtimeSinceStartup - tStart));

		SaveTroopsInfoForContinue ();
  }

  /// <summary>
  /// Troop counts recorded at battle start; ContinueBattle restores the tray from them.
  /// </summary>
  private IDictionary<UnitDefinition, int> troopsInfoForContinue = new Dictionary<UnitDefinition, int>();
  private void SaveTroopsInfoForContinue() {
		var categories = new UnitCategory[]{
			UnitCategory.TroopTier1,
			UnitCategory.TroopTier2,
			UnitCategory.TroopTier3
		};
		foreach (var category in categories) {
			var troops = UnitDatabase.instance.GetCategory (category);
			foreach (var troop in troops) {
				int count = GetTroops (troop);
				if (count > 0) {
					// Only units the player actually holds are recorded.
					troopsInfoForContinue [troop] = count;
				}
			}
		}
  }

	/// <summary>
	/// True only when no spawned troop is alive, no altar hero is alive and revived, and no troop
	/// type has a count left to deploy.
	/// </summary>
	private bool isUsedAllUnits {
		get {
			if (livingTroops > 0) {
				return false;
			}
			List<HeroInstance> heroes = GetAltarHeroes ();
			foreach (var hero in heroes) {
				if (hero.health > 0 && hero.timeTillRevive <= 0.0) {
					return false;
				}
			}
			string[] ids = UnitDatabase.instance.GetUnitIdsForType(UnitType.Troop);
			foreach (string  id in ids) {
				UnitDefinition definition = UnitDatabase.instance.GetUnitById(id);
				int count = GetTroops (definition);
				if (count > 0) {
					return false;
				}
			}
			return true;
		}
	}
  
  /// <summary>
  /// After the battle has finished, this does nothing. Otherwise it resets hero buttons, restores
  /// recorded troops, rebuilds the tray and gives 180 seconds at normal speed.
  /// </summary>
  private void ContinueBattle() {
    if (finished) {
      return;
    }
    var trayHeroButtons = FindObjectsOfType<TrayHeroButton>();
    foreach (var button in trayHeroButtons) {
      button.Reset();
    }
    var definitions = troopsInfoForContinue.Keys;
    foreach (var definition in definitions) {
      SetTroops(definition, troopsInfoForContinue[definition]);
    }

    Troops.instance.ResetTray();

    timeLeft = 180f;
    Time.timeScale = 1.0f;
  }
	
	private bool _showReset = true;

  void Update() {
		// _showReset makes sure the offer appears once per exhaustion; only a successful continue
		// re-arms it.
		if (isUsedAllUnits && _showReset && !finished) {
			_showReset = false;
		  // Continues 1 to 3 can be offered; when the units run out after the third, the battle
		  // finishes.
		  if (_continueTurn <= 3) {
			  AlertPanel.SetCost(GameConfig.ContinueCost);
				AlertPanel.LocalizedShow ("continue", "continueText", _continueTurn, (bool ok) => {
					if (ok) {
            // The server request decides whether the continue is granted; an error shows a message
            // and ends the battle.
            GameClient.SendEventRequest("BattleContinue", null, null, (LogEventResponse response) => {
              hasUsedContinue = true;
              ContinueBattle();
              _continueTurn++;
              _showReset = true;
            }, (LogEventResponse errorResponse) => {
              AlertPanel.Show("エラー", "ジェムが不足しています", null, false);
              FinishBattle();
            }, true);
					} else {
						FinishBattle();
					}
				}, true, true);
		  } else {
		    FinishBattle();
		  }
		}

    // The battle update runs every frame, whether or not a continue prompt is open.
    UpdateBattle();
  }

  /// <summary>
  /// Reads "&lt;GameConfig.eventMap&gt;.json" from persistentDataPath. If eventMap is empty,
  /// nothing is read and the error branch logs the failure.
  /// </summary>
  public IEnumerator LoadMap() {
    string mapString = string.Empty;

		string filePath = string.Empty;
		filePath = Application.persistentDataPath + "/" + GameConfig.eventMap + ".json";
		if(!string.IsNullOrEmpty(GameConfig.eventMap)){
			mapString = System.IO.File.ReadAllText(filePath);
		}

    if (!string.IsNullOrEmpty(mapString)) {
      Debug.Log("Parsing JSON");
      SimpleJSON.JSONNode node = SimpleJSON.JSON.Parse(mapString);

      Debug.Log("Parsing Map Data");
      _map = new Map(node);
      if (!Game.editorMode) {
        // Outside the editor the flags come from the metadata; in editor mode both are forced on.
        troopOverride = map.metadata.ContainsKey("troopOverride") && bool.Parse(map.metadata["troopOverride"]);
        heroOverride = map.metadata.ContainsKey("heroOverride") && bool.Parse(map.metadata["heroOverride"]);
      } else {
        troopOverride = true;
        heroOverride = true;
      }

      Debug.Log("Clearing Map Objects");
      ClearMapObjects();

      yield return StartCoroutine(CreateMapObjects());

		// The code is kept for later requests, and GameConfig.eventMap is cleared, so the next
		// load needs it set again.
		eventMapCode = GameConfig.eventMap;
      GameConfig.eventMap = string.Empty;

    } else {
      Debug.LogError("Failed to load map");
    }
  }

  private void ClearMapObjects() {
    grid.Clear();
    // Loot totals are zeroed before the map objects are spawned.
    totalGold = totalElixir = totalDarkElixir = 0;
    availableGold = availableElixir = availableDarkElixir = 0;
  }

  IEnumerator CreateMapObjects() {
    foreach (MapObject mapObject in map) {
      SpawnMapObject(mapObject);
    }
		yield break;
  }

  private void AddNewMapObject(UnitDefinition buildingDef) {
    MapObject mapObject = new MapObject(5);
    mapObject.idString = buildingDef.idString;
    mapObject.constructionTime = buildingDef.levels[0].time;
    Vector3 gridPoint = GetCenteredGridPoint();
    mapObject.x = gridPoint.x;
    mapObject.y = gridPoint.z;
    map.Add(mapObject);
    SpawnMapObject(mapObject);
  }

  /// <summary>
  /// Casts a ray through the screen centre onto the ground plane and rounds x and z to whole grid
  /// cells.
  /// </summary>
  private Vector3 GetCenteredGridPoint() {
    Ray cameraRay = Camera.main.ScreenPointToRay(new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0));
    Vector3 gridPoint = RayToGridPoint(cameraRay);
    gridPoint.x = Mathf.Round(gridPoint.x);
    gridPoint.z = Mathf.Round(gridPoint.z);
    return gridPoint;
  }

  private Vector3 RayToGridPoint(Ray ray) {
    // Distance to y = 0 along the ray: origin y 10 with direction y -0.5 gives 20.
    float distance = -ray.origin.y/ray.direction.y;
    Vector3 gridPoint = ray.GetPoint(distance);
    return grid.transform.TransformPoint(gridPoint);
  }

  protected override void OnBuildingDestroyed(Health health) {
    base.OnBuildingDestroyed(health);
    var gridObject = health.GetComponent<GridObject>();
    int points = 0;
    // Points: kinomusualtar 200, boss_tower 500, walls 0, anything else 10.
    switch (gridObject.unitDefinition.idString)
    {
		case "kinomusualtar":
			points = 200;
			break;
		case "boss_tower":
			points = 500;
			break;
		case "walls":
			points = 0;
			break;
		default:
			points = 10;
			break;
		}
    rescuePoints += points;
    // The bonus is truncated: 10 points with an offset of 0.25 adds 2, not 2.5.
    rescuePoints += (int)(points*_pointOffset);
  }
}
