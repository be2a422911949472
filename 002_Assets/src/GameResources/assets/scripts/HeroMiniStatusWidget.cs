/*
 * Shows a compact stat card for one hero instance. Assigning heroInstance immediately redraws the
 * assigned widgets through UpdateDisplay, and a null hero blanks the labels and hides the
 * evolution marks. Each stat bar is filled with the hero's current value divided by the same stat
 * at its max level. When levelUp is true, a second set of bars and "current/max" labels preview
 * the next level. Set levelUp before assigning the hero, because the redraw happens only in the
 * setter.
 */
using UnityEngine;

public class HeroMiniStatusWidget : MonoBehaviour
{
    HeroInstance _heroInstance = null;
    /// <summary>
    /// The setter is the only trigger for UpdateDisplay, so reassigning the same instance is how
    /// the card is refreshed after the hero's stats change.
    /// </summary>
    public HeroInstance heroInstance
    {
        get { return _heroInstance; }
        set
        {
            _heroInstance = value;

            UpdateDisplay();
        }
    }

    [SerializeField]
    UILabel name;
    [SerializeField]
    UILabel level;
    [SerializeField]
    UILabel cost;

    [SerializeField]
    UILabel experience;
    [SerializeField]
    UISprite experienceFill;

    [SerializeField]
    UISprite hpFill;
    [SerializeField]
    UISprite hpUpFill;
    [SerializeField]
    UISprite AttackFill;
    [SerializeField]
    UISprite AttackUpFill;
    [SerializeField]
    UISprite specialAttackFill;
    [SerializeField]
    UISprite specialAttackUpFill;
    [SerializeField]
    UISprite reviveFill;
    [SerializeField]
    UISprite reviveUpFill;

    [SerializeField]
    UILabel reviveTime;

    [SerializeField]
    GameObject[] shinkaMarks;

    [SerializeField]
    UILabel hp;
    [SerializeField]
    UILabel attack;
    [SerializeField]
    UILabel attackType;
    [SerializeField]
    UILabel moveSpeed;
    [SerializeField]
    UILabel specialDamage;
    [SerializeField]
    UILabel range;
    [SerializeField]
    UILabel area;
    [SerializeField]
    UILabel building;
    [SerializeField]
    UILabel specialTarget;
    [SerializeField]
    UILabel attackPosition;

    /// <summary>
    /// Read only inside UpdateDisplay, so a change takes effect on the next heroInstance
    /// assignment.
    /// </summary>
    public bool levelUp = false;

