// A hero the player (or a map) owns: which character, its level, experience, syntheses, health, altar and leader post.
using System;
using SimpleJSON;

/// <summary>
/// Its stats come from its CharacterDefinition at its level. ToJSON and FromJSON store and restore
/// it.
/// </summary>
public class HeroInstance {
	public int uniqueId;
	public string characterId;
	public bool isTakenoko;
	/// <summary>
	/// A new hero starts at level 1. FromJSON overwrites this with the stored level, which is 0 if
	/// missing.
	/// </summary>
	public int level = 1;
	public int experience;
	public int synthCount;
	public float health;
	public int altarId;
	public LeaderType leaderType = LeaderType.None;
	public double timeTillRevive;
	public bool isFromDonate;
	public string donatedPlayerId;

	public HeroInstance() {}

	public HeroInstance(JSONNode node) {
		FromJSON(node);
	}

	// The id after the highest these heroes hold (1 for none): a hero added beside them takes no id still in use.
	public static int NextUniqueId(System.Collections.Generic.IEnumerable<HeroInstance> heroes) {
		// Example: ids 1, 4 and 2 move next to 2, then 5, where it stays, so 5 is returned.
		int next = 1;
		foreach (HeroInstance other in heroes) {
			if (other.uniqueId >= next) next = other.uniqueId + 1;
		}
		return next;
	}

	public CharacterDefinition definition {
		get {
			// Takenoko heroes are looked up in the takenoko database. Every stat below reads
			// definition, so characterId must exist in the chosen database.
			return (isTakenoko ? CharacterDatabase.takenokoInstance : CharacterDatabase.instance).GetCharacter(characterId);
		}
	}

	public float maxHealth { get { return definition.HpForLevel(level); } }
	public float attackPower { get { return definition.AttackPowerForLevel(level); } }
	public float specialMultiplier { get { return definition.SpecialAttackMultiplierForLevel(level); } }
	/// <summary>
	/// Each synthesis raises the cap by 5. Example: a definition maxLevel of 50 with 2 syntheses
	/// gives 60.
	/// </summary>
	public int maxLevel { get { return definition.maxLevel + synthCount * 5; } }
	public int rarity { get { return definition.rank.stars; } }
	public int expForLevelUp { get { return definition.ExpRequiredForLevel(level + 1); } }
	/// <summary>
	/// Compares experience with what the next level needs. Example: 150 of 300 gives 0.5.
	/// </summary>
	public float levelProgress { get { return (float)experience / expForLevelUp; } }
	public bool CanLevelUp { get { return level < maxLevel && experience >= expForLevelUp; } }
	public bool IsPartyMember { get { return altarId != 0; } }

	public void FullHeal() {
		health = maxHealth;
	}

	/// <summary>
	/// Writes the fields FromJSON reads back, with leaderType saved as its name.
	/// </summary>
	public JSONNode ToJSON() {
		JSONClass json = new JSONClass();
		json.Add("uniqueId", new JSONData(uniqueId));
		json.Add("characterId", new JSONData(characterId));
		json.Add("isTakenoko", new JSONData(isTakenoko));
		json.Add("level", new JSONData(level));
		json.Add("experience", new JSONData(experience));
		json.Add("synthCount", new JSONData(synthCount));
		json.Add("health", new JSONData(health));
		json.Add("altarId", new JSONData(altarId));
		json.Add("leaderType", new JSONData(leaderType.ToString()));
		json.Add("timeTillRevive", new JSONData(timeTillRevive));
		return json;
	}

	public void FromJSON(JSONNode node) {
		uniqueId = node["uniqueId"].AsInt;
		characterId = node["characterId"].Value;
		isTakenoko = node["isTakenoko"].AsBool;
		level = node["level"].AsInt;
		experience = node["experience"].AsInt;
		synthCount = node["synthCount"].AsInt;
		// A missing health means full health. maxHealth needs characterId, isTakenoko and level,
		// so those must be read above this line.
		health = node["health"] != null ? node["health"].AsFloat : maxHealth;
		altarId = node["altarId"].AsInt;
		// With no leaderType the current value stays, which is None for a new hero. Enum.Parse
		// throws on a name LeaderType lacks.
		if (node["leaderType"] != null) {
			leaderType = (LeaderType)Enum.Parse(typeof(LeaderType), node["leaderType"]);
		}
		timeTillRevive = node["timeTillRevive"].AsFloat;
	}
}
