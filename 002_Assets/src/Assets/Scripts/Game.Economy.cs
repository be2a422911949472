/*
 * Computes resource capacities from the buildings on the loaded map and keeps the player's
 * currencies, builders and troop counts, most of them in PlayerPrefs. Each capacity getter walks
 * every map object, sums one unit property at that object's level and caches the sum in
 * PlayerPrefs. When no map is loaded, callers see that cached sum instead. Currency setters clamp
 * between zero and the matching capacity, and AddResource, RemoveResource and ChargeResource all
 * write through them. Troops and unit levels live in dictionaries keyed by unit idString. Heroes
 * are placed on altars and leader slots by editing HeroInstance fields.
 */
using System.Collections.Generic;
using SimpleJSON;
using System;
using UnityEngine;

public partial class Game
{
    /// <summary>
    /// Sums StorageCapacityGold over every map object's unit properties at that object's own level;
    /// for example, two storages giving 1500 and 3000 at their levels yield 4500.
    /// </summary>
    public float maxGold
    {
        get 
        {
            float result = 0f;
            if(_map)
            {
                foreach(MapObject mo in _map)
                {
                    if(mo.unit)
                    {
                        foreach(UnitProperty up in mo.unit.properties)
                        {
                            if(up.type == UnitPropertyType.StorageCapacityGold)
                            {
                                float value = up.GetValueForLevel(mo.level);
                                result += value;
                            }
                        }                       
                    }
                }
            }
            // The sum is written back only while a map exists. Without one, the getter returns the
            // last cached value or whatever the setter stored, defaulting to 0. While a map
            // exists, a value from the setter is replaced on the next read.
            if(_map)
                PlayerPrefs.SetFloat("maxGold", result);
            return PlayerPrefs.GetFloat("maxGold", 0f);
        }
        set { PlayerPrefs.SetFloat("maxGold", value); } //set at village setup
    }

    /// <summary>
    /// Same summation and caching as maxGold, over StorageCapacityElixir, under its own key.
    /// </summary>
    public float maxElixir
    {
		get 
        {
            float result = 0f;
            if(_map)
            {
                foreach(MapObject mo in _map)
                {
                    if(mo.unit)
                    {
                        foreach(UnitProperty up in mo.unit.properties)
                        {
                            if(up.type == UnitPropertyType.StorageCapacityElixir)
                            {
                                var value = up.GetValueForLevel(mo.level);
                                result += value;
                            }
                        }                       
                    }
                }
            }
            if(_map)
                PlayerPrefs.SetFloat("maxElixir", result);
            return PlayerPrefs.GetFloat("maxElixir", 0f); 
        }
		set { PlayerPrefs.SetFloat("maxElixir", value); } //set at village setup
	}

    /// <summary>
    /// Same summation over StorageCapacityDarkElixir; it tests the public map property, which
    /// returns the same _map field.
    /// </summary>
    public float maxDarkElixir
    {
        get
        {
            float result = 0f;
            if (map)
            {
                foreach (MapObject mo in _map)
                {
                    if (mo.unit)
                    {
                        foreach (UnitProperty up in mo.unit.properties)
                        {
                            if (up.type == UnitPropertyType.StorageCapacityDarkElixir)
                            {
                                var value = up.GetValueForLevel(mo.level);
                                result += value;
                            }
                        }
                    }
                }
            }
            if(map)
                PlayerPrefs.SetFloat("maxDarkElixir", result);
            return PlayerPrefs.GetFloat("maxDarkElixir", 0f);
        }
        set { PlayerPrefs.SetFloat("maxDarkElixir", value); } //set at village setup
    }

    /// <summary>
    /// float.MaxValue means the gems setter effectively clamps only at the lower bound of zero.
    /// </summary>
    public float maxGems {
        //No capacity for gems
        get { return float.MaxValue; }
    }

