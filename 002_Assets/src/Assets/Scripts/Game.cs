/*
 * Holds the player's game state in a lazily created singleton: profile values and counters in
 * PlayerPrefs, the village map, heroes, mail arrays, event progress and notification flags.
 * SyncData applies server data from GameSparks. It loads the map first, then counters, shields,
 * experience, troops, heroes, flags and event JSON, and finally sends achievement and active-event
 * requests. Boolean notification properties post a GameMessage when they go from false to true.
 * The Fill methods spread resource totals across the registered storage and producer lists. The
 * campaign, rescue and ranking accessors read and update the JSON nodes that SyncData creates.
 */
using System.Collections;
using System.Collections.Generic;
using Apex.Services;
using SimpleJSON;
using System;
using GameSparks.Core;
using System.IO;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using UnityEngine;

public partial class Game : IVillageInfoSource, ITroopSource, IAltarHeroSource, IHeroSource
{
	/// <summary>
	/// Seconds of remaining time that one gem buys in FinishNowCost.
	/// </summary>
	const int _averageSecondsForOneGem = 246;
	private static Game _instance;
	/// <summary>
	/// In editor mode, SetFlag does nothing and GetFlag answers "true" for any flag. AddHero and
	/// RemoveHero change the hero list only in this mode.
	/// </summary>
	public static bool editorMode = false;
	public static bool lowRes = true;
	public static bool isPlayerMap = false;
	public bool maintenance = false;
    public Dictionary<string, AssetBundle> assetBundles = new Dictionary<string, AssetBundle>();

	public static Game instance
	{
		get
		{
            // Created on first access. The test uses the implicit bool operator below, which is
            // true for any non-null Game.
            if (!_instance)
                _instance = new Game();
			return _instance;
		}	
	}

	/// <summary>
	/// Replaces the singleton with a new Game. Code still holding the previous instance keeps its
	/// old fields. PlayerPrefs-backed values carry over because they are not stored on the object.
	/// </summary>
	public static void Reset()
	{
        _instance = new Game();
    }

    public static implicit operator bool(Game game)
    {
        return !(game == null);
    }

    public void SetFlag(string flag)
    {
        SetFlag(flag, "true");
    }

    /// <summary>
    /// Stores the flag locally before sending the FlagSet event; in editor mode neither happens.
    /// </summary>
    public void SetFlag(string flag, string value)
    {
        if (editorMode)
            return;
        gameFlags[flag] = value;
        var request = new GSRequestData();
        request.AddString("flag", flag);
        request.AddString("value", value);
        GameClient.SendEventRequest("FlagSet", "EventData", request);
    }

    /// <summary>
    /// Unknown flags return null. Server flags arrive through the flags object in SyncData.
    /// </summary>
    public string GetFlag(string flag)
    {
        if (editorMode)
            return "true";
        if (gameFlags.ContainsKey(flag))
            return gameFlags[flag];
        return null;
    }

    public string playerDisplayName { get { return PlayerPrefs.GetString("displayName", string.Empty); } } //set on game load
    public string playerClanName { get { return PlayerPrefs.GetString("clanName", string.Empty); } } //set on game load
    public string playerClanIconSpriteName { get { return PlayerPrefs.GetString("clanIconName", string.Empty); } } //set on game load

    public int medals
    {
        get { return PlayerPrefs.GetInt("medals", 0); } //set in sync data
        set { PlayerPrefs.SetInt("medals", value); }
    }

    public int exp
    {
        get { return PlayerPrefs.GetInt("exp", 0); } //set in sync data
        set
        {
            PlayerPrefs.SetInt("exp", value);
            // Stores the experience and derives the level from thresholds that grow by 50 per
            // level: level 2 needs 50, level 3 needs 150, level 4 needs 300. Tracing 150: the sums
            // 50, 150 and 300 are built, and the loop stops with checkLevel 3.
            int checkLevel = 0;
            int levelSum = 0;
            while (levelSum <= value)
            {
                checkLevel++;
                levelSum += checkLevel * 50;
            }
            level = checkLevel;
        }
    }

    public int level
    {
        get { return PlayerPrefs.GetInt("level", 1); } //set in sync data
        set { PlayerPrefs.SetInt("level", value); }
    }

    private bool _heroCanLevelUp;
    public bool heroCanLevelUp
    {
        get
        {
            return _heroCanLevelUp;
        }
        set
        {
            // HeroCanLevelUp is posted only on a false-to-true change, so setting true while
            // already true posts nothing. The flag must be set back to false before another
            // message can fire. The five properties below follow the same pattern with their own
            // message types.
            var oldValue = _heroCanLevelUp; //get old state
            _heroCanLevelUp = value;
            if (!oldValue && _heroCanLevelUp) //rising edge detection
            {
                GameServices.messageBus.Post<GameMessage>(new GameMessage() { type = GameMessage.Type.HeroCanLevelUp });
            }
        }
    }

    private bool _canHarvestResource;
    public bool canHarvestResource
    {
        get { return _canHarvestResource; }
        set
        {
            var oldValue = _canHarvestResource;
            _canHarvestResource = value;
            if (!oldValue && _canHarvestResource) //rising edge detection
            {
                GameServices.messageBus.Post<GameMessage>(new GameMessage() { type = GameMessage.Type.CanHarvestResource });
            }
        }
    }

    private bool _didReceiveMail;
    public bool didReceiveMail
    {
        get { return _didReceiveMail; }
        set
        {
            var oldValue = _didReceiveMail;
            _didReceiveMail = value;
            if (!oldValue && _didReceiveMail) //rising edge detection
            {
                GameServices.messageBus.Post<GameMessage>(new GameMessage() { type = GameMessage.Type.DidReceiveMail });
            }
        }
    }

    private bool _didTrainTroop;
    public bool didTrainTroop
    {
        get { return _didTrainTroop; }
        set
        {
            var oldValue = _didTrainTroop;
            _didTrainTroop = value;
            if (!oldValue && _didTrainTroop) //rising edge detection
            {
                GameServices.messageBus.Post<GameMessage>(new GameMessage() { type = GameMessage.Type.DidTrainTroop });
            }
        }
    }

