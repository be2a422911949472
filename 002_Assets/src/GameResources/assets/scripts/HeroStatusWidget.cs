/*
 * Fills the full hero detail panel from a character definition plus an optional hero instance. The
 * experience bar, stat labels and double sliders are written only when a hero is given. In
 * Strengthen mode the sliders compare the current and next level against max level; in other modes
 * they compare max level against max level plus five. Type marks, skill and ability widgets,
 * evolution marks and rarity stars come from the definition and synth count, and the mini status
 * widget is handed the same hero last.
 */
using UnityEngine;
using OBREZA;

public class HeroStatusWidget : MonoBehaviour
{
    [SerializeField]
    private UILabel hpLabel;
    [SerializeField]
    private UILabel attackLabel;
    [SerializeField]
    private UILabel reviveTimeLabel;

    [SerializeField]
    private StatusDoubleSlider hpBar;
    [SerializeField]
    private StatusDoubleSlider attackBar;
    [SerializeField]
    private StatusDoubleSlider reviveTimeBar;

    [SerializeField]
    private UILabel level;
    [SerializeField]
    private UILabel maxLevel;
    [SerializeField]
    private UILabel exp;
    [SerializeField]
    private StatusDoubleSlider expBar;

    [SerializeField]
    private UILabel cost;
    // 地上攻撃/空中攻撃
    [SerializeField]
    private UILabel attackType;
    // 攻撃位置　近距離、中距離、遠距離
    [SerializeField]
    private UILabel position;
    // レンジ
    [SerializeField]
    private UILabel range;

    [SerializeField]
    private UILabel radius;
    // 移動速度
    [SerializeField]
    private UILabel movespeed;

    [SerializeField]
    private UILabel special;

    // スキル
    [SerializeField]
    private UILabel skillName;
    [SerializeField]
    private UILabel skillDescription;

    // 特性
    [SerializeField]
    private UILabel ability1Name;
    [SerializeField]
    private UILabel ability1Description;
    [SerializeField]
    private UILabel ability2Name;
    [SerializeField]
    private UILabel ability2Description;

    [SerializeField]
    private GameObject ability2Enable;
    [SerializeField]
    private GameObject ability2Disable;
    
    [SerializeField]
    private HeroMiniStatusWidget heroMiniStatusWidget;


    [SerializeField]
    private SkillDetailWidget skillWidget;
    [SerializeField]
    private AbilityDetailWidget ability1Widget;
    [SerializeField]
    private AbilityDetailWidget ability2Widget;

    [SerializeField]
    private UISprite markBattleType;
    [SerializeField]
    private UISprite[] rarityStars;
    //Icon
    [SerializeField]
    private UISprite[] shinkaMarks;

    //星をGridでpositionを決める
    [SerializeField]
    private UIGrid starGrid;

    void Start()
    {

    }

    /// <summary>
    /// Definition-only view: level 1, no evolutions and no hero, so the stat section is skipped and
    /// the mini widget is cleared.
    /// </summary>
    public void UpdateWithHeroDef(CharacterDefinition character)
    {
        UpdateWithHeroDef(character, 1, 0);
    }