	public float maxBuilders
	{
		get
		{
            float result = 0f;
            if(_map)
            {
                foreach(MapObject mo in _map)
                {
                    if(mo.unit)
                    {
                        foreach(UnitProperty up in mo.unit.properties)
                        {
                            if(up.type == UnitPropertyType.Builders)
                            {
                                var value = up.GetValueForLevel(mo.level);
                                result += value;
                            }
                        }                       
                    }
                }
            }
            if(_map)
                PlayerPrefs.SetFloat("maxBuilders", result);
            // Unlike the storages, the cached builder count defaults to 1 when nothing has been
            // summed or set yet.
            return PlayerPrefs.GetFloat("maxBuilders", 1f); 
        }
		set { PlayerPrefs.SetFloat("maxBuilders", value); } //set at village setup
	}

	/// <summary>
	/// Recomputed on every read and never cached, so with no map the result is 0. A map object
	/// whose unit definition cannot be resolved is logged and skipped rather than counted.
	/// </summary>
	public float maxTroops
	{
		get
		{
            float result = 0f;
            if(_map != null)
            {
                foreach(MapObject mo in _map)
                {
                    UnitDefinition def = mo.unit;
                    if(def == null)
                    {
                        Debug.LogError("Found building in the map which doesn't exist. " + mo.idString);
                        continue;
                    }
                    foreach(UnitProperty up in def.properties)
                    {
                        if(up.type == UnitPropertyType.TroopCapacity)
                        {
                            var value = up.GetValueForLevel(mo.level);
                            result += value;
                        }
                    }                       
                }
            }
            return result;
        }
	}

	/// <summary>
	/// Dispatches to the capacity getters; a type without a case, such as RevivePotions, reports a
	/// maximum of 0.
	/// </summary>
	public float GetResourceMax(ResourceType resourceType)
	{
		float result = 0f;
		switch(resourceType)
		{
			case ResourceType.Gold:
				result = maxGold;
				break;
			case ResourceType.Elixir:
				result = maxElixir;
				break;
            case ResourceType.DarkElixir:
		        result = maxDarkElixir;
			break;
			case ResourceType.Gems:
				result = maxGems;
				break;
			case ResourceType.Builders:
				result = maxBuilders;
				break;			
			case ResourceType.Troops:
				result = maxTroops;
				break;
		}
		return result;
	}

    /// <summary>
    /// Levels per unit idString; a unit missing from the dictionary is treated as level 1.
    /// </summary>
    private Dictionary<string, int> unitLevelDictionary = new Dictionary<string, int>();

    public int UnitLevel(UnitDefinition definition)
    {
        // Recreates the dictionary if it was set to null, so the lookup below always has one to
        // read.
        if (unitLevelDictionary == null)
            unitLevelDictionary = new Dictionary<string, int>();
        int result;
        if (!unitLevelDictionary.TryGetValue(definition.idString, out result))
            result = 1;
        return result;
    }

    public void SetUnitLevel(UnitDefinition definition, int level)
    {
        unitLevelDictionary[definition.idString] = level;
    }

    /// <summary>
    /// Goes through UnitLevel, so a unit with no stored level moves from the default 1 to 2.
    /// </summary>
    public void IncrementUnitLevel(UnitDefinition definition)
    {
        SetUnitLevel(definition, UnitLevel(definition) + 1);
    }

    public void LoadUnitLevels() { }
    public void SaveUnitLevels() { }

	/// <summary>
	/// The default of 100 applies only before any value is stored. The setter clamps to [0,
	/// maxGold], recomputing maxGold from the map: with 900 gold, capacity 1000 and +300, 1000 is
	/// stored and the excess is lost.
	/// </summary>
	public float gold
	{
        get { return PlayerPrefs.GetFloat("gold", 100f); } //Set in accountdetail callback
		set { PlayerPrefs.SetFloat("gold", Mathf.Clamp(value, 0f, maxGold)); }
	}

	public float elixir
	{
        get { return PlayerPrefs.GetFloat("elixir", 100f); } //set in accountdetail callback
		set { PlayerPrefs.SetFloat("elixir", Mathf.Clamp(value, 0f, maxElixir)); }
	}

    public float darkElixir
    {
        get { return PlayerPrefs.GetFloat("darkElixir", 0f); } //starting dark elixir
        set { PlayerPrefs.SetFloat("darkElixir", Mathf.Clamp(value, 0f, maxDarkElixir)); }
    }