    private bool _didReceiveEngunRequest;
    public bool didReceiveEngunRequest
    {
        get { return _didReceiveEngunRequest; }
        set
        {
            var oldValue = _didReceiveEngunRequest;
            _didReceiveEngunRequest = value;
            if (!oldValue && _didReceiveEngunRequest) //rising edge detection
            {
                GameServices.messageBus.Post<GameMessage>(new GameMessage() { type = GameMessage.Type.DidReceiveEngunRequest });
            }
        }
    }

    private bool _didReceiveRaidRequest;
    public bool didReceiveRaidRequest
    {
        get { return _didReceiveRaidRequest; }
        set
        {
            var oldValue = _didReceiveRaidRequest;
            _didReceiveRaidRequest = value;
            if (!oldValue && _didReceiveRaidRequest) //rising edge detection
            {
                GameServices.messageBus.Post<GameMessage>(new GameMessage() { type = GameMessage.Type.DidReceiveRaidRequest });
            }
        }
    }

    /// <summary>
    /// Read from HeroRegenRate in SyncData, which raises it to at least 1.
    /// </summary>
    public float heroReviveRate = 1f;

	public IBattleController battleController { get; set; }

    public JSONArray attackMails = new JSONArray();
    public JSONArray defenseMails = new JSONArray();
    public JSONArray newDefenseMails = new JSONArray();
    public JSONArray inboxMails = new JSONArray();
    public JSONArray giftMails = new JSONArray();

    private Dictionary<string, string> gameFlags = new Dictionary<string, string>();

    /// <summary>
    /// shieldExpiry is replaced on every SyncData. The three timers hold seconds until each shield
    /// option becomes available. A timer is negative once that time has passed or when no parsable
    /// time was sent.
    /// </summary>
    public string shieldExpiry;
    public double shield1Timer = 0;
    public double shield2Timer = 0;
    public double shield7Timer = 0;
    /// <summary>
    /// revivePotion and the three ticket counts are set by SyncVirtualGoods, each keeping its old
    /// value when its key is absent.
    /// </summary>
    public int revivePotion = 0;
    public int gachaTickets = 0;
    public int gachaSSRTickets = 0;
    public int gachaSRTickets = 0;
    public int exchangedPotions = 0;

    public int attackWonCount;
    public int defendWonCount;
    public int troopSentCount;
    public int troopReceivedCount;
    public int mortalDestroyedCount;
    public int crossbowDestroyedCount;
    public int infernoDestroyedCount;
    public int gachaPremiumCount;
    
    public int noticeEarnArchivement;
    public int noticeNewMail;
    public int noticeNewChat;

    public int collectedHeroesR;
    public int collectedHeroesSR;
    public int collectedHeroesSSR;

    /// <summary>
    /// MinValue until synced, which makes CanDailyGacharu false. SyncData sets MaxValue when the
    /// server sends no gachaDaily key.
    /// </summary>
    public DateTime gachaDailyTime = DateTime.MinValue;

    public int divisionBonusGold;
    public int divisionBonusElixir;
    public int divisionBonusDarkElixir;

    public delegate void TroopDeployedHandler(OBREZA.Troop troop);

    IVillageInfoSource _villageInfoSource = null;
    /// <summary>
    /// Returns this Game unless another source was assigned, and assigning null restores that
    /// fallback. troopSource, heroSource and altarHeroSource follow the same rule.
    /// </summary>
    public IVillageInfoSource villageInfoSource
    {
        get
        {
            
            return _villageInfoSource != null ? _villageInfoSource : this;
        }
        set
        {
            
            _villageInfoSource = value;
        }
    }


    ITroopSource _troopSource = null;
    public ITroopSource troopSource
    {
        get
        {
            return _troopSource != null ? _troopSource : this;
        }
        set
        {
            
            _troopSource = value;
        }
    }

    IHeroSource _heroSource = null;
    public IHeroSource heroSource
    {
        get
        {
            return _heroSource != null ? _heroSource : this;
        }
        set
        {
            
            _heroSource = value;
        }
    }

    IAltarHeroSource _altarHeroSource = null;
    public IAltarHeroSource altarHeroSource
    {
        get
        {
            return _altarHeroSource != null ? _altarHeroSource : this;
        }
        set
        {
            
            _altarHeroSource = value;
        }
    }

    public JSONNode campaignData;
    public JSONNode rescueEventData;
    public JSONNode rescueEventPointData;
    public JSONNode rankingEventPointData;
    public JSONNode rankingEventClearData;
  
  

    /// <summary>
    /// Uses the map saved in PlayerPrefs when one exists, otherwise builds the starting village;
    /// LoadOrCreateMap does the same.
    /// </summary>
    public void Load()
    {
        if (HasSavedMapData())
            LoadMap();
        else
            NewMap();
    }
    public void Save()
    {
        SaveMap();
    }

    /// <summary>
    /// Map read by the capacity getters, builders, AvailableResource and GetBuildingCount; null
    /// until a load path or the replacement method below sets it.
    /// </summary>
    Map _map = null;

    public Map map { get { return _map; } }

    /// <summary>
    /// Points the game at a map built elsewhere, so those getters see its buildings.
    /// </summary>
    public void TemporaryHackToKeepMapDataUpToDate(Map mapCreatedSomewhereElseInsteadOfHere)
    {
        _map = mapCreatedSomewhereElseInsteadOfHere;
    }

    /// <summary>
    /// Starting village on a 40 by 40 map with a town hall, a clan castle and a builders hut.
    /// </summary>
    public void NewMap()
    {
        _map = new Map(1);

        _map.width = 40f;
        _map.height = 40f;

        //give base buildings
        _map.Add(OBREZA.TownHall.initialMapObject);
        _map.Add(OBREZA.ClanCastle.initialMapObject);
        _map.Add(OBREZA.BuildersHut.initialMapObject);
    }

