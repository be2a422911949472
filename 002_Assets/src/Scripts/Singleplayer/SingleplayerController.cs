/*
 * Runs a single-player quest battle. Start loads a map from one of several sources (the editor, a
 * test asset, the scenario database, or an event file on disk), spawns its objects and subtracts
 * the amounts stored in the scenario's campaign data from the available resources. It then starts
 * recording and loads the attack GUI. While enabled, the controller registers with Game as the
 * source of village info, troops and altar heroes, and reads either the global player data or the
 * map's metadata depending on two override flags. When the battle finishes, it works out rounded
 * loot and hero experience, updates the local hero records, and sends a match-end event to
 * GameSparks whose reply stores campaign data and any award hero. Tutorial coroutines wrap the
 * battle until their flags are set.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

using SimpleJSON;
using GameSparks.Api.Responses;

using OBREZA;
using OBREZA.UI.Attack;

public class SingleplayerController : BattleControllerBase, IVillageInfoSource
{
	/// <summary>
	/// Assigned in Awake, so it refers to the most recently awakened controller.
	/// </summary>
	static SingleplayerController _instance;
	
	static TextAsset _mapTextAsset;

// Map Properties
	Map _map;

// Diagnostic Map Properties
	public TextAsset testMap;

// Debug Properties
	bool troopOverride = false;
	/// <summary>
	/// When true, the heroes property returns the map's own hero list instead of Game's. LoadMap
	/// sets it the same way as troopOverride.
	/// </summary>
	bool heroOverride = false;

// Dynamic Data
	List<HeroInstance> _heroes = new List<HeroInstance>();

	/// <summary>
	/// Campaign record for the current scenario key, fetched in Start. Its gold, elixir and
	/// darkElixir are subtracted from the available amounts in Start and from the looted totals in
	/// FinishBattle.
	/// </summary>
	JSONNode _selectedCampaignData = new JSONNode();

	public static SingleplayerController instance
	{
		get
		{
			return _instance;
		}
	}

	public static TextAsset mapTextAsset
	{
		set
		{
			_mapTextAsset = value;
		}
	}

	public Map map
	{
		get
		{
			return _map;
		}
	}

	/// <summary>
	/// Parses the map's "exp" metadata as a float, for example "120" gives 120. A missing map,
	/// missing key, null value or unparseable text all yield 0.
	/// </summary>
	public float baseExp
	{
		get
		{
			float exp = 0;

			if(map == null) 
			{
				Debug.LogError("No Map, cannot get exp");
				exp = 0;
				return exp;
			}
			if(map.metadata.ContainsKey("exp"))
			{
				var expString = map.metadata["exp"];
				if(expString == null) {
					Debug.Log("No Exp in map metadata");
					exp = 0;
				}
				else {
					try {
						exp = float.Parse(expString);
					}
					catch {
						Debug.LogError("Failed to parse exp value");
						exp = 0;
					}
				}
			}
			return exp;
		}
	}

	/// <summary>
	/// Only a three-star result earns experience. With baseExp 120, a scenario already marked
	/// complete gives 60 and a first clear gives 120; any other star rating gives 0.
	/// </summary>
	public override float expAward
	{
		get
		{
			if(starRating == 3) 
			{
				if(scenarioData.IsComplete == true) {
					return baseExp * 0.5f;
				}
				else {
					return baseExp * 1.0f;
				}			
			}
			else return 0;
		}
	}

	public override BattleMode mode
	{
		get
		{
			return BattleMode.Quest;
		}
	}

	/// <summary>
	/// Registering in OnEnable and clearing in OnDisable keeps Game from reading troops, heroes or
	/// resources from this controller while it is disabled.
	/// </summary>
	void OnEnable()
	{
		Game.instance.villageInfoSource = this;
		Game.instance.troopSource = this;
		Game.instance.altarHeroSource = this;
	}

	void OnDisable()
	{
		Game.instance.villageInfoSource = null;
		Game.instance.troopSource = null;
		Game.instance.altarHeroSource = null;
	}

	/// <summary>
	/// Cleared in FinishBattle when expAward is zero or less, which hides the experience display.
	/// </summary>
	bool showExp = true;
	public override bool shouldShowExpGet
    {
		// True only while showExp is still set, the rating is 0 or 3 stars, and the map defines a
		// non-zero base experience.
		get{ return showExp && (starRating == 3 || starRating == 0) && (baseExp != 0);}
	}

	/// <summary>
	/// Locks the retreat and home buttons and shows quest battle steps 1–2. It then waits until the
	/// first hero is spawned and freezes game time while step 3 shows. Time resumes once the
	/// tutorial overlay has fully faded to alpha 0.
	/// </summary>
	IEnumerator BattleTutorial()
	{
		AttackUI.instance.retreatButton.isEnabled = false;

		AttackUI.instance.homeButton.isEnabled = false;

		Debug.Log("Start Battle Tutorial");

		yield return Tutorial.DoTutorialSeries("questbattle", 1, 2);

		Debug.Log("Waiting for hero to spawn");
		while(spawnedHeroList.Count == 0) 
		{
			yield return null;
		}
		Debug.Log("Hero Spawned, Next Tutorial Text");
		GameTime.scale = 0.0f;
		yield return Tutorial.DoTutorialSeries("questbattle", 3, 3);

		while(Tutorial.instance.alpha != 0.0f)
		{
			yield return null;
		}

		GameTime.scale = 1.0f;
	}

	/// <summary>
	/// Setting both flags after result steps 1–5 stops this coroutine and BattleTutorial from
	/// running again, because Start and FinishBattle both check questResultTutorial.
	/// </summary>
	IEnumerator BattleResultTutorial()
	{
		Debug.Log("Start Battle Result Tutorial");

		yield return Tutorial.DoTutorialSeries("questresult", 1, 5);

		Game.instance.SetFlag("questBattleTutorial");
		Game.instance.SetFlag("questResultTutorial");
	}

	public override void StartBattle()
	{
		base.StartBattle();

		// Boss cut-ins start only after the base battle start has run.
		StartCoroutine(BossStartCutin());
	}
	
	public override void FinishBattle()
	{        
        //ボス決着セリフ読む
        StartCoroutine(BossFinishSpeech(starRating > 0));

		// In editor mode no server event is sent and no hero data changes; only the base finish
		// and the tutorial check run.
		if(Game.editorMode == false) 
		{
			GameSparks.Core.GSRequestData message = new GameSparks.Core.GSRequestData();

			string scenarioKey = string.Empty;

			// Singleplayer map index 0 is the test map and reports under the fixed key "TestMap".
			if(GameConfig.singleplayerMap == 0) {
				scenarioKey = "TestMap";
			}
			else {
				scenarioKey = instance.scenarioKey;
			}


			if(scenarioData != null) {
                // クエスト2
                if (scenarioData.name.Equals("Battle 2"))
                {
                    EELineController.CPA_TamaderuClear();
                }
                // クエスト3
                else if (scenarioData.name.Equals("Battle 3")) {
					EELineController.CPA_IppikiTakenokoClear();
				}
                // クエスト4
                else if (scenarioData.name.Equals("Battle 4")) {
					EELineController.CPA_KinokabeClear();
				}
			}

			message.AddString("scenarioId", this.scenarioId.ToString());
			// scenarioLevel is a zero-based position in the scenario list and is sent one-based,
			// so the first scenario reports level 1.
			message.AddNumber("scenarioLevel", this.scenarioLevel + 1);
			message.AddNumber("stars", (int)starRating);

			// The reported loot is a rounded copy of the totals taken before the campaign
			// subtraction below, so for example a totalGold of 1234.6 is sent and stored as 1235.
			float finalGold = totalGold;
			float finalElixir = totalElixir;
			float finalDarkElixir = totalDarkElixir;

			finalGold = Mathf.Round(finalGold);
			finalElixir = Mathf.Round(finalElixir);
			finalDarkElixir = Mathf.Round(finalDarkElixir);

			// After the copy, the live totals are reduced by the amounts already recorded for this
			// scenario and clamped at zero. For example, 1000 looted against 1200 stored becomes
			// 0, which also lowers maxGold and its siblings.
			if(_selectedCampaignData != null && _selectedCampaignData["gold"] != null)
			{
				totalGold = totalGold - _selectedCampaignData["gold"].AsFloat;
				totalElixir = totalElixir - _selectedCampaignData["elixir"].AsFloat;
				totalDarkElixir = totalDarkElixir - _selectedCampaignData["darkElixir"].AsFloat;
			}

			if(totalGold < 0) { totalGold = 0;}
			if(totalElixir < 0) { totalElixir = 0;}
			if(totalDarkElixir < 0) { totalDarkElixir = 0;}
			
			message.AddNumber("gold", (int)finalGold);
			message.AddNumber("elixir", (int)finalElixir);
			message.AddNumber("darkElixir", (int)finalDarkElixir);
			message.AddNumber("expForHero", (int)expAward);

			if(expAward <= 0) 
			{
				showExp = false;
			}
			
			if(AttackUI.instance != null) {
				AttackUI.instance.SetExperience(Mathf.RoundToInt(expAward));
			}
			
			// Revive time scales with missing health. For example, maxHealth 200, health 50 and a
			// 600 revive time at that level give (150 / 200) * 600 = 450, while a hero at full
			// health gives 0.
			JSONClass spawnedHeroData = new JSONClass();
            foreach(HeroValuePair heroValuePair in spawnedHeroes) 
			{
				JSONClass heroClass = new JSONClass();
				heroClass.Add("health", new JSONData(heroValuePair.hero.health));
				float timeTillRevive = (heroValuePair.hero.maxHealth - heroValuePair.hero.health) / heroValuePair.hero.maxHealth * heroValuePair.hero.definition.GetReviveTime(heroValuePair.hero.level);
				heroClass.Add("timeTillRevive", new JSONData(timeTillRevive));
				spawnedHeroData.Add(heroValuePair.hero.uniqueId.ToString(), heroClass);
				
				// For the matching Game hero, the pair keeps its experience from before the award.
				// The hero then gets the revive time and expAward, truncated and multiplied by 1.5
				// for a Secretary leader, capped at expForLevelUp. For example, 950 + 90 with a
				// cap of 1000 becomes 1000.
				for(int i = 0; i < Game.instance.heroes.Count; i++) 
                {					
					if(Game.instance.heroes[i].uniqueId == heroValuePair.hero.uniqueId) 
					{
						heroValuePair.exp = Game.instance.heroes[i].experience;
						
						Game.instance.heroes[i].timeTillRevive = timeTillRevive;
                        if(Game.instance.heroes[i].leaderType == LeaderType.Secretary) {
							Game.instance.heroes[i].experience = Game.instance.heroes[i].experience + (int)(expAward * 1.5f);
                        } else {
							Game.instance.heroes[i].experience = Game.instance.heroes[i].experience + (int)expAward;
                        }
                        if (Game.instance.heroes[i].experience > Game.instance.heroes[i].expForLevelUp) {
                            Game.instance.heroes[i].experience = Game.instance.heroes[i].expForLevelUp;
                        }

					}
				}
			}
			message.AddString("spawnedHeroes", spawnedHeroData.ToString());
			
			JSONClass spawnedTroopData = new JSONClass();
            // Troop counts are keyed by unit idString and stored as strings.
            foreach(TroopValuePair troopValuePair in spawnedTroops) 
			{
                spawnedTroopData.Add(troopValuePair.troopUnitDefinition.idString, troopValuePair.count.ToString());
			}
			message.AddString("spawnedTroops", spawnedTroopData.ToString());
			
			// On success, the reply stores the star rating and the rounded loot as campaign data.
			// It then sets AttackUI's award hero from the reply's "hero" object, or clears it when
			// that object is absent. On failure, a localized server error alert is shown.
			GameClient.SendEventRequest(
				"PVE_MATCH_END", 
				"EVENT_DATA", 
				message, 
				(GameSparks.Api.Responses.LogEventResponse response) => {
					Game.instance.SetCampaignData(this.scenarioKey, (int)starRating, (int)finalGold, (int)finalElixir, (int)finalDarkElixir);
					
					GameSparks.Core.GSData data = response.ScriptData;
					if(data.ContainsKey("hero")) { // 期間限定ヒーローの経験値が獲得できる場合
						GameSparks.Core.GSData response_hero = data.GetObject("hero");

						HeroInstance expForHeroObject = new HeroInstance();
						int uniqueId = response_hero.GetInt("uniqueId").Value;
						int altarId = response_hero.GetInt("altarId").Value;
						int experience = response_hero.GetInt("experience").Value;
						int level = response_hero.GetInt("level").Value;
						int synthCount = response_hero.GetInt("synthCount").Value;
						string characterId = response_hero.GetString("characterId");
						float health = response_hero.GetFloat("health").Value;

						expForHeroObject.uniqueId = uniqueId;
						expForHeroObject.altarId = altarId;
						expForHeroObject.experience = experience;
						expForHeroObject.level = level;
						expForHeroObject.synthCount = synthCount;
						expForHeroObject.health = health;
						expForHeroObject.characterId = characterId;
						expForHeroObject.leaderType = LeaderType.None;
						expForHeroObject.isTakenoko = false;

						AttackUI.instance.awardHeroInstance = expForHeroObject;					
					} else {
						AttackUI.instance.awardHeroInstance = null;
					}


				},
				(GameSparks.Api.Responses.LogEventResponse errorResponse) => {
					Debug.LogError("Error Sending");
					
					AlertPanel.LocalizedShow("alertServerError", "alertServerErrorText", null, true);
				}
				);	
		}

		// The base finish runs right after the request is sent and does not wait for the server
		// reply.
		base.FinishBattle();

		if(Game.instance.GetFlag("questResultTutorial") == null) {
			StartCoroutine(BattleResultTutorial());
		}
	}
	
	/// <summary>
	/// Plays each boss tower's start cut-in in turn and waits for one to end before the next
	/// begins.
	/// </summary>
	IEnumerator BossStartCutin()
	{
		List<BossTower> towers = BossTower.bossTowers;
		foreach(BossTower tower in towers)
		{
			yield return StartCoroutine(tower.BattleStartCutin());
		}
	}
		
	/// <summary>
	/// Both branches break after the first tower, so only the first boss's win or lose voice plays,
	/// and nothing plays when there are no boss towers.
	/// </summary>
	IEnumerator BossFinishSpeech(bool win)
	{
        List<BossTower> towers = BossTower.bossTowers;
        foreach (BossTower tower in towers) {
            if (win) {
				tower.heroAltar.heroInstance.definition.PlayVoice(HeroVoiceType.BattleWin);
                break;
            } else {
				tower.heroAltar.heroInstance.definition.PlayVoice(HeroVoiceType.BattleLose);
                break;
            }
        }
        yield break;
	}
	
	#region IVillageInfoSource properties
	/// <summary>
	/// The player name, clan and clan icon are fixed placeholder strings, and gems, medals and
	/// trophies are always 0 in a quest battle.
	/// </summary>
	public string playerDisplayName
	{
		get{return "undefined";}
	}
	
	public string playerClanName
	{
		get{return "undefined";}
	}
	
	public string playerClanIconSpriteName
	{
		get{return "undefined";}
	}
	
	public float gold
	{
		get{return availableGold;}
	}
	
	public float elixir
	{
		get{return availableElixir;}
	}
	
	public float darkElixir
	{
		get{return availableDarkElixir;}
	}
	
	public float gems
	{
		get{return 0;}
	}
	
	/// <summary>
	/// Capacity is what is still available plus what has already been looted, for example 500 + 300
	/// = 800.
	/// </summary>
	public float maxGold
	{
		get{return availableGold + totalGold;}
	}
	
	public float maxElixir
	{
		get{return availableElixir + totalElixir;}
	}
	
	public float maxDarkElixir
	{
		get{return availableDarkElixir + totalDarkElixir;}
	}
	
	public float maxGems
	{
		get{return 0;}
	}
	
	public int medals
	{
		get{return 0;}
	}
	
	public int trophies
	{
		get{return 0;}
	}
	#endregion
	
	/// <summary>
	/// Resource types other than gold, elixir and dark elixir return 0.
	/// </summary>
	public float GetResource(ResourceType resourceType)
	{
		float resourceAmount = 0;
		
		switch(resourceType)
		{
		case ResourceType.Gold:
			resourceAmount = gold;
			break;
		case ResourceType.Elixir:
			resourceAmount = elixir;
			break;
		case ResourceType.DarkElixir:
			resourceAmount = darkElixir;
			break;
		}
		
		return resourceAmount;
	}
	
	public float GetResourceMax(ResourceType resourceType)
	{
		float resourceAmount = 0;
		
		switch(resourceType)
		{
		case ResourceType.Gold:
			resourceAmount = maxGold;
			break;
		case ResourceType.Elixir:
			resourceAmount = maxElixir;
			break;
		case ResourceType.DarkElixir:
			resourceAmount = maxDarkElixir;
			break;
		}
		
		return resourceAmount;
	}
	
	/// <summary>
	/// Under troop override, the count is parsed from the metadata entry named by the unit's
	/// idString. A null definition or a missing entry gives 0.
	/// </summary>
	public override int GetTroops(UnitDefinition unitDefiniton)
	{
		int troopCount = 0;
		if(troopOverride) {
			if(unitDefiniton != null && map.metadata.ContainsKey(unitDefiniton.idString)) {
				troopCount = int.Parse(map.metadata[unitDefiniton.idString]);
			}
		}
		else {
			troopCount = Game.instance.GetTroops(unitDefiniton);
		}
		return troopCount;
	}
	
	/// <summary>
	/// Under troop override, the count is written back into map metadata as a string, so GetTroops
	/// reads the new value.
	/// </summary>
	public override void SetTroops(UnitDefinition unitDefiniton, int count)
	{
		if(troopOverride) {
			map.metadata[unitDefiniton.idString] = count.ToString();
		}
		else {
			Game.instance.SetTroops(unitDefiniton, count);
		}
	}
	
	/// <summary>
	/// Under troop override, troops are spent only when enough remain. With 5 held, consuming 3
	/// leaves 2 and returns true, while consuming 6 changes nothing and returns false.
	/// </summary>
	public override bool ConsumeTroops(UnitDefinition unitDefiniton, int count)
	{
		bool successful = false;
		
		if(troopOverride) {
			int currentCount = this.GetTroops(unitDefiniton);
			if(count <= currentCount) {
				this.SetTroops(unitDefiniton, currentCount - count);
				successful = true;
			}
		}
		else {
			successful = Game.instance.ConsumeTroops(unitDefiniton, count);
		}
		
		return successful;
	}

	/// <summary>
	/// Under troop override, the level comes from the metadata entry "&lt;idString&gt;_level" and
	/// defaults to 1 when that entry is missing or unparseable.
	/// </summary>
	public override int GetTroopLevel(UnitDefinition unitDefintion)
	{
		if(troopOverride) {
			string key = unitDefintion.idString + "_level";
			if(map.metadata.ContainsKey(key)) {
				try {
					return int.Parse(map.metadata[key]);
				}
				catch {
					Debug.LogError("Failed to parse map metadata for unit level");
					return 1;
				}
			}
			else {
				return 1;
			}
		}
		else {
			return Game.instance.GetTroopLevel(unitDefintion);
		}

	}
	
	List<HeroInstance> heroes
	{
		get
		{
			Debug.Log("Hero override: " + heroOverride);
			return (heroOverride == true) ? map.heroes : Game.instance.heroes;
		}
	}
	
	/// <summary>
	/// Returns the first hero on that altar, or null when none is.
	/// </summary>
	public override HeroInstance GetHeroForAltarId(int altarId) 
	{
		HeroInstance instanceForAltarId = null;
		
        foreach (HeroInstance hero in heroes) 
        {			
			if(hero.altarId == altarId) 
			{
				instanceForAltarId = hero;
				break;
			}
		}		
		
		return instanceForAltarId;
	}
	
	/// <summary>
	/// An altarId of 0 means the hero is not placed on any altar.
	/// </summary>
	public override List<HeroInstance> GetAltarHeroes() 
	{	
		List<HeroInstance> altarHeroes = new List<HeroInstance>();	
		
        foreach (HeroInstance heroInstance in heroes) 
        {		
			if(heroInstance.altarId != 0) 
			{
				altarHeroes.Add(heroInstance);
			}
		}
        
        return altarHeroes;
	}
	
	HeroInstance GetHeroInstance(int uniqueId) 
	{
		HeroInstance matchingHero = null;
		
        foreach (HeroInstance heroInstance in heroes) 
        {
			if(heroInstance.uniqueId == uniqueId) 
			{
				matchingHero = heroInstance;
				break;
			}
		}
		
		return matchingHero;
	}
	
	/// <summary>
	/// Any hero already on the target altar is moved off by setting its altarId to 0 before the new
	/// hero takes the altar. The method returns true in every case.
	/// </summary>
	public override bool SetHeroToAltar(int uniqueId, int altarId) 
	{
        HeroInstance heroInstance = GetHeroInstance(uniqueId); 		
        HeroInstance replacedHeroInstance = GetHeroForAltarId(altarId);
		
        if(replacedHeroInstance != null)
		{ 
			replacedHeroInstance.altarId = 0;
		}
		heroInstance.altarId = altarId;
		
		return true;
	}	
	
	protected override HeroValuePair AddSpawnedHeroes(Hero hero, int count)
	{
		HeroValuePair heroValuePair = base.AddSpawnedHeroes(hero, count);		

		return heroValuePair;
	}
	
	/// <summary>
	/// Setting the singleton and Game's battle controller in Awake makes both available before any
	/// Start coroutine runs.
	/// </summary>
	void Awake()
	{
		_instance = this;
		Game.instance.battleController = this;
	}
	
	/// <summary>
	/// The order matters: the level loader must exist before Initialize, and the map must be loaded
	/// before recording starts and before the campaign subtraction adjusts the available resources
	/// it set up.
	/// </summary>
	IEnumerator Start()
	{
		if(LevelLoader.instance == null)
		{
			yield return StartCoroutine(LevelLoader.LoadLevelLoader());
		}
		Debug.Log("Init");
		Initialize();
		
		Debug.Log("Load Map");
		float tStart = Time.realtimeSinceStartup;
		yield return StartCoroutine(LoadMap());
		Debug.Log("Load Map: " + (Time.realtimeSinceStartup - tStart));
		
		Debug.Log("Start Record");
		StartRecording(playerDisplayName, "AI");
		
		// Campaign data applies only to real scenarios outside the editor. On a first visit, a
		// zeroed record is created, so the subtraction takes nothing away.
		if(GameConfig.singleplayerMap != 0 && Game.editorMode == false)
		{
			_selectedCampaignData = Game.instance.GetCampaignData(scenarioKey);

			if(_selectedCampaignData != null)
			{
				// For example, 5000 available gold with 1200 stored leaves 3800 to loot.
				availableGold = availableGold - _selectedCampaignData["gold"].AsFloat;
				availableElixir = availableElixir - _selectedCampaignData["elixir"].AsFloat;
				availableDarkElixir = availableDarkElixir - _selectedCampaignData["darkElixir"].AsFloat;					
			}
			else
			{
				Game.instance.SetCampaignData(scenarioKey, 0, 0, 0, 0);
				_selectedCampaignData = Game.instance.GetCampaignData(scenarioKey);
			}
		}
		
		Debug.Log("Load Gui");
		tStart = Time.realtimeSinceStartup;
		yield return LevelLoader.LoadGui("AttackGui");
		Debug.Log("Load Gui: " + (Time.realtimeSinceStartup - tStart));
		
		// The battle tutorial runs while the result tutorial flag is still unset.
		if(Game.instance.GetFlag("questResultTutorial") == null) {
			StartCoroutine(BattleTutorial());
		}				
	}
	
	void Update()
	{
		UpdateBattle();
	}

	/// <summary>
	/// Builds the campaign key from the selected scenario's id, so an id of 3 gives
	/// "scenarioMap_3".
	/// </summary>
	public string scenarioKey
	{
		get
		{
			return "scenarioMap_" + ScenarioDatabase.instance.scenarios[GameConfig.singleplayerMap].id;
		}
	}

	public int scenarioId
	{
		get
		{
			return ScenarioDatabase.instance.scenarios[GameConfig.singleplayerMap].id;
		}
	}

	public Scenario scenarioData
	{
		get
		{
            return ScenarioDatabase.instance.scenarios[GameConfig.singleplayerMap];
		}
	}

	/// <summary>
	/// Returns the position of scenarioId among the database keys, or 0 if it is not found. For
	/// example, keys [1, 2, 5] with id 5 give 2.
	/// </summary>
	public int scenarioLevel
	{
		get
		{
			int level = 0;
            for (int i = 0; i < ScenarioDatabase.instance.scenarios.Keys.Count; i++)
            {
                if (scenarioId == ScenarioDatabase.instance.scenarios.Keys[i]) {
					level = i;
				}
			}
			return level;
		}
	}

	/// <summary>
	/// Sources are tried in order: the editor's test map (which forces troop override), the testMap
	/// field or the "Maps/Test Map" resource for index 0, and the scenario's map file when no event
	/// map is set. If all of these produce nothing, the event map file is tried.
	/// </summary>
	public IEnumerator LoadMap()
	{
		string mapString = null;
		
		TextAsset mapText = null;
		
		if(Game.editorMode == true && MapEditorGuiController.testMap != null) 
		{
			mapString = MapEditorGuiController.testMap.ToJSON().ToString();
			troopOverride = true;
		}
		else if(GameConfig.singleplayerMap == 0) 
		{
			if(testMap) 
			{
				mapText = testMap;
				mapString = mapText.text;
			}
			else 
			{	
				mapText = Resources.Load<TextAsset>("Maps/Test Map");
				if(mapText != null) 
				{
					mapString = mapText.text;
				}
			}
		} 
		else if(string.IsNullOrEmpty(GameConfig.eventMap)) 
		{
            Scenario scenario = scenarioData;
			mapString = scenario.mapFile.text;
		}

		
		// The file under persistentDataPath is read only when an event map name is set, so index 0
		// with no test asset and no event map ends in "Failed to load map".
		if(mapString == null) {
            string filePath = "";
				filePath = Application.persistentDataPath+"/"+GameConfig.eventMap+".json";
            if (!string.IsNullOrEmpty(GameConfig.eventMap))
            {
                mapString = System.IO.File.ReadAllText(filePath);
            }
        }
		
		if(mapString != null) 
		{			
			Debug.Log("Parsing JSON");
			JSONNode mapJson = JSONNode.Parse(mapString);
			
			Debug.Log("Parsing Map Data");
			_map = new Map(mapJson);

			if(Game.editorMode == false) 
			{
				// Outside the editor, each flag is true only when its metadata key exists and
				// parses as true, while the editor forces both flags on.
				troopOverride = map.metadata.ContainsKey("troopOverride") && bool.Parse(map.metadata["troopOverride"]);
				heroOverride = map.metadata.ContainsKey("heroOverride") && bool.Parse(map.metadata["heroOverride"]);
			}
			else 
			{
				troopOverride = true;
				heroOverride = true;
			}	
			
			Debug.Log("Clearing Map Objects");
			ClearMapObjects();
			
			yield return StartCoroutine(CreateMapObjects());
			
			// Clearing the event map name ensures the next load uses the scenario database again.
			GameConfig.eventMap = string.Empty;
			
		}
		else 
		{
			Debug.LogError("Failed to load map");
		}
	}
	
	/// <summary>
	/// Zeroing the looted and available amounts before spawning makes the map's objects the only
	/// source of these values.
	/// </summary>
	void ClearMapObjects()
	{
		grid.Clear();
		
		totalGold = 0;
		totalElixir = 0;
		totalDarkElixir = 0;

		availableGold = 0;
		availableElixir = 0;
		availableDarkElixir = 0;
	}
	
	IEnumerator CreateMapObjects()
	{
		foreach(MapObject mapObject in _map) 
		{
			SpawnMapObject(mapObject);
		}
		
		yield break;
	}
	
	/// <summary>
	/// Places the new building at the grid point under the screen centre. The world z coordinate is
	/// stored as the map's y, and the building is added to the map data before it is spawned.
	/// </summary>
	void AddNewMapObject(UnitDefinition buildingDef)
	{
		MapObject mapObjectData = new MapObject(5);
		
		mapObjectData.idString = buildingDef.idString;
		mapObjectData.constructionTime = buildingDef.levels[0].time;
		
		Vector3 newPosition = GetCenteredGridPoint();
		mapObjectData.x = newPosition.x;
		mapObjectData.y = newPosition.z;

		_map.Add(mapObjectData);
		SpawnMapObject(mapObjectData);
	}
	
	/// <summary>
	/// Casts a ray through the screen centre onto the ground and rounds the hit point's x and z to
	/// whole grid units.
	/// </summary>
	Vector3 GetCenteredGridPoint()
	{
		Ray screenCenter = Camera.main.ScreenPointToRay(new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0));
		
		Vector3 gridPoint = RayToGridPoint(screenCenter);
		
		gridPoint.x = Mathf.Round(gridPoint.x);
		gridPoint.z = Mathf.Round(gridPoint.z);
		
		return gridPoint;
	}
		
	/// <summary>
	/// Distance along the ray to the y = 0 plane: for example, origin y 10 with direction y −0.5
	/// gives 20. The hit point is then mapped through the grid's transform.
	/// </summary>
	Vector3 RayToGridPoint(Ray ray)
	{
		float intersectionDistance = -ray.origin.y/ray.direction.y;
		Vector3 pointOnPlane = ray.GetPoint(intersectionDistance);
		
		return grid.transform.TransformPoint(pointOnPlane);
	}
}
