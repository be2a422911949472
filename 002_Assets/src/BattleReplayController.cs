/*
 * Replays a recorded battle. In editor mode BattleSetup loads a local recording; otherwise Start
 * sends a BATTLE_REPLAY request and BattleReplayResponse fills in the events, the duration, the
 * map, the resource figures and both hero lists. While enabled, the controller registers itself
 * with Game.instance as battle controller, village info, troop and altar-hero source. A
 * DidStartBattle message starts RunEvents, which waits on eventTimer (advanced in Update once the
 * battle has started) to fire each event at its recorded time, then calls FinishBattle. LoadMap
 * rebuilds the grid buildings and sets the override flags that decide where troop levels and
 * heroes come from.
 */
using System.Collections;
using System.Collections.Generic;
using OBREZA;
using UnityEngine;
using SimpleJSON;

public class BattleReplayController : BattleControllerBase, IVillageInfoSource, Apex.Services.IHandleMessage<GameMessage>
{
  static BattleReplayController _instance;
  public static BattleReplayController instance {
    get {
      return _instance;
    }
  }

  /// <summary>
  /// Read by Start outside editor mode, so it must be set before this component starts.
  /// </summary>
  public static string battleId = string.Empty;

  Map _map;
  public Map map {
    get {
      return _map;
    }
  }

  /// <summary>
  /// Both flags are set by LoadMap: forced to true in editor mode, otherwise read from map
  /// metadata. troopOverride switches GetTroopLevel to metadata, and heroOverride switches the
  /// heroes property to map.heroes.
  /// </summary>
  bool troopOverride = false;
  bool heroOverride = false;
  /// <summary>
  /// Seconds of replay elapsed. Only Update advances it, once started is true. BattleReplayResponse
  /// resets it to 0.
  /// </summary>
  float eventTimer = 0;
  float battleDuration = 0;
  JSONArray events;

  /// <summary>
  /// Copied from the recording. The addition values are also added into the matching available
  /// amounts.
  /// </summary>
  public float acquiredGold = 0;
  public float acquiredElixir = 0;
  public float acquiredDarkElixir = 0;

  public float additionGold = 0;
  public float additionElixir = 0;
  public float additionDarkElixir = 0;

  /// <summary>
  /// Set to false when RunEvents begins and to true just before FinishBattle.
  /// </summary>
  bool replayEnd = false;

  /// <summary>
  /// _heroes holds the attacker heroes when heroOverride is off. defenderHeroes serves altar
  /// lookups. recordHeroes collects every spawned Hero so that heroUseSkill events can find them.
  /// </summary>
  List<HeroInstance> _heroes = new List<HeroInstance>();
  List<HeroInstance> defenderHeroes = new List<HeroInstance>();
  List<Hero> recordHeroes = new List<Hero>();

  public override BattleMode mode
  {
    get { return BattleMode.Replay; }
  }

  [SerializeField]
  Hero heroPrefab;

  void Awake()
  {
    _instance = this;
  }

  /// <summary>
  /// OnDisable undoes each of these registrations, so Game.instance points at this controller only
  /// while it is enabled.
  /// </summary>
  void OnEnable()
  {
    Game.instance.battleController = this;
    Game.instance.villageInfoSource = this;
    Game.instance.troopSource = this;
    Game.instance.altarHeroSource = this;

    Apex.Services.GameServices.messageBus.Subscribe<GameMessage>(this);

    GameClient.SubscribeEvent(BattleReplayResponse, "BATTLE_REPLAY");
  }

  void OnDisable()
  {
    Game.instance.battleController = null;
    Game.instance.villageInfoSource = null;
    Game.instance.troopSource = null;
    Game.instance.altarHeroSource = null;

    Apex.Services.GameServices.messageBus.Unsubscribe<GameMessage>(this);

    GameClient.UnsubscribeEvent(BattleReplayResponse, "BATTLE_REPLAY");
  }

