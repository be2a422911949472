// The quest map's scenarios (singleplayer battles and unlocks) by id; a ScriptableObject loaded from Resources like UnitDatabase.
using System.Collections.Generic;
using UnityEngine;

public class ScenarioDatabase : ScriptableObject {
    static ScenarioDatabase _instance;
    public List<Scenario> scenarioList;
    /// <summary>
    /// Filled from scenarioList in OnEnable, keyed by id; when two scenarios share an id, the later
    /// one in the list wins.
    /// </summary>
    public SortedList<int, Scenario> scenarios = new SortedList<int, Scenario>();

    public static ScenarioDatabase instance {
        get {
            if (_instance == null) {
                // Loaded once and then kept; it stays null if no such resource exists.
                _instance = Resources.Load("ScenarioDatabase") as ScenarioDatabase;
            }
            return _instance;
        }
    }

    void OnEnable() {
        foreach (Scenario scenario in scenarioList) {
            scenarios[scenario.id] = scenario;
        }
    }

    public int[] GetKeys() {
        // The ids come out in ascending order, since SortedList keeps its keys sorted.
        return new List<int>(scenarios.Keys).ToArray();
    }

    public Scenario GetByName(string name) {
        // Linear search in id order: the first scenario with that name, or null when none has it.
        foreach (Scenario scenario in scenarios.Values) {
            if (scenario.name == name) {
                return scenario;
            }
        }
        return null;
    }
}

public class ScenarioIndexAttribute : PropertyAttribute {}