    public bool HasSavedMapData()
    {
        return PlayerPrefs.HasKey("savedMap");
    }
    public void LoadMap()
    {
        string jsonString = PlayerPrefs.GetString("savedMap");
        JSONNode jsonNode = JSON.Parse(jsonString);
        _map = new Map(jsonNode);
    }
    public void LoadOrCreateMap()
    {
        if (HasSavedMapData())
            LoadMap();
        else
            NewMap();
    }
    /// <summary>
    /// Nothing is written without a map. PlayerPrefs.Save flushes the JSON to disk at once rather
    /// than at application quit.
    /// </summary>
    public void SaveMap()
    {
        if (_map)
        {
            string jsonString = _map.ToJSON().ToString();
            PlayerPrefs.SetString("savedMap", jsonString);
            PlayerPrefs.Save();
        }       
    }

    public float availableGold { get { return AvailableResource("gold"); } }
    public float availableElixir { get { return AvailableResource("elixir"); } }
    public float availableDarkElixir { get { return AvailableResource("darkElixir"); } }

    /// <summary>
    /// Adds each map object's value under the given key, such as "gold", so the total is what the
    /// buildings hold, not the player's balance; it is 0 with no map.
    /// </summary>
    public float AvailableResource(string resourceIdString)
    {
        float result = 0f;
        if (map)
            foreach (MapObject mapObject in map)
            {
                result += mapObject[resourceIdString];
            }
        return result;
    }

    public string displayName
    {
        get { return PlayerPrefs.GetString("displayName", string.Empty); }
        set { PlayerPrefs.SetString("displayName", value); }
    }

    public string playerId { get { return PlayerPrefs.GetString("playerId"); } }
    public string country { get { return PlayerPrefs.GetString("country"); } }
    public string city { get { return PlayerPrefs.GetString("city"); } }
    public string playerLeagueName { get { return PlayerPrefs.GetString("playerLeagueName", string.Empty); } } //set on game load

    public List<HeroInstance> heroes { get { return _heroes; } }
    List<HeroInstance> _heroes = new List<HeroInstance>();

    // achievement
    List<string> _achievements = new List<string>();
    public List<string> achievements { get { return _achievements; } }

    public int trophies
    {
        get { return PlayerPrefs.GetInt("trophies", 0); }// set in Account detail response
        set { PlayerPrefs.SetInt("trophies", value); }
    }

    /// <summary>
    /// Counts every map object whose idString matches, for any building type despite the variable's
    /// name.
    /// </summary>
    public int GetBuildingCount(string idString)
    {
        int townhallCount = 0;
        foreach (MapObject mo in map.mapObjects)
        {
            if (mo.idString == idString)
                townhallCount++;
        }
        return townhallCount;
    }

    public void AccountDetailsUpdate(AccountDetailsResponse accountDetails)
    {
        // On errors the level loader restarts and nothing is stored. Otherwise the four currencies
        // go straight to PlayerPrefs, bypassing the clamping setters, so a balance above current
        // capacity stays stored until the next set.
        if(accountDetails.HasErrors)
        {
            if(accountDetails.Errors != null)
                Debug.Log("AccountDetailErrors: " + accountDetails.Errors.JSON);
            else
                Debug.LogError("AccountDetail Has Errors but no error object! " + accountDetails.JSONString);
            
            LevelLoader.instance.Restart();
            return;
        } 
        PlayerPrefs.SetString("displayName", accountDetails.DisplayName);
        PlayerPrefs.SetString("playerId", accountDetails.UserId);
        // City and country keep their previous values when the response has no location.
        if (accountDetails.Location != null)
        {
            PlayerPrefs.SetString("city", accountDetails.Location.City);
            PlayerPrefs.SetString("country", accountDetails.Location.Country);
        }
        PlayerPrefs.SetFloat("gold", (float)accountDetails.Currency1.Value);
        PlayerPrefs.SetFloat("elixir", (float)accountDetails.Currency2.Value);
        PlayerPrefs.SetFloat("darkElixir", (float)accountDetails.Currency3.Value);
        PlayerPrefs.SetFloat("gems", (float)accountDetails.Currency4.Value);

        if(accountDetails.Achievements != null)
            _achievements = accountDetails.Achievements;
    }

    public void SyncMap(GSData data)
    {
        // Null data changes nothing. A response without a map logs an error and falls back to
        // Load, which uses the local save or a new village. When a map is present, it always
        // replaces the local save.
        if(data == null)
        {
            return;
        }
        if(data.GetObject("map") == null)
        {
            Debug.LogError("No Map Data!");
            Load();
            return;
        }

        PlayerPrefs.SetString("savedMap", data.GetObject("map").JSON);
        LoadMap();
    }

    /// <summary>
    /// Counts are parsed with TryParse, so a non-integer entry is skipped, and ids unknown to
    /// UnitDatabase reach SetTroops as null and are logged there. The dictionary is not cleared, so
    /// ids absent from the response keep their earlier counts.
    /// </summary>
    public void SyncTroops(GSData data)
    {
        GSData troopGS = data.GetObject("troops");
        if(troopGS != null)
        {
            JSONClass troopsJsonNode = JSON.Parse(troopGS.JSON) as JSONClass;
            foreach(string key in troopsJsonNode.dict.Keys)
            {
                int troopCount = 0;
                if (int.TryParse(troopsJsonNode.dict[key] as string, out troopCount))
                    SetTroops(UnitDatabase.instance.GetUnitById(key), troopCount);
            }
        }

        GSData troopLevelGS = data.GetObject("troopLevels");
        if(troopLevelGS != null)
        {
			JSONClass troopLevelsJsonNode = JSON.Parse(troopLevelGS.JSON) as JSONClass;
			foreach(string key in troopLevelsJsonNode.dict.Keys)
			{
				// int.Parse throws on a level that is not an integer string, unlike the troop
				// counts above.
				SetUnitLevel(UnitDatabase.instance.GetUnitById(key), int.Parse(troopLevelsJsonNode.dict[key] as string));
			}
        }
    }

    /// <summary>
    /// Highest level among all heroes, or 0 when there are none.
    /// </summary>
    public int maxLevelInHeroes
    {
        get
        {
            int lvlMax = 0;
            foreach (HeroInstance hero in heroes)
            {
                if (lvlMax < hero.level)
                    lvlMax = hero.level;
            }
            return lvlMax;
        }
    }

