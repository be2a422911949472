// One hero (kinomusume) of the CharacterDatabase: its kind, rank, skills, stats by level, art and voices.
using System;
using UnityEngine;

[Serializable]
public class CharacterDefinition {
    public string idString;
    public int index;
    public CharacterType type;
    public PositionType positionType;
    public string rankId;
    public int cost;
    public int maxLevel;
    public float hp;
    public float hpPerLevel;
    public float attackPower;
    public float attackPowerPerLevel;
    public float reviveTime;
    public float reviveTimePerLevel;
    public float specialAttackMultiplier = 1f;
    public float specialAttackMultiplierPerLevel;
    public int expPerLevel;
    public float range;
    public float damageRadius;
    public float movementSpeed;
    public string basicAttackId;
    public string skillId;
    public string abilityId1;
    public string abilityId2;
    public GameObject prefab;
    public string auraEffect;
    public bool canDisplayOnLoadingScreen;
    public bool canSell = true;

    /// <summary>
    /// Sprite caches, filled on the first load and released by ClearSprites; _voice names the sound
    /// last started by PlayVoice, so StopVoice can end it.
    /// </summary>
    Sprite _mainSprite;
    Sprite _iconSprite;
    Sprite _tabSprite;
    string _voice;

    public string name {
        get {
            // Falls back to the raw id when the language table has no name entry for it.
            return Language.Has(idString, "KinomusuName") ? Language.Get(idString, "KinomusuName") : idString;
        }
    }

    public CharacterRank rank {
        get {
            // Searched in the main database's rank list on every access; null when no rank has
            // this rankId.
            return CharacterDatabase.instance.ranks.Find(r => r.idString == rankId);
        }
    }

    public int maxMaxLevel {
        get {
            // Level cap with every synthesis done, each adding five levels: maxLevel 50 and
            // MaxSynth 4 give 70.
            return maxLevel + GameConfig.MaxSynth * 5;
        }
    }

    public string specialAttackDescription {
        get {
            // Each hero type is mapped to a SpecialAttackType flag whose name is used as a
            // UIStrings key. Magic and AirMagic share GroundHero, and any other type gets the
            // "None" string.
            switch (type) {
            case CharacterType.Melee_Kinsetsu: return Language.Get(SpecialAttackType.Wall.ToString(), "UIStrings");
            case CharacterType.Magic_Mahou:
            case CharacterType.AirMagic_KuchuMahou: return Language.Get(SpecialAttackType.GroundHero.ToString(), "UIStrings");
            case CharacterType.Range_Yumi: return Language.Get(SpecialAttackType.AirHero.ToString(), "UIStrings");
            case CharacterType.Tank_Tate: return Language.Get(SpecialAttackType.DefenseStructure.ToString(), "UIStrings");
            }
            return Language.Get("None", "UIStrings");
        }
    }

    public float HpForLevel(int level) {
        // Linear growth from level 1: hp 100 with hpPerLevel 10 gives 130 at level 4. The next
        // three stat methods use the same formula.
        return hp + hpPerLevel * (level - 1);
    }

    public float AttackPowerForLevel(int level) {
        return attackPower + attackPowerPerLevel * (level - 1);
    }

    public float GetReviveTime(int level) {
        return reviveTime + reviveTimePerLevel * (level - 1);
    }

    public float SpecialAttackMultiplierForLevel(int level) {
        return specialAttackMultiplier + specialAttackMultiplierPerLevel * (level - 1);
    }

    // Experience needed to reach this level from the one below.
    public int ExpRequiredForLevel(int level) {
        // Also linear: expPerLevel 20 gives 0 for level 1 and 60 for level 4.
        return expPerLevel * (level - 1);
    }

    Sprite LoadSprite(ref Sprite sprite, string suffix) {
        if (sprite == null) {
            // The path is Illustrations/<id>/<id><suffix>. A failed load leaves the cache null, so
            // the next call tries again.
            sprite = Resources.Load<Sprite>("Illustrations/" + idString + "/" + idString + suffix);
        }
        return sprite;
    }

    public Sprite LoadMainSprite() {
        return LoadSprite(ref _mainSprite, "_main");
    }

    public Sprite LoadIconSprite() {
        return LoadSprite(ref _iconSprite, "_icon");
    }

    public Sprite LoadTabSprite() {
        return LoadSprite(ref _tabSprite, "_tab");
    }

    public void ClearSprites() {
        // Unloads only the sprites actually loaded, then nulls all three caches so the next Load
        // call fetches from Resources again.
        foreach (Sprite sprite in new[] { _mainSprite, _iconSprite, _tabSprite }) {
            if (sprite != null) {
                Resources.UnloadAsset(sprite);
            }
        }
        _mainSprite = _iconSprite = _tabSprite = null;
    }

    public void PlayVoice(int number) {
        // Only one voice of this hero plays at a time, because the previous one is stopped first.
        // The number is padded to two digits, so 3 names the sound <id>_voice_03.
        StopVoice();
        _voice = idString + "_voice_" + number.ToString("00");
        MasterAudio.PlaySoundAndForget(_voice);
    }

    public void PlayVoice(HeroVoiceType voice) {
        PlayVoice((int)voice);
    }

    public void StopVoice() {
        if (_voice != null) {
            MasterAudio.StopAllOfSound(_voice);
            _voice = null;
        }
    }
}
