/*
 * Holds one placed object's saved state: unit id, level, health, position, construction timing,
 * trap state, weapon mode, ammo, float properties and string metadata. It converts this state to
 * and from SimpleJSON. Its UnitDefinition is looked up lazily from UnitDatabase by idString and
 * supplies size, resource type, upgrade times and per-level stats. Constructors, moves,
 * serialization and construction changes post MapMessage notices on the shared message bus.
 * FinishConstruction also raises the level, grants experience and sends GameSparks events.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
using Apex.Services;
using OBREZA;

[System.Serializable]
public class MapObject {
	public string idString;
	public bool isTakenoko = false;
	public int level = 0;
	public float health = 0;
	/// <summary>
	/// Holds the last JSONClass built by ToJSON, or the node given to FromJSON, which is null when
	/// that node is not a JSONClass.
	/// </summary>
	public JSONClass json;
	
	public Dictionary<string, string> metadata;
	
	/// <summary>
	/// Map.Add replaces this value; FromJSON keeps the current value when the node has no uniqueId.
	/// </summary>
	public int uniqueId = 0;
	/// <summary>
	/// Set to the current local time string in both constructors, then replaced by any saved value
	/// in FromJSON.
	/// </summary>
	public string lastUpdate;
	
	private float _x;
	public float x {
		get {
			return _x;
		}
		set {
			_x = value;
		}
	}
	
	private float _y;
	public float y {
		get {
			return _y;
		}
		set {
			_y = value;
		}
	}

	private float _lastMovedTime;
	/// <summary>
	/// Returns without posting anything when the position is unchanged; passing sendMessage false
	/// moves the object silently.
	/// </summary>
	public void Move(float newX, float newY, bool sendMessage = true) {
		if( x == newX && y == newY ) return;
		x = newX;
		y = newY;
		if( sendMessage ) {
			GameServices.messageBus.Post<MapMessage>(new MapMessage {
				type = MapMessage.Type.DidMoveMapObject,
				mapObject = this
        	});
		}
	}
	
	public float constructionTime;
	public bool underConstruction;
	
	private float _remainingBoostTime;
	/// <summary>
	/// Negative values are stored as 0, so setting -3 stores 0.
	/// </summary>
	public float remainingBoostTime {
		get {
			return _remainingBoostTime;
		}
		set {
			_remainingBoostTime = Mathf.Max(0, value);
		}
	}
    public List<MapObjectProperty> properties;
    /// <summary>
    /// The getter returns 0 for a missing key, which looks the same as a stored 0; use
    /// HasNonUnitProperty to tell them apart. The setter updates the first matching entry or
    /// appends a new one.
    /// </summary>
    public float this[ string key ]
    {
        get
        {
            float value = 0;
            foreach (var prop in properties)
            {
                if (prop.key.Equals(key))
                {
                    value = prop.value;
                    break;
                }
            }
            return value;
        }
        set
        {
            foreach (var prop in properties)
            {
                if (prop.key.Equals(key))
                {
                    prop.value = value;
                    return;
                }
            }

            MapObjectProperty property = new MapObjectProperty();
            property.key = key;
            property.value = value;
            properties.Add(property);
        }
    }
    /// <summary>
    /// Read from the unit definition at the current level, not from the properties list.
    /// </summary>
    public float this[UnitPropertyType propertyType]
    {
        get
        {
            return unit.GetProperty(propertyType, level);
        }
    }
    public bool HasNonUnitProperty(string key)
    {
        foreach (var prop in properties)
        {
            if (prop.key.Equals(key))
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Saved and loaded under "mode" only when idString is "crossbow".
    /// </summary>
    public XBow.Mode XbowMode = XBow.Mode.AirAndGround;
	public InfernoTower.Mode infernoMode;

    /// <summary>
    /// Always written by ToJSON, but FromJSON reads it only for crossbows and inferno towers.
    /// </summary>
    public int ammoLeft = 0;
    /// <summary>
    /// True for exactly six idStrings; "tesla" is also the only hybrid trap.
    /// </summary>
    public bool isTrap
    {
        get
        {
            bool value = false;
            if (idString == "bomb_trap")
            {
                value = true;
            }
            if (idString == "tesla")
            {
                value = true;
            }
            if (idString == "spring_trap")
            {
                value = true;
            }
            if (idString == "homing_bomb_trap")
            {
                value = true;
            }
            if (idString == "giant_bomb")
            {
                value = true;
            }
            if (idString == "air_bomb")
            {
                value = true;
            }
            return value;
        }
    }
    public bool isHybridTrap
    {
        get
        {
            bool value = false;
            if (idString == "tesla")
            {
                value = true;
            }
            return value;
        }
    }
    /// <summary>
    /// Written as "state" only for traps, and defaults to "armed" when loading a trap without one.
    /// </summary>
    public string trapState = "armed";
    /// <summary>
    /// Sets defaults, then posts DidCreateMapObject followed by DidCreateNewMapObject while
    /// playing.
    /// </summary>
    public MapObject(int dummy)
	{
		System.DateTime dt = System.DateTime.Now;
		lastUpdate = dt.ToString();
		metadata = new Dictionary<string, string>();
		idString = "MapObject";
        properties = new List<MapObjectProperty>();
        XbowMode = XBow.Mode.AirAndGround;
        trapState = "armed";
        if (Application.isPlaying)
        {
            GameServices.messageBus.Post<MapMessage>(new MapMessage
            {
                type = MapMessage.Type.DidCreateMapObject,
                mapObject = this
            });
            GameServices.messageBus.Post<MapMessage>(new MapMessage
            {
                type = MapMessage.Type.DidCreateNewMapObject,
                mapObject = this
            });
		}
	}
	
	/// <summary>
	/// Defaults are set before FromJSON so fields the node lacks keep them. FromJSON posts
	/// DidDeserializeMapObject first, then DidCreateMapObject and DidCreateSerializedMapObject
	/// follow.
	/// </summary>
	public MapObject(JSONNode node) {
		System.DateTime dt = System.DateTime.Now;
		lastUpdate = dt.ToString();
	
		metadata = new Dictionary<string,string>();
		idString = "MapObject";
        properties = new List<MapObjectProperty>();
        XbowMode = XBow.Mode.AirAndGround;
        trapState = "armed";
        FromJSON(node);
		if( Application.isPlaying ) {
			GameServices.messageBus.Post<MapMessage>(new MapMessage {
				type = MapMessage.Type.DidCreateMapObject,
				mapObject = this
        	});
			GameServices.messageBus.Post<MapMessage>(new MapMessage {
				type = MapMessage.Type.DidCreateSerializedMapObject,
				mapObject = this
        	});
		}
	}
	
	/// <summary>
	/// The lookup is retried on each access while the cached value tests false and a database
	/// instance exists; once found, it is not redone if idString changes.
	/// </summary>
	public UnitDefinition unit {
		get {
			if( !_unitDefinition && UnitDatabase.instance ) {
				_unitDefinition = UnitDatabase.instance.GetUnitById(idString);
			}
			return _unitDefinition;
		}
	}
	
	/// <summary>
	/// Checks gold, then elixir, then dark elixir storage capacity; returns Gold when there is no
	/// unit or no storage property.
	/// </summary>
	public ResourceType resourceType {
		get {
			ResourceType type = ResourceType.Gold;
			if (unit)
            {
                if (unit.HasProperty(UnitPropertyType.StorageCapacityGold))
                {
					type = ResourceType.Gold;
                }
                else if (unit.HasProperty(UnitPropertyType.StorageCapacityElixir))
                {
					type = ResourceType.Elixir;
                }
                else if (unit.HasProperty(UnitPropertyType.StorageCapacityDarkElixir))
                {
					type = ResourceType.DarkElixir;
                }
            }

			return type;
		}
	}

	/// <summary>
	/// Falls back to 1 when the unit can't be resolved; height does the same.
	/// </summary>
	public float width {
		get {
			return unit ? unit.width : 1;
		}
	}
	public float height {
		get {
			return unit ? unit.height : 1;
		}
	}
	
	/// <summary>
	/// Replaces the json field with a new node. Modes are written as enum names, sharing the "mode"
	/// key between crossbows and inferno towers. DidSerializeMapObject is posted even when not
	/// playing.
	/// </summary>
	public JSONNode ToJSON()
	{
		json = new JSONClass();
		json.Add("idString", new JSONData(idString));
		json.Add("level", new JSONData(level));
		json.Add("health", new JSONData(health));
		json.Add("x", new JSONData(x));
		json.Add("y", new JSONData(y));
		json.Add("constructionTime", new JSONData(constructionTime));
		json.Add("underConstruction", new JSONData(underConstruction));
		json.Add("remainingBoostTime", new JSONData(remainingBoostTime));
		json.Add("uniqueId", new JSONData(uniqueId));
		json.Add("lastUpdate", new JSONData(lastUpdate));
		json.Add("isTakenoko", new JSONData(isTakenoko));
	    json.Add("ammoLeft", new JSONData(ammoLeft));
        if (idString == "crossbow")
        {
			json.Add("mode", new JSONData(XbowMode.ToString()));
            json.Add("ammoLeft", new JSONData(ammoLeft));
		}
	
		if (idString == "inferno_tower")
        {
			json.Add("mode", new JSONData(infernoMode.ToString()));
            json.Add("ammoLeft", new JSONData(ammoLeft));
		}
	
		if (isTrap)
		{
			json.Add("state", new JSONData(trapState));
		}
	
		JSONArray jsonProperties = new JSONArray();
		JSONClass jsonProperty;
		foreach (var prop in properties)
		{
			jsonProperty = new JSONClass();
			jsonProperty.Add("key", new JSONData(prop.key));
			jsonProperty.Add("value", new JSONData(prop.value));
			jsonProperties.Add(jsonProperty);
		}
		json.Add("properties", jsonProperties);
	
		if (metadata != null)
		{
			JSONClass jsonMetadata = new JSONClass();
			foreach (string key in metadata.Keys)
			{
				jsonMetadata.Add(key, new JSONData(metadata[key]));
			}
			json.Add("metadata", jsonMetadata);
		}

		GameServices.messageBus.Post<MapMessage>(new MapMessage {
			type = MapMessage.Type.DidSerializeMapObject,
            mapObject = this
        });
		return json;
	}
	
	/// <summary>
	/// idString is read first because unit, isTrap and the mode branches depend on it. A missing
	/// health falls back to the unit's Hitpoints at the loaded level.
	/// </summary>
	public void FromJSON(JSONNode node)
	{
		json = node as JSONClass;
		idString = node["idString"].Value;
		level = node["level"].AsInt;
	
		if( node["health"] != null ) {
			health = node["health"].AsFloat;
		} else {
			health = unit.GetProperty(UnitPropertyType.Hitpoints, level);
		}
			
		x = node["x"].AsFloat;
		y = node["y"].AsFloat;
		constructionTime = node["constructionTime"].AsFloat;
		underConstruction = node["underConstruction"].AsBool;
		remainingBoostTime = node["remainingBoostTime"].AsFloat;
		isTakenoko = node["isTakenoko"].AsBool;

        if (idString == "crossbow")
        {
            // Defaults of AirAndGround and 1500 ammo are written back into the node, which is also
            // kept in json; an unknown mode name makes Enum.Parse throw.
            if(node["mode"] == null) {
                node["mode"] = XBow.Mode.AirAndGround.ToString();
            }
            XbowMode = (XBow.Mode)(int)System.Enum.Parse(typeof(XBow.Mode), node["mode"]);
            if (node["ammoLeft"] == null)
            {
                node["ammoLeft"] = "1500";
            }
            ammoLeft = node["ammoLeft"].AsInt;
        }
		if (idString == "inferno_tower")
        {
			// Inferno towers default to SingleTarget and 750 ammo, written back into the node the
			// same way.
			if (node["mode"] == null) {
				node["mode"] = InfernoTower.Mode.SingleTarget.ToString();
			}
			infernoMode = (InfernoTower.Mode)(int)System.Enum.Parse(typeof(InfernoTower.Mode), node["mode"]);
            if (node["ammoLeft"] == null)
            {
                node["ammoLeft"] = "750";
            }
            ammoLeft = node["ammoLeft"].AsInt;
        }
        if (isTrap)
        {
            if (node["state"] == null)
            {
                node["state"] = "armed";
            }
            trapState = node["state"].Value;
        }

        // might not have Id's set by designers, will need to add this
        if (node["uniqueId"] != null) {
            uniqueId = node["uniqueId"].AsInt;
		}
		if (node["lastUpdate"] != null) {
			lastUpdate = node["lastUpdate"].Value;
		}
	
		// Properties and metadata are cleared and refilled in place, so entries absent from the
		// node are dropped.
		properties.Clear();
		JSONArray jsonProperties = node["properties"].AsArray;
		for( int i = 0; i < jsonProperties.Count; i++ ) {
			var jsonProperty = jsonProperties[i];
			var prop = new MapObjectProperty();
			prop.key = jsonProperty["key"].Value;
			prop.value = jsonProperty["value"].AsFloat;
			properties.Add(prop);
		}
		
        metadata.Clear();
		JSONClass jsonMetadata = node["metadata"].AsObject;
		foreach (string key in jsonMetadata.dict.Keys) {
			metadata[key] = (string)(jsonMetadata.dict[key]);
		}
	
		if( Application.isPlaying ) {
			GameServices.messageBus.Post<MapMessage>(new MapMessage {
				type = MapMessage.Type.DidDeserializeMapObject,
				mapObject = this
        	});
		}
	}
    /// <summary>
    /// Cache behind unit.
    /// </summary>
    UnitDefinition _unitDefinition = null;

	/// <summary>
	/// levels[i] holds the data for level i+1, so an object at level 2 reads levels[2] and takes
	/// that time as constructionTime. Boost time is reset and the build sound plays; sendMessage
	/// false skips the upgrade message.
	/// </summary>
	public void StartConstruction(bool sendMessage = true) {
		int currentLevelIndex = this.level - 1;
		var nextLevel = unit.levels[currentLevelIndex + 1];
		constructionTime = nextLevel.time;
		underConstruction = true;
		remainingBoostTime = 0;
		MasterAudio.PlaySoundAndForget("Unit Build", 1f, default(float?), 0f, null);

		Debug.Log("Started construction of "+idString+" from level "+this.level+" to level "+(this.level+1)+" (time "+constructionTime+"s).");
		
		if( sendMessage ) {
			GameServices.messageBus.Post<MapMessage>(new MapMessage {
				type = MapMessage.Type.DidStartMapObjectUpgrade,
				mapObject = this
        	});
		}
	}
	
	/// <summary>
	/// Does nothing but log when not under construction. The level is raised before the message is
	/// posted and before ExperienceGained is read, so experience uses the new level.
	/// </summary>
	public void FinishConstruction() {
		if( underConstruction ) {
			level++;
			constructionTime = 0;
			underConstruction = false;
			GameServices.messageBus.Post<MapMessage>(new MapMessage {
				type = MapMessage.Type.DidFinishMapObjectUpgrade,
				mapObject = this
        	});
            GuiController.instance.researchPanel.Refresh();
			int expBonus = 10;
			expBonus = (int) unit.GetProperty(UnitPropertyType.ExperienceGained, level);
            Game.instance.exp += expBonus;

            GameSparks.Core.GSRequestData data = new GameSparks.Core.GSRequestData();
            data.AddNumber("expValue", expBonus);
            GameClient.SendEventRequest("PLAYER_GAIN_EXP", "EVENT_DATA", data, false);
			// Town hall levels 3, 5 and 8 each set a matching achievement shortCode before the
			// reward request is sent.
			if (idString == "town_hall")
            {
                GameSparks.Core.GSRequestData data2 = new GameSparks.Core.GSRequestData();
                if (level == 3)
                {
                    data2.AddString("shortCode", "AR_TOWN_LV_3");
                }
                else if (level == 5)
                {
                    data2.AddString("shortCode", "AR_TOWN_LV_5");
                }
                else if (level == 8)
                {
                    data2.AddString("shortCode", "AR_TOWN_LV_8");
                }
                GameClient.SendEventRequest("REWARD_ACHIEVEMENTS", "EVENT_DATA", data2, false);
			}
			
			// Re-enables the context buttons when one ContextWidget exists in the scene.
			ContextWidget widgetContext = Object.FindObjectOfType<ContextWidget> ();
			if (widgetContext != null) {
				widgetContext.ActivateButtons();
			}

		} else {
			Debug.Log("The construction of "+idString+" has already finished.");
		}
	}
	
	/// <summary>
	/// Returns (time - constructionTime) / time using the next level's time; time 100 with
	/// constructionTime 25 gives 0.75, and a time of 0 gives 1.
	/// </summary>
	public float completionRate {
		get {
			int currentLevelIndex = this.level - 1;
			var nextLevel = unit.levels[currentLevelIndex + 1];
			float maxtime = nextLevel.time;
			var remaining = maxtime - constructionTime;
			return maxtime == 0 ? 1 : remaining / maxtime;
		}
	}
	
	/// <summary>
	/// Lets code write if (mapObject) as a reference null test.
	/// </summary>
	public static implicit operator bool(MapObject mapObject) {
		return !ReferenceEquals(mapObject, null);
	}
}