    public int CountHeroByRank(string rankId)
    {
        int rankCount = 0;
        foreach (HeroInstance hero in heroes)
        {
            if (hero.definition.rankId == rankId)
                rankCount++;
        }
        return rankCount;
    }

    /// <summary>
    /// Rebuilds the hero list from scratch, with donated heroes first and then the player's own.
    /// Numeric fields arrive as doubles and are truncated to int. leaderType is parsed by enum
    /// name, and Enum.Parse throws on a name that LeaderType does not define.
    /// </summary>
    private void SyncHeroes(GSData data)
    {
        var heroGsDatas = data.GetObjectList("heroes");
        var donatedHeroesGsDatas = data.GetObjectList("donatedHeroes");

        heroes.Clear();

        if (donatedHeroesGsDatas != null)
        {

            for (int i = 0; i < donatedHeroesGsDatas.Count; i++)
            {

                var heroData = donatedHeroesGsDatas[i] as Dictionary<string, object>;
                HeroInstance hero = new HeroInstance();
                var uniqueId = (double)(heroData["uniqueId"] as double?);
                var altarId = (double)(heroData["altarId"] as double?);
                var experience = (double)(heroData["experience"] as double?);
                var level = (double)(heroData["level"] as double?);
                var synthCount = (double)(heroData["synthCount"] as double?);
                var characterId = heroData["characterId"] as string;
                var health = (double)(heroData["health"] as double?);
                var leaderType = heroData["leaderType"] as string;
                var donatedPlayerId = heroData["donatedPlayerId"] as string;
                hero.uniqueId = (int)uniqueId;
                hero.altarId = (int)altarId;
                hero.experience = (int)experience;
                hero.level = (int)level;
                hero.synthCount = (int)synthCount;
                hero.health = (float)health;
                hero.characterId = characterId;
                hero.leaderType = (LeaderType)Enum.Parse(typeof(LeaderType), leaderType);
                // Donated heroes carry the donor's id and no revive timer, so their timeTillRevive
                // keeps the HeroInstance default.
                hero.isFromDonate = true;
                hero.donatedPlayerId = donatedPlayerId;
                heroes.Add(hero);
            }
        }

        if (heroGsDatas != null)
        {
            for (int i = 0; i < heroGsDatas.Count; i++)
            {
                var heroData = heroGsDatas[i] as Dictionary<string, object>;
                HeroInstance hero = new HeroInstance();
                var uniqueId = (double)(heroData["uniqueId"] as double?);
                var altarId = (double)(heroData["altarId"] as double?);
                var experience = (double)(heroData["experience"] as double?);
                var level = (double)(heroData["level"] as double?);
                var synthCount = (double)(heroData["synthCount"] as double?);
                var characterId = heroData["characterId"] as string;
                var health = (double)(heroData["health"] as double?);
                var leaderType = heroData["leaderType"] as string;
                // A missing timeTillRevive means 0, which readyHeroes counts as ready.
                var timeTillRevive = 0d;
                if (heroData.ContainsKey("timeTillRevive"))
                {
                    timeTillRevive = (double)(heroData["timeTillRevive"] as double?);
                }
                hero.uniqueId = (int)uniqueId;
                hero.altarId = (int)altarId;
                hero.experience = (int)experience;
                CharacterDefinition def = CharacterDatabase.instance.GetCharacter(characterId);
                // Caps experience at the amount needed for the next level: at level 3 with 500
                // experience and 400 required for level 4, 400 is stored.
                if (hero.experience > def.ExpRequiredForLevel((int)level + 1))
                {
                    hero.experience = def.ExpRequiredForLevel((int)level + 1);
                }
                hero.level = (int)level;
                hero.synthCount = (int)synthCount;
                hero.health = (float)health;
                hero.characterId = characterId;
                hero.leaderType = (LeaderType)Enum.Parse(typeof(LeaderType), leaderType);
                hero.timeTillRevive = timeTillRevive;
                heroes.Add(hero);
            }
        }
    }

    public bool CanDailyGacharu
    {
        get
        {
            // True only when gachaDailyTime lies more than a day in the future, as with the
            // MaxValue SyncData sets when the key is missing. A past time or MinValue gives a
            // negative span and false.
            var diff = gachaDailyTime - DateTime.Now;
            return diff.TotalDays > 1;
        }
    }

    public void SyncVirtualGoods(GSData data)
    {
        // Writes to the singleton rather than to this object. Each virtual good keeps its old
        // count when its key is missing, and null data changes nothing.
        if(data != null)
        {
            if (data.ContainsKey("hero_restore_potion"))
            {
                instance.revivePotion = data.GetInt("hero_restore_potion").Value;
            }

            if (data.ContainsKey("Gacha_Premium_Ticket"))
            {
                instance.gachaTickets = data.GetInt("Gacha_Premium_Ticket").Value;
            }

            if (data.ContainsKey("Gacha_SSR_Ticket"))
            {
                instance.gachaSSRTickets = data.GetInt("Gacha_SSR_Ticket").Value;
            }

            if (data.ContainsKey("Gacha_SR_Ticket"))
            {
                instance.gachaSRTickets = data.GetInt("Gacha_SR_Ticket").Value;
            }
        }
    }

    /// <summary>
    /// Spreads the player's current balances across the storage lists.
    /// </summary>
    public void FillAllStorages()
    {
        FillStorage(ResourceType.Gold);
        FillStorage(ResourceType.Elixir);
        FillStorage(ResourceType.DarkElixir);
    }

    /// <summary>
    /// During a battle, the amounts come from the battle controller rather than the player's
    /// balance.
    /// </summary>
    public void FillBattleStorage(ResourceType resourceType)
    {
        float resourceStored = 0;

        switch (resourceType)
        {
            case ResourceType.Gold:
                resourceStored = instance.battleController.availableGold;
                UpdateListStorage(goldStorages, resourceStored);
                break;

            case ResourceType.Elixir:
                resourceStored = instance.battleController.availableElixir;
                UpdateListStorage(elixirStorages, resourceStored);
                break;

            case ResourceType.DarkElixir:
                resourceStored = instance.battleController.availableDarkElixir;
                UpdateListStorage(darkElixirStorages, resourceStored);
                break;
        }
    }