    public void UpdateWithHeroDef(CharacterDefinition character, int characterLevel, int synthCount, HeroInstance hero = null, HeroPanel.HeroPanelMode mode = HeroPanel.HeroPanelMode.Strengthen)
    {
        if (level != null)
        {
            // Two-digit formatting, so level 5 shows as "05".
            level.text = characterLevel.ToString("00");
        }

        if (hero != null)
        {
            maxLevel.text = "/" + hero.maxLevel.ToString("00");
            exp.text = hero.experience + "/" + hero.expForLevelUp;
            // The cast keeps the ratio fractional, so 30 of 120 experience gives 0.25. The high
            // part is zeroed so that only the low fill shows.
            expBar.fillLow = hero.experience / (float)hero.expForLevelUp;
            expBar.fillHigh = 0;


            // Low fill is the current level's stat over the max-level stat, and high fill is the
            // next level's stat over the same value, so the slider previews one level up. For
            // example, HP of 400 now, 450 next and 800 at max gives 0.5 and 0.5625.
            if (mode == HeroPanel.HeroPanelMode.Strengthen)
            {
                hpLabel.text = hero.health.ToString("0") + "/" + hero.maxHealth.ToString("0");

                hpBar.fillLow = character.HpForLevel(hero.level) / character.HpForLevel(hero.maxLevel);
                hpBar.fillHigh = character.HpForLevel(hero.level + 1) / character.HpForLevel(hero.maxLevel);

                attackLabel.text = hero.attackPower.ToString("0");

                attackBar.fillLow = character.AttackPowerForLevel(hero.level) / character.AttackPowerForLevel(hero.maxLevel);
                attackBar.fillHigh = (character.AttackPowerForLevel(hero.level + 1) / character.AttackPowerForLevel(hero.maxLevel));

                reviveTimeLabel.text = GameConfig.FormatTime(character.GetReviveTime(hero.level), true, "timeNone");

                reviveTimeBar.fillLow = character.GetReviveTime(hero.level) / character.GetReviveTime(hero.maxLevel);
                reviveTimeBar.fillHigh = character.GetReviveTime(hero.level + 1) / character.GetReviveTime(hero.maxLevel);
            } else {

                // Other modes show max-level stats rounded up. The low fill is the max-level value
                // over the value at max level plus five, and the high part is full; for example,
                // 800 HP against 1000 gives 0.8.
                hpLabel.text = Mathf.Ceil(character.HpForLevel(hero.maxLevel)).ToString();

                hpBar.fillLow = character.HpForLevel(hero.maxLevel) / character.HpForLevel(hero.maxLevel + 5);
                hpBar.fillHigh = 1f;

                attackLabel.text = Mathf.Ceil(character.AttackPowerForLevel(hero.maxLevel)).ToString();

                attackBar.fillLow = character.AttackPowerForLevel(hero.maxLevel) / character.AttackPowerForLevel(hero.maxLevel + 5);
                attackBar.fillHigh = 1f;

                reviveTimeLabel.text = GameConfig.FormatTime(character.GetReviveTime(hero.maxLevel), true, "timeNone");

                reviveTimeBar.fillLow = character.GetReviveTime(hero.maxLevel) / character.GetReviveTime(hero.maxLevel + 5);
                reviveTimeBar.fillHigh = 1f;

            }
        }

        // The battle-type icon is picked per type; an unlisted type keeps the previous sprite
        // name.
        switch (character.type)
        {
            case CharacterType.Melee_Kinsetsu:
                markBattleType.spriteName = "mark_battletype_001_28";
                break;
            case CharacterType.Range_Yumi:
                markBattleType.spriteName = "mark_battletype_002_28";
                break;
            case CharacterType.Tank_Tate:
                markBattleType.spriteName = "mark_battletype_003_28";
                break;
            case CharacterType.Magic_Mahou:
                markBattleType.spriteName = "mark_battletype_004_28";
                break;
            case CharacterType.AirMagic_KuchuMahou:
                markBattleType.spriteName = "mark_battletype_005_28";
                break;
            case CharacterType.Healer_Kaifuku:
                markBattleType.spriteName = "mark_battletype_006_28";
                break;
        }

        // The skill and both ability definitions are looked up by id and pushed to their detail
        // widgets.
        var skill = SkillDatabase.instance.GetSkill(character.skillId);
        var ability1 = SkillDatabase.instance.GetSkill(character.abilityId1);
        var ability2 = SkillDatabase.instance.GetSkill(character.abilityId2);

        skillWidget.skillDef = skill;
        ability1Widget.abilityDef = ability1;
        ability2Widget.abilityDef = ability2;

        cost.text = character.cost.ToString();
        attackType.text = Language.Get(character.type.ToString(), "UIStrings");
        range.text = character.range.ToString();
        // A damage radius of zero or less means no splash, shown as the single-target string.
        if (character.damageRadius <= 0)
        {
            radius.text = Language.Get("singleTarget", "UIStrings");
        }
        else
        {
            radius.text = character.damageRadius.ToString();
        }
        movespeed.text = character.movementSpeed.ToString();
        if (special)
        {
            // Special-target label per type; healers get the localized "None".
            switch (character.type)
            {
                case CharacterType.Melee_Kinsetsu:
                    special.text = Language.Get(SpecialAttackType.Wall.ToString(), "UIStrings");
                    break;
                case CharacterType.Magic_Mahou:
                    special.text = Language.Get(SpecialAttackType.GroundHero.ToString(), "UIStrings");
                    break;
                case CharacterType.AirMagic_KuchuMahou:
                    special.text = Language.Get(SpecialAttackType.GroundHero.ToString(), "UIStrings");
                    break;
                case CharacterType.Healer_Kaifuku:
                    special.text = Language.Get("None", "UIStrings");
                    break;
                case CharacterType.Range_Yumi:
                    special.text = Language.Get(SpecialAttackType.AirHero.ToString(), "UIStrings");
                    break;
                case CharacterType.Tank_Tate:
                    special.text = Language.Get(SpecialAttackType.DefenseStructure.ToString(), "UIStrings");
                    break;
            }
        }
        // Marks at indices below synthCount are shown and the rest are hidden; unassigned slots
        // are skipped.
        for (int i = 0; i < shinkaMarks.Length; i++)
        {
            if (shinkaMarks[i] != null)
            {
                if (i < synthCount)
                {
                    shinkaMarks[i].gameObject.SetActive(true);
                }
                else
                {
                    shinkaMarks[i].gameObject.SetActive(false);
                }
            }
        }

        // The star count is the rank's stars, plus one when synthCount equals GameConfig.MaxSynth.
        var rareValue = character.rank.stars;
        if (synthCount == GameConfig.MaxSynth)
        {
            rareValue += 1;
        }

        // Stars are lit from the end of the array backwards: five slots and three stars turn on
        // indices 4, 3 and 2 and hide 1 and 0. Null slots are skipped without using up a star.
        for (int i = rarityStars.Length - 1; i >= 0; i--)
        {
            if (rarityStars[i] != null)
            {
                if (rareValue > 0)
                {
                    rarityStars[i].gameObject.SetActive(true);
                    rareValue--;
                }
                else
                {
                    rarityStars[i].gameObject.SetActive(false);
                }
            }
        }
        if (starGrid != null)
        {
            // Asks the grid to re-lay out its children so that the visible stars are repositioned.
            starGrid.repositionNow = true;
        }
        

        // Assigned last; the setter redraws the mini widget, and a null hero clears it.
        heroMiniStatusWidget.heroInstance = hero;
    }
}
