/*
 * Loads another player's village and makes it the game's data source while it is active. On start
 * it makes sure the level loader exists and sends a GameSparks log event carrying the target
 * player id. It then polls until the response callback sets a success or failure flag. The
 * callback fills the village info, map, troop counts and hero list from the response's script
 * data. After that, the scene builds map objects and spawns troops only on success, but always
 * loads the GUI. While enabled, the component registers itself with the Game singleton, so other
 * code reads resources, troops and altar heroes through it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

public class OtherVillageSceneController : GameController, IVillageInfoSource, ITroopSource, IAltarHeroSource
{
    /// <summary>
    /// Static, so one value is shared by every instance; SyncVillage reads it at the moment it
    /// builds the request.
    /// </summary>
    public static string playerId = "000000000000000000000000";
    /// <summary>
    /// Written only by OnLogEventResponse. SyncVillage waits until either flag becomes true, and
    /// Start skips map and troop setup when syncFailed is set.
    /// </summary>
    bool didSyncVillage = false;
    bool syncFailed = false;
    /// <summary>
    /// Caps the total spawned by SpawnTroops across all unit types, and is the value GetResourceMax
    /// returns for ResourceType.Troops.
    /// </summary>
    int maxTroops = 42;
    Map _map;
    /// <summary>
    /// Keyed by UnitDefinition.idString; a missing key reads as zero troops.
    /// </summary>
    public Dictionary<string, int> troopDictionary = new Dictionary<string, int>();
    List<HeroInstance> _heroes = new List<HeroInstance>();

    /// <summary>
    /// Registration is paired with OnDisable, so the Game singleton only points here while this
    /// component is enabled.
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
    /// The steps run in order because map creation and troop spawning need the data SyncVillage
    /// fills in. On failure those two steps are skipped, but the GUI still loads.
    /// </summary>
    IEnumerator Start ()
    {
        if (LevelLoader.instance == null)
        {
            yield return StartCoroutine(LevelLoader.LoadLevelLoader());
        }

        yield return StartCoroutine(SyncVillage());
        if (!syncFailed)
        {
            CreateMapObjects();
            SpawnTroops();
        }
        yield return LevelLoader.LoadGui("OtherVillageGui");
    }

    /// <summary>
    /// Send is asynchronous, so the loop polls every 0.1 seconds until the callback sets a flag. If
    /// no response ever arrives, this coroutine keeps waiting and Start never continues.
    /// </summary>
    IEnumerator SyncVillage()
    {
        LogEventRequest logEventRequest = new LogEventRequest();
        if (logEventRequest != null)
        {
            logEventRequest.SetEventKey("MAP_VISIT_PLAYER");
            GSRequestData requestData = new GSRequestData();
            if (requestData != null)
            {
                requestData.AddString("playerId", playerId);
                logEventRequest.SetEventAttribute("EVENT_DATA", requestData);
                logEventRequest.Send(OnLogEventResponse);
            }
        }

        while (!didSyncVillage && !syncFailed)
        {
            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// On errors it logs the error JSON, sets syncFailed and leaves existing data untouched.
    /// Otherwise it parses the script data in a fixed order: village info, map, troops, heroes.
    /// didSyncVillage is set only after all four return.
    /// </summary>
    void OnLogEventResponse(LogEventResponse logEventResponse)
    {
        if (logEventResponse.HasErrors)
        {
            Debug.LogError(logEventResponse.Errors.JSON);
            syncFailed = true;
            return;
        }

        GSData data = logEventResponse.ScriptData;
        SyncVillageInfo(data);
        SyncMap(data);
        SyncTroops(data);
        SyncHeroes(data);

        didSyncVillage = true;
    }

    // IVillageInfoSource
    public string playerDisplayName { get; private set; }
    public string playerClanName { get; private set; }
    public string playerClanIconSpriteName { get; private set; }
    public float gold { get; private set; }
    public float elixir { get; private set; }
    public float darkElixir { get; private set; }
    public float gems { get; private set; }
    public float maxGold { get; private set; }
    public float maxElixir { get; private set; }
    public float maxDarkElixir { get; private set; }
    public float maxGems { get; private set; }
    public int trophies { get; private set; }
    public int medals { get; private set; }
    /// <summary>
    /// Any type without a case, including ResourceType.Troops, yields 0.
    /// </summary>
    public float GetResource(ResourceType resourceType)
    {
        float value = 0;
        switch(resourceType)
        {
            case ResourceType.Gold:
                value = gold;
                break;
            case ResourceType.Elixir:
                value = elixir;
                break;
            case ResourceType.DarkElixir:
                value = darkElixir;
                break;
            case ResourceType.Gems:
                value = gems;
                break;
        }
        return value;
    }
    /// <summary>
    /// Unlike GetResource, this handles ResourceType.Troops and returns maxTroops.
    /// </summary>
    public float GetResourceMax(ResourceType resourceType)
    {
        float value = 0;
        switch(resourceType)
        {
            case ResourceType.Gold:
                value = maxGold;
                break;
            case ResourceType.Elixir:
                value = maxElixir;
                break;
            case ResourceType.DarkElixir:
                value = maxDarkElixir;
                break;
            case ResourceType.Gems:
                value = maxGems;
                break;
            case ResourceType.Troops:
                value = maxTroops;
                break;
        }

        return value;
    }

    public void SyncVillageInfo(GSData data)
    {
        playerDisplayName = "Display Name";
        playerClanName = "Clan Name";
        gold = 0;
        elixir = 0;
        darkElixir = 0;
        gems = 0;
        maxGold = 0;
        maxElixir = 0;
        maxDarkElixir = 0;
        maxGems = 0;
        trophies = 0;
        medals = 0;
    }

    /// <summary>
    /// Backed by _map, which stays null until SyncMap runs.
    /// </summary>
    public override Map map 
    { 
        get 
        { 
            return _map;
        }
    }
    /// <summary>
    /// Expects a playerMap object in the script data. Its JSON text is parsed again with SimpleJSON
    /// to construct the Map.
    /// </summary>
    public void SyncMap(GSData data)
    {
        GSData mapObject = data.GetObject("playerMap");
        JSONNode json = JSON.Parse(mapObject.JSON);
        _map = new Map(json);
    }

    // ITroopSource
    public int GetTroops(UnitDefinition unitDefinition)
    {
        // Ids not in the dictionary return 0 rather than throwing.
        int troops = 0;
        if (troopDictionary.ContainsKey(unitDefinition.idString))
        {
            troops = troopDictionary[unitDefinition.idString];
        }

        return troops;
    }
    
    public void SetTroops(UnitDefinition unitDefinition, int count)
    {
        // Relies on UnitDefinition converting to bool, so a null definition is logged instead of
        // stored. Any count is stored as given, including negatives.
        if (unitDefinition)
        {
            troopDictionary[unitDefinition.idString] = count;
        }
        else
        {
            Debug.LogError("Trying to set troops with null definition!");
        }
    }

    /// <summary>
    /// Deducts only when enough troops are stored. With 5 stored, consuming 3 leaves 2 and returns
    /// true, while consuming 6 leaves 5 and returns false. A negative count always passes the check
    /// and raises the stored value.
    /// </summary>
    public bool ConsumeTroops(UnitDefinition unitDefinition, int count)
    {
        bool success = false;

        int troops = GetTroops(unitDefinition);
        if (troops >= count)
        {
            SetTroops(unitDefinition, troops - count);
            success = true;
        }

        return success;
    }

    /// <summary>
    /// Each value under playerTroops is cast to a string and read with int.Parse. If GetUnitById
    /// yields null for an id, SetTroops logs an error for it instead of storing it.
    /// </summary>
    void SyncTroops(GSData data)
    {
        GSData troopData = data.GetObject("playerTroops");
        if (troopData != null)
        {
            JSONClass json = JSON.Parse(troopData.JSON) as JSONClass;

            foreach (string idString in json.dict.Keys)
            {
                SetTroops(UnitDatabase.instance.GetUnitById(idString), int.Parse((string)json.dict[idString]));
            }
        }
    }

    /// <summary>
    /// Spawns one troop per stored unit, and stops once troopCount reaches maxTroops, even partway
    /// through a type. Example: with counts of 30 and 20 and a cap of 42, the entry enumerated
    /// first spawns all 30 and the other spawns 12. Ids that GetUnitById cannot resolve are
    /// skipped.
    /// </summary>
    protected override void SpawnTroops()
    {
        SetupTroopParent();

        int troopCount = 0;
        foreach (KeyValuePair<string, int> troopPair in troopDictionary)
        {
            UnitDefinition unitDefinition = UnitDatabase.instance.GetUnitById(troopPair.Key);
            if (unitDefinition != null)
            {
                for (int i = troopPair.Value, j = 0; j < i && troopCount < maxTroops; ++troopCount, ++j)
                {
                    SpawnTroop(unitDefinition);
                }
            }
        }
    }
    
    List<HeroInstance> heroes
    {
        get 
        {
            return _heroes;
        }
    }

    /// <summary>
    /// Does a linear search and returns the first hero whose altarId matches, or null.
    /// </summary>
    public HeroInstance GetHeroForAltarId(int altarId)
    {
        HeroInstance heroInstance = null;
        foreach (HeroInstance curHero in heroes)
        {
            if (curHero.altarId == altarId)
            {
                heroInstance = curHero;
                break;
            }
        }

        return heroInstance;
    }
    
    /// <summary>
    /// An altarId of 0 means the hero is not on an altar, so those heroes are left out.
    /// SetHeroToAltar uses the same value to clear a previous occupant.
    /// </summary>
    public List<HeroInstance> GetAltarHeroes()
    {
        List<HeroInstance> result = new List<HeroInstance>();
        foreach (HeroInstance curHero in heroes)
        {
            if (curHero.altarId != 0)
                result.Add(curHero);
        }

        return result;
    }

    HeroInstance GetHeroInstance(int uniqueId)
    {
        HeroInstance hero = null;
        foreach (HeroInstance curHero in heroes)
        {
            if (curHero.uniqueId == uniqueId)
            {
                hero = curHero;
                break;
            }
        }

        return hero;
    }

    /// <summary>
    /// Clears altarId on the hero currently at the target altar before assigning the new one, so
    /// the old occupant is unseated. Always returns true.
    /// </summary>
    public bool SetHeroToAltar(int uniqueId, int altarId)
    {
        HeroInstance newHeroInstance = GetHeroInstance(uniqueId);
        HeroInstance oldHeroInstance = GetHeroForAltarId(altarId);
        
        if (oldHeroInstance != null)
            oldHeroInstance.altarId = 0;
        
        newHeroInstance.altarId = altarId;

        return true;
    }

    /// <summary>
    /// Rebuilds the list from scratch. Donated heroes come first, marked isFromDonate with the
    /// donor's id, followed by the player's own heroes from returnHeroes. Numeric fields arrive as
    /// doubles and are truncated by the int casts, e.g. 7.9 becomes 7. leaderType must name a
    /// LeaderType member, or Enum.Parse throws.
    /// </summary>
    void SyncHeroes(GSData data)
    {
        List<object> heroesList = data.GetObjectList("returnHeroes");
        List<object> heroesDonateList = data.GetObjectList("donatedHeroes");
        
        heroes.Clear();

        if (heroesDonateList != null)
        {
            for (int i = 0; i < heroesDonateList.Count; ++i)
            {
                Dictionary<string, object> heroObject = heroesDonateList[i] as Dictionary<string, object>;

                HeroInstance newHeroInstance = new HeroInstance();

                // Each numeric key must be present and boxed as a double. A missing key throws on
                // lookup, and any other type makes the as-cast null, so .Value throws.
                double unqiueId = (heroObject["uniqueId"] as double?).Value;
                double altarId = (heroObject["altarId"] as double?).Value;
                double experience = (heroObject["experience"] as double?).Value;
                double level = (heroObject["level"] as double?).Value;
                double synthCount = (heroObject["synthCount"] as double?).Value;
                string characterId = heroObject["characterId"] as string;
                double health = (heroObject["health"] as double?).Value;
                string leaderType = heroObject["leaderType"] as string;

                string donatedPlayerId = heroObject["donatedPlayerId"] as string;

                newHeroInstance.uniqueId = (int)unqiueId;
                newHeroInstance.altarId = (int)altarId;
                newHeroInstance.experience = (int)experience;
                newHeroInstance.level = (int)level;
                newHeroInstance.synthCount = (int)synthCount;
                newHeroInstance.health = (float)health;
                newHeroInstance.characterId = characterId;
                newHeroInstance.leaderType = (LeaderType)System.Enum.Parse(typeof(LeaderType), leaderType);

                newHeroInstance.isFromDonate = true;
                newHeroInstance.donatedPlayerId = donatedPlayerId;

                heroes.Add(newHeroInstance);
            }
        }

        if (heroesList != null)
        {
            for (int i = 0; i < heroesList.Count; ++i)
            {
                Dictionary<string, object> heroObject = heroesList[i] as Dictionary<string, object>;

                HeroInstance newHeroInstance = new HeroInstance();

                // Same field mapping as the donated list, but these heroes keep the default
                // donation fields.
                double unqiueId = (heroObject["uniqueId"] as double?).Value;
                double altarId = (heroObject["altarId"] as double?).Value;
                double experience = (heroObject["experience"] as double?).Value;
                double level = (heroObject["level"] as double?).Value;
                double synthCount = (heroObject["synthCount"] as double?).Value;
                string characterId = heroObject["characterId"] as string;
                double health = (heroObject["health"] as double?).Value;
                string leaderType = heroObject["leaderType"] as string;

                newHeroInstance.uniqueId = (int)unqiueId;
                newHeroInstance.altarId = (int)altarId;
                newHeroInstance.experience = (int)experience;
                newHeroInstance.level = (int)level;
                newHeroInstance.synthCount = (int)synthCount;
                newHeroInstance.health = (float)health;
                newHeroInstance.characterId = characterId;
                newHeroInstance.leaderType = (LeaderType)System.Enum.Parse(typeof(LeaderType), leaderType);

                heroes.Add(newHeroInstance);
            }
        }
    }
}
