/*
 * Holds a map layout: its size, its placed MapObjects, its hero instances and its string metadata,
 * all round-tripped through SimpleJSON. Constructors and FromJSON post creation and
 * deserialization messages on GameServices.messageBus only while the application is playing, but
 * Add, Remove and ToJSON post unconditionally. Add gives each object the smallest free unique id.
 * Heroes can be added or removed only in editor mode; otherwise an error is logged. Enumerating a
 * Map yields its map objects.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Apex.Services;
using SimpleJSON;

[System.Serializable]
public class Map : System.Collections.IEnumerable, IHeroSource {
	
	public float width;
	public float height;
	public List<MapObject> mapObjects;

    /// <summary>
    /// Stored in metadata as "True" or "False" so it is serialized with the map; reads false when
    /// metadata is null, the key is missing or the value does not parse.
    /// </summary>
    public bool troopOverride
    {
        get
        {
            bool value = false;
            if (metadata != null && metadata.ContainsKey("troopOverride"))
            {
                bool.TryParse(metadata["troopOverride"], out value);
            }
            return value;
        }
        set
        {
            metadata["troopOverride"] = value.ToString();
        }
    }

    /// <summary>
    /// Works like troopOverride, but under the "heroOverride" metadata key.
    /// </summary>
    public bool heroOverride
    {
        get
        {
            bool value = false;
            if (metadata != null && metadata.ContainsKey("heroOverride"))
            {
                bool.TryParse(metadata["heroOverride"], out value);
            }
            return value;
        }
        set
        {
            metadata["heroOverride"] = value.ToString();
        }
    }

    public List<HeroInstance> heroes = new List<HeroInstance>();

    public Dictionary<string, string> metadata = new Dictionary<string, string>();
    /// <summary>
    /// Scans the whole list, so when ids are duplicated the last match wins; returns null when
    /// nothing matches.
    /// </summary>
    public HeroInstance GetHeroInstance(int uniqueId)
    {
        HeroInstance heroInstance = null;
        for (int i = 0; i < heroes.Count; i++)
        {
            HeroInstance hero = heroes[i];
            if (hero.uniqueId == uniqueId)
            {
                heroInstance = hero;
            }
        }
        return heroInstance;
    }
    /// <summary>
    /// A hero already in the list is ignored; otherwise its uniqueId is overwritten from
    /// HeroInstance.NextUniqueId before it is added.
    /// </summary>
    public void AddHero(HeroInstance hero)
    {
        if (Game.editorMode)
        {
            if (!heroes.Contains(hero))
            {
                hero.uniqueId = HeroInstance.NextUniqueId(heroes);
                heroes.Add(hero);
            }
        }
        else
        {
            Debug.LogError("Meant to be used in editor mode only. ");
        }
    }
    public void RemoveHero(int uniqueId)
    {
        if (Game.editorMode)
        {
            HeroInstance hero = GetHeroInstance(uniqueId);
            if (hero != null)
            {
                heroes.Remove(hero);
            }
        }
        else
        {
            Debug.LogError("Meant to be used in editor mode only. ");
        }
    }
    /// <summary>
    /// Starts as an empty 40 by 40 map, then posts DidCreateMap followed by DidCreateNewMap.
    /// </summary>
    public Map(int dummy)
    {
        metadata = new Dictionary<string, string>();
        mapObjects = new List<MapObject>();
        
        width = 40;
        height = 40;
        
        if( Application.isPlaying ) {
            GameServices.messageBus.Post<MapMessage>(new MapMessage {
				type = MapMessage.Type.DidCreateMap,
                map = this
            });
            GameServices.messageBus.Post<MapMessage>(new MapMessage {
				type = MapMessage.Type.DidCreateNewMap,
                map = this
            });
        }
    }
    
    /// <summary>
    /// FromJSON runs first and posts DidDeserializeMap itself, so listeners see DidDeserializeMap,
    /// then DidCreateMap, then DidCreateSerializedMap, with all fields already loaded.
    /// </summary>
    public Map(JSONNode node)
    {
        metadata = new Dictionary<string, string>();
        FromJSON(node);
        if( Application.isPlaying ) {
            GameServices.messageBus.Post<MapMessage>(new MapMessage {
				type = MapMessage.Type.DidCreateMap,
                map = this
            });
            GameServices.messageBus.Post<MapMessage>(new MapMessage {
				type = MapMessage.Type.DidCreateSerializedMap,
                map = this
            });
        }
    }
	
	public System.Collections.IEnumerator GetEnumerator ()
	{
		return mapObjects.GetEnumerator();
	}
	
	/// <summary>
	/// The object is added before the id search, so its current id counts as taken and the id it
	/// receives differs from it.
	/// </summary>
	public void Add(MapObject mapObject) {
		mapObjects.Add(mapObject);
		mapObject.uniqueId = FindNewAvailableUniqueId();
		GameServices.messageBus.Post<MapMessage>(new MapMessage {
			type = MapMessage.Type.DidAddMapObjectToMap,
            map = this,
			mapObject = mapObject
        });
	}
	
	/// <summary>
	/// The message is posted whether or not the object was in the list.
	/// </summary>
	public void Remove(MapObject mapObject) {
		mapObjects.Remove(mapObject);
		GameServices.messageBus.Post<MapMessage>(new MapMessage {
			type = MapMessage.Type.DidRemoveMapObjectFromMap,
            map = this,
			mapObject = mapObject
        });
	}
	
	/// <summary>
	/// Counts objects whose resolved unit equals the given definition.
	/// </summary>
	public int Count(UnitDefinition unitDefinition) {
		int count = 0;
		foreach( MapObject mapObject in this.mapObjects ) {
			if( mapObject.unit == unitDefinition ) {
				count++;
			}
		}
		return count;
	}
	
	/// <summary>
	/// Writes width, height, metadata (only when non-null), heroes (an empty array when null) and
	/// mapObjects. Each MapObject.ToJSON posts its own DidSerializeMapObject before this map's
	/// DidSerializeMap.
	/// </summary>
	public JSONNode ToJSON() {
		JSONClass json = new JSONClass();
		json.Add("width", new JSONData(width));
		json.Add("height", new JSONData(height));
	
		if (metadata != null)
		{
			JSONClass jsonMetadata = new JSONClass();
			foreach (string key in metadata.Keys)
			{
				jsonMetadata.Add(key, new JSONData(metadata[key]));
			}
			json.Add("metadata", jsonMetadata);
		}

        // add heroes
        JSONArray jsonHeroes = new JSONArray();
        if (heroes != null)
        {
            for (int i = 0; i < heroes.Count; ++i)
            {
                HeroInstance hero = heroes[i];
                jsonHeroes.Add(hero.ToJSON());
            }
        }
        json.Add("heroes", jsonHeroes);

        //add map objects
		JSONArray jsonMapObjects = new JSONArray();
		for( int i = 0; i < this.mapObjects.Count; i++ ) {
			MapObject mapObject = this.mapObjects[i];
			jsonMapObjects.Add(mapObject.ToJSON());
		}
		json.Add("mapObjects", jsonMapObjects);

		GameServices.messageBus.Post<MapMessage>(new MapMessage {
			type = MapMessage.Type.DidSerializeMap,
            map = this
        });
		return json;
	}
	
	/// <summary>
	/// Replaces the object and hero lists, but clears and refills metadata in place, so metadata
	/// must already exist; both constructors create it.
	/// </summary>
	public void FromJSON(JSONNode node) {
		this.mapObjects = new List<MapObject>();
		JSONArray arrayMapObjects = node["mapObjects"].AsArray;
		for( int i = 0; i < arrayMapObjects.Count; i++ ) {
			JSONNode jsonMapObject = arrayMapObjects[i];
			this.mapObjects.Add(new MapObject(jsonMapObject));
		}

        this.heroes = new List<HeroInstance>();
        JSONArray arrayHeroes = node["heroes"].AsArray;
        for (int i = 0; i < arrayHeroes.Count; ++i)
        {
            JSONNode jsonHero = arrayHeroes[i];
            heroes.Add(new HeroInstance(jsonHero));
        }

        this.width = node["width"].AsFloat;
		this.height = node["height"].AsFloat;
	
		metadata.Clear();
		JSONClass jsonMetadata = node["metadata"].AsObject;
		foreach (string key in jsonMetadata.dict.Keys) {
			metadata[key] = (string)(jsonMetadata.dict[key]);
		}

		if( Application.isPlaying ) {
			GameServices.messageBus.Post<MapMessage>(new MapMessage {
				type = MapMessage.Type.DidDeserializeMap,
            	map = this
        	});
		}
	}
	
	/// <summary>
	/// Returns the smallest non-negative id not in use; with ids 0, 1 and 3 present it returns 2.
	/// </summary>
	private int FindNewAvailableUniqueId() {
		var dict = new Dictionary<int, MapObject>();
		foreach( MapObject mapObject in mapObjects ) {
			dict[mapObject.uniqueId] = mapObject;
		}
		int uniqueId = 0;
		while( dict.ContainsKey(uniqueId) ) {
			uniqueId++;
		}
		return uniqueId;
	}

	/// <summary>
	/// Lets code write if (map) as a reference null test.
	/// </summary>
	public static implicit operator bool(Map map) {
		return !ReferenceEquals(map, null);
	}
}
