/*
 * Runs an online player-versus-player attack on a base downloaded from the GameSparks backend.
 * Start waits for authentication, asks the server for a match, loads the returned map and opens
 * the attack interface. While the battle runs, Update and the spawn and destroy hooks collect
 * events into clumpedEvents, which are flushed to the server every 20 seconds and once more by
 * FinishBattle. StartBattle and FinishBattle report loot, stars, spawned units, hero state and
 * trap use. The PVP_START and PVP_END server replies are handled by subscribed callbacks, and the
 * PVP_END handler applies league bonuses and trophies.
 */
using System;
using UnityEngine;
using OBREZA;
using System.Collections;
using System.Collections.Generic;
using GameSparks.Api.Requests;

public class OnlineBattleController : BattleControllerBase
{
    /// <summary>
    /// Set in Awake, so the most recently awakened controller is the one the static property
    /// returns.
    /// </summary>
    private static OnlineBattleController _instance;
    /// <summary>
    /// Refreshed from the map's "troopOverride" metadata by GetTroops, SetTroops and ConsumeTroops,
    /// but left unchanged when the map has no metadata.
    /// </summary>
    public bool troopOverride = false;
    private Map _map;
    /// <summary>
    /// Highest star rating already reported to the server; Update compares starRating against it so
    /// each new star is sent once.
    /// </summary>
    private int _star = 0;
    /// <summary>
    /// Cleared by either PVP_MATCH callback; GetPvpMatch polls it every frame until the request
    /// ends.
    /// </summary>
    private bool waitingForMatch = false;

    public int battleTrophiesWin;
    public int battleTrophiesLose;

    public int enemySecretaryLevel;

    public int enemyTrophies = 0;

    public float enemyGold;
    public float enemyElixir;
    public float enemyDarkElixir;

    public bool enemyInfoReceived;

    public float additionGold;
    public float additionElixir;
    public float additionDarkElixir;

    /// <summary>
    /// Battle events collected since the last flush, sent as one PVP_EVENT_CLUMPED request and then
    /// replaced with an empty array; created in StartBattle.
    /// </summary>
    public SimpleJSON.JSONArray clumpedEvents;
    /// <summary>
    /// Seconds of game time left until the next clumped flush in Update; reset to 20 after each
    /// flush.
    /// </summary>
    private float eventClumpedDelay = 20;
    /// <summary>
    /// Raw JSON of the opponent's map from the match reply; it stays empty if matching failed, and
    /// Start checks for that before loading.
    /// </summary>
    private string downloadedMap = string.Empty;

    public string opponentId = string.Empty;
    public string enemyDisplayName = string.Empty;
    public string enemySecretary = string.Empty;
    public string enemyLeagueName = string.Empty;

    private List<OBREZA.TroopValuePair> spawnedTroopList = new List<OBREZA.TroopValuePair>();
    private List<HeroInstance> _heroes = new List<HeroInstance>();

    public List<int> triggedTraps = new List<int>();
    public List<XBow> listXBows = new List<XBow>();
    public List<InfernoTower> listInfernoTowers = new List<InfernoTower>();

    public static OnlineBattleController instance
    {
        get
        {
            return _instance;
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
    /// Experience base taken from the opponent's town hall: level times 100, or 0 if there is none.
    /// If several town halls exist, the last one in the loop wins; a level 5 hall gives 500.
    /// </summary>
    public float baseExp
    {
        get
        {
            float result = 0;
            foreach (MapObject obj in map.mapObjects)
            {
                if (obj.idString == "town_hall")
                {
                    result = obj.level * 100;
                }
            }
            return result;
        }
    }

    #region BattleControllerBase
    override public BattleMode mode { get { return BattleMode.Online; } }
    public List<HeroInstance> heroes { get { return _heroes; } }

    /// <summary>
    /// With the override on, the count comes from map metadata keyed by the unit's idString;
    /// otherwise it comes from the player's own army in Game. The flag is re-read from metadata
    /// first, so the map decides which source is used.
    /// </summary>
    override public int GetTroops(UnitDefinition unitDefiniton)
    {
        int result = 0;
        if (map.metadata != null)
        {
            troopOverride = map.metadata.ContainsKey("troopOverride") && Boolean.Parse(map.metadata["troopOverride"]);
        }
        if (troopOverride)
        {
            result = int.Parse(map.metadata[unitDefiniton.idString]);
        }
        else
        {
            result = Game.instance.GetTroops(unitDefiniton);
        }

        return result;
    }

    /// <summary>
    /// Writes to the same source GetTroops reads: the map metadata string when the override is on,
    /// the player's army otherwise.
    /// </summary>
    override public void SetTroops(UnitDefinition unitDefiniton, int count)
    {
        if (map.metadata != null)
            troopOverride = map.metadata.ContainsKey("troopOverride") && Boolean.Parse(map.metadata["troopOverride"]);
        if (troopOverride)
        {
            map.metadata[unitDefiniton.idString] = count.ToString();
        }
        else
        {
            Game.instance.SetTroops(unitDefiniton, count);
        }
    }

    /// <summary>
    /// On the override path the troops are consumed only if enough are available: with 5 available,
    /// consuming 3 leaves 2 and returns true, while asking for 6 returns false and changes nothing.
    /// </summary>
    override public bool ConsumeTroops(UnitDefinition unitDefiniton, int count)
    {
        bool result = false;
        if (map.metadata != null)
            troopOverride = map.metadata.ContainsKey("troopOverride") && bool.Parse(map.metadata["troopOverride"]);
        if (troopOverride)
        {
            int availableTroops = GetTroops(unitDefiniton);
            if (count <= availableTroops)
            {
                SetTroops(unitDefiniton, availableTroops - count);
                result = true;
            }
        }
        else
        {
            result = Game.instance.ConsumeTroops(unitDefiniton, count);
        }

        return result;
    }

    /// <summary>
    /// Does not re-read the metadata flag, so it uses whatever troopOverride was last set to. With
    /// the override on, the level is read from the key idString plus "_level", and a missing or
    /// unparsable value gives level 1.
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
            else
            {
                return 1;
            }
        }
        else
        {
            return Game.instance.GetTroopLevel(unitDefintion);
        }
    }