    void UpdateDisplay()
    {
        // Null hero: clear the text and fills, then return before any definition lookups. The
        // level, experience and fill trio is cleared only when all three are assigned.
        if (_heroInstance == null)
        {
            name.text = string.Empty;
            cost.text = string.Empty;
            reviveTime.text = string.Empty;
            if (level && experience && experienceFill)
            {
                level.text = string.Empty;
                experience.text = string.Empty;
                experienceFill.fillAmount = 0f;
            }
            for (int i = 0; i < shinkaMarks.Length; i++)
            {
                shinkaMarks[i].gameObject.SetActive(false);
            }

            hp.text = string.Empty;
            attack.text = string.Empty;
            moveSpeed.text = string.Empty;
            if (specialDamage)
            {
                specialDamage.text = string.Empty;
            }
            range.text = string.Empty;
            area.text = string.Empty;

            if (building)
            {
                building.text = string.Empty;
            }
            return;
        }
        if (name != null)
        {
            name.text = _heroInstance.definition.name;
        }
        if (cost != null)
        {
            cost.text = _heroInstance.definition.cost.ToString();
        }
        if (reviveTime != null)
        {
            reviveTime.text = GameConfig.FormatTime(
                _heroInstance.definition.GetReviveTime(_heroInstance.level), false, "timeNone");
        }
        if (level != null && experience != null && experienceFill != null)
        {
            level.text = _heroInstance.level.ToString();

            // At max level no next-level requirement exists, so the bar is pinned full. Otherwise
            // the label reads like "40/120", with 120 coming from ExpRequiredForLevel(level + 1),
            // and the fill comes from the hero's levelProgress.
            if (_heroInstance.maxLevel == _heroInstance.level)
            {
                experience.text = "MAX LEVEL";
                experienceFill.fillAmount = 1;
            }
            else
            {
                experience.text = _heroInstance.experience + "/"
                    + _heroInstance.definition.ExpRequiredForLevel(_heroInstance.level + 1);
                experienceFill.fillAmount = _heroInstance.levelProgress;
            }

        }

        // Evolution marks light up in array order for the first synthCount entries. With
        // synthCount 2 and four marks, indices 0 and 1 are shown and indices 2 and 3 are hidden.
        for (int i = 0; i < shinkaMarks.Length; i++)
        {
            shinkaMarks[i].gameObject.SetActive(i < _heroInstance.synthCount);
        }

        // Bonus part of the special multiplier: 1.25 becomes 0.25, which is shown below as "+25%".
        var specialPlus = (_heroInstance.specialMultiplier - 1);
        var currentHp = _heroInstance.maxHealth;
        var currentAttack = _heroInstance.attackPower;

        var currentReviveTime = _heroInstance.definition.GetReviveTime(_heroInstance.level);

        if (attackType != null)
        {
            // Every type starts as ground-attacking. The ranged, healer, magic and air-magic types
            // append the air string, while tank, melee and any unlisted type keep ground only.
            var groundtype = Language.Get("Ground_Chijou", "UIStrings");
            switch (_heroInstance.definition.type)
            {
                case CharacterType.AirMagic_KuchuMahou: groundtype = groundtype + "/" + Language.Get("Air_Kuchu", "UIStrings"); break;
                case CharacterType.Magic_Mahou: groundtype = groundtype + "/" + Language.Get("Air_Kuchu", "UIStrings"); break;
                case CharacterType.Healer_Kaifuku: groundtype = groundtype + "/" + Language.Get("Air_Kuchu", "UIStrings"); break;
                case CharacterType.Range_Yumi: groundtype = groundtype + "/" + Language.Get("Air_Kuchu", "UIStrings"); break;
                case CharacterType.Tank_Tate: break;//地上
                case CharacterType.Melee_Kinsetsu: break;//地上
            }
            attackType.text = groundtype;
        }
        if (area != null)
        {
            // Magic, air-magic and healer types are labelled multi-target, and ranged, tank and
            // melee types single-target. Any other type leaves the label as it was.
            switch (_heroInstance.definition.type)
            {
                case CharacterType.AirMagic_KuchuMahou: area.text = Language.Get("multiTarget", "UIStrings"); break;
                case CharacterType.Magic_Mahou: area.text = Language.Get("multiTarget", "UIStrings"); break;
                case CharacterType.Healer_Kaifuku: area.text = Language.Get("multiTarget", "UIStrings"); break;
                case CharacterType.Range_Yumi: area.text = Language.Get("singleTarget", "UIStrings"); break;
                case CharacterType.Tank_Tate: area.text = Language.Get("singleTarget", "UIStrings"); break;
                case CharacterType.Melee_Kinsetsu: area.text = Language.Get("singleTarget", "UIStrings"); break;
            }
        }

        if (hp != null)
        {
            hp.text = currentHp.ToString("0");
        }
        if (attack != null)
        {
            attack.text = currentAttack.ToString("0");
        }
        if (moveSpeed != null)
        {
            // Speed buckets: up to 12 is slow, above 12 up to 16 is normal, and above 16 is fast.
            // For example, a speed of 14 shows the normal string.
            if (_heroInstance.definition.movementSpeed <= 12)
            {
                moveSpeed.text = Language.Get("moveSlow", "UIStrings");
            }
            else if (_heroInstance.definition.movementSpeed <= 16)
            {
                moveSpeed.text = Language.Get("moveNormal", "UIStrings");
            }
            else
            {
                moveSpeed.text = Language.Get("moveFast", "UIStrings");
            }
        }
        if (range != null)
        {
            // Range is rounded to a whole number and followed by the localized grid-cell unit.
            range.text = _heroInstance.definition.range.ToString("0") + Language.Get("gridCell", "UIStrings");
        }
        if (specialDamage != null)
        {
            specialDamage.text = "+" + (specialPlus * 100f).ToString("0") + "%";
        }
        if (building)
        {
            building.text = _heroInstance.definition.specialAttackDescription;
        }

        // Max

        var specialPlusMax = (_heroInstance.definition.SpecialAttackMultiplierForLevel(_heroInstance.maxLevel) - 1f);
        // Values at the hero's maxLevel are the denominators for all four bars that follow.
        var hpMax = _heroInstance.definition.HpForLevel(_heroInstance.maxLevel);
        var attackMax = _heroInstance.definition.AttackPowerForLevel(_heroInstance.maxLevel);
        var reviveTimeMax = _heroInstance.definition.GetReviveTime(_heroInstance.maxLevel);

        //スライダー更新
        if (hpFill != null)
        {
            // For example, current HP 300 against 600 at max level fills half the bar. The revive
            // bar uses the same ratio on revive time.
            hpFill.fillAmount = currentHp / hpMax;
        }
        if (AttackFill != null)
        {
            AttackFill.fillAmount = currentAttack / attackMax;
        }
        if (specialAttackFill != null)
        {
            specialAttackFill.fillAmount = specialPlus / specialPlusMax;
        }
        if (reviveFill != null)
        {
            reviveFill.fillAmount = currentReviveTime / reviveTimeMax;
        }

        //レベルアップ時表示
        if (levelUp)
        {
            // Next-level preview: the "Up" bars show level + 1 values against the same max-level
            // denominators, so comparing each pair of bars shows the one-level change. The labels
            // switch to "current/max" form.
            var specialPlusNext = (_heroInstance.definition.SpecialAttackMultiplierForLevel(_heroInstance.level + 1) - 1f);
            var hpNext = _heroInstance.definition.HpForLevel(_heroInstance.level + 1);
            var attackNext = _heroInstance.definition.AttackPowerForLevel(_heroInstance.level + 1);
            var reviveTimeNext = _heroInstance.definition.GetReviveTime(_heroInstance.level + 1);
            hpUpFill.fillAmount = hpNext / hpMax;
            AttackUpFill.fillAmount = attackNext / attackMax;
            specialAttackUpFill.fillAmount = specialPlusNext / specialPlusMax;
            reviveUpFill.fillAmount = reviveTimeNext / reviveTimeMax;

            hp.text = currentHp.ToString("0") + "/" + hpMax.ToString("0");
            attack.text = currentAttack.ToString("0") + "/" + attackMax.ToString("0");
            specialDamage.text = "+" + (specialPlus * 100f).ToString("0") + "%";
            reviveTime.text = GameConfig.FormatTime(currentReviveTime, false, "timeNone");        
        }
    }
}
