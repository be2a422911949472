/*
 * Runs a ranking-event attack against a map read from local JSON, standing in for the player's
 * village, troop and altar-hero data while the battle lasts. Start loads the level loader, the
 * map, any stored clear data for this map and the attack GUI, then snapshots troop counts so that
 * a continue can restore them. During play, destroyed buildings add ranking points and Update
 * offers up to three paid continues once every unit is spent. FinishBattle sends points, loot,
 * stars and hero state to the server, then asks the leaderboard for the player's new rank and
 * reads any hero award.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using OBREZA;
using OBREZA.UI.Attack;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;

public class RankingEventBattleController : BattleControllerBase, IVillageInfoSource {
	/// <summary>
	/// Set in Awake to the most recently woken controller; any other script that reads it gets that
	/// object.
	/// </summary>
	public static RankingEventBattleController instance {
		get {
			return _instance;
		}
	}
    private static RankingEventBattleController _instance;
    private static TextAsset _mapTextAsset;
    public static TextAsset mapTextAsset {
        set {
            _mapTextAsset = value;
        }
    }

    /// <summary>
    /// Filled by LoadMap from GameConfig.eventMap once the map loads, then used as the key for this
    /// map's clear data and in the end-of-battle request.
    /// </summary>
    public string eventMapCode = string.Empty;
    private Map _map;
    public Map map {
        get {
            return _map;
        }
    }

    /// <summary>
    /// Not read anywhere in this class; hero lookups go through the heroes property further down.
    /// </summary>
    private List<HeroInstance> _heroes = new List<HeroInstance>();

    public TextAsset testMap;
    private bool showExp = true;

    /// <summary>
    /// Reads the map metadata entry "exp" as a float. It yields 0 when there is no map, when the
    /// key is absent, when the value is null or when it fails to parse, so callers can treat 0 as
    /// "no exp".
    /// </summary>
    public float baseExp {
        get {
            float val = 0;
            if (map == null) {
                Debug.LogError("No Map, cannot get exp");
                val = 0;
                return val;
            }

            if (map.metadata.ContainsKey("exp")) {
                string exp = map.metadata["exp"];
                if (exp != null) {
                    try {
                        val = float.Parse(exp);
                    }
                    catch {
                        Debug.LogError("Failed to parse exp value");
                        val = 0;

                    }
                }
                else {
                    Debug.Log("No Exp in map metadata");
                    val = 0;
                }
            }
            return val;
        }
    }

    /// <summary>
    /// Fixed at 10; FinishBattle sends this value and adds it to each spawned hero's experience.
    /// </summary>
    public override float expAward {
        get {
			return 10f;
        }
    }

    /// <summary>
    /// Ranking points for this run: StartBattle seeds it from the player's current total,
    /// OnBuildingDestroyed adds to it, and FinishBattle may double the gain before sending it.
    /// </summary>
    public int rankingPoint;
    /// <summary>
    /// Starting total, kept so FinishBattle can work out how much was gained in this battle.
    /// </summary>
    public int startRankingPoint;
    /// <summary>
    /// Set from the leaderboard reply in FinishBattle's callback chain and shown on the Result
    /// screen.
    /// </summary>
    public int rankAfterBattle;
    
    /// <summary>
    /// Looked up again on every access, so every use of eventData, mapList or specialCharacters
    /// reflects whatever event Game holds at that moment.
    /// </summary>
    public SimpleJSON.JSONNode eventData {
		get {
            return Game.instance.GetActiveEvent("Ranking", GameConfig.eventName);          
		}
	}

    public SimpleJSON.JSONArray mapList {
		get {
			return eventData["mapIDs"].AsArray;
		}
    }
    
    /// <summary>
    /// Null when the event has no "specialCharacters" entry; both ability lookups below treat null
    /// as "no special ability".
    /// </summary>
    public SimpleJSON.JSONArray specialCharacters {
		get {
            if (eventData["specialCharacters"] != null) {
                return eventData["specialCharacters"].AsArray;
            }
            return null;            
        }
    }

    /// <summary>
    /// Extra share of each building's points, set by StartBattle from a "PointBonus" ability
    /// parameter and 0 otherwise.
    /// </summary>
    private float _pointOffset = 0.0f;
    
    /// <summary>
    /// Returns the specialCharacters entry whose characterId matches the current Secretary
    /// leader's. It returns null when the list is missing, no Secretary is set, or nothing matches.
    /// </summary>
    public SimpleJSON.JSONNode specialAbility {
		get {
            var ar = specialCharacters;
            if (ar != null) {
                var secretary = Game.instance.GetHeroLeader(LeaderType.Secretary);
                if (secretary == null) {
                    return null;
                }
                for (int i = 0; i < ar.Count; ++i) {
                    var sp = ar[i];
                    if (sp["characterId"].Value.Equals(secretary.characterId)) {
                        return sp;
                    }
                }
            }
            return null;
        }
    }  

    /// <summary>
    /// Returns the first entry whose characterId equals the given id, or null. Unlike
    /// specialAbility it does not look up the Secretary itself.
    /// </summary>
    public SimpleJSON.JSONNode GetSpecialAbilityByHero(string characterId) {
		var ar = specialCharacters;
        if (ar != null) {
            for (int i = 0; i < ar.Count; ++i) {
                var sp = ar[i];
                if (sp["characterId"].Value.Equals(characterId)) {
                    return sp;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Both flags are set in LoadMap. When set, troop counts and levels come from map metadata and
    /// heroes come from the map, instead of from Game.
    /// </summary>
    private bool troopOverride = false;
    private bool heroOverride = false;

    public override BattleMode mode {
        get {
            return BattleMode.Quest;
        }
    }

    /// <summary>
    /// While enabled, this controller is the global source for village info, troops and altar
    /// heroes. OnDisable clears all three, so other code must not keep using them after this object
    /// goes away.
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
            // Exp is shown only for a 3-star or 0-star result, only when the map gives nonzero
            // base exp, and only if FinishBattle has not turned showExp off.
            return showExp && (starRating == 3 || starRating == 0) && baseExp != 0;
        }
    }

    /// <summary>
    /// The boss cut-ins run as a coroutine, so the ranking point setup below happens at once and
    /// does not wait for them.
    /// </summary>
    public override void StartBattle() {
        base.StartBattle();
        StartCoroutine(BossStartCutin());
        rankingPoint = Game.instance.GetRankingPoints(GameConfig.eventName);
        startRankingPoint = rankingPoint;
        // Only the "PointBonus" ability is handled here; other abilities are applied per hero in
        // OnHeroSpawn.
        if (specialAbility != null) {
            if (specialAbility["ability"].Value.Equals("PointBonus")) {
                _pointOffset = specialAbility["parameter"].AsFloat;
            }
        }
    }

    public override void FinishBattle() {
        // In editor mode nothing is sent or awarded and only the base class finishes the battle.
        if (!Game.editorMode) {
            GSRequestData requestData = new GSRequestData();

            // A 3-star win doubles the points gained. Example: start 1000 and current 1300 give a
            // bonus of 300, so 1600 is sent.
            if (starRating == 3) {
                int bonus = rankingPoint - startRankingPoint;
                rankingPoint += bonus;
            }
            requestData.AddString("eventMapCode", eventMapCode);
            requestData.AddString("eventName", GameConfig.eventName);
            requestData.AddNumber("startRankingPoint", (double)startRankingPoint);
            requestData.AddNumber("rankingPoints", (double)rankingPoint);
			SimpleJSON.JSONArray rewards = eventData["mapRewards"].AsArray;
			// The reward sent is the event's mapRewards entry at GameConfig.eventMapIndex,
			// serialised as JSON text.
			SimpleJSON.JSONNode reward = rewards[GameConfig.eventMapIndex];
			requestData.AddString("reward", reward.ToString());
            requestData.AddNumber("stars", (double)starRating);

            // The rounded values are captured here, before the clear-data subtraction below, so
            // the request and SetRankingMapClearData use these figures and not the reduced totals.
            float finalGold = totalGold;
            float finalElixir = totalElixir;
            float finalDarkElixir = totalDarkElixir;

            finalGold = Mathf.Round(finalGold);
            finalElixir = Mathf.Round(finalElixir);
            finalDarkElixir = Mathf.Round(finalDarkElixir);
            
            // Lowers the running totals by the amounts already stored for this map, clamped at 0
            // below. This affects the maxGold-style properties, not what is sent.
            if (_selectedEventMapData != null && _selectedEventMapData["gold"] != null) {
                totalGold = totalGold - _selectedEventMapData["gold"].AsFloat;
                totalElixir = totalElixir - _selectedEventMapData["elixir"].AsFloat;
                totalDarkElixir = totalDarkElixir - _selectedEventMapData["darkElixir"].AsFloat;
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
            
            requestData.AddNumber("gold", (int)finalGold);
            requestData.AddNumber("elixir", (int)finalElixir);
            requestData.AddNumber("darkElixir", (int)finalDarkElixir);
            
            requestData.AddNumber("expForHero", (int)expAward);
            // With no exp award the result screen hides the exp display through shouldShowExpGet.
            if (expAward <= 0) {
                showExp = false;
            }

            if (AttackUI.instance != null) {
                AttackUI.instance.SetExperience(Mathf.RoundToInt(expAward));
            }

            SimpleJSON.JSONClass jsonClass = new SimpleJSON.JSONClass();

            // For each hero used in battle, records health and revive time keyed by uniqueId for
            // the server. It also updates the matching entry in Game.instance.heroes locally.
            foreach (HeroValuePair entry in spawnedHeroes) {
                SimpleJSON.JSONClass jc2 = new SimpleJSON.JSONClass();
                jc2.Add("health", new SimpleJSON.JSONData(entry.hero.health));

				// Revive time scales with damage taken. Example: maxHealth 100, health 25 and a
				// revive time of 60 give (75 / 100) * 60 = 45.
				float time = (entry.hero.maxHealth - entry.hero.health) / entry.hero.maxHealth * entry.hero.definition.GetReviveTime(entry.hero.level);
                jc2.Add("timeTillRevive", new SimpleJSON.JSONData(time));

                jsonClass.Add(entry.hero.uniqueId.ToString(), jc2);

                for (int i = 0; i < Game.instance.heroes.Count; i++) {
                    if (Game.instance.heroes[i].uniqueId == entry.hero.uniqueId) {
                        // Stores the hero's experience before this battle's award on the pair,
                        // since the award is added just below.
                        entry.exp = Game.instance.heroes[i].experience;
						Game.instance.heroes[i].timeTillRevive = time;
						
                        if (Game.instance.heroes[i].leaderType == LeaderType.Secretary) {
                            // The Secretary leader gets 1.5 times the award, so 10 becomes 15.
                            // Either way experience is capped at expForLevelUp, so it cannot pass
                            // the level-up threshold here.
                            Game.instance.heroes[i].experience += (int)(expAward * 1.5f);
                        } else {
                            Game.instance.heroes[i].experience += (int)expAward;
                        }
                        if (Game.instance.heroes[i].experience > Game.instance.heroes[i].expForLevelUp) {
                            Game.instance.heroes[i].experience = Game.instance.heroes[i].expForLevelUp;
                        }
                    }
                }
            }

            requestData.AddString("spawnedHeroes", jsonClass.ToString());

            SimpleJSON.JSONClass jsonClass2 = new SimpleJSON.JSONClass();

            // Troop counts are keyed by unit idString and sent as strings. Only troops spawned
            // before any continue appear, because AddSpawnedTroops skips them afterwards.
            foreach (TroopValuePair entry in spawnedTroops) {
                jsonClass2.Add(entry.troopUnitDefinition.idString,
                                  entry.count.ToString());
            }

            requestData.AddString("spawnedTroops", jsonClass2.ToString());
            
            // The server reply handler chains calls: first the local clear data is saved, then a
            // ranking-points log event is posted, then an around-me leaderboard lookup runs. Each
            // step runs only inside the previous one's callback.
            GameClient.SendEventRequest("RANKING_BATTLE_END", "EVENT_DATA", requestData, response => {
                Game.instance.SetRankingMapClearData(eventMapCode, starRating, (int)finalGold, (int)finalElixir, (int)finalDarkElixir);

                var eventID = eventData["_id"]["$oid"].Value;
                new LogEventRequest().SetEventKey("RANK_EVENT_UPDATE").
                SetEventAttribute("RANKING_POINTS", rankingPoint).
                SetEventAttribute("RANKING_EVENT_ID", eventID).Send((response2) => {
                    // The leaderboard short code is built from the event's object id, so each
                    // event has its own board.
                    new AroundMeLeaderboardRequest().SetEntryCount(1).
                    SetLeaderboardShortCode("LB_RANKING_EVENT.RANKING_EVENT_ID." + eventID).
                    Send((response3) => {
                        if (response3.HasErrors)
                            return;

                        var json = SimpleJSON.JSON.Parse(response3.JSONString);
                        SimpleJSON.JSONArray ar = json["data"].AsArray;
                        SimpleJSON.JSONNode ple = new SimpleJSON.JSONNode();
                        // Picks the entry whose userName matches the player's display name. If
                        // several match, the last one wins.
                        for (int i = 0; i < ar.Count; ++i) {
                            if (Game.instance.displayName == ar[i]["userName"].Value) {
                                ple = ar[i];
                            }
                        }
						
                        rankAfterBattle = ple["rank"].AsInt;
                        var resultUI = FindObjectOfType<Result>();
                        if (resultUI != null) {
                            resultUI.rankLabel.text = rankAfterBattle.ToString() + "位";
                        }                        
                    });
                });


                // A "hero" object in the reply's script data becomes the award hero shown by
                // AttackUI. Without one the award is cleared, so an earlier battle's award does
                // not carry over.
                GSData scriptData = response.ScriptData;
                
                if (scriptData.ContainsKey("hero")) {
                    GSData hero = scriptData.GetObject("hero");
                    
                    HeroInstance heroInstance = new HeroInstance();

                    int uniqueId = hero.GetInt("uniqueId").Value;
                    int altarId = hero.GetInt("altarId").Value;
                    int exp = hero.GetInt("experience").Value;
                    int level = hero.GetInt("level").Value;
                    int synthCount = hero.GetInt("synthCount").Value;
                    string characterId = hero.GetString("characterId");
                    float health = hero.GetFloat("health").Value;
                    
                    heroInstance.uniqueId = uniqueId;
                    heroInstance.altarId = altarId;
                    heroInstance.experience = exp;
                    heroInstance.level = level;
                    heroInstance.synthCount = synthCount;
                    heroInstance.health = health;
                    heroInstance.characterId = characterId;
                    // An awarded hero starts off with no leader role and off any altar only if
                    // altarId from the server is 0.
                    heroInstance.leaderType = LeaderType.None;
                    heroInstance.isTakenoko = false;
                    
                    AttackUI.instance.awardHeroInstance = heroInstance;
                } else {
                    AttackUI.instance.awardHeroInstance = null;    
                }
            }, errorResponse => {
                Debug.LogError("Error Sending");
                AlertPanel.LocalizedShow("alertServerError", "alertServerErrorText", null, true);
            }, false);
        }
        // Runs in every case, even while the server request is still pending, since the send only
        // queues callbacks.
        base.FinishBattle();
    }

    /// <summary>
    /// Plays each boss tower's start cut-in in turn, waiting for one to finish before starting the
    /// next.
    /// </summary>
    private IEnumerator BossStartCutin () {
        var towers = BossTower.bossTowers;
        foreach (var tower in towers) {
            yield return StartCoroutine(tower.BattleStartCutin());
        }
    }

    /// <summary>
    /// Only the first boss tower speaks, since both branches break after one voice: voice 3 on a
    /// win, voice 4 otherwise.
    /// </summary>
    private IEnumerator BossFinishSpeech (bool win) {
        var towers = BossTower.bossTowers;
        foreach (var tower in towers) {
            if (win) {
                tower.heroAltar.heroInstance.definition.PlayVoice(3);
                break;
            } else {
                tower.heroAltar.heroInstance.definition.PlayVoice(4);
                break;
            }
        }
        yield break;
    }

    #region IVillageInfoSource
    /// <summary>
    /// Placeholder village identity for the defender; these three names always read "undefined".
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


    /// <summary>
    /// Current resources are the map's remaining lootable amounts, set up by the base class and cut
    /// by stored clear data in Start.
    /// </summary>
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
    /// The maximum is what remains plus what has been taken so far, so the bar fills as loot is
    /// collected.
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
    /// Only gold, elixir and dark elixir have values; any other type returns 0.
    /// </summary>
    public float GetResource(ResourceType resourceType) {
        float val = 0.0f;
        switch (resourceType) {
        case ResourceType.Gold:
            val = gold;
            break;
        case ResourceType.Elixir:
            val = elixir;
            break;
        case ResourceType.DarkElixir:
            val = darkElixir;
            break;
        }
        return val;
    }
    
    public float GetResourceMax(ResourceType resourceType) {
        float val = 0.0f;
        switch (resourceType) {
        case ResourceType.Gold:
            val = maxGold;
            break;
        case ResourceType.Elixir:
            val = maxElixir;
            break;
        case ResourceType.DarkElixir:
            val = maxDarkElixir;
            break;
        }
        return val;
    }
    
    #endregion

    #region ITroopSource
    
    /// <summary>
    /// In override mode the count is the integer in map metadata under the unit's idString, and 0
    /// if the key is absent or the unit is null. Otherwise Game's own stock is used.
    /// </summary>
    public override int GetTroops(UnitDefinition unitDefiniton) {
        int troops = 0;

        if (troopOverride) {
            if (unitDefiniton != null && map.metadata.ContainsKey(unitDefiniton.idString)) {
                troops = int.Parse(map.metadata[unitDefiniton.idString]);
            }
        } else {
            troops = Game.instance.GetTroops(unitDefiniton);
        }

        return troops;
    }
    
    /// <summary>
    /// In override mode the count is written back into map metadata, so a later GetTroops reads the
    /// new value.
    /// </summary>
    public override void SetTroops(UnitDefinition unitDefiniton, int count) {
        if (troopOverride) {
            map.metadata[unitDefiniton.idString] = count.ToString();
        } else {
            Game.instance.SetTroops(unitDefiniton, count);
        }
    }

    /// <summary>
    /// In override mode, consuming succeeds only when enough troops remain. Example: 5 held, 3
    /// asked leaves 2 and returns true; 6 asked leaves 5 and returns false.
    /// </summary>
    public override bool ConsumeTroops(UnitDefinition unitDefiniton, int count) {
        bool result = false;
        
        if (troopOverride) {
            int troops = GetTroops(unitDefiniton);
            if (count <= troops) {
                SetTroops(unitDefiniton, troops - count);
                result = true;
            }
        }
        else {
            result = Game.instance.ConsumeTroops(unitDefiniton, count);
        }
        
        return result;
    }
    
    /// <summary>
    /// Levels in override mode come from the "&lt;idString&gt;_level" metadata key, and fall back
    /// to 1 when the key is absent or does not parse.
    /// </summary>
    public override int GetTroopLevel(UnitDefinition unitDefintion) {
        if (troopOverride) {
            string troopLevelString = unitDefintion.idString + "_level";
            if (map.metadata.ContainsKey(troopLevelString)) {
                try {
                    return int.Parse(map.metadata[troopLevelString]);
                }
                catch {
                    Debug.LogError("Failed to parse map metadata for unit level");
                    return 1;
                }
            }

            return 1;
        }

        return Game.instance.GetTroopLevel(unitDefintion);
    }

    /// <summary>
    /// After a continue, troops are no longer counted as spawned, so only the first wave's troops
    /// are reported to the server.
    /// </summary>
    protected override void AddSpawnedTroops(UnitDefinition unitDefinition, int count) {
        if (!hasUsedContinue) {
            base.AddSpawnedTroops(unitDefinition, count);
        }
    }

    #endregion

    /// <summary>
    /// Counts continue offers from 1; Update stops offering once it passes 3.
    /// </summary>
    private int _continueTurn = 1;

    /// <summary>
    /// Hero lookups below read the map's heroes in override mode and the player's heroes otherwise.
    /// </summary>
    private List<HeroInstance> heroes {
        get {
            return heroOverride ? map.heroes : Game.instance.heroes;
        }
    }

    #region IAltarHeroSource
    /// <summary>
    /// Returns the first hero on the given altar, or null if the altar is empty.
    /// </summary>
    public override HeroInstance GetHeroForAltarId(int altarId) {
        HeroInstance heroInstance = null;

        foreach (HeroInstance hi in heroes) {
            if (hi.altarId == altarId) {
                heroInstance = hi;
                break;
            }
        }

        return heroInstance;
    }

    /// <summary>
    /// An altarId of 0 means the hero is not placed, so those heroes are left out.
    /// </summary>
    public override List<HeroInstance> GetAltarHeroes() {
        List<HeroInstance> altarHeroes = new List<HeroInstance>();

        foreach (HeroInstance hi in heroes) {
            if (hi.altarId != 0) {
                altarHeroes.Add(hi);
            }
        }

        return altarHeroes;
    }
    
    private HeroInstance GetHeroInstance(int uniqueId) {
        HeroInstance heroInstance = null;

        foreach (HeroInstance hi in heroes) {
            if (hi.uniqueId == uniqueId) {
                heroInstance = hi;
                break;
            }
        }
        return heroInstance;
    }

    /// <summary>
    /// Any hero already on the target altar is moved off (altarId 0) before the new one is placed,
    /// so one altar never holds two heroes. The uniqueId must exist, since the found instance is
    /// written to without a check.
    /// </summary>
    public override bool SetHeroToAltar(int uniqueId, int altarId) {
        HeroInstance heroInstance = GetHeroInstance(uniqueId);
        HeroInstance oldHeroInstance = GetHeroForAltarId(altarId);
        if (oldHeroInstance != null) {
            oldHeroInstance.altarId = 0;
        }
        heroInstance.altarId = altarId;

        return true;
    }
    #endregion

    /// <summary>
    /// Troop counts saved at the end of Start; ContinueBattle writes them back to restore the
    /// troops the player had at the outset.
    /// </summary>
    private IDictionary<UnitDefinition, int> troopsInfoForContinue = new Dictionary<UnitDefinition, int>();
    private bool hasUsedContinue = false;
    private SimpleJSON.JSONNode _selectedEventMapData = new SimpleJSON.JSONNode();

    /// <summary>
    /// Returns null once a continue has been used, so heroes spawned afterwards are not added to
    /// spawnedHeroes.
    /// </summary>
    protected override HeroValuePair AddSpawnedHeroes(Hero hero, int count) {
        if (!hasUsedContinue) {
            HeroValuePair pair = base.AddSpawnedHeroes(hero, count);
            return pair;
        }
        return null;
    }

    /// <summary>
    /// Each spawned troop raises livingTroops and lowers it again on death, which isUsedAllUnits
    /// relies on.
    /// </summary>
    protected override void OnTroopSpawn(UnitDefinition unitDefinition, Character character, Vector3 position) {
        base.OnTroopSpawn(unitDefinition, character, position);
        character.health.OnDeath += OnTroopDeath;
        ++livingTroops;
    }

    private int livingTroops = 0;

    private void OnTroopDeath(Health health) {
        --livingTroops;
    }
    
    /// <summary>
    /// Applies the Secretary's special ability to each spawned hero. Only "EventAttackBonus" adds a
    /// component, with its parameter as the bonus; "PointBonus" is handled in StartBattle instead.
    /// </summary>
    protected override void OnHeroSpawn(Hero hero, Vector3 position) {
        base.OnHeroSpawn(hero, position);

        var secretary = Game.instance.GetHeroLeader(LeaderType.Secretary);
        if (secretary != null) {
            var sp = GetSpecialAbilityByHero(secretary.characterId);
            if (sp != null && !sp["ability"].Value.Equals("PointBonus")) {
                switch (sp["ability"].Value) {
                case "EventAttackBonus":
                    var ac = hero.gameObject.AddComponent("EventAttackBonus") as EventAttackBonus;
                    ac.bonusParameter = sp["parameter"].AsFloat;
                    break;
                }
            }
        }
    }

    private void Awake() {
        _instance = this;
        Game.instance.battleController = this;
    }

    /// <summary>
    /// The order matters. Initialize must run before LoadMap, because ClearMapObjects inside
    /// LoadMap resets totals, and the clear data below needs the map's available resources to exist
    /// already.
    /// </summary>
    IEnumerator Start() {
        if (LevelLoader.instance == null) {
            yield return StartCoroutine(LevelLoader.LoadLevelLoader());
        }

        Debug.Log("Init");
        Initialize();

        Debug.Log("Load Map");
        float tStart = Time.realtimeSinceStartup;
        yield return StartCoroutine(LoadMap());
        
        Debug.Log("Load Map: " + (Time.realtimeSinceStartup - tStart));
        
        Debug.Log("Start Record");
        StartRecording(playerDisplayName, "AI", true);
        
        // When stored clear data exists for this map, the amounts recorded for it are taken off
        // what is available here.
        if (eventMapCode != string.Empty && !Game.editorMode) {
            _selectedEventMapData = Game.instance.GetRankingMapClearData(eventMapCode);            
            
            if (_selectedEventMapData != null) {
                availableGold = availableGold - _selectedEventMapData["gold"].AsFloat;
                availableElixir = availableElixir - _selectedEventMapData["elixir"].AsFloat;
                availableDarkElixir = availableDarkElixir - _selectedEventMapData["darkElixir"].AsFloat;
            }
            else {
                Game.instance.SetRankingMapClearData(eventMapCode, 0, 0, 0, 0);

                // 更新されているかもしれないので SetRankingMapClearData() 後に再度取得
                _selectedEventMapData = Game.instance.GetRankingMapClearData(eventMapCode);
            }
        }

        Debug.Log("Load Gui");
        tStart = Time.realtimeSinceStartup;
        yield return LevelLoader.LoadGui("AttackGui");
        Debug.Log("Load Gui: " + (Time.realtimeSinceStartup - tStart));
        // Runs last so the snapshot holds the counts after map load, including any troop override
        // from metadata.
        SaveTroopsInfoForContinue();
    }

    /// <summary>
    /// Only tier 1 to 3 troops with a positive count are saved; any unit not saved is not restored
    /// on continue.
    /// </summary>
    private void SaveTroopsInfoForContinue() {
        UnitCategory[] troopTypes = {UnitCategory.TroopTier1, UnitCategory.TroopTier2, UnitCategory.TroopTier3};
        foreach (UnitCategory troopType in troopTypes) {
            IList<UnitDefinition> units = UnitDatabase.instance.GetCategory(troopType);
            foreach (UnitDefinition unit in units) {
                int troops = GetTroops(unit);
                if (troops > 0) {
                    troopsInfoForContinue[unit] = troops;
                }
            }
        }
    }

    /// <summary>
    /// True only when no troop is alive, no altar hero is both alive and revived, and no troop type
    /// has stock left.
    /// </summary>
    private bool isUsedAllUnits {
        get {
            if (livingTroops > 0) return false;
            var heroAltarList = GetAltarHeroes();
            foreach (var hero in heroAltarList) {
                if (hero.health > 0 && hero.timeTillRevive <= 0.0f) {
                    return false;
                }
            }
            var _TroopTab = UnitDatabase.instance.GetUnitIdsForType(UnitType.Troop);
            foreach (var t in _TroopTab) {
                var unit = UnitDatabase.instance.GetUnitById(t);
                int troops = GetTroops(unit);
                if (troops > 0) {
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Resets hero tray buttons, restores the saved troop counts and the tray, gives a fresh 180
    /// second timer and unpauses time. It does nothing once the battle has finished.
    /// </summary>
    private void ContinueBattle() {
        if (finished) return;
        TrayHeroButton[] heroButtons = FindObjectsOfType<TrayHeroButton>();
        foreach (TrayHeroButton thb in heroButtons) {
            thb.Reset();
        }
        foreach (var unit in troopsInfoForContinue.Keys) {
            SetTroops(unit, troopsInfoForContinue[unit]);
        }
        Troops.instance.ResetTray();
        timeLeft = 180f;
        Time.timeScale = 1f;
    }

    private bool _showReset = true;

    /// <summary>
    /// _showReset makes the continue prompt appear once per exhausted state. A successful paid
    /// continue turns it back on; refusing, a failed request or a fourth exhaustion ends the
    /// battle.
    /// </summary>
    void Update() {
        if (isUsedAllUnits && _showReset && !finished) {
            _showReset = false;
            if (_continueTurn <= 3) {
                AlertPanel.SetCost(GameConfig.ContinueCost);
                AlertPanel.LocalizedShow("continue", "continueText ", _continueTurn, (bool ok) => {
                    if (ok) {
                        GameClient.SendEventRequest("BattleContinue", null, null, response => {
                            hasUsedContinue = true;
                            ContinueBattle();
                            ++_continueTurn;
                            _showReset = true;
                        }, errorResponse => {
                            AlertPanel.Show("エラー", "ジェムが不足しています", null, false);
                            FinishBattle();
                        }, true);
                    }
                    else {
                        FinishBattle();
                    }
                }, true, true);
            }
            else {
                FinishBattle();
            }
        }
        UpdateBattle();
    }

    /// <summary>
    /// Reads "&lt;eventMap&gt;.json" from the persistent data path. Afterwards GameConfig.eventMap
    /// is cleared and its value moved to eventMapCode, so a later load without a new map name finds
    /// no file name.
    /// </summary>
    public IEnumerator LoadMap() {
        string mapString = string.Empty;
        string filePath = string.Empty;

        filePath = Application.persistentDataPath + "/" + GameConfig.eventMap + ".json";
          
        if (!string.IsNullOrEmpty(GameConfig.eventMap)) {
            mapString = File.ReadAllText(filePath);
        }
        
        if (!string.IsNullOrEmpty(mapString)) {
            Debug.Log("Parsing JSON");
            JSONNode node = JSON.Parse(mapString);
            
            Debug.Log("Parsing Map Data");
            _map = new Map(node);
            if (!Game.editorMode) {
                // Outside the editor each override is on only when its metadata key is present and
                // parses as true. In the editor both are always on.
                troopOverride = map.metadata.ContainsKey("troopOverride") && bool.Parse(map.metadata["troopOverride"]);
                heroOverride = map.metadata.ContainsKey("heroOverride") && bool.Parse(map.metadata["heroOverride"]);
            } else {
                troopOverride = true;
                heroOverride = true;
            }
            
            Debug.Log("Clearing Map Objects");
            ClearMapObjects();
            
            yield return StartCoroutine(CreateMapObjects());
            eventMapCode = GameConfig.eventMap;
            GameConfig.eventMap = string.Empty;
        } else {
            Debug.LogError("Failed to load map");
        }
    }

    /// <summary>
    /// Empties the grid and zeroes every loot total, so the map objects spawned next set up the
    /// resources from scratch.
    /// </summary>
    void ClearMapObjects() {
        grid.Clear();
        totalGold = 0.0f;
        totalElixir = 0.0f;
        totalDarkElixir = 0.0f;
        availableGold = 0.0f;
        availableElixir = 0.0f;
        availableDarkElixir = 0.0f;
    }

    IEnumerator CreateMapObjects() {
        foreach (MapObject mapObject in _map) {
            SpawnMapObject(mapObject);
        }
        
        yield break;
    }

    void AddNewMapObject(UnitDefinition buildingDef) {
        MapObject mapObject = new MapObject(5);
        mapObject.idString = buildingDef.idString;
        mapObject.constructionTime = buildingDef.levels[0].time;
        Vector3 pos = GetCenteredGridPoint();
        mapObject.x = pos.x;
        mapObject.y = pos.z;
        _map.Add(mapObject);
        SpawnMapObject(mapObject);
    }

    /// <summary>
    /// Casts a ray through the screen centre onto the grid plane and rounds x and z to whole cells.
    /// </summary>
    Vector3 GetCenteredGridPoint() {
        Ray ray = Camera.main.ScreenPointToRay(new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0.0f));
        Vector3 point = RayToGridPoint(ray);
        point.x = Mathf.Round(point.x);
        point.z = Mathf.Round(point.z);
        return point;
    }

    Vector3 RayToGridPoint(Ray ray) {
        // Finds where the ray meets the plane y = 0. Example: origin y 10 and direction y -0.5
        // give t = 20.
        float t = -ray.origin.y / ray.direction.y;
        Vector3 point = ray.GetPoint(t);
        return grid.transform.TransformPoint(point);
    }

    /// <summary>
    /// Points per destroyed building: 200 for "kinomusualtar", 500 for "boss_tower", 0 for walls
    /// and 10 for anything else. The PointBonus offset adds a truncated share, so 500 with an
    /// offset of 0.5 gives 750.
    /// </summary>
    protected override void OnBuildingDestroyed(Health health) {
        base.OnBuildingDestroyed(health);

        GridObject go = health.GetComponent<GridObject>();

        int point = 0;
        switch (go.unitDefinition.idString) {
        case "kinomusualtar":
            point = 200;
            break;
        case "boss_tower":
            point = 500;
            break;
        case "walls":
            point = 0;
            break;                
        default:
            point = 10;
            break;                                        
        }

        rankingPoint += point;
        rankingPoint += (int)((float)point * _pointOffset);
    }
}
