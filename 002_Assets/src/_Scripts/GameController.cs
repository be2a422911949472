/*
 * Runs the player's home map scene and its building actions. Start asks the GameSparks backend for
 * account details and yields each frame until the callback has pushed the response into the shared
 * Game state. It then loads the GUI scene, loads the game, builds grid objects for the map and
 * spawns troops. Update keeps Time.timeScale equal to the inspector value and counts down hero
 * revive timers and shield timers. The buy, upgrade, finish and boost actions act on the object
 * attached to GridCursor, charge resources through Game, change its MapObject and report the
 * change with a GameClient event. Two gem flags and gemCostToBuyMissingResources carry a gem
 * top-up from a confirmation dialog into the retried action and its request, which then resets
 * them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;

public class GameController : SceneController
{  
    /// <summary>
    /// Scene root for every troop made by SpawnTroop, so SetupTroopParent has to run before any
    /// troop is spawned.
    /// </summary>
    private GameObject troopParent;
    /// <summary>
    /// Creates a fresh "Troops" root at the origin with unit scale; calling it again makes another
    /// root and repoints the field.
    /// </summary>
    protected void SetupTroopParent()
    {
        troopParent = new GameObject("Troops");
        troopParent.transform.position = Vector3.zero;
        troopParent.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// These troop, altar and hero overrides pass straight to Game.instance, so this controller
    /// keeps no troop or hero state of its own.
    /// </summary>
    public override int GetTroops (UnitDefinition unitDefinition)
    {
        return Game.instance.GetTroops(unitDefinition);
    }
    public override void SetTroops (UnitDefinition unitDefinition, int count)
    {
        Game.instance.SetTroops(unitDefinition, count);
    }
    public override bool ConsumeTroops (UnitDefinition unitDefinition, int count)
    {
        return Game.instance.ConsumeTroops(unitDefinition, count);
    }
    public override int GetTroopLevel (UnitDefinition unitDefintion)
    {
        return Game.instance.GetTroopLevel(unitDefintion);
    }
    public override HeroInstance GetHeroForAltarId(int altarId)
    {
        return Game.instance.GetHeroForAltarId(altarId);
    }
    public override List<HeroInstance> GetAltarHeroes()
    {
		return Game.instance.GetAltarHeroes();
    }
    public override bool SetHeroToAltar(int uniqueId, int altarId)
    {
		return Game.instance.SetHeroToAltar(uniqueId, altarId);
    }

    /// <summary>
    /// True while the account details request is in flight; Start's coroutine waits on it and only
    /// the response callback clears it.
    /// </summary>
    private bool syncing = false;

    /// <summary>
    /// Set in Awake; the instance property falls back to a scene search if it is read before then.
    /// </summary>
    private static GameController _instance;

    private Grid _grid;

    /// <summary>
    /// Number added to each spawned map object's name. It goes up once per spawn and is never reset
    /// here, so names stay distinct.
    /// </summary>
    private int spawnId;

    /// <summary>
    /// Copied into Time.timeScale in Start and in every Update, so an inspector change takes effect
    /// on the next frame and speeds up every timer driven by Time.deltaTime.
    /// </summary>
    [Range(1f, 100f)]
    public float timeScale = 1.0f;

    /// <summary>
    /// Position of the last piece placed by a placeMany unit. It stays null until the first one is
    /// placed and is used to find the direction of the line being drawn.
    /// </summary>
    private Vector3? lastWallPosition = null;
    /// <summary>
    /// One tenth of the step between the last two placeMany pieces, passed to
    /// MoveGridObjectToEmptyLot when the cursor copy moves to its next lot.
    /// </summary>
    private Vector3 lastOffset;
    
    /// <summary>
    /// Set when the player accepts paying a purchase shortfall in gems, so the retried
    /// PurchaseBuilding skips the resource check; SendMapObjectAdd sends it and then clears it.
    /// </summary>
    bool isUseGemToBuyBuilding = false;
    /// <summary>
    /// Same role for upgrades: it lets the retried UpgradeBuilding through, and
    /// SendMapObjectUpgrade sends it and then clears it.
    /// </summary>
    bool isUseGemToUpgradeBuilding = false;
    /// <summary>
    /// Gems needed to cover the current shortfall, set when the insufficient-resource dialog is
    /// built, sent with the next add or upgrade request and then reset to 0.
    /// </summary>
    public float gemCostToBuyMissingResources = 0f;

	void Awake()
	{
        _instance = this;
	}
	
	// Use this for initialization
	IEnumerator Start () 
    {
        // The troop root is created first because SpawnTroops at the end of Start parents troops
        // under it.
        SetupTroopParent();

        Time.timeScale = timeScale;

        // The flag is raised before Send so that even a callback that runs at once leaves it
        // cleared and lets the wait loop below end.
        syncing = true;
        (new AccountDetailsRequest()).Send((response)=>
            { 
                // The response is applied in order: account details, then script data, then
                // virtual goods; syncing is cleared only after all three.
                game.AccountDetailsUpdate(response);
                game.SyncData(response.ScriptData);
                game.SyncVirtualGoods(response.VirtualGoods);
                
                syncing = false;
            });

        // Yields one frame at a time; Start does not go past this loop until the callback has run.
        while (syncing)
        {
            yield return null;
        }

        // To be safe, load GUI scene before anything else.
		yield return LevelLoader.LoadGui("Gui");
        
        // Runs after the GUI scene is loaded: load game data, mark this as the player map, create
        // map objects, fill storages, then spawn troops.
        game.Load();
        Game.isPlayerMap = true;
        CreateMapObjects();
        Game.instance.FillAllStorages();
        SpawnTroops();

        // Plays voice clip 4 of the Secretary leader, but only when such a hero exists and there
        // are no new defense mails.
        HeroInstance hero = game.GetHeroLeader(LeaderType.Secretary);
        if (hero != null && game.newDefenseMails.Count <= 0)
        {
            hero.definition.PlayVoice(4);
        }

        yield break;
	}
    
	// Update is called once per frame
	void Update () 
    {
        // Reapplied every frame so inspector edits made during play take effect.
        Time.timeScale = timeScale;
        // Each positive revive timer drops by deltaTime times heroReviveRate; with rate 2 and a
        // 0.5 s frame it drops by 1. A timer at or below zero is set to 0, so a small overshoot is
        // cleared on the next frame.
        if (game.heroes.Count > 0)
        {
            for (int i = 0; i < game.heroes.Count; i++)
            {
                if (game.heroes[i].timeTillRevive > 0)
                {
                    game.heroes[i].timeTillRevive -= Time.deltaTime * game.heroReviveRate;
                }
                else
                {
                    game.heroes[i].timeTillRevive = 0;
                }
            }
        }

        // Shield timers only count down while positive and are not clamped, so they can end
        // slightly below zero.
        if (game.shield1Timer > 0)
        {
            game.shield1Timer -= Time.deltaTime;
        }
        
        if (game.shield2Timer > 0)
        {
            game.shield2Timer -= Time.deltaTime;
        }
        
        if (game.shield7Timer > 0)
        {
            game.shield7Timer -= Time.deltaTime;
        }
	}
    
    /// <summary>
    /// Saves when the application is paused; resuming does not trigger a save.
    /// </summary>
    void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            game.Save();
        }
    }

    void OnApplicationQuit()
    {
        game.Save();
    }
    
    void OnDestroy()
    {
        // Clears the flag that Start set, so Game.isPlayerMap is false once this scene's
        // controller is gone.
        Game.isPlayerMap = false;
    }
	
	// Public properties

	public static GameController instance
	{
		get
		{
			// Lazy lookup covers reads that happen before Awake or from objects created ahead of
			// this one.
			if(_instance == null)
			{
				_instance = GameObject.FindObjectOfType<GameController>();
			}
			return _instance;
		}
	}
	
	public Grid grid
	{
		get
		{
		    // The Grid is found once in the scene and cached; it stays null if the scene has none.
		    if (_grid == null)
            {
				_grid = GameObject.FindObjectOfType<Grid>();
            }
			return _grid;
		}
	}
	
	/// <summary>
	/// Virtual, so a subclass can return another map; CreateMapObjects and the building code read
	/// the map through this property.
	/// </summary>
	public virtual Map map 
	{ 
		get
		{
		    return game.map;
		}
	}
	
	public Game game 
	{ 
		get
		{
		    return Game.instance;
		}
	}
    
    
    // Map and object logic

    protected void CreateMapObjects()
    {        
        // Skips creation when there is no map; otherwise one grid object is spawned for each
        // MapObject the map enumerates.
        if (map)
        {
            foreach (MapObject mapObject in map)
            {
                SpawnMapObject(mapObject);
            }
        }
    }
    
    void ClearMapObjects()
    {
        grid.Clear();
    }
    
    /// <summary>
    /// Resolves the unit definition from idString; an unknown id logs an error and returns null,
    /// and CreateMapObjects ignores that result.
    /// </summary>
    protected GridObject SpawnMapObject(MapObject mapObject)
    {
        UnitDatabase unitDatabase = UnitDatabase.instance;
        UnitDefinition unitDefinition = unitDatabase.GetUnitById(mapObject.idString);
        if (unitDefinition == null)
        {
            Debug.LogError("No Unit Definition with name: " + mapObject.idString);
            return null;
        }
        
        GameObject gridObjectPrefab = BuildingPool.Spawn(unitDefinition, Vector3.zero, Quaternion.identity);
        GridObject gridObject = gridObjectPrefab.GetComponent<GridObject>();

        gridObject.transform.parent = grid.transform;
        // Map x/y are treated as the footprint corner, and half the size is added to centre the
        // object; x=10 with size.x=3 gives 11.5. The height is 0.01.
        gridObject.transform.localPosition = new Vector3(mapObject.x + gridObject.size.x * 0.5f, .01f, mapObject.y + gridObject.size.y * 0.5f);
        
        // Snaps the position before the object is registered with the grid.
        gridObject.SnapToGrid();
		grid.Add(gridObject);
        
        gridObject.name += " #" + spawnId++;       
        // Broadcasts EnterPassiveMode to the object's components; DontRequireReceiver means no
        // error when none of them handles it.
        gridObject.gameObject.SendMessage("EnterPassiveMode", SendMessageOptions.DontRequireReceiver);
        
        gridObject.mapObject = mapObject;

        gridObject.gameObject.layer = LayerMask.NameToLayer("PlayerUnit");

        return gridObject;
    }
        
    /// <summary>
    /// numTroops is shared across all unit types, so maxTroops caps the total. With maxTroops 20
    /// and entries a:15, b:10, it spawns 15 of a and 5 of b, and dictionary order decides which
    /// type is cut. Unknown ids are skipped and don't count toward the cap.
    /// </summary>
    protected virtual void SpawnTroops()
    {
        // Create the troops from the original attack
        
        int expectedTroops = (int)game.maxTroops;
        int numTroops = 0;

        foreach (KeyValuePair<string, int> kvp in game.troopDictionary)
        {
            UnitDefinition unitDefinition = UnitDatabase.instance.GetUnitById(kvp.Key);
            if (unitDefinition != null)
            {
                var count = kvp.Value;
                for (int j=0; j<count && numTroops < expectedTroops; numTroops++, j++)
                {
                    SpawnTroop(unitDefinition);
                }
            }
        }
    }
    
    /// <summary>
    /// Tops up troops already present. Troops already spawned of each type count toward the cap,
    /// and the loop starts at that count. With a:10, 6 spawned and room left, 4 more spawn. If more
    /// are spawned than the count, none are added, but they still use up the cap.
    /// </summary>
    public void SpawnUpdatedTroops()
    {
        // Create the troops from the original attack
        
        int expectedTroops = (int)game.maxTroops;
        int numTroops = 0;

        foreach (KeyValuePair<string, int> kvp in game.troopDictionary)
        {
            UnitDefinition unitDefinition = UnitDatabase.instance.GetUnitById(kvp.Key);
            if (unitDefinition == null)
            {
                continue;
            }
            
            var count = kvp.Value;
            var spawnedCount = OBREZA.Troop.CountSpawned(unitDefinition.idString);
            numTroops += spawnedCount;
            for (int j=spawnedCount; j<count && numTroops < expectedTroops; numTroops++, j++)
            {
                SpawnTroop(unitDefinition);
            }
        }
    }

    /// <summary>
    /// Places the troop within ±2 units on x and z of the first army camp, or at the origin when
    /// there is no camp. It logs an error and spawns nothing when the definition is missing.
    /// </summary>
    protected void SpawnTroop(UnitDefinition troopUnitDefinition)
    {
        if (troopUnitDefinition)
        {
            Vector3 pos = Vector3.zero;
            if (OBREZA.ArmyCamp.instances.Count != 0)
            {
                pos = OBREZA.ArmyCamp.instances[0].gameObject.transform.position;
                pos.x += UnityEngine.Random.Range(-2.0f, 2.0f);
                pos.z += UnityEngine.Random.Range(-2.0f, 2.0f);
            }

            GameObject troop = Instantiate(troopUnitDefinition.prefab, pos, Quaternion.identity) as GameObject;
            troop.name = troopUnitDefinition.name;
            troop.transform.parent = troopParent.transform;
            return;
        }
        
        Debug.LogError("Unable to release troop.");
    }

	/// <summary>
	/// Only creates a grid object from the prefab and attaches it to the cursor; nothing enters the
	/// map until PurchaseBuilding commits it.
	/// </summary>
	public void SpawnBuilding(GameObject buildingPrefab, bool addToMap = true)
	{
        GridObject gridObject = grid.SpawnGridObject(buildingPrefab);
		GridCursor.instance.Attach(gridObject);
	}
	
	/// <summary>
	/// Detaches before destroying so the cursor isn't left holding a destroyed object; does nothing
	/// when no object is attached.
	/// </summary>
	public void CancelBuilding()
	{
        GridObject gridObject = GridCursor.instance.gridObject;
        if (gridObject)
        {
            GridCursor.instance.Detach();
            Destroy(gridObject.gameObject);
        }        
	}

    /// <summary>
    /// Runs when no builder is free. It finds the map object with the most construction time left,
    /// where the strict comparison keeps the first of equal times, and offers to finish it for
    /// gems. For example, 1200 s left with TimePerGem 60 costs 20 gems.
    /// </summary>
    void CheckBuilders()
    {
        int indexToFinish = 0;
        float biggestTime = 0;
        for (int i = 0; i < Game.instance.map.mapObjects.Count; i++)
        {
            if (Game.instance.map.mapObjects[i].constructionTime > 0 && biggestTime < Game.instance.map.mapObjects[i].constructionTime )
            {
                biggestTime = Game.instance.map.mapObjects[i].constructionTime;
                indexToFinish  = i;
            }
        }

        if (biggestTime > 0)
        {
            float gemToFinish = Mathf.Ceil(biggestTime / GameConfig.TimePerGem);
            bool isEnoughGem = true;
            if (Game.instance.gems < gemToFinish)
            {
                isEnoughGem = false;
            }
            string title = Language.Get("noBuilder", "UIStrings");
            string body = Language.Get("noBuilderText", "UIStrings");
            // Fills the localized text with {0} as the gem cost and {1} as the name of the unit
            // that would be finished.
            body = string.Format(body, gemToFinish, Game.instance.map.mapObjects[indexToFinish].unit.name);

            // On confirm, points the cursor at the grid object at the same index, finishes it with
            // no second prompt, then puts back the object that was attached. This assumes
            // GetGridObjects returns objects in the same order as map.mapObjects.
            AlertPanel.Show(title, body, delegate(bool ok)
            {
                if (ok)
                {
                    GridObject gridObjectHold = GridCursor.instance.gridObject;
                    GridObject[] gridObects = GridCursor.instance.grid.GetGridObjects();
                    GridCursor.instance.gridObject = gridObects[indexToFinish];
                    Debug.Log("Finshing Building");
                    FinishBuilding(true);
                    GridCursor.instance.gridObject = gridObjectHold;
                }
            }, true);
        }
    }
	/// <summary>
	/// Commits the building attached to the cursor. It checks builders, the wall limit and
	/// resources (offering a gem top-up that re-enters this method), then charges, creates and
	/// registers the MapObject and sends it to the server.
	/// </summary>
	public void PurchaseBuilding()
	{
        GridObject gridObject = GridCursor.instance.gridObject;
        if (gridObject)
        {                      
            MapObject mapObject = gridObject.mapObject;
            
            // Only an object with no MapObject yet can be bought; one that already has a MapObject
            // just logs an error.
            if (!mapObject)
            {
                UnitDefinition unitDefinition = UnitDatabase.instance.GetUnitById(gridObject.unitId);
                // A new building is always priced from its first level entry.
                UnitLevel level = unitDefinition.levels[0];

                if (Game.instance.builders <= 0)
                {
                    CheckBuilders();
         
                    return;
                }
                
                // For walls the limit comes from the town hall level, 1-based: level 3 reads
                // quantities[2].
                if (unitDefinition.idString == "walls")
                {
                    int count = Game.instance.map.Count(unitDefinition);
                    int limit = unitDefinition.quantities[OBREZA.TownHall.level - 1];

                    if (count >= limit)
                    {
                        AlertPanel.LocalizedShow("maxWallsBuilt", "maxWallsBuiltText",
                            delegate(bool ok) {/*no callback needed*/ }, false);

                        return;
                    }
                }

                // Works out the shortfall only for gold and elixir. With cost 1000, gold 400 and
                // GoldPerGem 100, 600 is missing and the top-up costs 6 gems. Dark elixir and gem
                // costs get no shortfall figure here.
                if (!isUseGemToBuyBuilding && !game.CanChargeResource(level.costType, level.cost))//Check can pay via golds and elixir
                {
                    MasterAudio.PlaySoundAndForget("UI Error");
                    float missingResource = 0f;
                    switch (level.costType)
                    {
                        case ResourceType.Gold:
                            missingResource = level.cost - game.gold;
                            gemCostToBuyMissingResources = Mathf.Ceil(missingResource / GameConfig.GoldPerGem);
                            break;
                        case ResourceType.Elixir:
                            missingResource = level.cost - game.elixir;
                            gemCostToBuyMissingResources = Mathf.Ceil(missingResource / GameConfig.ElixirPerGem);
                            break;
                    }

                    string title = Language.Get("buildResourceInsufficient", "UIStrings");
                    string body = null;
                    switch (level.costType)
                    {
                        case ResourceType.Gold:
                            body = Language.Get("buildGoldInsufficientText", "UIStrings");
                            break;
                        case ResourceType.Elixir:
                            body = Language.Get("buildElixirInsufficientText", "UIStrings");
                            break;
                        case ResourceType.DarkElixir:
                            body = Language.Get("buildDarkElixirInsufficientText", "UIStrings");
                            break;
                        case ResourceType.Gems:
                            body = Language.Get("buildGemsInsufficientText", "UIStrings");
                            break;
                    }			
                    bool isEnoughGem = true;
                    // A gem top-up is offered only for gold or elixir costs and only when the
                    // player has at least the computed number of gems.
                    if (level.costType == ResourceType.Gems || level.costType == ResourceType.DarkElixir || Game.instance.gems < gemCostToBuyMissingResources)
                    {
                        isEnoughGem = false;
                    }

                    // The text receives {0} as the missing amount and {1} as the gem cost.
                    body = string.Format(body, missingResource, gemCostToBuyMissingResources);
                  
                    // On confirm, a player short on gems is sent to the shop's treasure section.
                    // Otherwise the gems are charged, the flag is set and PurchaseBuilding runs
                    // again, now passing the resource check.
                    AlertPanel.Show(title, body, delegate(bool ok)
                    {
                        if (ok)
                        {
                            if (!isEnoughGem)
                            {
                                GuiController.instance.shopPanel.ShowTreasure();
                                GuiController.instance.PushPanelAfterGoHome(GuiController.instance.shopPanel);
                            }
                            else
                            {
                                isUseGemToBuyBuilding = true;
                                //minus gem a and buy
                                game.ChargeResource(ResourceType.Gems, gemCostToBuyMissingResources);
                                PurchaseBuilding();
                            }
                        }
                    }, true);
                }

                // ChargeResource is tried first. With the gem flag set, the building is placed
                // either way, and the stored gold or elixir is then set to 0 because gems paid the
                // rest.
                if (game.ChargeResource(level.costType, level.cost) || isUseGemToBuyBuilding)//Plop the building
                {
                    if (isUseGemToBuyBuilding)
                    {
                        switch (level.costType)
                        {
                            case ResourceType.Gold:
                            Game.instance.gold = 0;
                                break;
                            case ResourceType.Elixir:
                            Game.instance.elixir = 0;
                                break;
                        }
                    }

                    // The sound depends on whether the level has a build time.
                    if (level.time > 0)
                    {
                        MasterAudio.PlaySoundAndForget("se_015");
                    }
                    else
                    {
                        MasterAudio.PlaySoundAndForget("se_021");
                    }

                    mapObject = new MapObject(1);
                    mapObject.idString = unitDefinition.idString;
                    
                    // For placeMany units the cursor object stays as a template. A copy is
                    // committed at its position, and the cursor object moves on to the next empty
                    // lot.
                    if (unitDefinition.placeMany)
                    {
                        GridObject newGridObject = GridObject.Instantiate(gridObject, gridObject.transform.position, Quaternion.identity) as GridObject;
                        newGridObject.transform.parent = grid.transform;
        
                        newGridObject.SnapToGrid();
                        newGridObject.mapObject = mapObject;
                        newGridObject.UpdateMapObjectPosition();
                        map.Add(mapObject);
                        mapObject.StartConstruction(true);

                        // A new line starts on the first piece or when the new piece is more than
                        // 1 unit from the last one, using a default offset of 0.1 to the right.
                        // Otherwise the offset follows the step: from (3,0,5) to (4,0,5) gives
                        // (0.1,0,0).
                        if (lastWallPosition == null || 
                            Vector3.Distance(lastWallPosition.Value, newGridObject.transform.position) > 1)
                        {
                            Debug.Log("Begin New Snake");
                            lastOffset = Vector3.right * 0.1f;
                            lastWallPosition = newGridObject.transform.position;
                        }
                        else
                        {
                            lastOffset = (newGridObject.transform.position - lastWallPosition.Value) * 0.1f;
                            lastWallPosition = newGridObject.transform.position;
                        }
                        
                        grid.MoveGridObjectToEmptyLot(gridObject, lastOffset);
                    }
                    else
                    {
                        // A single placement commits the cursor object itself and then detaches
                        // it, so the cursor is free for the next build.
                        gridObject.mapObject = mapObject;
                        gridObject.UpdateMapObjectPosition();
                        map.Add(mapObject);
                        mapObject.StartConstruction(false);

                        GridCursor.instance.Detach();
                    }
                    // The server is told only after the object is in the map and construction has
                    // started, so the payload has its final position and id.
                    SendMapObjectAdd(mapObject);
                }
            }
            else
            {
                Debug.LogError("Trying to commit building that already has a map object");
            }
        }
	}
	
	/// <summary>
	/// Upgrades the MapObject of the cursor object, which must exist because it is read without a
	/// check. Level is 1-based, so level 2 reads levels[2], the third entry, as the target.
	/// </summary>
	public void UpgradeBuilding()
	{
        GridObject gridObject = GridCursor.instance.gridObject;
        if (gridObject)
        {
        
            MapObject mapObject = gridObject.mapObject;
            UnitDefinition unitDefinition = gridObject.mapObject.unit;       
            int currentLevelIndex = mapObject.level - 1;
            UnitLevel level = unitDefinition.levels[currentLevelIndex + 1];
            

            if (Game.instance.builders <= 0)
            {
                CheckBuilders();

                return;
            }

            // Requirements are checked before resources, and failing them only plays the error
            // sound.
            if (CheckUpgradeRequirements(level))
            {
                if (!isUseGemToUpgradeBuilding && !game.CanChargeResource(level.costType, level.cost))
                {                    
                    MasterAudio.PlaySoundAndForget("UI Error");

                    float missingResource = 0f;
                    switch (level.costType)
                    {
                        case ResourceType.Gold:
                            missingResource = level.cost - game.gold;
                            gemCostToBuyMissingResources = Mathf.Ceil(missingResource / GameConfig.GoldPerGem);
                            break;
                        case ResourceType.Elixir:
                            missingResource = level.cost - game.elixir;
                            gemCostToBuyMissingResources = Mathf.Ceil(missingResource / GameConfig.ElixirPerGem);
                            break;
                    }

                    string title = Language.Get("buildResourceInsufficient", "UIStrings");
                    string body = null;

                    bool isEnoughGem = true;
                    // When the top-up isn't possible, the gems-insufficient text is shown without
                    // format arguments. Otherwise the cost-type text gets the shortfall and gem
                    // cost, as in PurchaseBuilding.
                    if (level.costType == ResourceType.Gems || level.costType == ResourceType.DarkElixir || Game.instance.gems < gemCostToBuyMissingResources)
                    {
                        isEnoughGem = false;
                        body = Language.Get("buildGemsInsufficientText", "UIStrings");
                    }
                    else
                    {
                        switch (level.costType)
                        {
                            case ResourceType.Gold:
                                body = Language.Get("buildGoldInsufficientText", "UIStrings");
                                break;
                            case ResourceType.Elixir:
                                body = Language.Get("buildElixirInsufficientText", "UIStrings");
                                break;
                            case ResourceType.DarkElixir:
                                body = Language.Get("buildDarkElixirInsufficientText", "UIStrings");
                                break;
                            case ResourceType.Gems:
                                body = Language.Get("buildGemsInsufficientText", "UIStrings");
                                break;
                        }

                        body = string.Format(body, missingResource, gemCostToBuyMissingResources);

                    }
                    // Same confirm flow as in PurchaseBuilding: either open the shop's treasure
                    // section, or charge gems, set the upgrade flag and run UpgradeBuilding again.
                    AlertPanel.Show(title, body, delegate(bool ok)
                    {
                        if (ok)
                        {
                            if (!isEnoughGem)
                            {
                                GuiController.instance.shopPanel.ShowTreasure();
                                GuiController.instance.PushPanelAfterGoHome(GuiController.instance.shopPanel);
                            }
                            else
                            {
                                isUseGemToUpgradeBuilding = true;
                                //minus gem a and buy
                                game.ChargeResource(ResourceType.Gems, gemCostToBuyMissingResources);
                                UpgradeBuilding();
                            }
                        }

                    }, true);
                }
               
                // As with purchase, the charge is tried first, and a gem-funded upgrade then sets
                // the gold or elixir store to 0.
                if (game.ChargeResource(level.costType, level.cost) || isUseGemToUpgradeBuilding)//Upgrade the building
                {
                    if (isUseGemToUpgradeBuilding)
                    {
                        switch (level.costType)
                        {
                            case ResourceType.Gold:
                                Game.instance.gold = 0;
                                break;
                            case ResourceType.Elixir:
                                Game.instance.elixir = 0;
                                break;
                        }
                    }

                    if (level.time > 0)
                    {
                        MasterAudio.PlaySoundAndForget("se_015");
                    }
                    else
                    {
                        MasterAudio.PlaySoundAndForget("se_021");
                    }
                    
                    mapObject.StartConstruction(true);
                    
                    // Closes the current panel and, if a ContextWidget is in the scene, turns its
                    // buttons back on before the server is told.
                    GuiController.instance.PopPanel();
                    
                    ContextWidget widget = FindObjectOfType<ContextWidget>();
                    if (widget != null)
                    {
                        widget.ActivateButtons();
                    }

                    SendMapObjectUpgrade(mapObject);
                }
                else
                {
                    MasterAudio.PlaySoundAndForget("UI Error");
                }
            }
            else
            {
                MasterAudio.PlaySoundAndForget("UI Error");
            }
        }
	}
	
	/// <summary>
	/// The version with a prompt: the player must confirm the gem cost first.
	/// </summary>
	public void FinishBuilding()
	{
        FinishBuilding(false);
	}

    /// <summary>
    /// The cost is construction time divided by TimePerGem, rounded up; 150 s at 60 s per gem costs
    /// 3 gems. It returns quietly with no cursor object, no MapObject or no time left.
    /// </summary>
    public void FinishBuilding(bool skipPrompt)
    {
        GridObject gridObject = GridCursor.instance.gridObject;
        if (gridObject == null)
        {
            Debug.Log("Finshing Building gridObject == null");
            return;
        }
        if (gridObject.mapObject == null)
        {
            Debug.Log("Finshing Building mapObject == null");
            return;
        }
        MapObject mapObject = gridObject.mapObject;
        float constructionTime = mapObject.constructionTime;
        if (constructionTime <= 0)
        {
            return;
        }
        float cost = Mathf.Ceil(constructionTime / GameConfig.TimePerGem);

        Debug.Log("Finshing Building Localized Show");
        // CheckBuilders uses the no-prompt path because it has already asked the player.
        if (skipPrompt)
        {
            if (game.ChargeResource(ResourceType.Gems, cost))
            {
                Debug.Log("Finishing the building for " + cost + " gems.");
                MasterAudio.PlaySoundAndForget("se_021");
                mapObject.constructionTime = 0;
                mapObject.underConstruction = true;
                SendMapObjectFinish(mapObject);
            }
            else
            {
                Debug.Log("Finishing the buidling requires " + cost + " gems.");
                MasterAudio.PlaySoundAndForget("UI Error");
            }
        }
        else
        {
            // The gem cost is passed into the localized confirm text; the charge and reset happen
            // only if the player accepts.
            AlertPanel.LocalizedShow("gemUseConfirm", "gemUseConfirmText", cost, delegate(bool value)
            {
                if (value)
                {
                    if (game.ChargeResource(ResourceType.Gems, cost))
                    {
                        Debug.Log("Finishing the building for " + cost + " gems.");
                        MasterAudio.PlaySoundAndForget("se_021");
                        mapObject.constructionTime = 0;

                        SendMapObjectFinish(mapObject);
                    }
                    else
                    {
                        Debug.Log("Finishing the buidling requires " + cost + " gems.");
                        MasterAudio.PlaySoundAndForget("UI Error");
                    }
                }
            }, true, false);
        }
    }

    /// <summary>
    /// Logs level, remaining construction time and boost time, then opens the info panel for the
    /// object's MapObject.
    /// </summary>
    public void DescribeBuilding()
	{
        GridObject gridObject = GridCursor.instance.gridObject;
        if (gridObject)
        {
            MapObject mapObject = gridObject.mapObject;
            
            if (mapObject)
            {
                Debug.Log(mapObject.idString + " level " + mapObject.level + (mapObject.underConstruction ? " (remaining construction time: " + mapObject.constructionTime + ")" : string.Empty) + (mapObject.remainingBoostTime > 0 ? " (remaining boost: " + mapObject.remainingBoostTime + "s)" : string.Empty));
                GuiController.instance.ShowInfo(mapObject);
            }
        }
    }
    
    /// <summary>
    /// The cost comes from the first BoostCost property at the current level; a missing or zero
    /// cost means the unit can't be boosted. A successful boost adds 86400 s (24 h) to any boost
    /// time still left.
    /// </summary>
    public void BoostProduction()
    {
        GridObject gridObject = GridCursor.instance.gridObject;
        if (gridObject)
        {
            MapObject mapObject = gridObject.mapObject;
            
            if (mapObject)
            {
                UnitDefinition unitDefinition = mapObject.unit;
                                
                float cost = 0f;
                foreach (UnitProperty property in unitDefinition.properties)
                {
                    if (property.type == UnitPropertyType.BoostCost)
                    {
                        cost = property.GetValueForLevel(mapObject.level);
                        break;
                    }
                }
                
                if (cost > 0)
                {
                
                    if (game.ChargeResource(ResourceType.Gems, cost))
                    {
                        Debug.Log("Boosting production for " + cost + " gems.");
                        MasterAudio.PlaySoundAndForget("UI Buy");

                        mapObject.remainingBoostTime += 60 * 60 * 24;
                    }
                    else
                    {
                        Debug.Log("Boosting production requires " + cost + " gems.");
                        MasterAudio.PlaySoundAndForget("UI Error");
                    }
                }
                else
                {
                    Debug.Log(unitDefinition.name + " at level " + mapObject.level + " can not be boosted.");
                    MasterAudio.PlaySoundAndForget("UI Error");
                }
            }
        }
    }

    /// <summary>
    /// Every requirement is checked without stopping early, so each failing one is logged. Only
    /// TownHallLevel requirements are evaluated; other types pass.
    /// </summary>
    public bool CheckUpgradeRequirements(UnitLevel level)
    {
        bool requirementsMet = true;

        foreach (UnitUpgradeRequirement requirement in level.upgradeRequirements)
        {
            UnitUpgradeRequirementType type = requirement.type;
            switch (type)
            {   
                case UnitUpgradeRequirementType.TownHallLevel:
                    if (townHallLevel < requirement.value)
                    {
                        Debug.Log("Town Hall level is " + townHallLevel + " but level " + requirement.value + " is required.");
                        requirementsMet = false;
                    }
                    break;
            }
        }

        return requirementsMet;
    }

    /// <summary>
    /// Returns the level of the first town_hall in the map, or 0 when there is none, so any
    /// TownHallLevel requirement of 1 or more fails.
    /// </summary>
    public int townHallLevel
    {
        get
        {
            int level = 0;
            foreach (MapObject mapObject in map)
            {
                if (mapObject.unit.idString == "town_hall")
                {
                    level = mapObject.level;
                    break;
                }
            }
            return level;
        }
    }
    #region webrequest
    /// <summary>
    /// Builds the add payload before clearing the gem fields, so a gem-funded purchase is reported
    /// together with its gem cost.
    /// </summary>
    private void SendMapObjectAdd(MapObject mapObject)
    {
        GSRequestData parameters = new GSRequestData();
        parameters.AddString("idString", mapObject.idString);
		parameters.AddNumber("x", mapObject.x);
		parameters.AddNumber("y", mapObject.y);
		parameters.AddNumber("uniqueId", mapObject.uniqueId);
        parameters.AddBoolean("isUseGemToBuyBuilding", isUseGemToBuyBuilding);
        parameters.AddNumber("gemCostToBuyMissingResources", gemCostToBuyMissingResources);

        // Crossbow and inferno tower also send their mode, and traps send their state.
        if(mapObject.idString == "crossbow")
        {
            parameters.AddString("mode", mapObject.XbowMode.ToString());
        }

        if (mapObject.idString == "inferno_tower")
        {
            parameters.AddString("mode", mapObject.infernoMode.ToString());
        }
        if (mapObject.isTrap)
        {
            parameters.AddString("state", mapObject.trapState);
        }
        isUseGemToBuyBuilding = false;
        gemCostToBuyMissingResources = 0;
        
        // The building count picks the achievement code for counts 3, 4 and 5; other counts still
        // send the event, with no shortCode.
        if (mapObject.idString == "kinomusualtar")
        {
            int count = Game.instance.GetBuildingCount(mapObject.idString);
            GSRequestData achievementParameters = new GSRequestData();
            switch (count)
            {
                case 3:
                    achievementParameters.AddString("shortCode", "AR_PLACE_ALTAR_3");
                    break;
                case 4:
                    achievementParameters.AddString("shortCode", "AR_PLACE_ALTAR_4");
                    break;
                case 5:
                    achievementParameters.AddString("shortCode", "AR_PLACE_ALTAR_5");
                    break;
            }
            GameClient.SendEventRequest("REWARD_ACHIEVEMENTS", "EVENT_DATA", achievementParameters);
        }
        GameClient.SendEventRequest("MAP_ADD_UNIT", "UNIT_DATA", parameters);
    }
    
    /// <summary>
    /// Sends the upgrade flag and gem cost, then clears them so the next upgrade starts with no
    /// top-up.
    /// </summary>
    private void SendMapObjectUpgrade(MapObject mapObject)
    {
		GSRequestData parameters = new GSRequestData();
		parameters.AddNumber("uniqueId", mapObject.uniqueId);
        parameters.AddBoolean("isUseGemToUpgradeBuilding", isUseGemToUpgradeBuilding);
        parameters.AddNumber("gemCostToBuyMissingResources", gemCostToBuyMissingResources);

        isUseGemToUpgradeBuilding = false;
        gemCostToBuyMissingResources = 0;
		GameClient.SendEventRequest("MAP_UPGRADE_UNIT", "UPGRADED_UNIT", parameters);
    }
    
    /// <summary>
    /// Sends only the uniqueId; the gem charge and the reset of construction time have already
    /// happened locally.
    /// </summary>
    private void SendMapObjectFinish(MapObject mapObject)
    {
        int uniqueId = mapObject.uniqueId;
		GSRequestData parameters = new GSRequestData();
        parameters.AddNumber("uniqueId", uniqueId);

        GameClient.SendEventRequest("MAP_FINISH_NOW", "EVENT_DATA", parameters);
    }
    #endregion
}
