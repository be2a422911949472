// The heroes (kinomusume) the game knows, with their ranks and the town hall limits on hero level and cost; a ScriptableObject
// loaded from Resources like UnitDatabase. takenokoInstance holds the takenoko (enemy) heroes.
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class CharacterRank {
    public string idString;
    public int stars;
}

public class CharacterDatabase : ScriptableObject {
    static CharacterDatabase _instance;
    static CharacterDatabase _takenokoInstance;
    public List<CharacterDefinition> characters;
    public List<CharacterRank> ranks;
    public int[] townHallLevelLimits;
    public int[] townHallCostLimits;

    public static CharacterDatabase instance {
        get {
            if (_instance == null) {
                _instance = Resources.Load("CharacterDatabase") as CharacterDatabase;
            }
            return _instance;
        }
    }

    public static CharacterDatabase takenokoInstance {
        get {
            if (_takenokoInstance == null) {
                _takenokoInstance = Resources.Load<CharacterDatabase>("TakenokoCharacterDatabase");
            }
            return _takenokoInstance;
        }
    }

    public CharacterDefinition GetCharacter(string idString) {
        foreach (CharacterDefinition character in characters) {
            if (character.idString == idString) {
                return character;
            }
        }
        return null;
    }

    public void ClearSprites() {
        foreach (CharacterDefinition character in characters) {
            character.ClearSprites();
        }
    }
}