    /// <summary>
    /// A replay splits the available amount: the addition part goes to producers through
    /// FillReplayProducers and the remainder to storages. With 5000 gold available and 1200
    /// addition, storages receive 3800 and mines 1200.
    /// </summary>
    public void FillReplayStorage(ResourceType resourceType)
    {
        float resourceStored = 0;

        switch (resourceType)
        {
            case ResourceType.Gold:
                resourceStored = BattleReplayController.instance.availableGold - BattleReplayController.instance.additionGold;
                UpdateListStorage(goldStorages, resourceStored);
                break;

            case ResourceType.Elixir:
                resourceStored = BattleReplayController.instance.availableElixir - BattleReplayController.instance.additionElixir;
                UpdateListStorage(elixirStorages, resourceStored);
                break;

            case ResourceType.DarkElixir:
                resourceStored = BattleReplayController.instance.availableDarkElixir - BattleReplayController.instance.additionDarkElixir;
                UpdateListStorage(darkElixirStorages, resourceStored);
                break;
        }
    }

    public void FillReplayProducers(ResourceType resourceType)
    {
        float resourceStored = 0;

        switch (resourceType)
        {
            case ResourceType.Gold:
                resourceStored = BattleReplayController.instance.additionGold;
                UpdateListProducer(goldMines, resourceStored);
                break;

            case ResourceType.Elixir:
                resourceStored = BattleReplayController.instance.additionElixir;
                UpdateListProducer(elixirCollectors, resourceStored);
                break;

            case ResourceType.DarkElixir:
                resourceStored = BattleReplayController.instance.additionDarkElixir;
                UpdateListProducer(darkElixirDrills, resourceStored);
                break;
        }
    }

    public void FillStorage(ResourceType resourceType)
    {
        float resourceStored = 0;

        switch (resourceType)
        {
            case ResourceType.Gold:
                resourceStored = instance.gold;
                UpdateListStorage(goldStorages, resourceStored);
                break;

            case ResourceType.Elixir:
                resourceStored = instance.elixir;
                UpdateListStorage(elixirStorages, resourceStored);
                break;

            case ResourceType.DarkElixir:
                resourceStored = instance.darkElixir;
                UpdateListStorage(darkElixirStorages, resourceStored);
                break;
        }
    }

    /// <summary>
    /// Filled elsewhere; list order decides which buildings receive resources first.
    /// </summary>
    public List<ResourceStorage> goldStorages = new List<ResourceStorage>();
    public List<ResourceStorage> elixirStorages = new List<ResourceStorage>();
    public List<ResourceStorage> darkElixirStorages = new List<ResourceStorage>();

    public List<ResourceProducer> goldMines = new List<ResourceProducer>();
    public List<ResourceProducer> elixirCollectors = new List<ResourceProducer>();
    public List<ResourceProducer> darkElixirDrills = new List<ResourceProducer>();

    /// <summary>
    /// Same greedy fill as UpdateListStorage, using resourceCapacity and resource.
    /// </summary>
    public void UpdateListProducer(List<ResourceProducer> listProducers, float resourceStored)
    {
        foreach (ResourceProducer item in listProducers)
        {
            var storedData = 0f;

            if (item.resourceCapacity < resourceStored)
            {
                storedData = item.resourceCapacity;
            }
            else
            {
                storedData = resourceStored;
            }
            item.resource = storedData;
            resourceStored -= storedData;
        }
    }

    /// <summary>
    /// Fills storages in list order, each taking the smaller of its maximum and what remains. For
    /// 1800 over maxima 1000, 1000 and 500, the result is 1000, 800 and 0. Any amount beyond the
    /// combined maxima is not stored anywhere.
    /// </summary>
    public void UpdateListStorage(List<ResourceStorage> listStorages, float resourceStored)
    {
        foreach (ResourceStorage item in listStorages)
        {
            var storedData = 0f;

            if (item.maxResourceAmount < resourceStored)
            {
                storedData = item.maxResourceAmount;
            }
            else
            {
                storedData = resourceStored;
            }

            item.resourceAmount = storedData;
            resourceStored -= storedData;
        }
    }