    /// <summary>
    /// Searches the opponent heroes built by SyncHeroes and returns the first one whose altarId
    /// matches, or null if none does.
    /// </summary>
    override public HeroInstance GetHeroForAltarId(int altarId)
    {
        foreach (HeroInstance hero in heroes)
        {
            if (hero.altarId == altarId)
            {
                return hero;
            }
        }

        return null;
    }

    override public List<HeroInstance> GetAltarHeroes()
    {
        return heroes;
    }

    /// <summary>
    /// Always refuses, so heroes cannot be reassigned to altars during an online battle.
    /// </summary>
    override public bool SetHeroToAltar(int uniqueId, int altarId)
    {
        return false;
    }

    /// <summary>
    /// Stamps each spawned hero pair with the opponent's baseExp, using the town hall level of the
    /// loaded map.
    /// </summary>
    override protected HeroValuePair AddSpawnedHeroes(Hero hero, int count)
    {
        HeroValuePair pair = base.AddSpawnedHeroes(hero, count);
        pair.exp = baseExp;
        return pair;
    }

    #endregion

    /// <summary>
    /// Registers this controller as the game's battle controller and subscribes to the server's
    /// start and end replies; OnDestroy removes the same two handlers.
    /// </summary>
    void Awake()
    {
        _instance = this;
        Game.instance.battleController = this;

        GameClient.SubscribeEvent(PvpStartResponse, "PVP_START");
        GameClient.SubscribeEvent(PvpEndResponse, "PVP_END");
    }

    void OnDestroy()
    {
        GameClient.UnsubscribeEvent(PvpStartResponse, "PVP_START");
        GameClient.UnsubscribeEvent(PvpEndResponse, "PVP_END");
    }

    /// <summary>
    /// Runs on the server's PVP_END reply. A league rank in the reply carries a resource bonus,
    /// which is added to the player's stock, and the trophy change is applied and reported as
    /// RANK_UPDATE. Without a league rank, nothing is changed.
    /// </summary>
    private void PvpEndResponse(GameSparks.Core.GSData data)
    {
        GameSparks.Core.GSData playerLeagueRank = data.GetObject("playerLeagueRank");
        long? trophiesForPlayer = data.GetNumber("trophiesForPlayer");
        if (playerLeagueRank != null)
        {
            var resourceBonus = playerLeagueRank.GetObject("resourceBonus");
            int gold = (int)resourceBonus.GetNumber("gold").Value;
            int elixir = (int)resourceBonus.GetNumber("elixir").Value;
            int darkElixir = (int)resourceBonus.GetNumber("darkElixir").Value;
            
            UnityEngine.Debug.Log("WIN BONUS FROM LEAGUE RANK: " + gold + " GOLD, " + elixir + " ELIXIR, " + darkElixir + " DARK ELIXIR.");
            Game.instance.gold += gold;
            Game.instance.elixir += elixir;
            Game.instance.darkElixir += darkElixir;

            int previousTrophies = Game.instance.trophies;
            // Keeps the old count in previousTrophies so the threshold loop below can see which
            // limits this change crossed.
            Game.instance.trophies += (int)trophiesForPlayer;
            new LogEventRequest().SetEventKey("RANK_UPDATE").SetEventAttribute("TROPHIES", Game.instance.trophies).SetEventAttribute("COUNTRY", Game.instance.country).SetEventAttribute("PLAYER_ID", "skip").Send((response) =>
            {
            });

            // An achievement is queued for each threshold crossed in this update: going from 950
            // to 1010 crosses only 1000, and going from 250 to 2100 crosses all three.
            int[] trophyThresholds = { 300, 1000, 2000 };
            foreach (int threshold in trophyThresholds)
            {
                if (previousTrophies < threshold && Game.instance.trophies >= threshold)
                {
                    GameSparks.Core.GSRequestData dataRequest = new GameSparks.Core.GSRequestData();
                    dataRequest.AddString("shortCode", "AR_TROPHIES_" + threshold);
                    GameClient.QueueEventRequest("REWARD_ACHIEVEMENTS", "EVENT_DATA", dataRequest);
                }
            }
        }
    }

