// One requirement to build a unit level (e.g. town hall or laboratory level), read from the unit database.
using System;
using SimpleJSON;

[Serializable]
public class UnitUpgradeRequirement {
    public UnitUpgradeRequirementType type;
    public int value;

    public UnitUpgradeRequirement() {}

    public UnitUpgradeRequirement(JSONNode node) {
        type = (UnitUpgradeRequirementType)Enum.Parse(typeof(UnitUpgradeRequirementType), node["type"]);
        value = node["value"].AsInt;
    }

    public JSONNode ToJSON() {
        JSONClass node = new JSONClass();
        node.Add("type", new JSONData(type.ToString()));
        node.Add("value", new JSONData(value));
        return node;
    }
}