    public void SyncData(GSData data)
    {
        // The map is loaded first. Counters change only when their key is present, so absent keys
        // keep earlier values.
        SyncMap(data);
        if (data.ContainsKey("gachaPremiumCount"))
        {
            gachaPremiumCount = (int)data.GetNumber("gachaPremiumCount");
        }

        if (data.ContainsKey ("mortalDestroyedCount")) {
            mortalDestroyedCount = (int)data.GetNumber ("mortalDestroyedCount");
        }

        if (data.ContainsKey ("crossbowDestroyedCount")) {
            crossbowDestroyedCount = (int)data.GetNumber ("crossbowDestroyedCount");
        }

        if (data.ContainsKey ("infernoDestroyedCount")) {
            infernoDestroyedCount = (int)data.GetNumber ("infernoDestroyedCount");
        }

        if (data.ContainsKey("attackWonCount")) {
            attackWonCount = (int)data.GetNumber("attackWonCount");
        }

        if (data.ContainsKey("defendWonCount")) {
            defendWonCount = (int)data.GetNumber("defendWonCount");
        }

        if (data.ContainsKey("troopSentCount")) {
            troopSentCount = (int)data.GetNumber("troopSentCount");
        }

        if (data.ContainsKey("troopReceivedCount")) {
            troopReceivedCount = (int)data.GetNumber("troopReceivedCount");
        }

        if (data.ContainsKey ("collectedHeroes_R")) {
            collectedHeroesR = data.GetInt ("collectedHeroes_R").Value;
        }

        if (data.ContainsKey ("collectedHeroes_SR")) {
            collectedHeroesSR = data.GetInt ("collectedHeroes_SR").Value;
        }

        if (data.ContainsKey ("collectedHeroes_SSR")) {
            collectedHeroesSSR = data.GetInt ("collectedHeroes_SSR").Value;
        }

        // Read on every sync without a presence check, unlike the counters above.
        shieldExpiry = data.GetString("shieldExpiry");

        if (data.ContainsKey ("HeroRegenRate")) {
            heroReviveRate = data.GetFloat ("HeroRegenRate").Value;
            Debug.Log ("Hero Revive Rate: " + heroReviveRate);
            if (heroReviveRate < 1f)
                heroReviveRate = 1f;
        }

        if (data.ContainsKey ("gachaDaily")) {
            var gachaDailyStr = data.GetString ("gachaDaily");
            if (!string.IsNullOrEmpty (gachaDailyStr)) {
                // Text that DateTime.TryParse rejects leaves gachaDailyTime at DateTime.MinValue,
                // while an empty value keeps the previous time.
                DateTime.TryParse (gachaDailyStr, out gachaDailyTime);
            }
        } else {
            gachaDailyTime = DateTime.MaxValue;
        }
            

        var shield1AvailableData = string.Empty;
        var shield2AvailableData = string.Empty;
        var shield7AvailableData = string.Empty;
        if (data.ContainsKey("shield1AvailableIn"))
        {
            shield1AvailableData = data.GetString("shield1AvailableIn");
        }else
        {
            shield1AvailableData = string.Empty;
        }
        if (data.ContainsKey ("shield2AvailableIn")) {
            shield2AvailableData = data.GetString ("shield2AvailableIn");
        } else {
            shield2AvailableData = string.Empty;
        }
        if (data.ContainsKey ("shield7AvailableIn")) {
            shield7AvailableData = data.GetString ("shield7AvailableIn");
        } else {
            shield7AvailableData = string.Empty;
        }
        DateTime shield1AvailableTime;
        DateTime shield2AvailableTime;
        DateTime shield7AvailableTime;
        // A missing or unparsable time leaves DateTime.MinValue, so its timer becomes a very large
        // negative number of seconds.
        DateTime.TryParse(shield1AvailableData, out shield1AvailableTime);
        DateTime.TryParse(shield2AvailableData, out shield2AvailableTime);
        DateTime.TryParse(shield7AvailableData, out shield7AvailableTime);   
        shield1Timer = (shield1AvailableTime - DateTime.Now).TotalSeconds;
        shield2Timer = (shield2AvailableTime - DateTime.Now).TotalSeconds;
        shield7Timer = (shield7AvailableTime - DateTime.Now).TotalSeconds;

        if (data.ContainsKey("medals"))
            medals = (int)data.GetNumber("medals");
        else
            medals = 0;

        // exp is set before level because the exp setter derives a level. The server's level, or 1
        // when absent, then overwrites that derived value.
        if (data.ContainsKey("exp"))
            exp = (int)data.GetNumber("exp");
        else
            exp = 0;

        if (data.ContainsKey("level"))
            level = (int)data.GetNumber("level");
        else
            level = 1;

        SyncTroops(data);
        SyncHeroes(data);

        GSData leagueGSData = null;
        GSData campaignGS = null;
        GSData rescueEventGS = null;
        GSData rescueEventPointGS = null;
        GSData rankingEventPointGS = null;
        GSData rankingEventClearGS = null;

        if (data.ContainsKey("league"))
            leagueGSData = data.GetObject("league");

        // Server flags are merged into gameFlags, and local flags absent from the response are
        // kept.
        if (data.ContainsKey("flags"))
        {
            var flags = data.GetObject("flags");
            if (flags != null)
            {
                var keys = flags.BaseData.Keys;
                foreach (var key in keys)
                {
                    gameFlags[key] = flags.GetString(key);
                }
            }
        }

        // A present but null league info clears the league name; an absent key leaves it
        // unchanged.
        if (data.ContainsKey("playerLeagueInfo"))
        {
            var playerLeagueInfo = data.GetObject("playerLeagueInfo");
            if (playerLeagueInfo != null)
            {
                PlayerPrefs.SetString("playerLeagueName", playerLeagueInfo.GetString("name"));
            }
            else
            {
                PlayerPrefs.SetString("playerLeagueName", string.Empty);
            }
        }

        if (data.ContainsKey("divisionBonus"))
        {
            var divisionBonus = data.GetObject("divisionBonus");
            if (divisionBonus != null)
            {
                divisionBonusGold = divisionBonus.GetInt("gold").Value;
                divisionBonusElixir = divisionBonus.GetInt("elixir").Value;
                divisionBonusDarkElixir = divisionBonus.GetInt("darkElixir").Value;
            }
        }

        if (data.ContainsKey("medalExchangeData"))
        {
            var medalData = data.GetObject("medalExchangeData");
            if (medalData.ContainsKey ("hero_restore_potion")) {
                exchangedPotions = medalData.GetInt ("hero_restore_potion").Value;
            } else {
                exchangedPotions = 0;
            }
        }

        // Each event store becomes an empty JSONClass when its key is absent, replacing earlier
        // progress. This leaves the getters and setters below with a non-null node.
        if(data.ContainsKey("campaign"))
        {
			campaignGS = data.GetObject("campaign");
			campaignData = JSON.Parse(campaignGS.JSON);
        }else
        {
			campaignData = new JSONClass();
        }

        if (data.ContainsKey("rescueEvent"))
        {
            rescueEventGS = data.GetObject("rescueEvent");
            rescueEventData = JSON.Parse(rescueEventGS.JSON);
        }
        else
        {
            rescueEventData = new JSONClass();
        }

        if (data.ContainsKey("rescueEventPoint"))
        {
            rescueEventPointGS = data.GetObject("rescueEventPoint");
            rescueEventPointData = JSON.Parse(rescueEventPointGS.JSON);
        }
        else
        {
            rescueEventPointData = new JSONClass();
        }

        if (data.ContainsKey("rankingEventPoint"))
        {
            rankingEventPointGS = data.GetObject("rankingEventPoint");
            rankingEventPointData = JSON.Parse(rankingEventPointGS.JSON);
        }
        else
        {
            rankingEventPointData = new JSONClass();
        }

        if (data.ContainsKey("rankingEventClear"))
        {
            rankingEventClearGS = data.GetObject("rankingEventClear");
            rankingEventClearData = JSON.Parse(rankingEventClearGS.JSON);
        }
        else
        {
            rankingEventClearData = new JSONClass();
        }
    
        if (leagueGSData != null)
        {
            // Trophies are stored and reported with a RANK_UPDATE log event whose response is
            // ignored. A league object without a trophies number only logs warnings and leaves
            // trophies unchanged.
            if (leagueGSData.ContainsKey("trophies") && leagueGSData.GetInt("trophies").HasValue)
            {
                PlayerPrefs.SetInt ("trophies", leagueGSData.GetInt ("trophies").Value);
                new LogEventRequest()
                    .SetEventKey("RANK_UPDATE")
                    .SetEventAttribute("TROPHIES", trophies)
                    .SetEventAttribute("COUNTRY", country)
                    .SetEventAttribute("PLAYER_ID", "skip")
                    .Send((response) =>
                    {
                    });
            } else
            {
                Debug.LogWarning("Trophies has no value? " + leagueGSData.JSON );
                Debug.LogWarning("Trophies has no value? " + leagueGSData.GetString ("trophies"));
                Debug.LogWarning("Trophies has no value? " + leagueGSData.GetInt ("trophies"));
            }
        }
        GameSparks.Core.GSRequestData gsData = new GameSparks.Core.GSRequestData();
        // A reward short code is added only at exactly 300, 1000 or 2000 trophies. At any other
        // count, REWARD_ACHIEVEMENTS is sent without one.
        switch (instance.trophies)
        {
            case 300:
                gsData.AddString("shortCode", "AR_TROPHIES_300");
                break;
            case 1000:
                gsData.AddString("shortCode", "AR_TROPHIES_1000");
                break;
            case 2000:
                gsData.AddString("shortCode", "AR_TROPHIES_2000");
                break;
        }
        GameClient.SendEventRequest("REWARD_ACHIEVEMENTS", "EVENT_DATA", gsData);
        GameClient.SendEventRequest("GET_ACTIVE_EVENTS");
    }

