/*
 * Holds unit definitions in a ScriptableObject asset loaded from Resources and converts them to
 * and from JSON with SimpleJSON. UnitDatabase keeps a list of UnitDefinition. Each definition
 * carries per-level UnitLevel costs, times and upgrade requirements, UnitProperty value arrays,
 * UnitSkill entries and quantities. Lookup by idString goes through a lazily built dictionary of
 * list indexes. Property values for a level are running sums of their value array. The sprite
 * loaders build Resources paths from idString and level, with fallbacks.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// GetRequirementValue matches these against the type of each upgrade requirement.
/// </summary>
public enum UnitUpgradeRequirementType {
    HQ,
    Barracks,
    ElixirGoldStorage,
    ElixirStorage,
    ElixirCollectors,
    GoldCollectors,
    GoldStorage,
    Walls,
    Spells,
    Quantity,
    TownHallLevel,
    LaboratoryLevel
}

/// <summary>
/// JSON stores these by name through ToString and reads them back with Enum.Parse, so renaming a
/// member breaks existing JSON.
/// </summary>
public enum UnitPropertyType {
    AttackRange,
    DamagePerSecond,
    Duration,
    Health,
    HousingValue,
    MovementSpeed,
    MaximumQuantity,
    Hitpoints,
    Damage,
    AreaDamage,
    DamageArea,
    Capacity,
    CapacityCost,
    ProductionRate,
    BoostCost,
    RearmCost,
    Builders,
    ExperienceGained,
    StorageCapacityGold,
    StorageCapacityElixir,
    StorageCapacityDarkElixir,
    TrainingCapacity,
    TroopCapacity
}

public enum UnitType {
    Structure = 0,
    Spell,
    Troop
}

/// <summary>
/// After the four explicit values, numbering continues from 4: ResourceBuildings is 4 and
/// TroopTier3 is 10.
/// </summary>
public enum UnitCategory {
    Resource = 0,
    Military = 1,
    Defense = 2,
    Wall = 3,
    ResourceBuildings,
    ArmyBuildings,
    DefensiveBuildings,
    DecorationBuildings,
    TroopTier1,
    TroopTier2,
    TroopTier3
}

[System.Serializable]
public class UnitDefinition {
    public int id;
    public string idString;
    public GameObject prefab;
    public int width;
    public int height;
    public int sortingIndex;
    public bool showInShop;
    public bool placeMany;
    /// <summary>
    /// scenarioName and unlocksAfterScenario are read only by isLockedByQuest, and JSON does not
    /// carry them.
    /// </summary>
    public string scenarioName = string.Empty;
    public bool unlocksAfterScenario = false;

    public UnitType type;
    public UnitCategory category;
    public UnitLevel[] levels;
    public UnitProperty[] properties;
    public UnitSkill[] skills;
    public int[] quantities;
    public string iconName = string.Empty;

    public int maxLevel = 10;

    public UnitDefinition() {}

    public UnitDefinition(JSONNode node) {
        FromJSON(node);
    }

    /// <summary>
    /// Falls back to the raw idString when no localized UnitName entry exists.
    /// </summary>
    public string name {
        get {
            return Language.Has(idString, "UnitName") ? Language.Get(idString, "UnitName") : idString;
        }
    }

    public string description {
        get {
            return Language.Get(idString, "UnitDescription");
        }
    }

    /// <summary>
    /// A unit is locked only when a scenario name is set and unlocksAfterScenario is true. It stays
    /// locked if that scenario cannot be found or is not complete.
    /// </summary>
    public bool isLockedByQuest {
        get {
            if(!string.IsNullOrEmpty(scenarioName) && unlocksAfterScenario) {
                Scenario myScenario = ScenarioDatabase.instance.GetByName(scenarioName);
                if(myScenario != null) {
                    if(myScenario.IsComplete)
                        return false;
                }
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Fills only the fields listed here and replaces all four arrays. sortingIndex, prefab,
    /// iconName and the scenario fields keep their current values. A category or type name that is
    /// not an enum member makes Enum.Parse throw.
    /// </summary>
    public void FromJSON(JSONNode node) {
        id = node ["id"].AsInt;
        idString = node ["idString"].Value;
        maxLevel = node ["maxLevel"].AsInt;
        width = node ["width"].AsInt;
        height = node ["height"].AsInt;
        showInShop = node ["showInShop"].AsBool;
        placeMany = node["placeMany"].AsBool;
        category = (UnitCategory)Enum.Parse(typeof(UnitCategory), node["category"]);
        type = (UnitType)Enum.Parse(typeof(UnitType), node["type"]);

        JSONArray levelsArray = node["levels"].AsArray;
        levels = new UnitLevel[levelsArray.Count];
        for (int i = 0; i < levelsArray.Count; i++) {
            levels [i] = new UnitLevel(levelsArray [i]);
        }

        // Read by Count and position rather than AsArray, so both a JSON array and the object
        // keyed by type name that ToJSON writes can be read.
        JSONNode propertyArray = node["properties"];
        properties = new UnitProperty[propertyArray.Count];
        for (int i = 0; i < propertyArray.Count; i++) {
            properties [i] = new UnitProperty(propertyArray [i]);
        }

        JSONArray skillsArray = node["skills"].AsArray;
        skills = new UnitSkill[skillsArray.Count];
        for (int i = 0; i < skillsArray.Count; i++) {
            skills [i] = new UnitSkill(skillsArray [i]);
        }

        JSONArray quantitiesArray = node["quantities"].AsArray;
        quantities = new int[quantitiesArray.Count];
        for (int i = 0; i < quantitiesArray.Count; i++) {
            quantities [i] = quantitiesArray [i].AsInt;
        }
    }

    /// <summary>
    /// Writes the same keys FromJSON reads, except that properties go into an object keyed by each
    /// property's type name.
    /// </summary>
    public JSONNode ToJSON() {
        JSONClass node = new JSONClass();

        node.Add("id", new JSONData(id));
        node.Add("idString", new JSONData(idString));
        node.Add("maxLevel", new JSONData(maxLevel));
        node.Add("width", new JSONData(width));
        node.Add("height", new JSONData(height));
        node.Add("showInShop", new JSONData(showInShop));
        node.Add("placeMany", new JSONData(placeMany));
        node.Add("category", new JSONData(category.ToString()));
        node.Add("type", new JSONData(type.ToString()));

        JSONArray levelArray = new JSONArray();
        for (int i = 0; i < levels.Length; i++) {
            levelArray.Add(levels [i].ToJSON());
        }
        node.Add("levels", levelArray);

        JSONClass propertyNode = new JSONClass();
        for (int i = 0; i < properties.Length; i++) {
            propertyNode.Add(properties [i].type.ToString(), properties [i].ToJSON());
        }
        node.Add("properties", propertyNode);

        JSONArray skillsArray = new JSONArray();
        for (int i = 0; i < skills.Length; i++) {
            skillsArray.Add(skills [i].ToJSON());
        }
        node.Add("skills", skillsArray);
        
        JSONArray quantitiesArray = new JSONArray();
        for (int i = 0; i < quantities.Length; i++) {
            quantitiesArray.Add(new JSONData(quantities[i]));
        }
        node.Add("quantities", quantitiesArray);

        return node;
    }

    public bool HasProperty(UnitPropertyType pType) {
        foreach(UnitProperty property in properties) {
            if(property.type == pType) return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the first property of the given type, or null when there is none.
    /// </summary>
    public UnitProperty GetPropertyData(UnitPropertyType pType) {
        for (int i = 0; i < properties.Length; i++) {
            UnitProperty property = properties[i];
            if(property.type == pType) {
                return property;
            }
        }

        return null;
    }

    /// <summary>
    /// Returns 0 both when the property is missing and when the level sums to 0; TryGetProperty
    /// tells these cases apart.
    /// </summary>
    public float GetProperty(UnitPropertyType pType, int level) {
        for (int i = 0; i < properties.Length; i++) {
            UnitProperty property = properties[i];
            if(property.type == pType) {
                return property.GetValueForLevel(level);
            }
        }

        return 0;
    }

    public bool TryGetProperty(UnitPropertyType pType, int level, out float value) {
        foreach(UnitProperty property in properties) {
            if(property.type == pType) {
                value = property.GetValueForLevel(level);
                return true;
            }
        }

        value = 0;
        return false;
    }

    /// <summary>
    /// The level is used directly as an array index, clamped only at the top. With 3 levels,
    /// GetLevel(5) returns levels[2] and GetLevel(1) returns levels[1]. A negative level, or an
    /// empty array (which gives index -1), makes the access throw.
    /// </summary>
    public UnitLevel GetLevel(int level) {
        if(level >= levels.Length - 1) {
            level = levels.Length - 1;
        }

        return levels[level];
    }

    /// <summary>
    /// The level here is one-based: level 1 reads levels[0]. Out-of-range levels and requirements
    /// that are not present both return 0.
    /// </summary>
    public int GetRequirementValue(UnitUpgradeRequirementType reqType, int level = 1) {
        if(level <= 0 || level > levels.Length) return 0;

        foreach(UnitUpgradeRequirement requirement in levels[level - 1].upgradeRequirements) {
            if(requirement.type == reqType) {
                return requirement.value;
            }
        }

        return 0;
    }

    /// <summary>
    /// A 1x1 unit first tries the sprite on the SpriteRenderer prefab at Buildings/&lt;id&gt;_shop.
    /// Any other size, or a miss, falls back to the level 1 structure sprite.
    /// </summary>
    public Sprite LoadShopSprite() {
        if (width == 1 && height == 1) {
            string spriteFileName = idString + "_shop";
            spriteFileName = "Buildings/" + spriteFileName;
            SpriteRenderer spriteRenderer =  Resources.Load<SpriteRenderer>(spriteFileName);
            if(spriteRenderer) {
                return spriteRenderer.sprite;
            }
        }
        
        return LoadStructureSprite(1, false);
    }
    
    /// <summary>
    /// Tries paths in order, stopping at the first hit. With takenoko it tries
    /// TakenokoBuildings/&lt;id&gt;_LL, then TakenokoBuildings/&lt;id&gt;_01. Next come
    /// Buildings/&lt;id&gt;_LL and Buildings/&lt;id&gt;_01, then the framed Buildings paths
    /// &lt;id&gt;_LL_00, &lt;id&gt;_LL_01 and &lt;id&gt;_01_01. LL is the level padded to two
    /// digits, so level 3 gives 03. Non-structures get null.
    /// </summary>
    public Sprite LoadStructureSprite(int level, bool takenoko = false) {
        if (type != UnitType.Structure) return null;

        string spriteFileName = null;
        Sprite sprite = null;

        if(takenoko) {
            spriteFileName = idString + "_" + level.ToString("00");
            spriteFileName = "TakenokoBuildings/" + spriteFileName;
            SpriteRenderer spriteRenderer =  Resources.Load<SpriteRenderer>(spriteFileName);
            if(spriteRenderer) {
                sprite = spriteRenderer.sprite;
            }
            else {
                spriteFileName = idString + "_01";
                spriteFileName = "TakenokoBuildings/" + spriteFileName;
                spriteRenderer =  Resources.Load<SpriteRenderer>(spriteFileName);
                if(spriteRenderer) {
                    sprite = spriteRenderer.sprite;
                }
            }
        }

        if(!sprite) {
            spriteFileName = idString + "_" + level.ToString("00");
            spriteFileName = "Buildings/" + spriteFileName;

            SpriteRenderer spriteRenderer =  Resources.Load<SpriteRenderer>(spriteFileName);
            if(spriteRenderer) {
                sprite = spriteRenderer.sprite;
            }
            else {
                spriteFileName = idString + "_01";
                spriteFileName = "Buildings/" + spriteFileName;
                spriteRenderer =  Resources.Load<SpriteRenderer>(spriteFileName);
                if(spriteRenderer) {
                    sprite = spriteRenderer.sprite;
                }
            }
        }

        if (!sprite) {
            // The framed fallbacks always pass takenoko false, so they look only under Buildings.
            sprite = LoadStructureSprite(level, 0, false);
            if(!sprite) {
                sprite = LoadStructureSprite(level, 1, false);
            }
            if(!sprite) {
                sprite = LoadStructureSprite(1, 1, false);
            }
        }

        return sprite;
    }

    public Sprite LoadStructureSprite(int level, int frame, bool takenoko = false) {
        if (type != UnitType.Structure) return null;

        // For example, level 2 frame 0 gives <id>_02_00 under the chosen folder.
        string spriteFileName = idString + "_" + level.ToString("00") + "_" + frame.ToString("00");
        if(takenoko) {
            spriteFileName = "TakenokoBuildings/" + spriteFileName;
        }
        else {
            spriteFileName = "Buildings/" + spriteFileName;
        }
        SpriteRenderer spriteRenderer =  Resources.Load<SpriteRenderer>(spriteFileName);
        if(spriteRenderer) {
            return spriteRenderer.sprite;
        }

        return null;
    }

    public Sprite LoadTroopSprite() {
        if (type != UnitType.Troop) return null;

        // The index is one-based and padded to three digits, so sortingIndex 4 loads
        // UI/unit_005_100.
        string spriteFileName = "UI/unit_" + (sortingIndex + 1).ToString("000") + "_100";
        SpriteRenderer spriteRenderer =  Resources.Load<SpriteRenderer>(spriteFileName);

        if(spriteRenderer) {
            return spriteRenderer.sprite;
        }

        return null;
    }

    /// <summary>
    /// Lets code test a definition with if (def); no == overload is declared here, so the
    /// comparison is by reference.
    /// </summary>
    public static implicit operator bool(UnitDefinition unitDefinition) {
        return !(unitDefinition == null);
    }
}

[System.Serializable]
public class UnitLevel {

    public ResourceType costType;
    public float cost;
    /// <summary>
    /// The default of 60 holds only until FromJSON, which overwrites it with the JSON value.
    /// </summary>
    public float time = 60;
    public UnitUpgradeRequirement[] upgradeRequirements;
    public GameObject artPrefab;
    public float researchTime;
    public ResourceType researchCostType;
    public float researchCost;

    public UnitLevel() {}

    public UnitLevel(JSONNode node) {
        FromJSON(node);
    }

    public void FromJSON(JSONNode node) {
        // Both costType and researchCostType must name ResourceType members, or Enum.Parse throws.
        costType = (ResourceType)Enum.Parse(typeof(ResourceType), node["costType"]);
        cost = node["cost"].AsFloat;
        time = node["time"].AsFloat;
        researchTime = node["researchTime"].AsFloat;
        researchCost = node["researchCost"].AsFloat;
        researchCostType = (ResourceType)Enum.Parse(typeof(ResourceType), node["researchCostType"]);
        JSONArray reqArray = node["upgradeRequirements"].AsArray;
        upgradeRequirements = new UnitUpgradeRequirement[reqArray.Count];
        for (int i = 0; i < reqArray.Count; i++) {
            upgradeRequirements [i] = new UnitUpgradeRequirement(reqArray [i]);
        }
    }

    public JSONNode ToJSON() {
        JSONClass node = new JSONClass();
        node.Add("costType", new JSONData(costType.ToString()));
        node.Add("cost", new JSONData(cost));
        node.Add("time", new JSONData(time));
        node.Add("researchTime", new JSONData(researchTime));
        node.Add("researchCost", new JSONData(researchCost));
        node.Add("researchCostType", new JSONData(researchCostType.ToString()));
        JSONArray reqArray = new JSONArray();
        for (int i = 0; i < upgradeRequirements.Length; i++) {
            reqArray.Add(upgradeRequirements [i].ToJSON());
        }
        node.Add("upgradeRequirements", reqArray);

        return node;
    }
}

[System.Serializable]
public class UnitProperty {
    public UnitPropertyType type;
    public float[] values;

    public string name {
        get {
            return Language.Get(type.ToString(), "UnitProperty");
        }
    }

    public UnitProperty() {}

    public UnitProperty(JSONNode node) {
        FromJSON(node);
    }

    public void FromJSON(JSONNode node) {
        type = (UnitPropertyType)Enum.Parse(typeof(UnitPropertyType), node["type"]);
        JSONArray valuesArray = node["values"].AsArray;
        values = new float[valuesArray.Count];
        for(int i = 0; i < valuesArray.Count; i++) {
            values[i] = valuesArray[i].AsFloat;
        }
    }

    public JSONNode ToJSON() {
        JSONClass node = new JSONClass();
        node.Add("type", new JSONData(type.ToString()));
        JSONArray valuesArray = new JSONArray();
        for(int i = 0; i < values.Length; i++) {
            valuesArray.Add(new JSONData(values[i]));
        }
        node.Add("values", valuesArray);

        return node;
    }

    /// <summary>
    /// Adds up the first level entries. With values [10, 5, 5], level 2 gives 15, any level of 3 or
    /// more gives 20, and level 0 or below gives 0.
    /// </summary>
    public float GetValueForLevel(int level) {
        float value = 0;
        for (int i = 0; i < level && i < values.Length; ++i ) {
            value += values[i];
        }
        return value;
    }
}

[Serializable]
public class UnitSkill {
    public string skillGuid;
    public int learnedAtLevel;

    public UnitSkill() {}

    public UnitSkill(JSONNode node) {
        FromJSON(node);
    }

    public void FromJSON(JSONNode node) {
        // Assigned through SimpleJSON's implicit string conversion of the node.
        skillGuid = node ["skillGuid"];
        learnedAtLevel = node["learnedAtLevel"].AsInt;
    }

    public JSONNode ToJSON() {
        JSONClass node = new JSONClass();
        node.Add("skillGuid", new JSONData(skillGuid));
        node.Add("learnedAtLevel", new JSONData(learnedAtLevel));

        return node;
    }
}


public class UnitDatabase : ScriptableObject {
    /// <summary>
    /// Loaded from the Resources asset named UnitDatabase on first access. If the load returns
    /// null, it is tried again on the next access.
    /// </summary>
    static UnitDatabase _instance;
    public UIAtlas atlas;
    public List<UnitDefinition> units;
    /// <summary>
    /// Maps idString to an index into units. It is built on first access and kept until the setter
    /// replaces it, so later changes to units show up only after it is reset, for example to null.
    /// </summary>
    private Dictionary<string, int> _unitDictionary;

    public static UnitDatabase instance {
        get {
            if (_instance == null) {
                _instance = Resources.Load("UnitDatabase") as UnitDatabase;
            }
            return _instance;
        }
    }

    public JSONNode ToJSON() {
        JSONClass node = new JSONClass();
        JSONClass unitsNode = new JSONClass();
        for (int i = 0; i < units.Count; i++) {
            // Keys each unit by its idString; FromJSON reads them back by position.
            unitsNode.Add(units [i].idString, units [i].ToJSON());
        }
        node.Add("units", unitsNode);

        return node;
    }

    /// <summary>
    /// Reads entries by position, so the object keyed by idString that ToJSON writes loads back in
    /// its stored order.
    /// </summary>
    public void FromJSON(JSONNode node) {
        units = new List<UnitDefinition>();
        JSONNode unitsArray = node["units"];
        for (int i = 0; i < unitsArray.Count; i++) {
            JSONNode unitNode = unitsArray [i];
            units.Add(new UnitDefinition(unitNode));
        }
    }

    public Dictionary<string, int> unitDictionary {
        get {
            if (_unitDictionary == null) {
                _unitDictionary = new Dictionary<string, int>();
                for (int i = 0; i < units.Count; i++) {
                    UnitDefinition u = units [i];
                    // When two units share an idString, the later index overwrites the earlier
                    // one, so lookup finds the last.
                    _unitDictionary [u.idString] = i;
                }
            }
            return _unitDictionary; 
        }
        set {
            _unitDictionary = value;
        }
    }

    /// <summary>
    /// Returns null for an unknown id, or for an index that no longer fits the current list.
    /// </summary>
    public UnitDefinition GetUnitById(string idString) {
        if (unitDictionary.ContainsKey(idString)) {
            int index = unitDictionary [idString];
            if (index >= 0 && index < units.Count) {
        
                return units [index];
            }
        }
        return null;
    }

    /// <summary>
    /// Returns ids in list order for units of the given type, and an empty array when none match.
    /// </summary>
    public string[] GetUnitIdsForType(UnitType type) {
        List<string> list = new List<string>();

        for(int i = 0; i < units.Count; i++) {
            if(units[i].type == type) {
                list.Add(units[i].idString);
            }
        }

        return list.ToArray();
    }

    public string[] GetUnitIds() {
        List<string> list = new List<string>();
        for(int i = 0; i < units.Count; i++) {
            list.Add(units[i].idString);
        }
        return list.ToArray();
    }

    public List<UnitDefinition> GetCategory(UnitCategory category) {
        List<UnitDefinition> unitList = new List<UnitDefinition>();
        foreach(UnitDefinition def in units) {
            if(def.category == category) {
                unitList.Add(def);
            }
        }
        return unitList;
    }
}


/// <summary>
/// A marker attribute with no data of its own.
/// </summary>
public class UnitIndexAttribute : PropertyAttribute {}

public class TroopIndexAttribute : PropertyAttribute {}