  /// <summary>
  /// Outside editor mode the recording arrives later through the BATTLE_REPLAY subscription made in
  /// OnEnable, so the GUI load does not wait for it.
  /// </summary>
  IEnumerator Start()
  {
    if (Game.editorMode)
    {
      BattleSetup();
    }
    else
    {
      GameSparks.Core.GSRequestData data = new GameSparks.Core.GSRequestData();
      data.AddString("battleId", battleId);

      GameClient.SendEventRequest("BATTLE_REPLAY", "EVENT_DATA", data, false);
    }

    yield return LevelLoader.LoadGui("AttackGui");
  }

  /// <summary>
  /// eventTimer only advances while started is true, so replay events fire relative to the battle
  /// start and not to scene load.
  /// </summary>
  void Update()
  {
    UpdateBattle();

    if (started)
    {
      eventTimer += GameTime.deltaTime;
    }
  }

  /// <summary>
  /// Any other message type is ignored.
  /// </summary>
  public void Handle(GameMessage message)
  {
    switch (message.type)
    {
      case GameMessage.Type.DidStartBattle:
        BattleReplay();
        break;
    }
  }

  #region IVillageInfoSource
  public string playerDisplayName
  {
    get { return "undefined"; }
  }

  public string playerClanName
  {
    get { return "undefined"; }
  }

  public string playerClanIconSpriteName
  {
    get { return "undefined"; }
  }

  public float gold
  {
    get { return availableGold; }
  }

  public float elixir
  {
    get { return availableElixir; }
  }

  public float darkElixir
  {
    get { return availableDarkElixir; }
  }

  public float gems
  {
    get { return 0; }
  }

  /// <summary>
  /// The maximum is the sum of the available and the total amount. This also holds for the other
  /// two resources.
  /// </summary>
  public float maxGold
  {
    get { return availableGold + totalGold; }
  }

  public float maxElixir
  {
    get { return availableElixir + totalElixir; }
  }

  public float maxDarkElixir
  {
    get { return availableDarkElixir + totalDarkElixir; }
  }

  public float maxGems
  {
    get { return 0; }
  }

  public int medals
  {
    get { return 0; }
  }

  public int trophies
  {
    get { return 0; }
  }

  /// <summary>
  /// Any resource type other than the three listed returns 0. GetResourceMax follows the same rule.
  /// </summary>
  public float GetResource(ResourceType resourceType)
  {
    float amount = 0;
    switch (resourceType)
    {
      case ResourceType.Gold: amount = gold; break;
      case ResourceType.Elixir: amount = elixir; break;
      case ResourceType.DarkElixir: amount = darkElixir; break;
    }

    return amount;
  }

  public float GetResourceMax(ResourceType resourceType)
  {
    float amount = 0;
    switch (resourceType)
    {
      case ResourceType.Gold: amount = maxGold; break;
      case ResourceType.Elixir: amount = maxElixir; break;
      case ResourceType.DarkElixir: amount = maxDarkElixir; break;
    }

    return amount;
  }
  #endregion

  #region ITroopSource
  /// <summary>
  /// Troop counts are not tracked here: GetTroops reports zero, SetTroops ignores its input and
  /// ConsumeTroops returns false. Replayed troops are instantiated directly by PlaceTroop.
  /// </summary>
  public override int GetTroops(UnitDefinition unitDefiniton)
  {
    int troops = 0;
    return troops;
  }

  public override void SetTroops(UnitDefinition unitDefiniton, int count)
  {
  }

  public override bool ConsumeTroops(UnitDefinition unitDefiniton, int count)
  {
    bool success = false;
    return success;
  }