    /// <summary>
    /// Setup runs in order: initialize, wait for login if the scene was opened without the level
    /// loader, get a match, load the map, start recording, then load the attack interface. If the
    /// match brings no map, an error is shown and the game returns to the Main scene.
    /// </summary>
    IEnumerator Start()
    {
        Initialize();

        // wait until gameclient is authenticated
        if (LevelLoader.instance == null)
        {
            // Loads the LoadingGui scene additively, then waits frame by frame until GameClient
            // reports that it is authenticated.
            yield return Application.LoadLevelAdditiveAsync("LoadingGui");
            while (GameClient.IsAuthenticated == false)
            {
                yield return null;
            }
        }

        // Blocks until the PVP_MATCH request has answered or failed; on failure downloadedMap
        // stays empty and the check below leaves the scene.
        yield return StartCoroutine(GetPvpMatch());

        if (string.IsNullOrEmpty(downloadedMap))
        {
            AlertPanel.LocalizedShow("alertServerError", "alertServerErrorText", null);
            LevelLoader.LoadLevel("Main", true);
            yield break;
        }

        // The map must be loaded before recording starts and before StartBattle, because
        // StartBattle sends the storage and collector totals filled in while map objects spawn.
        yield return StartCoroutine(LoadMap());

        StartRecording("Player", "AI", false);

        yield return LevelLoader.LoadGui("AttackGui");
        // The online tutorial is started without being awaited, and only while its flag has not
        // yet been set.
        if (Game.instance.GetFlag("onlineBattleTutorial") == null)
        {
            StartCoroutine(OnlineBattleTutorial());
        }
    }

    /// <summary>
    /// Clumped events are flushed only between the start and the finish of a battle; FinishBattle
    /// sends whatever is still queued at the end.
    /// </summary>
    void Update()
    {
        UpdateBattle();

        if (started && !finished)
        {
            // The timer counts scaled game time, so the flush runs about every 20 seconds of play
            // rather than on every frame.
            if (eventClumpedDelay > 0)
            {
                eventClumpedDelay -= Time.deltaTime;
            }
            else
            {
                GameSparks.Core.GSRequestData dataRequest = new GameSparks.Core.GSRequestData();
                dataRequest.AddString("clumpedEvents", clumpedEvents.ToString());
                GameClient.QueueEventRequest("PVP_EVENT_CLUMPED", "EVENT_DATA", dataRequest);
                clumpedEvents = new SimpleJSON.JSONArray();
                eventClumpedDelay = 20;
            }
        }

        // A new star is sent right away as its own PVP_EVENT, not added to the clumped events;
        // _star stops the same rating from being sent again on later frames.
        if (starRating > _star)
        {
            Debug.Log("Earn A Star !!!");
            _star = starRating;
            GameSparks.Core.GSRequestData dataRequest = new GameSparks.Core.GSRequestData();
            dataRequest.AddString("eventType", "earnStar");
            dataRequest.AddNumber("stars", starRating);
            GameClient.QueueEventRequest("PVP_EVENT", "EVENT_DATA", dataRequest);
        }
    }

    private IEnumerator OnlineBattleTutorial()
    {
        // The flag is set only after the six-step series has finished, so leaving part way through
        // means the tutorial is shown again next time.
        yield return Tutorial.DoTutorialSeries("onlinebattle", 6);
        Game.instance.SetFlag("onlineBattleTutorial");
    }

    private IEnumerator OnlineBattleResultTutorial()
    {
        yield return Tutorial.DoTutorialSeries("onlineresult", 3);
        Game.instance.SetFlag("onlineResultTutorial");
    }