	public int activeEventCount
	{
		get
		{
			if(activeEvents == null || activeEvents.Count == 0)
			{
				return 0;
			}
			return activeEvents.Count;
		}
	}

	/// <summary>
	/// Counts events whose type is anything other than Weekly.
	/// </summary>
	public int activeNonWeeklyEventCount
	{
		get
		{
			if(activeEvents == null || activeEvents.Count == 0)
			{
				return 0;
			}
			var count = 0;
			for(var i=0; i<activeEvents.Count;i++)
			{
				var eventData = activeEvents [i];
				if (!eventData ["type"].Value.Equals ("Weekly"))
					count++;
			}
			return count;

		}
	}

	/// <summary>
	/// Matches on type only and ignores the enabled field that GetActiveEvent checks.
	/// </summary>
	public bool hasActiveRescueEvent
	{
		get
		{
			for(var i=0; i < activeEvents.Count; i++)
			{
                if (activeEvents[i]["type"].Value == "Rescue")
                    return true;
            }
            return false;
		}
	}

	public bool hasActiveRankingEvent
	{
		get
		{
			for (var i = 0; i < activeEvents.Count; i++)
			{
				if (activeEvents[i]["type"].Value == "Ranking")
					return true;
			}
			return false;
		}
	}

    public bool showEvent = true;
	public JSONArray activeEvents = new JSONArray();
    /// <summary>
    /// Follows the configured GameConfig.eventType, not the active events list.
    /// </summary>
    public bool isRescueEvent {
        get {
            if (GameConfig.eventType == "Rescue")
                return true;
            return false;
        }
    }
    public bool isRankingEvent
	{
		get
		{
			if (GameConfig.eventType == "Ranking")
				return true;
			return false;
		}
	}

    /// <summary>
    /// A missing enabled field counts as enabled. The loop does not stop at a match, so of several
    /// enabled events with the same type and name, the last is returned.
    /// </summary>
    public JSONNode GetActiveEvent (string eventType, string eventName)
    {
        JSONNode activeEventData = null;
        for (int i = 0; i < activeEvents.Count; i++)
        {
            if (activeEvents[i]["type"].Value == eventType && activeEvents[i]["name"].Value == eventName)
            {
                bool enabled = true;
                if (activeEvents[i]["enabled"] != null)
                {
                    enabled = activeEvents[i]["enabled"].AsBool;
                }
                if (enabled)
                {
                    activeEventData = activeEvents[i];
                }
            }
        }
        return activeEventData;
    }

	/// <summary>
	/// Unlike the two-argument overload, this returns the first enabled event of the type.
	/// </summary>
	public JSONNode GetActiveEvent(string eventType)
	{
        for (int i = 0; i < activeEvents.Count; i++)
		{
			if (activeEvents[i]["type"].Value == eventType)
			{
				bool enabled = true;
				if (activeEvents[i]["enabled"] != null)
				{
					enabled = activeEvents[i]["enabled"].AsBool;
				}
				if (enabled)
				{
					return activeEvents[i];
                }
			}
		}
        return null;
	}

    /// <summary>
    /// Points stored per event name, or 0 when no ranking point data exists.
    /// </summary>
    public int GetRankingPoints (string eventName)
    {
        if (rankingEventPointData == null)
        {
            return 0;
        }

        return rankingEventPointData[eventName].AsInt;
    }

    /// <summary>
    /// Adds to the stored total rather than replacing it: 120 points plus 30 stores 150.
    /// </summary>
    public void SetRankingPoints(string eventName, int points)
    {
        if (rankingEventPointData == null)
        {
            Debug.LogError("Ranking Event Data is NULL");
            return;
        }

        int temp = GetRankingPoints(eventName);
        temp += points;

        rankingEventPointData[eventName] = new JSONData(temp);
    }

    public int GetRescuePoints(string eventName)
    {
        if (rescueEventPointData == null)
        {
            return 0;
        }

        return rescueEventPointData[eventName].AsInt;
    }