  /// <summary>
  /// With the override, the level comes from the metadata key "&lt;idString&gt;_level". For example
  /// "X_level": "3" gives 3. A missing key gives 1, and so does a value that fails int.Parse, which
  /// also logs an error.
  /// </summary>
  public override int GetTroopLevel(UnitDefinition unitDefintion)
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
        return 1;
    }
    else
      return Game.instance.GetTroopLevel(unitDefintion);
  }
  #endregion

  #region IHeroSource
  /// <summary>
  /// SyncHeroes clears and fills the list through this property. So when heroOverride is on, it
  /// rewrites map.heroes instead of _heroes.
  /// </summary>
  List<HeroInstance> heroes
  {
    get {
      Debug.Log("Hero override: "+heroOverride);
      return heroOverride ? map.heroes : _heroes;
    }
  }

  public override bool shouldShowExpGet {
    get {
      return false;
    }
  }

  /// <summary>
  /// Linear search that returns the first hero with a matching uniqueId, or null.
  /// </summary>
  HeroInstance GetHeroInstance(int uniqueId)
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
  /// Only defenderHeroes is searched, and it returns the first match or null.
  /// </summary>
  public override HeroInstance GetHeroForAltarId(int altarId)
  {
    foreach (HeroInstance hero in defenderHeroes)
    {
      if (hero.altarId == altarId)
      {
        return hero;
      }
    }

    return null;
  }

  /// <summary>
  /// The replay never exposes or assigns altar heroes: each call returns a new empty list and
  /// SetHeroToAltar always refuses.
  /// </summary>
  public override List<HeroInstance> GetAltarHeroes()
  {
    List<HeroInstance> altarHeroes = new List<HeroInstance>();

    return altarHeroes;
  }

  public override bool SetHeroToAltar(int uniqueId, int altarId)
  {
    return false;
  }

  protected override HeroValuePair AddSpawnedHeroes(Hero hero, int count)
  {
    HeroValuePair pair = base.AddSpawnedHeroes(hero, count);

    return pair;
  }
  #endregion

  /// <summary>
  /// Nothing happens unless LoadRecording returns true. The events must be set here because
  /// RunEvents reads them later.
  /// </summary>
  void BattleSetup()
  {
    if (LoadRecording())
    {
      Debug.Log("Battle Instance: " + battleInstance);
      events = battleInstance["events"].AsArray;
      battleDuration = battleInstance["duration"].AsFloat;
      totalGold = battleInstance["gold"].AsFloat;
      totalElixir = battleInstance["elixir"].AsFloat;
      LoadMap(battleInstance["map"].ToString());
    }
  }

  void BattleReplay() {
    StartCoroutine(RunEvents());
  }

  /// <summary>
  /// The response is read twice. A SimpleJSON tree supplies the scalar values, and the GSData
  /// object supplies the nested troop levels and the hero lists.
  /// </summary>
  void BattleReplayResponse(GameSparks.Core.GSData data)
  {
    string utfString = data.JSON;
    JSONNode jsonNode = JSON.Parse(utfString);

    // Our Battle Recording is stored in GSData "battleInstance"
    // from that we need to retrieve several keys
    GameSparks.Core.GSData recordingAsGsData = data.GetObject("battleInstance");

    JSONNode recordingAsJsonNode = jsonNode["battleInstance"];
    //This key stores the event information as a JSON string
    events = new JSONArray();
    events = recordingAsJsonNode["events"].AsArray;
    //This is how long the replay event should last
    battleDuration = recordingAsJsonNode["duration"].AsFloat;

    //This is to convert JSON string to JSONClass for further process...
    JSONClass decoded;

    //We want to get unit levels and record on Game instance to calculate Units' status...
    GameSparks.Core.GSData units = recordingAsGsData.GetObject("attackerTroopsLevel");
    if (units != null)
    {
      decoded = JSON.Parse(units.JSON) as JSONClass;

      foreach (string key in decoded.dict.Keys)
      {
        // Each level arrives as a string. A non-numeric value makes int.Parse throw out of this
        // handler, which leaves the remaining fields unset.
        Game.instance.SetUnitLevel(UnitDatabase.instance.GetUnitById(key), int.Parse((string)decoded.dict[key]));
      }
    }

    Debug.Log(events);

    eventTimer = 0;
    // LoadMap must run before the assignments below. It resets the available amounts and sets
    // heroOverride, and SyncHeroes depends on that flag to pick its target list.
    LoadMap(recordingAsJsonNode["map"].ToString());

    acquiredGold = recordingAsJsonNode["gold"].AsFloat;
    acquiredElixir = recordingAsJsonNode["elixir"].AsFloat;
    acquiredDarkElixir = recordingAsJsonNode["darkElixir"].AsFloat;

    additionGold = recordingAsJsonNode["goldInMines"].AsFloat;
    additionElixir = recordingAsJsonNode["elixirInCollectors"].AsFloat;
    additionDarkElixir = recordingAsJsonNode["darkElixirInDrills"].AsFloat;

    // For example, storageGold 1000 and goldInMines 200 give availableGold 1200. This replaces the
    // sum that LoadMap built from the map objects.
    availableGold = recordingAsJsonNode["storageGold"].AsFloat + additionGold;
    availableElixir = recordingAsJsonNode["storageElixir"].AsFloat + additionElixir;
    availableDarkElixir = recordingAsJsonNode["storageDarkElixir"].AsFloat + additionDarkElixir;

    // SyncHeroes skips either list when it is null.
    List<object> attackerHeroesData = data.GetObjectList("attackerHeroes");
    List<object> defenderHeroesData = data.GetObjectList("defenderHeroes");

    SyncHeroes(attackerHeroesData, defenderHeroesData);
  }

  /// <summary>
  /// Numeric fields arrive as boxed doubles and are truncated by the int casts, so 3.0 becomes 3. A
  /// missing key throws KeyNotFoundException. A non-double value makes the as-cast null, and then
  /// .Value throws. Defender heroes do not read timeTillRevive.
  /// </summary>
  void SyncHeroes(List<object> attackerHeroesData, List<object> defenderHeroesData)
  {
    // Step 1 - Empty both lists of heroes
    heroes.Clear();
    defenderHeroes.Clear();

    // Step 2 - Loop over attacker heroes and store them into heroes
    if (attackerHeroesData != null)
    {
      for (int i = 0; i < attackerHeroesData.Count; i++)
      {
        Dictionary<string, object> heroData = attackerHeroesData[i] as Dictionary<string, object>;
        HeroInstance newHero = new HeroInstance();

        System.Double uniqueId = (heroData["uniqueId"] as System.Nullable<double>).Value; // int
        System.Double altarId = (heroData["altarId"] as System.Nullable<double>).Value; // int
        System.Double experience = (heroData["experience"] as System.Nullable<double>).Value; // int
        System.Double level = (heroData["level"] as System.Nullable<double>).Value; // int
        System.Double synthCount = (heroData["synthCount"] as System.Nullable<double>).Value; // int
        string characterId = heroData["characterId"] as string; // string;
        System.Double health = (heroData["health"] as System.Nullable<double>).Value; // float
        string leaderType = heroData["leaderType"] as string; // LeaderType
        System.Double timeTillRevive = (heroData["timeTillRevive"] as System.Nullable<double>).Value;

        newHero.uniqueId = (int)uniqueId;
        newHero.altarId = (int)altarId;
        newHero.experience = (int)experience;
        newHero.level = (int)level;
        newHero.synthCount = (int)synthCount;
        newHero.health = (float)health;
        newHero.characterId = characterId;
        // Enum.Parse needs a name of LeaderType and throws ArgumentException otherwise.
        newHero.leaderType = (LeaderType)System.Enum.Parse(typeof(LeaderType), leaderType);
        newHero.timeTillRevive = timeTillRevive;

        heroes.Add(newHero);
      }
    }

    // Step 3 - Loop over defender heroes and store over defenderHeroes
    if (defenderHeroesData != null)
    {
      for (int j = 0; j < defenderHeroesData.Count; j++)
      {
        Dictionary<string, object> heroData = defenderHeroesData[j] as Dictionary<string, object>;
        HeroInstance newHero = new HeroInstance();

        System.Double uniqueId = (heroData["uniqueId"] as System.Nullable<double>).Value; // int
        System.Double altarId = (heroData["altarId"] as System.Nullable<double>).Value; // int
        System.Double experience = (heroData["experience"] as System.Nullable<double>).Value; // int
        System.Double level = (heroData["level"] as System.Nullable<double>).Value; // int
        System.Double synthCount = (heroData["synthCount"] as System.Nullable<double>).Value; // int
        string characterId = heroData["characterId"] as string; // string;
        System.Double health = (heroData["health"] as System.Nullable<double>).Value; // float
        string leaderType = heroData["leaderType"] as string; // LeaderType

        newHero.uniqueId = (int)uniqueId;
        newHero.altarId = (int)altarId;
        newHero.experience = (int)experience;
        newHero.level = (int)level;
        newHero.synthCount = (int)synthCount;
        newHero.health = (float)health;
        newHero.characterId = characterId;
        newHero.leaderType = (LeaderType)System.Enum.Parse(typeof(LeaderType), leaderType);

        defenderHeroes.Add(newHero);
      }
    }
  }

  /// <summary>
  /// Events are processed in list order, so they must be sorted by time. With times 0.5 and 2.0 and
  /// a duration of 30, the first fires once eventTimer reaches 0.5, the second at 2.0, and
  /// FinishBattle runs at 30.
  /// </summary>
  IEnumerator RunEvents()
  {
    Debug.Log("Starting replay. Duration: " + battleDuration + " Event count: " + events.Count);

    replayEnd = false;

    // Events that share a time fire in the same frame, because the wait loop does not yield once
    // eventTimer has passed that time.
    for (int eventIndex = 0, eventCount = events.Count; eventIndex < eventCount; ++eventIndex) {
      JSONNode eventNode = events[eventIndex];
      float eventTime = eventNode["time"].AsFloat;
      while (eventTimer < eventTime) {
        yield return null;
      }

      RunEvent(eventNode);
    }

    while (eventTimer < battleDuration) {
      yield return null;
    }

    Debug.Log("END REPLAY !!! @" + eventTimer);

    replayEnd = true;
    FinishBattle();
  }

  /// <summary>
  /// The three type checks are independent, and an unknown type does nothing. In editor mode the
  /// hero id comes from uniqueId or hero depending on the event type.
  /// </summary>
  void RunEvent(JSONNode eventNode)
  {
    Debug.Log("Running event " + eventNode);

    // Difference between GameSparks version(event.type) & JSON file version(event.eventType)
    string eventType = string.Empty;
    if (Game.editorMode)
      eventType = eventNode["eventType"].Value;
    else
      eventType = eventNode["type"].Value;

    if (eventType == "spawnedTroop")
    {
      // JSON file version => troopType || GameSparks version => troop
      if (Game.editorMode)
        PlaceTroop(eventNode["troopType"].Value, eventNode["x"].AsFloat, eventNode["y"].AsFloat);
      else
        PlaceTroop(eventNode["troop"].Value, eventNode["x"].AsFloat, eventNode["y"].AsFloat);
    }
    if (eventType == "spawnedHero")
    {
      // JSON file version doesn't serialize & deserialize hero proprely so we need code below,
      // but on the other hand GameSparks version works.....
      if (Game.editorMode)
      {
        // An editor recording carries only the id and the character, so the hero is rebuilt at
        // level 1. PlaceHero still requires health above zero.
        HeroInstance hi = new HeroInstance();
        hi.characterId = eventNode["characterId"].Value;
        hi.uniqueId = eventNode["hero"].AsInt;
        hi.level = 1;
        Vector3 position = new Vector3(eventNode["x"].AsFloat,0,eventNode["y"].AsFloat);
        PlaceHero(hi, position);
      }
      else
        PlaceHero(eventNode["hero"].AsInt, eventNode["x"].AsFloat, eventNode["y"].AsFloat);
    }
    // Every recorded Hero whose uniqueId matches has its skill activated, not just the first one.
    if (eventType == "heroUseSkill")
    {
      foreach (Hero hero in recordHeroes)
      {
        int heroUniqueId = 0;
        if (Game.editorMode)
          heroUniqueId = eventNode["uniqueId"].AsInt;
        else
          heroUniqueId = eventNode["hero"].AsInt;

        if (hero.hero.uniqueId == heroUniqueId)
        {
          hero.ActivateSkill();
        }
      }
    }
  }

  /// <summary>
  /// An unknown id returns false without logging.
  /// </summary>
  bool PlaceTroop(string idString, float x, float y)
  {
    bool placed = false;

    UnitDefinition unitDefinition = UnitDatabase.instance.GetUnitById(idString);
    if (unitDefinition)
    {
      Vector3 position = new Vector3(x, 0, y);
      placed = PlaceTroop(unitDefinition, position);
    }

    return placed;
  }

  bool PlaceTroop(UnitDefinition unitDefinition, Vector3 position)
  {
    Debug.Log("Placing troop " + unitDefinition.name);
    bool placed = false;

    GameObject troopPrefab = unitDefinition.prefab;
    if (troopPrefab) {
      GameObject go = Instantiate(troopPrefab, position, Quaternion.identity) as GameObject;
      Character ch = go.GetComponent<Character>();
      // The level goes through GetTroopLevel, so the troopOverride rules apply to replayed troops.
      ch.level = GetTroopLevel(unitDefinition);
      ch.enabled = true;
      placed = true;
      AddSpawnedTroops(unitDefinition, 1);
    } else {
      Debug.LogError("No prefab found for troop type: "+unitDefinition.name);
    }

    return placed;
  }

  /// <summary>
  /// The hero must exist in the current heroes list and have a definition. Each failure is logged
  /// and returns false.
  /// </summary>
  bool PlaceHero(int heroNumber, float x, float y)
  {
    bool placed = false;
    HeroInstance hero = GetHeroInstance(heroNumber);
    if (hero != null) {
      CharacterDefinition characterDef = hero.definition;
      if (characterDef != null) {
        Vector3 position = new Vector3(x, 0, y);
        
        placed = PlaceHero(hero, position);
      } else {
        Debug.LogError("Character definition for hero instance #" + heroNumber + " missing.");
      }
    } else {
      Debug.LogError("Hero instance #" + heroNumber + " missing.");
    }

    return placed;
  }

  /// <summary>
  /// A hero with zero health, or a missing heroPrefab, is silently not placed. Successful
  /// placements go into recordHeroes so that later skill events can reach them.
  /// </summary>
  bool PlaceHero(HeroInstance hero, Vector3 position)
  {
    bool placed = false;
    if (hero != null && hero.health > 0 && (bool)heroPrefab)
    {
      Hero newHero = Instantiate(heroPrefab, position, Quaternion.identity) as Hero;

      newHero.hero = hero;
      recordHeroes.Add(newHero);
      AddSpawnedHeroes(newHero, 1);

      Character ch = newHero.gameObject.GetComponent<Character>();
      ch.enabled = true;

      placed = true;
    }

    return placed;
  }

  /// <summary>
  /// bool.Parse accepts only true or false, in any letter case, and throws on any other metadata
  /// value.
  /// </summary>
  public void LoadMap(string mapString)
  {
    JSONNode mapNode = JSON.Parse(mapString);
    _map = new Map(mapNode);

    Game.instance.TemporaryHackToKeepMapDataUpToDate(_map);

    //This is a hack so that an editor can use a MapLayoutObject and still have all troops unlocked
    if (!Game.editorMode) {
      troopOverride = map.metadata.ContainsKey("troopOverride") && bool.Parse(map.metadata["troopOverride"]);
      heroOverride = map.metadata.ContainsKey("heroOverride") && bool.Parse(map.metadata["heroOverride"]);
    } else {
      troopOverride = true;
      heroOverride = true;
    }

    // Clearing first makes grid contents and available totals start from zero before
    // CreateMapObjects adds each building back.
    ClearMapObjects();
    CreateMapObjects();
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

  void CreateMapObjects()
  {
    foreach (MapObject mapObject in _map)
    {
      SpawnMapObject(mapObject);
    }
  }

  /// <summary>
  /// The object starts with the first level's construction time at the grid point under the screen
  /// centre. It is added to the map before spawning so that both stay in step.
  /// </summary>
  void AddNewMapObject(UnitDefinition buildingDef)
  {
    //Create the new map object
    MapObject mapObject = new MapObject(5);
    mapObject.idString = buildingDef.idString;
    mapObject.constructionTime = buildingDef.levels[0].time;
    
    //Start in grid center center
    Vector3 position = GetCenteredGridPoint();
    mapObject.x = position.x;
    mapObject.y = position.z;

    _map.Add(mapObject);

    SpawnMapObject(mapObject);
  }

  /// <summary>
  /// An unknown idString is logged and returns null; nothing is spawned and no resources are
  /// counted. Each known object adds its gold, elixir and dark elixir to the available amounts.
  /// </summary>
  GridObject SpawnMapObject(MapObject mapObject)
  {
    GridObject gridObject = null;

    UnitDatabase unitDatabase = UnitDatabase.instance;
    UnitDefinition unitDefinition = unitDatabase.GetUnitById(mapObject.idString);
    if (unitDefinition) {

      GameObject go = Instantiate(unitDefinition.prefab, Vector3.zero, Quaternion.identity) as GameObject;

      gridObject = go.GetComponent<GridObject>();
      // mapObject.x and y mark the corner, so the position is offset by half the size. For example
      // x 10, y 4 and size 3 by 3 give a centre at (11.5, 0, 5.5). SnapToGrid below then aligns
      // it.
      gridObject.transform.position = new Vector3(mapObject.x + gridObject.size.x * 0.5f, 0, mapObject.y + gridObject.size.y * 0.5f);

      //Set Building state
      gridObject.SendMessage("EnterAttackMode", SendMessageOptions.DontRequireReceiver);

      //Keep a reference to the MapObject
      gridObject.mapObject = mapObject;

      //Prevent building from being selected
      gridObject.selectable = false;

      //Store the object in the grid
      grid.Add(gridObject);

      //Make sure the object sits perfectly in the grid, in case it was spawned off grid
      gridObject.SnapToGrid();

      //Subscribe for all interesting events
      Health health = gridObject.GetComponent<Health>();
      // Walls get no health callbacks, so damage to them is not reported through OnBuildingDamaged
      // or OnBuildingDestroyed.
      if (health != null && !unitDefinition.name.Equals("Walls")) {
        health.OnStart += OnBuildingStart;
        health.OnDamaged += OnBuildingDamaged;
        health.OnDeath += OnBuildingDestroyed;
      }
      ResourceStorage[] resourceStorages = gridObject.GetComponents<ResourceStorage>();
      foreach (ResourceStorage resourceStorage in resourceStorages) {
        resourceStorage.OnResourceAward += OnStorageResourceAward;
      }
      ResourceProducer[] resourceProducers = gridObject.GetComponents<ResourceProducer>();
      foreach (ResourceProducer producer in resourceProducers) {
        producer.OnResourceAward += OnProducerResourceAward;
      }

      //Keep track of available resources
      availableGold = availableGold + mapObject["gold"];
      availableElixir = availableElixir + mapObject["elixir"];
      availableDarkElixir = availableDarkElixir + mapObject["darkElixir"];
    } else {
      Debug.LogError("No Building Definition with id: " + mapObject.idString);
    }

    return gridObject;
  }

  /// <summary>
  /// Casts through the screen centre and rounds x and z to whole grid units.
  /// </summary>
  Vector3 GetCenteredGridPoint()
  {
    Ray ray = Camera.main.ScreenPointToRay(new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0));
    Vector3 gridPoint = RayToGridPoint(ray);

    gridPoint.x = Mathf.Round(gridPoint.x);
    gridPoint.z = Mathf.Round(gridPoint.z);

    return gridPoint;
  }

  /// <summary>
  /// Finds where the ray meets the plane y = 0. An origin height of 10 with a direction y of -0.5
  /// gives t = 20. A horizontal ray divides by zero. The hit point is then treated as local to the
  /// grid transform and converted to world space.
  /// </summary>
  Vector3 RayToGridPoint(Ray ray)
  {
    float t = -ray.origin.y / ray.direction.y;
    Vector3 point = ray.GetPoint(t);
    return grid.transform.TransformPoint(point);
  }

}