	public float gems
	{
        get { return PlayerPrefs.GetFloat("gems", 500f); } //set in acocuntdetail callback
		set { PlayerPrefs.SetFloat("gems", Mathf.Clamp(value, 0f, maxGems)); }
	}

	public float builders
	{
		get
		{
			// Free builders are maxBuilders minus one for each map object under construction, e.g.
			// 2 builders with 1 building in progress gives 1. With no map the result is 0, and the
			// PlayerPrefs round trip only stores and re-reads the computed value.
			var result = maxBuilders;
            if (_map == null)
                return 0;
            foreach (MapObject mo in _map)
            {
                if (mo.underConstruction)
                    result--;
            }
            PlayerPrefs.SetFloat("builders", result);
            return PlayerPrefs.GetFloat("builders", 1f); 
		}
		// While a map exists, the clamped value is replaced by the getter's recomputation on the
		// next read.
		set { PlayerPrefs.SetFloat("builders", Mathf.Clamp(value, 0f, maxBuilders)); }
	}

	public int troops
	{
		get
		{
			// Housing used by trained troops: each unit's count times its CapacityCost, never less
			// than 1 per troop. A troop is counted at exactly 1 when its id is not in
			// UnitDatabase. For 5 troops of a unit with cost 3 plus 2 unknown-id troops, the
			// result is 17.
			int result = 0;
			foreach(string s in troopDictionary.Keys)
			{
				int troopCost = 1;
				UnitDefinition def = UnitDatabase.instance.GetUnitById(s);
				if (def != null)
				{
					troopCost = Mathf.Max(1, (int)def.GetProperty(UnitPropertyType.CapacityCost, 1));
				}
				result += troopDictionary[s] * troopCost;
			}
			return result;
		}
	}

	/// <summary>
	/// Counts altar heroes whose timeTillRevive is zero or below; heroes not on an altar are
	/// ignored.
	/// </summary>
	public int readyHeroes
	{
		get
		{
            var readiedHeroes = 0;
            List<HeroInstance> altarHeroes = GetAltarHeroes();
            for (int i = 0; i < altarHeroes.Count; i++) {
                if (altarHeroes [i].timeTillRevive <= 0) {
                    readiedHeroes++;
                }
            }
			return readiedHeroes;
		}
	}

    public bool HasReadyHeroesOrTroops
    {
        get
        {
            if (readyHeroes > 0 || troops > 0)
                return true;
            return false;
        }
    }

    /// <summary>
    /// When true, ChargeResource and CanChargeResource report success even when the balance is
    /// short, and ChargeResource then deducts nothing.
    /// </summary>
    public bool infiniteResourses = false;

    /// <summary>
    /// RevivePotions is readable here but has no case in AddResource, RemoveResource or
    /// GetResourceMax; unlisted types return 0.
    /// </summary>
    public float GetResource(ResourceType resourceType)
	{
		float result = 0f;
		switch(resourceType)
		{
			case ResourceType.Gold:
				result = gold;
				break;
			case ResourceType.Elixir:
				result = elixir;
				break;
            case ResourceType.DarkElixir:
                result = darkElixir;
            break;
			case ResourceType.Gems:
				result = gems;
				break;
			case ResourceType.Builders:
				result = builders;
				break;			
			case ResourceType.Troops:
				result = troops;
				break;
            case ResourceType.RevivePotions:
                result = revivePotion;
                break;
		}
		return result;
	}

	/// <summary>
	/// Only the four currencies change, and any other type is ignored. Changes go through the
	/// clamping setters, so adding past capacity stores the capacity.
	/// </summary>
	public void AddResource(ResourceType resourceType, float amount)
	{
		switch(resourceType)
		{
			case ResourceType.Gold:
				gold += amount;
				break;
			case ResourceType.Elixir:
				elixir += amount;
				break;
            case ResourceType.DarkElixir:
                darkElixir += amount;
            break;
			case ResourceType.Gems:
				gems += amount;
				break;
		}
	}

