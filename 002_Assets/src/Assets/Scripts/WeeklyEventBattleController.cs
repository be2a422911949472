/*
 * Runs a battle on a weekly-event map as a BattleControllerBase subclass that also serves as the
 * game's village, troop and altar-hero source while enabled. Start loads the map JSON from
 * persistent storage, spawns its objects, lowers available loot by any earlier clear record for
 * the map and captures troop counts for a later continue. During play, destroyed buildings add
 * ranking points scaled by an optional point bonus. Troop and hero lookups read either the map's
 * metadata and heroes or the player's global data, depending on override flags. FinishBattle
 * reports stars, points, loot, rewards and spawned units to the server and awards hero experience
 * locally.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using OBREZA;
using OBREZA.UI.Attack;
using SimpleJSON;

public class WeeklyEventBattleController : BattleControllerBase, IVillageInfoSource
{
    /// <summary>
    /// Set in Awake, so it refers to the most recently awoken controller.
    /// </summary>
    private static WeeklyEventBattleController _instance;
    private static TextAsset _mapTextAsset;
    private Map _map;

    public static WeeklyEventBattleController instance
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

    public float baseExp
    {
        get
        {
            float exp = 0.0f;

            // Without a loaded map there is no metadata to read, so the getter logs an error and
            // yields zero.
            if (map == null)
            {
                Debug.LogError("No Map, cannot get exp");
                exp = 0.0f;

                return exp;
            }

            // A missing "exp" key falls through silently to zero; only a null value or a parse
            // failure is logged. For example, "12.5" gives 12.5 and "abc" gives 0.
            if (map.metadata.ContainsKey("exp"))
            {
                string str = map.metadata["exp"];

                if (str != null)
                {
                    try
                    {
                        exp = float.Parse(str);
                    }
                    catch
                    {
                        Debug.LogError("Failed to parse exp value");
                        exp = 0;
                    }
                }
                else
                {
                    Debug.Log("No Exp in map metadata");
                    exp = 0;
                }
            }

            return exp;
        }
    }



    public TextAsset testMap;
    public int rankingPoint = 0;
    public int startRankingPoint = 0;
    private bool showExp = true;
    public int rankAfterBattle = 0;
    public string eventMapCode = string.Empty;

    
    /// <summary>
    /// Fixed award used for every hero's experience gain and for the server report, independent of
    /// baseExp.
    /// </summary>
    override public float expAward
    {
        get
        {
            return 10.0f;
        }

    }

    private List<HeroInstance> _heroes = new List<HeroInstance>();


    /// <summary>
    /// Looked up again on each access, so every getter below reads the event's current data for
    /// GameConfig.eventName.
    /// </summary>
    public JSONNode eventData
    {
        get
        {
            return global::Game.instance.GetActiveEvent("Weekly",GameConfig.eventName);            
        }
    }

    public JSONArray mapList
    {
        get
        {
            return eventData["mapIDs"].AsArray;
        }
    }

    /// <summary>
    /// Returns null when the event defines no "specialCharacters" entry, which callers treat as
    /// having no special abilities.
    /// </summary>
    public JSONArray specialCharacters
    {
        get
        {
            if(eventData["specialCharacters"] != null)
            {
                return eventData["specialCharacters"].AsArray;
            }

            return null;
        }
    }

    /// <summary>
    /// Picks the first special-character entry whose characterId equals that of the player's
    /// LeaderType.Secretary hero. It returns null when there is no such hero, list or match, and
    /// each access repeats the search.
    /// </summary>
    public JSONNode specialAbility
    {
        get
        {
            var specials = specialCharacters;
            if (specials != null)
            {
                var heroData = global::Game.instance.GetHeroLeader(LeaderType.Secretary);
                for(int i = 0; i < specials.Count; i++)
                {
                    var ability = specials[i];
                    if (heroData != null && ability["characterId"].Value.Equals(heroData.characterId))
                    {
                        return ability;
                    }
                }
            }

            return null;
        }
    }

    /// <summary>
    /// Extra fraction of each building's points added in OnBuildingDestroyed. It stays 0 unless
    /// StartBattle finds a PointBonus ability; a parameter of 0.2 makes a 500-point kill worth 600.
    /// </summary>
    private float _pointOffset = 0.0f;

    /// <summary>
    /// Same matching as specialAbility, but for any character id, returning the first entry whose
    /// "characterId" equals it or null.
    /// </summary>
    public JSONNode GetSpecialAbilityByHero(string characterId)
    {
        var specials = specialCharacters;
        if (specials != null)
        {
            for (int i = 0; i < specials.Count; i++)
            {
                var ability = specials[i];
                if (ability["characterId"].Value.Equals(characterId))
                {
                    return ability;
                }
            }
        }

        return null;
        
    }

    override public BattleMode mode
    {
        get
        {
            return BattleMode.Quest;
        }
    }

    
    /// <summary>
    /// Registers this controller for village info, troops and altar heroes only while enabled;
    /// OnDisable clears the same three slots.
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

    override public bool shouldShowExpGet
    {
        get
        {
            // Experience is shown only if FinishBattle has not suppressed it, the star rating is
            // exactly 3 or 0, and baseExp is nonzero.
            return (showExp && (this.starRating == 3 || this.starRating == 0) && baseExp != 0);
        }
    }

    /// <summary>
    /// Set by LoadMap; when true, troops come from map metadata and heroes from map.heroes instead
    /// of the player's data. livingTroops is raised on each troop spawn and lowered on each death.
    /// </summary>
    bool troopOverride = false;
    bool heroOverride = false;
    int livingTroops = 0;

    override public void StartBattle()
    {
        
        base.StartBattle();
        // The boss cut-ins run as a coroutine, so the setup below happens right away rather than
        // after them.
        StartCoroutine(BossStartCutin());
        // startRankingPoint keeps the pre-battle value so FinishBattle can compute the gain.
        rankingPoint = global::Game.instance.GetRankingPoints(GameConfig.eventName);

        startRankingPoint = rankingPoint;

        if (specialAbility != null)
        {
            // Only a PointBonus ability matters here; EventAttackBonus is applied per hero in
            // OnHeroSpawn.
            if (specialAbility["ability"].Value.Equals("PointBonus"))
            {
                _pointOffset = specialAbility["parameter"].AsFloat;

            }
        }
    }

    override public void FinishBattle()
    {
        // In editor mode nothing is sent or awarded, and only the base finish runs.
        if (Game.editorMode == false)
        {
            GameSparks.Core.GSRequestData data = new GameSparks.Core.GSRequestData();

            // A three-star result doubles the points gained this battle: start 1000, now 1300,
            // gain 300, result 1600.
            if (starRating == 3)
            {
                int moreThanHigh = rankingPoint - startRankingPoint;

                rankingPoint = rankingPoint + moreThanHigh;
            }

            data.AddString("eventMapCode", eventMapCode);
            data.AddString("eventName", GameConfig.eventName);
            data.AddNumber("startRankingPoint", startRankingPoint);
            data.AddNumber("rankingPoints", rankingPoint);

            JSONArray rewards = eventData["mapRewards"].AsArray;
            // The reward entry is picked by GameConfig.eventMapIndex from the event's "mapRewards"
            // array and sent as its JSON text.
            JSONNode reward = rewards[GameConfig.eventMapIndex];

            data.AddString("reward", reward.ToString());
            data.AddNumber("stars", starRating);

            // The reported loot is the totals rounded before the earlier clear amounts are
            // subtracted below; for example, a totalGold of 750.4 sends 750.
            float clanGold = this.totalGold;
            float clanElixir = this.totalElixir;
            float clanDarkElixir = this.totalDarkElixir;

            clanGold = Mathf.Round(clanGold);
            clanElixir = Mathf.Round(clanElixir);
            clanDarkElixir = Mathf.Round(clanDarkElixir);

            // Subtracts the gold, elixir and dark elixir recorded for an earlier clear of this map
            // from the running totals, then clamps each at zero. For example, a total of 300 minus
            // a recorded 500 leaves 0.
            if (_selectedEventMapData != null && _selectedEventMapData["gold"] != null)
            {
                this.totalGold -= _selectedEventMapData["gold"].AsFloat;
                this.totalElixir -= _selectedEventMapData["elixir"].AsFloat;
                this.totalDarkElixir -= _selectedEventMapData["darkElixir"].AsFloat;
            }

            if (totalGold < 0) { totalGold = 0; }
            if (totalElixir < 0) { totalElixir = 0; }
            if (totalDarkElixir < 0) { totalDarkElixir = 0; }

            data.AddNumber("gold", (int)clanGold);
            data.AddNumber("elixir", (int)clanElixir);
            data.AddNumber("darkElixir", (int)clanDarkElixir);
             
            data.AddNumber("expForHero",(int)expAward);

            // A nonpositive award hides the experience display through shouldShowExpGet.
            if (expAward <= 0)
            {
                showExp = false;
            }

            if (AttackUI.instance != null)
            {
                AttackUI.instance.SetExperience(Mathf.RoundToInt(expAward));
            }

            // Builds one JSON entry per spawned hero, keyed by uniqueId, holding remaining health
            // and a revive time scaled by the share of health lost. For example, health 100 of 400
            // with a revive time of 60 gives 45.
            JSONClass spawnedHeroesData = new JSONClass();
            foreach (var heroValuePair in spawnedHeroes)
            {
                var heroJson = new JSONClass();
                heroJson.Add("health", new JSONData(heroValuePair.hero.health));
                var timeTillRevive = (heroValuePair.hero.maxHealth - heroValuePair.hero.health) / heroValuePair.hero.maxHealth * heroValuePair.hero.definition.GetReviveTime(heroValuePair.hero.level);
                heroJson.Add("timeTillRevive", new JSONData(timeTillRevive));
                spawnedHeroesData.Add(heroValuePair.hero.uniqueId.ToString(), heroJson);

                // Matches the spawned hero to the player's hero by uniqueId and saves its
                // pre-award experience into the pair. It then copies the revive time and adds
                // experience: 1.5 times the award for the LeaderType.Secretary hero (10 becomes
                // 15), otherwise the plain award, capped at expForLevelUp.
                for (int i = 0; i < global::Game.instance.heroes.Count; i++)
                {
                    if (global::Game.instance.heroes[i].uniqueId == heroValuePair.hero.uniqueId)
                    {
                        heroValuePair.exp = global::Game.instance.heroes[i].experience;
                        global::Game.instance.heroes[i].timeTillRevive = timeTillRevive;
                        if (global::Game.instance.heroes[i].leaderType == LeaderType.Secretary)
                        {
                            global::Game.instance.heroes[i].experience += (int)(expAward*1.5f);
                        }
                        else
                        {
                            global::Game.instance.heroes[i].experience += (int)expAward;
                        }
                        if (global::Game.instance.heroes[i].experience > global::Game.instance.heroes[i].expForLevelUp)
                        {
                            global::Game.instance.heroes[i].experience = global::Game.instance.heroes[i].expForLevelUp;
                        }
                    }
                }
            }
            data.AddString("spawnedHeroes", spawnedHeroesData.ToString());

            // Troop counts are keyed by the unit's idString and stored as strings.
            JSONClass spawnedTroopsData = new JSONClass();
            foreach (var troopValuePair in spawnedTroops)
            {

                spawnedTroopsData.Add(troopValuePair.troopUnitDefinition.idString, troopValuePair.count.ToString());
            }
            data.AddString("spawnedTroops", spawnedTroopsData.ToString());

            // The request is asynchronous, so base.FinishBattle runs right away. The clear record
            // for this map is updated only on success, and a localized server error alert is shown
            // on failure.
            GameClient.SendEventRequest("RANKING_BATTLE_END", "EVENT_DATA", data, response => {
                global::Game.instance.SetRankingMapClearData(eventMapCode, starRating, (int)clanGold, (int)clanElixir, (int)clanDarkElixir);
            }, errorResponse => {
                AlertPanel.LocalizedShow("alertServerError", "alertServerErrorText", null, true);
            }, false);
        }
        
        base.FinishBattle();
    }

    /// <summary>
    /// Plays each boss tower's start cut-in in turn, waiting for one to finish before starting the
    /// next.
    /// </summary>
    private IEnumerator BossStartCutin()
    {
        var towers = BossTower.bossTowers;

        foreach (var tower in towers)
        {
            yield return StartCoroutine(tower.BattleStartCutin());
        }
    }

    /// <summary>
    /// Plays a voice on the first boss tower's altar hero only, since both branches break; the clip
    /// index depends on win.
    /// </summary>
    private IEnumerator BossFinishSpeech(bool win)
    {
        var towers = BossTower.bossTowers;

        

        foreach (var tower in towers)
        {
            if (win)
            {
                tower.heroAltar.heroInstance.definition.PlayVoice(3);
                break;
            }
            else
            {
                tower.heroAltar.heroInstance.definition.PlayVoice(4);
                break;
            }

        }
        yield break;
    }

    #region Data Handling

    /// <summary>
    /// The three identity getters return the literal "undefined"; the display name is also what
    /// Start passes to StartRecording.
    /// </summary>
    public string playerDisplayName
    {
        get
        {
            return "undefined";
        }
    }

    public string playerClanName
    {
        get
        {
            return "undefined";
        }
    }

    public string playerClanIconSpriteName
    {
        get
        {
            return "undefined";
        }
    }

    /// <summary>
    /// The current-resource getters expose the available amounts, which Start may lower by an
    /// earlier clear record.
    /// </summary>
    public float gold
    {
        get
        {
            return availableGold;
        }
    }

    public float elixir
    {
        get
        {
            return availableElixir;
        }
    }

    public float darkElixir
    {
        get
        {
            return availableDarkElixir;
        }
    }

    public float gems
    {
        get
        {
            return 0;
        }
    }

    /// <summary>
    /// Max values add the running totals to the available amounts; for example, 200 available and
    /// 800 total give 1000.
    /// </summary>
    public float maxGold
    {
        get
        {
            return availableGold + totalGold;
        }
    }

    public float maxElixir
    {
        get
        {
            return availableElixir + totalElixir;
        }
    }

    public float maxDarkElixir
    {
        get
        {
            return availableDarkElixir + totalDarkElixir;
        }
    }

    public float maxGems
    {
        get
        {
            return 0;
        }
    }

    public int medals
    {
        get
        {
            return 0;
        }
    }

    public int trophies
    {
        get
        {
            return 0;
        }
    }

    /// <summary>
    /// Only gold, elixir and dark elixir are mapped here and in GetResourceMax; any other
    /// ResourceType returns 0.
    /// </summary>
    public float GetResource(ResourceType resourceType)
    {
        float value = 0;

        switch (resourceType)
        {
            case ResourceType.Gold: value = gold; break;
            case ResourceType.Elixir: value = elixir; break;
            case ResourceType.DarkElixir: value = darkElixir; break;
        }

        return value;
    }

    public float GetResourceMax(ResourceType resourceType)
    {
        float value = 0;

        switch (resourceType)
        {
            case ResourceType.Gold: value = maxGold; break;
            case ResourceType.Elixir: value = maxElixir; break;
            case ResourceType.DarkElixir: value = maxDarkElixir; break;
        }

        return value;
    }
    #endregion

    #region Troops
    /// <summary>
    /// With troopOverride, counts come from map metadata keyed by the unit's idString, or 0 when
    /// the key or definition is missing. Otherwise they come from the player's global troops.
    /// </summary>
    public override int GetTroops(UnitDefinition unitDefiniton)
    {
        int count = 0;
        if (troopOverride)
        {
            if (unitDefiniton != null && map.metadata.ContainsKey(unitDefiniton.idString))
            {
                count = int.Parse(map.metadata[unitDefiniton.idString]);
            }
        }
        else
        {
            count = global::Game.instance.GetTroops(unitDefiniton);
        }
        return count;
    }

    /// <summary>
    /// With troopOverride, the new count is written back to the loaded map's metadata as a string.
    /// The override pool is therefore used up in memory without touching the player's troops.
    /// </summary>
    public override void SetTroops(UnitDefinition unitDefiniton, int count)
    {
        if (troopOverride)
        {
            map.metadata[unitDefiniton.idString] = count.ToString();
        }
        else
        {
            global::Game.instance.SetTroops(unitDefiniton, count);
        }
    }

    /// <summary>
    /// In override mode, consumption succeeds only when enough troops remain. With 5 stored,
    /// consuming 3 leaves 2 and returns true; consuming 6 returns false and changes nothing.
    /// </summary>
    public override bool ConsumeTroops(UnitDefinition unitDefiniton, int count)
    {
        bool result = false;
        if (troopOverride)
        {
            int troops = GetTroops(unitDefiniton);
            if (count <= troops)
            {
                SetTroops(unitDefiniton, troops - count);
                result = true;
            }
        }
        else
        {
            result = global::Game.instance.ConsumeTroops(unitDefiniton, count);
        }
        return result;
    }

    /// <summary>
    /// Override levels come from the "&lt;idString&gt;_level" metadata key and default to 1 when it
    /// is absent or cannot be parsed.
    /// </summary>
    override public int GetTroopLevel(UnitDefinition unitDefintion)
    {
        if (troopOverride)
        {
            string key = unitDefintion.idString + "_level";
            if (map.metadata.ContainsKey(key))
            {
                try
                {
                    return int.Parse(map.metadata[key]);
                }
                catch
                {
                    Debug.LogError("Failed to parse map metadata for unit level");
                    return 1;
                }
            }
            return 1;
        }
        return global::Game.instance.GetTroopLevel(unitDefintion);
    }
    /// <summary>
    /// After a continue, further troop spawns are not added to spawnedTroops, so the server report
    /// counts only spawns made before the continue.
    /// </summary>
    protected override void AddSpawnedTroops(UnitDefinition unitDefinition, int count)
    {
        if (!hasUsedContinue)
        {
            base.AddSpawnedTroops(unitDefinition, count);
        }
    }

    #endregion
    #region Heroes

    /// <summary>
    /// Switches every hero lookup below between the map's heroes and the player's heroes according
    /// to heroOverride.
    /// </summary>
    private List<HeroInstance> heroes
    {
        get
        {
            return heroOverride ? map.heroes : global::Game.instance.heroes;
        }
    }

    /// <summary>
    /// Returns the first hero bound to the altar, or null. An altarId of 0 means the hero is on no
    /// altar, which is why GetAltarHeroes skips it.
    /// </summary>
    public override HeroInstance GetHeroForAltarId(int altarId)
    {
        HeroInstance heroInstance = null;  
        foreach (HeroInstance hero in heroes)
        {
            if (hero.altarId == altarId)
            {
                heroInstance = hero;
                break;
            }
        }
        return heroInstance;
    }

    public override List<HeroInstance> GetAltarHeroes()
    {
        List<HeroInstance> heroList = new List<HeroInstance>();
        foreach (HeroInstance hero in heroes)
        {
            if (hero.altarId != 0)
            {
                heroList.Add(hero);
            }
        }

        

        return heroList;
    }

    private HeroInstance GetHeroInstance(int uniqueId)
    {
        HeroInstance heroInstance = null;
        foreach (HeroInstance hero in heroes)
        {
            if (hero.uniqueId == uniqueId)
            {
                heroInstance = hero;
                break;
            }
        }
        return heroInstance;
    }

    /// <summary>
    /// Frees the altar by setting its first found occupant's altarId to 0, then assigns the new
    /// hero. The uniqueId must match a hero in the active list, and the method returns true in
    /// every case.
    /// </summary>
    public override bool SetHeroToAltar(int uniqueId, int altarId)
    {
        HeroInstance hero = GetHeroInstance(uniqueId);


        HeroInstance oldHero = GetHeroForAltarId(altarId);
        if (oldHero != null)
        {
            oldHero.altarId = 0;
        }


        hero.altarId = altarId;

        return true;
    }

    /// <summary>
    /// True only when no spawned troop is alive, no altar hero has health and a finished revive,
    /// and no troop type has a count left to deploy.
    /// </summary>
    private bool isUsedAllUnits
    {
        get
        {
            if (livingTroops > 0)
            {
                return false;
            }

            List<HeroInstance> heroes = GetAltarHeroes();
            foreach (HeroInstance hero in heroes)
            {
                if (hero.health > 0 && hero.timeTillRevive <= 0)
                {
                    return false;
                }
            }

            string[] ids = UnitDatabase.instance.GetUnitIdsForType(UnitType.Troop);
            foreach (string id in ids)
            {
                UnitDefinition definition = UnitDatabase.instance.GetUnitById(id);
                
                int displayCount = GetTroops(definition);
                if (displayCount > 0)
                {
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Like AddSpawnedTroops, this stops recording heroes once a continue has been used and returns
    /// null for them.
    /// </summary>
    protected override HeroValuePair AddSpawnedHeroes(Hero hero, int count)
    {
        if (!hasUsedContinue)
        {
            HeroValuePair valuePair = base.AddSpawnedHeroes(hero, count);
            return valuePair;
        }

        return null;
    }

    /// <summary>
    /// Subscribes to the character's death so that livingTroops tracks how many spawned troops are
    /// alive.
    /// </summary>
    protected override void OnTroopSpawn(UnitDefinition unitDefinition, Character character, Vector3 position)
    {
        base.OnTroopSpawn(unitDefinition, character, position);
        character.health.OnDeath += OnTroopDeath;

        livingTroops++;
    }

    void OnTroopDeath(Health health)
    {
        livingTroops--;
    }

    /// <summary>
    /// Applies the LeaderType.Secretary hero's special ability to each spawned hero. PointBonus is
    /// handled in StartBattle, so it does nothing here; EventAttackBonus attaches a component
    /// carrying the ability's parameter.
    /// </summary>
    override protected void OnHeroSpawn(Hero hero, Vector3 position)
    {
        base.OnHeroSpawn(hero, position);

        HeroInstance lieder = global::Game.instance.GetHeroLeader(LeaderType.Secretary);

        

        if (lieder != null)
        {
            JSONNode heroData = GetSpecialAbilityByHero(lieder.characterId);

            if (heroData != null)
            {

                

                if(heroData["ability"].Value.Equals("PointBonus"))
                {
                }
                else
                {
                    switch (heroData["ability"].Value)
                    {
                        case "EventAttackBonus":
                            EventAttackBonus eventAttackBonus = hero.gameObject.AddComponent("EventAttackBonus") as EventAttackBonus;
                            eventAttackBonus.bonusParameter = heroData["parameter"].AsFloat;
                            break;
                    }
                }
               
            }
        }
    }

    #endregion


    /// <summary>
    /// hasUsedContinue stops spawn recording. troopsInfoForContinue holds the troop counts captured
    /// after loading, which ContinueBattle restores.
    /// </summary>
    bool hasUsedContinue = false;
    int _continueTurn = 1;
    IDictionary<UnitDefinition, int> troopsInfoForContinue = new Dictionary<UnitDefinition, int>();


    #region UnityMethods

    /// <summary>
    /// Registers the singleton and the game's battle controller before Start runs.
    /// </summary>
    private void Awake()
    {
        _instance = this;
        global::Game.instance.battleController = this;
    }


    /// <summary>
    /// Order matters here. The map must load before recording and before the clear-data lookup,
    /// which needs the eventMapCode set by LoadMap. The troop snapshot comes last so it reads
    /// counts from the source chosen by the override flags.
    /// </summary>
    IEnumerator Start()
    {
        if (LevelLoader.instance == null)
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
        StartRecording(playerDisplayName, "AI", true);

        if (eventMapCode != string.Empty && global::Game.editorMode == false)
        {
            // An earlier clear of this map lowers the available loot by what was taken then; for
            // example, 1000 gold available with 400 recorded leaves 600.
            _selectedEventMapData = Game.instance.GetRankingMapClearData(eventMapCode);

            if (_selectedEventMapData != null)
            {

                availableGold = availableGold - _selectedEventMapData["gold"].AsFloat;
                availableElixir = availableElixir - _selectedEventMapData["elixir"].AsFloat;
                availableDarkElixir = availableDarkElixir - _selectedEventMapData["darkElixir"].AsFloat;
            }
            else
            {
                // On a first attempt at this map, a zeroed clear record is stored and read back,
                // so FinishBattle has a record to subtract.
                Game.instance.SetRankingMapClearData(eventMapCode, 0, 0, 0, 0);
                _selectedEventMapData = Game.instance.GetRankingMapClearData(eventMapCode);
            }
        }

        Debug.Log("Load Gui");
        tStart = Time.realtimeSinceStartup;
        yield return LevelLoader.LoadGui("AttackGui");
        Debug.Log("Load Gui: " + (Time.realtimeSinceStartup - tStart));

        SaveTroopsInfoForContinue();

    }


    /// <summary>
    /// Captures counts for the tier 1 to 3 troop categories only and skips zeros, so ContinueBattle
    /// restores only units present at the start.
    /// </summary>
    void SaveTroopsInfoForContinue()
    {
        UnitCategory[] unitCategoryTypes = { UnitCategory.TroopTier1, UnitCategory.TroopTier2, UnitCategory.TroopTier3 };
        foreach (UnitCategory type in unitCategoryTypes)
        {
            IList<UnitDefinition> troopUnitDefinitions = UnitDatabase.instance.GetCategory(type);
            foreach (UnitDefinition troopUnitDefinition in troopUnitDefinitions)
            {
                int count = GetTroops(troopUnitDefinition);

                if (count > 0)
                {
                    troopsInfoForContinue[troopUnitDefinition] = count;
                }
            }
        }
    }

    private JSONNode _selectedEventMapData = new JSONNode();
    
    /// <summary>
    /// Ignored once the battle is finished. Otherwise it marks the continue as used, resets the
    /// hero tray buttons and restores the captured troop counts. It then sets timeLeft to 180 and
    /// the time scale back to 1.
    /// </summary>
    void ContinueBattle()
    {
        if (finished)
        {
            return;
        }

        hasUsedContinue = true;

        TrayHeroButton[] trayHeroButtons = FindObjectsOfType<TrayHeroButton>();
        foreach (TrayHeroButton button in trayHeroButtons)
        {
            button.Reset();
        }

        foreach (UnitDefinition troopDefinition in troopsInfoForContinue.Keys)
        {
            SetTroops(troopDefinition, troopsInfoForContinue[troopDefinition]);
        }

        Troops.instance.ResetTray();

        timeLeft = 180;

        Time.timeScale = 1;
    }

    private bool _showReset = true;

    void Update()
    {
        UpdateBattle();
    }
    #endregion


    #region Loading

    /// <summary>
    /// Reads "&lt;persistentDataPath&gt;/&lt;eventMap&gt;.json" only when GameConfig.eventMap is
    /// set; an empty name leaves mapString empty and only logs a failure.
    /// </summary>
    public IEnumerator LoadMap()
    {
        string mapString = string.Empty;
        string filePath = string.Empty;

        filePath = Application.persistentDataPath + "/" + GameConfig.eventMap+ ".json";

        if (!string.IsNullOrEmpty(GameConfig.eventMap))
        {
            mapString = System.IO.File.ReadAllText(filePath);
        }

        if (!string.IsNullOrEmpty(mapString))
        {
            Debug.Log("Parsing JSON");
            JSONNode node = JSON.Parse(mapString);

            Debug.Log("Parsing Map Data");
            _map = new Map(node);

            // Outside editor mode, each override is on only if its metadata key exists and parses
            // as true; editor mode forces both on.
            if (Game.editorMode == false)
            {
                troopOverride = map.metadata.ContainsKey("troopOverride") && bool.Parse(map.metadata["troopOverride"]);
                heroOverride = map.metadata.ContainsKey("heroOverride") && bool.Parse(map.metadata["heroOverride"]);
            }
            else
            {
                troopOverride = true;
                heroOverride = true;
            }


            // The grid and the loot totals are reset before the map's objects are spawned.
            Debug.Log("Clearing Map Objects");
            ClearMapObjects();


            yield return StartCoroutine(CreateMapObjects());

            // The map code moves into eventMapCode and GameConfig.eventMap is cleared, so a later
            // load does not pick up the same map again.
            eventMapCode = GameConfig.eventMap;
            GameConfig.eventMap = string.Empty;
        }
        else
        {
            Debug.LogError("Failed to load map");
        }

        
    }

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

    /// <summary>
    /// Spawns every map object in a single frame; the coroutine form lets LoadMap yield on it.
    /// </summary>
    IEnumerator CreateMapObjects()
    {

        foreach (MapObject mapObject in _map)
        {
            SpawnMapObject(mapObject);
        }

        yield break;
    }

    /// <summary>
    /// Creates a map object for the building at the grid point under the screen centre, using its
    /// first level's construction time. It then adds the object to the map and spawns it.
    /// </summary>
    void AddNewMapObject(UnitDefinition buildingDef)
    {
        MapObject mo = new MapObject(5);
        mo.idString = buildingDef.idString;

        mo.constructionTime = buildingDef.levels[0].time;

        Vector3 position = GetCenteredGridPoint();

        mo.x = position.x;
        mo.y = position.z;

        _map.Add(mo);

        SpawnMapObject(mo);
    }

    /// <summary>
    /// Casts a ray through the screen centre and rounds the hit's x and z to whole grid units; for
    /// example, 3.6, 7.2 becomes 4, 7.
    /// </summary>
    Vector3 GetCenteredGridPoint()
    {
        Ray ray = Camera.main.ScreenPointToRay(new Vector3(Screen.width * 0.5f, Screen.height * 0.5f));
        Vector3 position = RayToGridPoint(ray);

        position.x = Mathf.Round(position.x);
        position.z = Mathf.Round(position.z);
        return position;
    }

    /// <summary>
    /// Intersects the ray with the y = 0 plane: an origin y of 10 and a direction y of -0.5 give d
    /// = 20. The hit point is then transformed by the grid's transform.
    /// </summary>
    Vector3 RayToGridPoint(Ray ray)
    {
        float d = -ray.origin.y / ray.direction.y;
        Vector3 v = ray.GetPoint(d);

        return grid.transform.TransformPoint(v);
    }

    

    #endregion

    #region OnEvents
    /// <summary>
    /// Scores each destroyed building: 200 for kinomusualtar, 500 for boss_tower, 0 for walls and
    /// 10 otherwise. It then adds the point bonus truncated to an int; for example, an offset of
    /// 0.25 turns 10 into 12.
    /// </summary>
    protected override void OnBuildingDestroyed(Health health)
    {
        base.OnBuildingDestroyed(health);

        var go = health.GetComponent<GridObject>();
        int point = 0;
        switch (go.unitDefinition.idString)
        {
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
        rankingPoint += (int)(point * _pointOffset);


    }
    #endregion


}