    /// <summary>
    /// Accumulates rescue points the same way SetRankingPoints does.
    /// </summary>
    public void SetRescuePoints(string eventName, int points)
    {
        if (rescueEventPointData == null)
        {
            Debug.LogError("Rescue Event Data is NULL");
            return;
        }

        int temp = GetRescuePoints(eventName);
        temp += points;

        rescueEventPointData[eventName] = new JSONData(temp);
    }

    public int GetRescueMapStars(string mapId)
    {
        var rescueMapData = GetRescueMapData(mapId);
        if (rescueMapData == null)
        {
            return 0;
        }

        int starCount = rescueMapData["stars"].AsInt;
        return starCount;
    }

    public JSONNode GetRescueMapData(string mapId)
    {
        if (rescueEventData == null)
        {
            return null;
        }

        return rescueEventData[mapId];
    }

    /// <summary>
    /// Keeps the best star count reached while overwriting the loot values with the latest run.
    /// With 3 stars stored, a new 2-star run leaves 3 stars plus the new gold, elixir and dark
    /// elixir. SetRankingMapClearData and SetCampaignData follow the same rule.
    /// </summary>
    public void SetRescueMapData(string mapId, int stars, int gold, int elixir, int darkElixir)
    {
        if (rescueEventData == null)
        {
            Debug.LogError("Rescue Event Data is NULL");
            return;
        }

        JSONNode data = GetRescueMapData(mapId);
        if (data == null)
        {
            data = new JSONClass();
        }

        if (data["stars"] != null && data["stars"].AsInt > stars)
            stars = data["stars"].AsInt;

        data["stars"] = new JSONData(stars);
        data["gold"] = new JSONData(gold);
        data["elixir"] = new JSONData(elixir);
        data["darkElixir"] = new JSONData(darkElixir);

        rescueEventData[mapId] = data;
    }

    public int GetRankingMapClearStars(string mapId)
    {
        var rescueMapData = GetRankingMapClearData(mapId);
        if (rescueMapData == null)
        {
            return 0;
        }

        int starCount = rescueMapData["stars"].AsInt;
        return starCount;
    }

    public JSONNode GetRankingMapClearData(string mapId)
    {
        if (rankingEventClearData == null)
        {
            return null;
        }

        return rankingEventClearData[mapId];
    }

    public void SetRankingMapClearData(string mapId, int stars, int gold, int elixir, int darkElixir)
    {
        if (rankingEventClearData == null)
        {
            Debug.LogError("Rescue Event Data is NULL");
            return;
        }

        JSONNode data = GetRankingMapClearData(mapId);
        if (data == null)
        {
            data = new JSONClass();
        }

        if (data["stars"] != null && data["stars"].AsInt > stars)
            stars = data["stars"].AsInt;

        data["stars"] = new JSONData(stars);
        data["gold"] = new JSONData(gold);
        data["elixir"] = new JSONData(elixir);
        data["darkElixir"] = new JSONData(darkElixir);

        rankingEventClearData[mapId] = data;
    }

    /// <summary>
    /// Local cache file for a downloadable map, named after its id under the persistent data path.
    /// </summary>
    public string GetMapPath(string mapId)
    {
        string path = string.Empty;

        path = Application.persistentDataPath + "/" + mapId + ".json";

        return path;
    }

    public bool HasMap(string mapId)
    {
        return File.Exists(GetMapPath(mapId));
    }

    /// <summary>
    /// Coroutine that downloads a map once and returns immediately when the file already exists.
    /// Otherwise it blocks input and asks GameSparks for the URL by short code. It then polls each
    /// frame until either callback clears waitingForUrl.
    /// </summary>
    public IEnumerator  DownloadMap(string mapId)
    {
        if (HasMap(mapId))
            yield break;

        BusyPanel.Block();
        var waitingForUrl = true;
        var url = string.Empty;
        string filePath = GetMapPath(mapId);

        var request = new GetDownloadableRequest();
        request.SetShortCode(mapId);
        request.Send((response) =>
        {
            waitingForUrl = false;
            url = response.BaseData.GetString("url");
        }, (errorResponse) =>
        {
            // On an error the URL stays empty and no download is tried, but the panel is still
            // unblocked below.
            waitingForUrl = false;
        });
            

        while (waitingForUrl)
            yield return new WaitForEndOfFrame();
        

        if (url != string.Empty)
        {
            using (WWW www = new WWW (url))
            {
                yield return www;
                byte[] bytes = www.bytes;
                // The file is written only for a successful, non-empty download, so a failed
                // attempt leaves no file and HasMap stays false.
                if (string.IsNullOrEmpty(www.error) && bytes != null && bytes.Length > 0)
                    File.WriteAllBytes(filePath, bytes);
            }
        }
        BusyPanel.Unblock();
    }

	public int GetCampaignStars(string id)
	{
		// This local campaignData is the node for one id and hides the field of the same name.
		var campaignData = GetCampaignData(id);
		if(campaignData == null)
		{
			return 0;
		}

		int starCount = campaignData["stars"].AsInt;
		return starCount;
	}


	public JSONNode GetCampaignData(string id)
	{
		if(campaignData == null)
		{
			return null;
		}

		return campaignData[id];
	}

	public void SetCampaignData(string id, int stars, int gold, int elixir, int darkElixir)
	{
        if (campaignData == null)
        {
            Debug.LogError("Campaign Data is NULL");
            return;
        }

        JSONNode data = GetCampaignData(id);
        if (data == null)
        {
            data = new JSONClass();
        }

        if (data["stars"] != null && data["stars"].AsInt > stars)
            stars = data["stars"].AsInt;

        data["stars"] = new JSONData(stars);
        data["gold"] = new JSONData(gold);
        data["elixir"] = new JSONData(elixir);
        data["darkElixir"] = new JSONData(darkElixir);

        campaignData[id] = data;
	}

	public void UnloadBundles()
	{
        CharacterDatabase.instance.ClearSprites();
        CharacterDatabase.takenokoInstance.ClearSprites();
    }
}