    /// <summary>
    /// Subtraction also clamps, so removing more than the balance leaves 0 rather than a negative
    /// amount.
    /// </summary>
    public void RemoveResource(ResourceType resourceType, float amount)
    {
        switch (resourceType)
        {
            case ResourceType.Gold:
                gold -= amount;
                break;
            case ResourceType.Elixir:
                elixir -= amount;
                break;
            case ResourceType.DarkElixir:
                darkElixir -= amount;
                break;
            case ResourceType.Gems:
                gems -= amount;
                break;
        }
    }

	/// <summary>
	/// Deducts only when the balance covers the amount, playing the gems sound first for gem
	/// charges. With 50 gold, charging 80 returns false and leaves 50. If infiniteResourses is set,
	/// the same call returns true and still leaves 50.
	/// </summary>
	public bool ChargeResource(ResourceType resourceType, float amount)
	{
		bool result = false;
		if(GetResource(resourceType) >= amount)
		{
            if (resourceType == ResourceType.Gems)
                MasterAudio.PlaySoundAndForget("Gems Used");
            
			RemoveResource(resourceType, amount);
			result = true;
		}
		return result || (infiniteResourses);
	}

    public bool CanChargeResource(ResourceType resourceType, float amount)
    {
        return GetResource(resourceType) >= amount || (infiniteResourses);
    }

    /// <summary>
    /// Gem cost to finish a timer, rounded up per _averageSecondsForOneGem (246 s): 246 s costs 1
    /// gem, and 300 s gives 300/246 ≈ 1.22 and costs 2. Zero or negative time costs 0.
    /// </summary>
    public static float FinishNowCost(float time)
    {
        float result = 0f;
        if(time > 0f)
        {
            result = Mathf.Ceil(time / _averageSecondsForOneGem);
        }
        return result;
    }

	public int GetTroops(UnitDefinition unitDefinition)
	{
		if (!troopDictionary.ContainsKey(unitDefinition.idString))
		{
			return 0;
		}
		return troopDictionary[unitDefinition.idString];
	}

	/// <summary>
	/// Troop counts keyed by unit idString, filled by SyncTroops and changed through SetTroops.
	/// </summary>
	public Dictionary<string, int> troopDictionary = new Dictionary<string, int>();
	
	public void SetTroops(UnitDefinition unitDefinition, int count)
	{
		// A null definition is logged and ignored. This is how SyncTroops drops ids that
		// UnitDatabase cannot resolve.
		if (unitDefinition == null)
		{
			Debug.LogError("Trying to set troops with null definition!");
			return;
		}
		troopDictionary[unitDefinition.idString] = count;
	}

	public void AddTroops(UnitDefinition unitDefinition, int count)
	{
		var currentTroops = GetTroops(unitDefinition);
		SetTroops(unitDefinition, currentTroops + count);
	}

	/// <summary>
	/// All or nothing: asking for 4 when 3 remain changes nothing and returns false.
	/// </summary>
	public bool ConsumeTroops(UnitDefinition unitDefinition, int count)
	{
		bool result = false;
		var currentTroops = GetTroops(unitDefinition);
		if(currentTroops >= count)
		{
			SetTroops(unitDefinition, currentTroops - count);
			result = true;
		}
		return result;
	}

	public int GetTroopLevel(UnitDefinition unitDefinition)
	{
        return UnitLevel(unitDefinition);
    }

	/// <summary>
	/// Float division: with maxGold 0 this yields NaN for 0 gold and infinity for any positive
	/// amount.
	/// </summary>
	public float goldPercent
	{
		get
		{
			return gold / maxGold;
		}
	}

	/// <summary>
	/// Types other than the three currencies return 0, and the warning is logged on every call.
	/// </summary>
	public float GetResourcePercent(ResourceType resourceType)
	{
        Debug.LogWarning("Game.GetResourcePercent is deprecated.");
		float result = 0f;
		switch(resourceType)
		{
			case ResourceType.Gold:
				result = gold / maxGold;
				break;
			case ResourceType.Elixir:
				result = elixir / maxElixir;
				break;
            case ResourceType.DarkElixir:
                result = darkElixir / maxDarkElixir;
				break;
		}
		return result;
	}