    /// <summary>
    /// The player's shield is removed before matching: locally, by setting its expiry to now and
    /// refreshing the widget, and on the server with SHIELD_REMOVE. Both the success and the error
    /// callbacks clear waitingForMatch, so the wait loop always ends once the request does.
    /// </summary>
    private IEnumerator GetPvpMatch()
    {
        Game.instance.shieldExpiry = DateTime.Now.ToString();
        Widget_Shield.refresh = true;
        GameClient.SendEventRequest("SHIELD_REMOVE");

        waitingForMatch = true;
        GameClient.SendEventRequest("PVP_MATCH", null, null, (response) => { waitingForMatch = false; PvpMatchResponse(response.ScriptData); }, (errorResponse) => { waitingForMatch = false; }, false);

        while (waitingForMatch)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Fills the opponent state from the match reply. An error flag or a missing "enemy" object
    /// returns early and leaves downloadedMap empty. For an NPC match, only the map, opponentId and
    /// trophies are set; the name, loot, trophy stakes and heroes are not assigned here, and
    /// enemyInfoReceived is not set.
    /// </summary>
    private void PvpMatchResponse(GameSparks.Core.GSData data)
    {
        waitingForMatch = false;
        if (data.GetBoolean("error") == true) { Debug.LogError(data.GetString("errorMessage")); return; }

        if (data.ContainsKey("enemy") == false) { Debug.LogError("Missing Enemy Data"); return; }
        GameSparks.Core.GSData enemy = data.GetObject("enemy");
        GameSparks.Core.GSData map = enemy.GetObject("map");
        downloadedMap = map.JSON;
        opponentId = enemy.GetString("opponentId");
        bool isNPC = (bool)data.GetBoolean("isNPC");

        enemyTrophies = 0;

        // Trophies default to 0 when the key is missing or holds no integer.
        if (data.ContainsKey("enemyTrophies"))
        {
            if (data.GetInt("enemyTrophies") != null)
                enemyTrophies = (int)data.GetInt("enemyTrophies");
        }

        if (isNPC == false)
        {
            SyncHeroes(enemy);
            enemyDisplayName = data.GetString("anOpponentName");
            enemySecretary = data.GetString("enemySecretary");
            enemySecretaryLevel = (int)data.GetInt("enemySecretaryLevel");
            enemyLeagueName = data.GetString("enemyLeagueName");
            battleTrophiesWin = (int)data.GetInt("changeInTrophiesWin");
            battleTrophiesLose = (int)data.GetInt("changeInTrophiesLose");
            enemyGold = (float)data.GetFloat("enemyGold");
            enemyElixir = (float)data.GetFloat("enemyElixir");
            enemyDarkElixir = (float)data.GetFloat("enemyDarkElixir");
            enemyInfoReceived = true;
            Debug.Log("OpponentName: " + enemyDisplayName);
        }
    }

    /// <summary>
    /// Rebuilds the heroes list from the opponent data, donated heroes first and the opponent's own
    /// heroes after them. The server sends numbers as doubles, so each is cast down to int or
    /// float. leaderType arrives as the enum member's name and is parsed back into LeaderType.
    /// </summary>
    private void SyncHeroes(GameSparks.Core.GSData data)
    {
        List<object> opponentHeroesData = data.GetObjectList("opponentHeroes");
        List<object> donatedHeroesData = data.GetObjectList("donatedHeroes");
        heroes.Clear();
        if (donatedHeroesData != null)
        {
            for (int i = 0; i < donatedHeroesData.Count; i++)
            {
                var dict = donatedHeroesData[i] as Dictionary<string, object>;
                HeroInstance heroInstance = new HeroInstance();
                double uniqueId = (double)(dict["uniqueId"] as double?);
                double altarId = (double)(dict["altarId"] as double?);
                double expreience = (double)(dict["experience"] as double?);
                double level = (double)(dict["level"] as double?);
                double synthCount = (double)(dict["synthCount"] as double?);
                string characterId = dict["characterId"] as string;
                double health = (double)(dict["health"] as double?);
                string leaderType = dict["leaderType"] as string;
                string donatedPlayerId = dict["donatedPlayerId"] as string;

                heroInstance.uniqueId = (int)uniqueId;
                heroInstance.altarId = (int)altarId;
                heroInstance.experience = (int)expreience;
                heroInstance.level = (int)level;
                heroInstance.synthCount = (int)synthCount;
                heroInstance.health = (float)health;
                heroInstance.characterId = characterId;
                heroInstance.leaderType = (LeaderType)(int)Enum.Parse(typeof(LeaderType), leaderType);

                // Donated heroes are marked so that FinishBattle leaves them out of the opponent
                // hero report.
                heroInstance.isFromDonate = true;
                heroInstance.donatedPlayerId = donatedPlayerId;
                heroes.Add(heroInstance);
            }
        }
        if (opponentHeroesData != null)
        {
            for (int i = 0; i < opponentHeroesData.Count; i++)
            {
                var dict = opponentHeroesData[i] as Dictionary<string, object>;
                HeroInstance heroInstance = new HeroInstance();
                double uniqueId = (double)(dict["uniqueId"] as double?);
                double altarId = (double)(dict["altarId"] as double?);
                double expreience = (double)(dict["experience"] as double?);
                double level = (double)(dict["level"] as double?);
                double synthCount = (double)(dict["synthCount"] as double?);
                string characterId = dict["characterId"] as string;
                double health = (double)(dict["health"] as double?);
                string leaderType = dict["leaderType"] as string;
                // Only the opponent's own heroes carry a revive timer; donated entries have no
                // such field.
                double timeTillRevive = (double)(dict["timeTillRevive"] as double?);
                heroInstance.uniqueId = (int)uniqueId;
                heroInstance.altarId = (int)altarId;
                heroInstance.experience = (int)expreience;
                heroInstance.level = (int)level;
                heroInstance.synthCount = (int)synthCount;
                heroInstance.health = (float)health;
                heroInstance.characterId = characterId;
                heroInstance.leaderType = (LeaderType)(int)Enum.Parse(typeof(LeaderType), leaderType);
                heroInstance.timeTillRevive = timeTillRevive;
                heroes.Add(heroInstance);
            }
        }
    }

    /// <summary>
    /// Only logs a server error; a successful start needs no handling here.
    /// </summary>
    private void PvpStartResponse(GameSparks.Core.GSData data)
    {
        if (data.GetBoolean("error") == true) { Debug.LogError(data.GetString("errorMessage")); return; }
    }

    /// <summary>
    /// Experience is shown only when at least one star was earned, which matches FinishBattle
    /// giving no experience at zero stars.
    /// </summary>
    public override bool shouldShowExpGet
    {
        get
        {
            return !(this.starRating == 0);
        }
    }

    /// <summary>
    /// Runs only before the battle has started. It reports the defender's storage totals from
    /// LoadMap and the collector totals summed in SpawnMapObject, then creates a fresh
    /// clumpedEvents array before the base class starts the battle, so the hooks below have
    /// somewhere to record events.
    /// </summary>
    override public void StartBattle()
    {
        if (started == false)
        {
            GameClient.instance.shouldWait = false;
            GameSparks.Core.GSRequestData startData = new GameSparks.Core.GSRequestData();
            startData.AddString("startTime", DateTime.Now.ToUniversalTime().ToString());
            startData.AddNumber("storageGold", availableGold);
            startData.AddNumber("storageElixir", availableElixir);
            startData.AddNumber("storageDarkElixir", availableDarkElixir);
            startData.AddNumber("goldInMines", additionGold);
            startData.AddNumber("elixirInCollectors", additionElixir);
            startData.AddNumber("darkElixirInDrills", additionDarkElixir);
            GameClient.SendEventRequest("PVP_START", "startData", startData, false);

            clumpedEvents = new SimpleJSON.JSONArray();

            base.StartBattle();
        }
    }

    /// <summary>
    /// Runs at most once, and only after the battle has started. It flushes the last clumped
    /// events, builds a single PVP_END payload and queues it, marks the battle finished, then posts
    /// DidFinishBattle.
    /// </summary>
    override public void FinishBattle()
    {
        if (started == false || finished == true)
            return;

        //Postevent action for clumped event
        GameSparks.Core.GSRequestData eventRequest = new GameSparks.Core.GSRequestData();
        eventRequest.AddString("clumpedEvents", clumpedEvents.ToString());
        GameClient.QueueEventRequest("PVP_EVENT_CLUMPED", "EVENT_DATA", eventRequest);
        clumpedEvents = new SimpleJSON.JSONArray();

        GameClient.instance.shouldWait = true;

        GameSparks.Core.GSRequestData dataRequest = new GameSparks.Core.GSRequestData();
        dataRequest.AddDate("finishTime", DateTime.Now);
        dataRequest.AddNumber("duration", battleDuration);
        dataRequest.AddNumber("stars", starRating);
        dataRequest.AddNumber("gold", totalGold);
        dataRequest.AddNumber("elixir", totalElixir);
        dataRequest.AddNumber("darkElixir", totalDarkElixir);
        dataRequest.AddNumber("damagePercent", damageRate);
        SimpleJSON.JSONClass spawnedTroopJSON = new SimpleJSON.JSONClass();
        foreach (OBREZA.TroopValuePair spawnTroop in this.spawnedTroops)
        {
            spawnedTroopJSON.Add(spawnTroop.troopUnitDefinition.idString, spawnTroop.count.ToString());
        }
        dataRequest.AddString("spawnedTroops", spawnedTroopJSON.ToString());
        float earnedExp = 0;
        bool wonBattle = false;
        // Experience scales with stars from baseExp: with a level 5 town hall, 1 star gives 125, 2
        // stars give 250, 3 stars give 500, and 0 stars give 0 and count as a loss.
        switch (starRating)
        {
            case 1:
                earnedExp = baseExp * 0.25f;
                wonBattle = true;
                break;
            case 2:
                earnedExp = baseExp * 0.5f;
                wonBattle = true;
                break;
            case 3:
                earnedExp = baseExp;
                wonBattle = true;
                break;
        }
        if (OBREZA.UI.Attack.AttackUI.instance != null)
        {
            OBREZA.UI.Attack.AttackUI.instance.SetExperience(Mathf.RoundToInt(earnedExp));
        }

        if (wonBattle == true)
        {
            Game.instance.attackWonCount++;

            GameSparks.Core.GSRequestData dataAchievementRequest = new GameSparks.Core.GSRequestData();
            // An achievement request is queued after each win, but a shortCode is added only when
            // the win count reaches exactly 10, 100 or 1000.
            switch (Game.instance.attackWonCount)
            {
                case 10:
                    dataAchievementRequest.AddString("shortCode", "AR_WIN_ONLINE_10");
                    break;
                case 100:
                    dataAchievementRequest.AddString("shortCode", "AR_WIN_ONLINE_100");
                    break;
                case 1000:
                    dataAchievementRequest.AddString("shortCode", "AR_WIN_ONLINE_1000");
                    break;
            }
            GameClient.QueueEventRequest("REWARD_ACHIEVEMENTS", "EVENT_DATA", dataAchievementRequest);
        }

        // Each spawned hero pair's exp is set to the hero's experience as it stands now, before
        // the award loop further down adds this battle's experience.
        foreach (var item in this.spawnedHeroList)
        {
            item.exp = item.hero.experience;
        }

        dataRequest.AddNumber("expForHero", (int)earnedExp);

        SimpleJSON.JSONArray xBowsJson = new SimpleJSON.JSONArray();
        SimpleJSON.JSONArray infernoJson = new SimpleJSON.JSONArray();
        foreach (XBow xbow in listXBows)
        {
            SimpleJSON.JSONClass xbowJson = new SimpleJSON.JSONClass();
            xbowJson.Add("uniqueId", new SimpleJSON.JSONData(xbow.gridObject.mapObject.uniqueId));
            xbowJson.Add("ammoLeft", new SimpleJSON.JSONData(xbow.rounds));
            xBowsJson.Add(xbowJson);
        }
        foreach (InfernoTower infernoTower in listInfernoTowers)
        {
            SimpleJSON.JSONClass infernoTowerJson = new SimpleJSON.JSONClass();
            infernoTowerJson.Add("uniqueId", new SimpleJSON.JSONData(infernoTower.gridObject.mapObject.uniqueId));
            infernoTowerJson.Add("ammoLeft", new SimpleJSON.JSONData(infernoTower.rounds));
            infernoJson.Add(infernoTowerJson);
        }

        dataRequest.AddString("xbows", xBowsJson.ToString());
        dataRequest.AddString("infernoTowers", infernoJson.ToString());

        SimpleJSON.JSONArray spawnedHeroesArray = new SimpleJSON.JSONArray();
        foreach (OBREZA.HeroValuePair item in this.spawnedHeroes)
        {
            SimpleJSON.JSONClass heroJson = new SimpleJSON.JSONClass();
            heroJson.Add("uniqueId", new SimpleJSON.JSONData(item.hero.uniqueId));
            heroJson.Add("characterId", new SimpleJSON.JSONData(item.hero.characterId));
            heroJson.Add("level", new SimpleJSON.JSONData(item.hero.level));
            heroJson.Add("health", new SimpleJSON.JSONData(item.hero.health));
            // This is the fraction of health lost, not the fraction left: with maxHealth 200 and
            // health 50 it is 0.75, so a 600 second revive time becomes 450 seconds.
            float healthPercent = (item.hero.maxHealth - item.hero.health) / item.hero.maxHealth;
            float timeTillRevive = healthPercent * item.hero.definition.GetReviveTime(item.hero.level);
            heroJson.Add("timeTillRevive", new SimpleJSON.JSONData(timeTillRevive));

            spawnedHeroesArray.Add(heroJson);

            // The matching hero in the player's own list gets the new revive timer and the
            // experience award. A Secretary leader gets 1.5 times the award, so 250 becomes 375.
            // The total is then capped at expForLevelUp, so experience never goes past the
            // level-up threshold here.
            for (int i = 0; i < Game.instance.heroes.Count; ++i)
            {
                if (Game.instance.heroes[i].uniqueId == item.hero.uniqueId)
                {
                    Game.instance.heroes[i].timeTillRevive = timeTillRevive;
                    if (Game.instance.heroes[i].leaderType == LeaderType.Secretary)
                    {
                        Game.instance.heroes[i].experience += (int)(earnedExp * 1.5f);
                    }
                    else
                    {
                        Game.instance.heroes[i].experience += (int)earnedExp;
                    }
					if(Game.instance.heroes[i].experience > Game.instance.heroes[i].expForLevelUp)
                    {
						Game.instance.heroes[i].experience = Game.instance.heroes[i].expForLevelUp;
                    }
                }
            }
        }

        dataRequest.AddString("spawnedHeroes", spawnedHeroesArray.ToString());

        // Reports the damage to the defender's heroes, keyed by uniqueId, so the server can update
        // them. It includes only heroes placed on an altar (altarId not 0) that were not donated.
        SimpleJSON.JSONClass opponentHeroesData = new SimpleJSON.JSONClass();
        foreach (var item in heroes)
        {
            if (item.altarId != 0 && !item.isFromDonate)
            {
                SimpleJSON.JSONClass heroClass = new SimpleJSON.JSONClass();
                heroClass.Add("health", new SimpleJSON.JSONData(item.health));
                heroClass.Add("timeTillRevive", new SimpleJSON.JSONData((item.maxHealth - item.health) / item.maxHealth * item.definition.GetReviveTime(item.level)));
                opponentHeroesData.Add(item.uniqueId.ToString(), heroClass);
            }
        }

        dataRequest.AddString("opponentHeroes", opponentHeroesData.ToString());
        Debug.Log(opponentHeroesData.ToString());

        // The ids of traps triggered during the battle are sent as a number list so the server can
        // update the defender's traps.
        dataRequest.AddNumberList("triggedTraps", triggedTraps);

        GameClient.QueueEventRequest("PVP_END", "endData", dataRequest);

        finished = true;

        Apex.Services.GameServices.messageBus.Post(new GameMessage { type = GameMessage.Type.DidFinishBattle });

        // The result tutorial is started without being awaited, and only while its flag has not
        // yet been set.
        if (Game.instance.GetFlag("onlineResultTutorial") == null)
        {
            StartCoroutine(OnlineBattleResultTutorial());
        }
    }

#region MAP
    public IEnumerator LoadMap()
    {
        yield return StartCoroutine(LoadMap(downloadedMap));
    }

    /// <summary>
    /// Builds the Map from JSON, clears the grid and the loot totals, then sets the available loot
    /// to the enemy resources from the match reply. This order matters: ClearMapObjects zeroes the
    /// available amounts, so they must be assigned after it.
    /// </summary>
    public IEnumerator LoadMap(string mapString)
    {
        var node = SimpleJSON.JSON.Parse(mapString);
        _map = new Map(node);

        ClearMapObjects();

        availableGold = enemyGold;
        availableElixir = enemyElixir;
        availableDarkElixir = enemyDarkElixir;

        yield return StartCoroutine(CreateMapObjects());
    }

    /// <summary>
    /// Every resource producer is filled with half of the "resources" value stored for it, and that
    /// half is added to the matching collector total sent in StartBattle. A stored 1000 gold
    /// becomes 500 in the producer and adds 500 to additionGold. A NaN result is replaced by 0.
    /// </summary>
    protected override GridObject SpawnMapObject(MapObject mapObject)
    {
        GridObject gridObject = base.SpawnMapObject(mapObject);
        ResourceProducer resourceProducer = gridObject.GetComponent<ResourceProducer>();
        if (resourceProducer != null)
        {
            resourceProducer.resource = mapObject.json["resources"].AsFloat * 0.5f;
            if (resourceProducer.resource.ToString() == "NaN")
            {
                resourceProducer.resource = 0;
            }
            switch (resourceProducer.resourceType)
            {
                case ResourceType.Gold:
                    additionGold += resourceProducer.resource;
                    break;
                case ResourceType.Elixir:
                    additionElixir += resourceProducer.resource;
                    break;
                case ResourceType.DarkElixir:
                    additionDarkElixir += resourceProducer.resource;
                    break;
            }
        }
        return gridObject;
    }

    /// <summary>
    /// All map objects are spawned in one frame; the method is a coroutine only so that LoadMap can
    /// yield on it.
    /// </summary>
    private IEnumerator CreateMapObjects()
    {
        foreach (MapObject mapObject in map)
        {
            SpawnMapObject(mapObject);
        }
        yield break;
    }

    /// <summary>
    /// Zeroes both the loot already taken and the loot available, as well as clearing the grid, so
    /// a newly loaded map starts from nothing.
    /// </summary>
    private void ClearMapObjects()
    {
        grid.Clear();
        totalGold = 0;
        totalElixir = 0;
        totalDarkElixir = 0;
        this.availableGold = 0;
        this.availableElixir = 0;
        this.availableDarkElixir = 0;
    }

    /// <summary>
    /// Places a new building at the grid point under the screen centre and uses its first level's
    /// construction time.
    /// </summary>
    private void AddNewMapObject(UnitDefinition buildingDef)
    {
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
    /// Casts a ray from the middle of the screen onto the ground and rounds x and z to whole grid
    /// cells; for example, 12.4 and 7.6 become 12 and 8.
    /// </summary>
    private Vector3 GetCenteredGridPoint()
    {
        Ray ray = Camera.main.ScreenPointToRay(new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f));
        Vector3 gridPoint = RayToGridPoint(ray);
        gridPoint.x = Mathf.Round(gridPoint.x);
        gridPoint.z = Mathf.Round(gridPoint.z);
        return gridPoint;
    }

    /// <summary>
    /// Solves for where the ray meets the y = 0 plane: with origin y 10 and direction y -0.5, t is
    /// 20. A horizontal ray has direction y 0, so no finite crossing exists. The hit point is then
    /// passed through the grid's TransformPoint.
    /// </summary>
    private Vector3 RayToGridPoint(Ray ray)
    {
        float t = -ray.origin.y / ray.direction.y;
        Vector3 localGridPoint = ray.GetPoint(t);
        return grid.transform.TransformPoint(localGridPoint);
    }

    /// <summary>
    /// Each destroyed building adds a damage percentage update to the clumped events. Producers and
    /// storages also add the current loot totals, which the base class call has already updated.
    /// </summary>
    override protected void OnBuildingDestroyed(Health health)
    {
        base.OnBuildingDestroyed(health);

        SimpleJSON.JSONClass jsonClass1 = new SimpleJSON.JSONClass();
        jsonClass1.Add("eventType", "damagePercentUpdate");
        jsonClass1.Add("damagePercent", new SimpleJSON.JSONData(this.damageRate));
        clumpedEvents.Add(jsonClass1);

        ResourceProducer producer = health.GetComponent<ResourceProducer>();
        ResourceStorage storage = health.GetComponent<ResourceStorage>();
        if (producer != null || storage != null)
        {
            SimpleJSON.JSONClass jsonClass2 = new SimpleJSON.JSONClass();
            jsonClass2.Add("eventType", "resourceAwardUpdate");
            jsonClass2.Add("gold", new SimpleJSON.JSONData(this.totalGold));
            jsonClass2.Add("elixir", new SimpleJSON.JSONData(this.totalElixir));
            jsonClass2.Add("darkElixir", new SimpleJSON.JSONData(this.totalDarkElixir));
            clumpedEvents.Add(jsonClass2);
        }
    }

    override protected void OnStorageResourceAward(ResourceStorage storage, float amount)
    {
        base.OnStorageResourceAward(storage, amount);
    }

    /// <summary>
    /// Records each troop drop with its time since the battle started and its ground position; the
    /// event's y carries the world z, because the ground is the x-z plane.
    /// </summary>
    override protected void OnTroopSpawn(UnitDefinition unitDefinition, Character character, Vector3 pt)
    {
        base.OnTroopSpawn(unitDefinition, character, pt);
        string unitId = unitDefinition.idString;

        SimpleJSON.JSONClass jsonClass = new SimpleJSON.JSONClass();
        jsonClass.Add("eventType", "spawnedTroop");
        jsonClass.Add("troopType", new SimpleJSON.JSONData(unitId));
        jsonClass.Add("time", new SimpleJSON.JSONData(this.battleDuration));
        jsonClass.Add("x", new SimpleJSON.JSONData(pt.x));
        jsonClass.Add("y", new SimpleJSON.JSONData(pt.z));
        clumpedEvents.Add(jsonClass);
    }

    /// <summary>
    /// Records hero drops the same way as troops, and also includes the hero's uniqueId, character
    /// and level so the server can identify it.
    /// </summary>
    override protected void OnHeroSpawn(Hero hero, Vector3 pt)
    {
        base.OnHeroSpawn(hero, pt);

        SimpleJSON.JSONClass jsonClass = new SimpleJSON.JSONClass();
        jsonClass.Add("eventType", "spawnedHero");
        jsonClass.Add("hero", new SimpleJSON.JSONData(hero.hero.uniqueId));
        jsonClass.Add("characterId", new SimpleJSON.JSONData(hero.hero.characterId));
        jsonClass.Add("level", new SimpleJSON.JSONData(hero.hero.level));
        jsonClass.Add("time", new SimpleJSON.JSONData(this.battleDuration));
        jsonClass.Add("x", new SimpleJSON.JSONData(pt.x));
        jsonClass.Add("y", new SimpleJSON.JSONData(pt.z));
        clumpedEvents.Add(jsonClass);
    }
#endregion
}
