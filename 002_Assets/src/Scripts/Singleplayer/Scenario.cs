// One quest map scenario: its battle map, loot, unlock cost and the scenarios it needs; progress comes from Game's campaign data.
using System;
using UnityEngine;

[Serializable]
public class Scenario {
    public int id;
    public string name;
    public string title;
    public string description;
    public ScenarioType type;
    public TextAsset mapFile;
    public float availableGold;
    public float availableElixir;
    public int goldCost;
    public int elixirCost;
    public int darkElixirCost;
    public int gemCost;
    public int[] requireParent;

    public string key {
        get {
            return "scenarioMap_" + id;
        }
    }

    public int stars {
        get {
            return Game.instance.GetCampaignStars(key);
        }
    }

    public bool IsComplete {
        get {
            return stars > 0;
        }
    }

    public bool IsLocked {
        get {
            foreach (int parent in requireParent) {
                if (!ScenarioDatabase.instance.scenarios[parent].IsComplete) {
                    return true;
                }
            }
            return false;
        }
    }
}