    /// <summary>
    /// Returns the first hero on the altar; altarId 0 is used throughout as the value for a hero on
    /// no altar.
    /// </summary>
    public HeroInstance GetHeroForAltarId(int altarId)
    {
        HeroInstance result = null;
        foreach(HeroInstance hero in heroes)
        {
            if(hero.altarId == altarId)
            {
                result = hero;
                break;
            }
        }

        return result;
    }
    public HeroInstance GetHeroLeader(LeaderType leaderType)
    {
        foreach(HeroInstance hero in heroes)
        {
            if(hero.leaderType == leaderType)
                return hero;
        }
        return null;
    }

    /// <summary>
    /// Keeps scanning after a match, so if two heroes share a uniqueId the last one in the list is
    /// returned.
    /// </summary>
    public HeroInstance GetHeroInstance(int uniqueId)
    {
        HeroInstance result = null;
        foreach(HeroInstance hero in heroes)
        {
            if(hero.uniqueId == uniqueId)
            {
                result = hero;
            }
        }
        return result;
    }

    /// <summary>
    /// Any hero already on the target altar is evicted by setting its altarId to 0. The moved
    /// hero's previous altar is vacated because its altarId is overwritten. Always returns true.
    /// </summary>
    public bool SetHeroToAltar(int uniqueId, int altarId)
    {
        HeroInstance hero = GetHeroInstance(uniqueId);
        HeroInstance occupyingHero = GetHeroForAltarId(altarId);

        if(occupyingHero != null)
            occupyingHero.altarId = 0;

        hero.altarId = altarId;
        return true;
    }

	public void UnsetHeroFromAltar(int altarId)
	{
		var hero = GetHeroForAltarId(altarId);
		if (hero != null)
			hero.altarId = 0;
	}

    /// <summary>
    /// Same eviction as SetHeroToAltar, with LeaderType.None as the empty value, so the previous
    /// holder of the leader type is cleared.
    /// </summary>
    public bool SetHeroToLeader(int uniqueId, LeaderType leaderType)
    {
        HeroInstance hero = GetHeroInstance(uniqueId);
        HeroInstance occupyingHero = GetHeroLeader(leaderType);

        if(occupyingHero != null)
            occupyingHero.leaderType = LeaderType.None;

        hero.leaderType = leaderType;
        return true;
    }

    public List<HeroInstance> GetAltarHeroes() 
    {
        var result = new List<HeroInstance>();
        foreach(HeroInstance hero in heroes)
        {
            if(hero.altarId != 0)
                result.Add(hero);
        }
        return result;
    }

    /// <summary>
    /// Returns false when any hero currently on an altar has the same characterId, which keeps one
    /// character from taking two altars through this check.
    /// </summary>
    public bool CanEquipCharacter(string characterId)
    {
        foreach(HeroInstance hero in heroes)
        {
            if(hero.altarId != 0 && hero.characterId.Equals(characterId))
                return false;
        }
        // no equipped instance has been found
        return true;
    }

    /// <summary>
    /// Indexes the cost-limit table by town hall level minus one, so level 1 reads entry 0.
    /// </summary>
    public int TowhHallCostLimit { get { return CharacterDatabase.instance.townHallCostLimits[OBREZA.TownHall.level - 1]; } }

    /// <summary>
    /// Sums the definition cost of heroes on altars only; heroes off the altars add nothing.
    /// </summary>
    public int TotalHeroCost()
    {
        var cost = 0;
        foreach(HeroInstance inst in heroes)
        {
            if(inst.altarId != 0)
            {
                cost += inst.definition.cost;
            }
        }
        return cost;
    }

    /// <summary>
    /// Works only in editor mode. A hero not yet in the list gets a fresh id from
    /// HeroInstance.NextUniqueId before being added; one already present is left untouched.
    /// </summary>
    public void AddHero(HeroInstance hero)
    {
        if (editorMode)
        {
            Debug.Log("Adding hero " + hero.characterId + " to game.");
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
        if (editorMode)
        {
            var hero = GetHeroInstance(uniqueId);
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

}
