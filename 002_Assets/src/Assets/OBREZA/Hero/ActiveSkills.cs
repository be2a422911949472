/*
 * Defines the hero skill base classes and the passive skills a hero can carry. BaseHeroSkill is a
 * one-shot ability: once Activate succeeds it is never ready again. Its DoRun freezes game time,
 * shows the hero cut-in, then resumes time and hands control to the subclass's Run coroutine.
 * BasePassiveSkill switches activation off and instead exposes bonus getters for attack power,
 * skill attack power and currency, which other code reads. Each passive subclass either overrides
 * those getters with a condition on health, a timer or distance to a town hall, or changes the
 * character's stats directly in Start or Update.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

using PathologicalGames;

using OBREZA;
using OBREZA.UI.Attack;

/// <summary>
/// A one-shot hero skill: skillUsed flips only after the base activation succeeds, and nothing here
/// resets it.
/// </summary>
public class BaseHeroSkill : BaseAbility
{
    /// <summary>
    /// Set once Activate succeeds; IsReady returns its inverse, so a used skill stays unavailable
    /// for as long as this component exists.
    /// </summary>
    bool skillUsed;

    /// <summary>
    /// Damage scale that subclasses apply to skillAttackPower; SetDefinition replaces it, and falls
    /// back to 1 when potency is 0.
    /// </summary>
    protected float multiplier = 1f;

    public override bool IsReady
    {
        get
        {
            return !skillUsed;
        }
    }

    public override bool Activate()
    {
        // The flag is set only when the base activation reports success, so a rejected attempt
        // leaves the skill ready.
        if (base.Activate())
        {
            skillUsed = true;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Runs the hero skill in order: game time is frozen, a 0.8 s cut-in plays when the character
    /// is a hero, SkillPause briefly zeroes Unity's time scale, game time resumes, and only then
    /// does the subclass's Run execute. _running stays true across the whole sequence and is
    /// cleared after Run finishes.
    /// </summary>
    protected virtual IEnumerator DoRun()
    {
        _running = true;
        // GameTime.scale is zeroed before the cut-in and set back to exactly 1 afterwards, not to
        // the value it had before.
        GameTime.scale = 0f;
        if (character.hero != null)
        {
            MasterAudio.PlaySoundAndForget("se_087");
            OBREZA.UI.Attack.Cutin.DisplayHero(character.hero.hero, true);
            yield return new WaitForSeconds(0.8f);
        }
        // Called with 0, so SkillPause's wait loop never runs: it zeroes Time.timeScale, plays its
        // sound and restores the saved scale in the same step.
        yield return StartCoroutine(SkillPause(0f));
        GameTime.scale = 1f;
        yield return StartCoroutine(Run());
        _running = false;
    }

	/// <summary>
	/// Example: potency 1.5 makes the subclasses deal skillAttackPower × 1.5; potency 0 is treated
	/// as unset and gives a multiplier of 1.
	/// </summary>
	public virtual void SetDefinition (SkillDefinition skillDef)
	{
		if (skillDef.potency == 0f) {
			multiplier = 1f;
		} else {
			multiplier = skillDef.potency;
		}
	}

    /// <summary>
    /// Saves the current Time.timeScale, zeroes it for the given real-time duration, then writes
    /// the saved value back.
    /// </summary>
    IEnumerator SkillPause(float duration)
    {
        float currentTimeScale = Time.timeScale;
        Time.timeScale = 0f;
        float realTime = Time.realtimeSinceStartup;
        MasterAudio.PlaySoundAndForget("se_088");

        // realtimeSinceStartup is not affected by timeScale, so this loop can still finish while
        // the scale is 0.
        while (Time.realtimeSinceStartup - realTime < duration)
        {
            yield return new WaitForEndOfFrame();
        }

        Time.timeScale = currentTimeScale;
    }
}

/// <summary>
/// Passive skills never activate, because IsReady is false and Activate returns false. They only
/// supply bonuses through the virtual getters, and the defaults add nothing.
/// </summary>
public class BasePassiveSkill : BaseHeroSkill
{
    Health _health;

    /// <summary>
    /// Looked up on first use and cached, because several passives read it every frame.
    /// </summary>
    public Health health
    {
        get
        {
            if (_health == null)
            {
                _health = GetComponent<Health>();
            }
            return _health;
        }
    }

    public virtual string icon { get { return "pskill_power"; } }

    /// <summary>
    /// Defaults to active; the conditional subclasses override it with a test on health, a timer or
    /// distance.
    /// </summary>
    public virtual bool isActive { get { return true; } }

    public virtual float bonusAttackPower { get { return 0f; } }

    public virtual float bonusSkillAttackPower { get { return 0f; } }

    /// <summary>
    /// Returns a fraction of the resource rather than an amount; 0 means no bonus for that type.
    /// </summary>
    public virtual float BonusCurrency(ResourceType type) { return 0f; }

    public override bool IsReady { get { return false; } }

    public override bool Activate() { return false; }
}

/// <summary>
/// Attack bonus that grows by 3% of attack power every 30 s of game time, with no upper limit.
/// </summary>
public class AtkPwr3pPer30s : BasePassiveSkill
{
    /// <summary>
    /// Countdown to the next increment; Start sets it to the full 30 s.
    /// </summary>
    float time;
    float bonus;
    float duration = 30f;
    float increment = 0.03f;

    /// <summary>
    /// Example: after 90 s the bonus is 0.09, so an attackPower of 200 yields an extra 18.
    /// </summary>
    public override float bonusAttackPower { get { return character.hero.hero.attackPower * bonus; } }

    void Start()
    {
        time = duration;
    }

    void Update()
    {
        time -= GameTime.deltaTime;

        if (time <= 0f)
        {
            bonus += increment;
            // Resetting to the full duration drops any overshoot from the last frame, so the
            // increments can land slightly later than every 30 s.
            time = duration;
        }
    }
}

/// <summary>
/// Uses the same timer as the 3% variant with a 5% step: after 60 s the bonus is 0.10.
/// </summary>
public class AtkPwr5pPer30s : BasePassiveSkill
{
    float time;
    float bonus;
    float duration = 30f;
    float increment = 0.05f;

    public override float bonusAttackPower { get { return character.hero.hero.attackPower * bonus; } }

    void Start()
    {
        time = duration;
    }

    void Update()
    {
        time -= GameTime.deltaTime;

        if (time <= 0f)
        {
            bonus += increment;
            time = duration;
        }
    }
}

/// <summary>
/// Uses the same timer with an 8% step: 0.08 after 30 s and 0.24 after 90 s.
/// </summary>
public class AtkPwr8pPer30s : BasePassiveSkill
{
    float time;
    float bonus;
    float duration = 30f;
    float increment = 0.08f;

    public override float bonusAttackPower { get { return character.hero.hero.attackPower * bonus; } }

    void Start()
    {
        time = duration;
    }

    void Update()
    {
        time -= GameTime.deltaTime;

        if (time <= 0f)
        {
            bonus += increment;
            time = duration;
        }
    }
}

/// <summary>
/// Reports a 10% bonus fraction for Elixir and none for any other resource.
/// </summary>
public class Elixir10p : BasePassiveSkill
{
    public override string icon { get { return "pskill_kinokosui"; } }

    public override float BonusCurrency(ResourceType type)
    {
        if (type == ResourceType.Elixir)
        {
            return 0.10f;
        }
        return 0f;
    }
}

/// <summary>
/// The bonus fraction is the public bonusParameter, applied unconditionally because isActive is
/// always true. For example, 0.25 with an attackPower of 100 adds 25.
/// </summary>
public class EventAttackBonus : BasePassiveSkill
{
    public float bonusParameter;

    public override bool isActive { get { return true; } }

    public override float bonusAttackPower
    {
        get
        {
            if (isActive)
            {
                return character.hero.hero.attackPower * bonusParameter;
            }
            return 0f;
        }
    }
}

/// <summary>
/// Active only at exactly full health: health.percent is compared with 1 using float equality, so
/// any damage switches the bonus off until health is back at exactly 1.
/// </summary>
public class FullHealthAtkPwr10p : BasePassiveSkill
{
    float bonus = 0.1f;

    public override bool isActive { get { return health.percent == 1f; } }

    public override float bonusAttackPower
    {
        get
        {
            if (isActive)
            {
                return character.hero.hero.attackPower * bonus;
            }
            return 0f;
        }
    }
}

/// <summary>
/// Applies the same full-health test with a 20% bonus; the getter repeats the condition instead of
/// calling isActive.
/// </summary>
public class FullHealthAtkPwr20p : BasePassiveSkill
{
    float bonus = 0.2f;

    public override bool isActive { get { return health.percent == 1f; } }

    public override float bonusAttackPower
    {
        get
        {
            if (health.percent == 1f)
            {
                return character.hero.hero.attackPower * bonus;
            }
            return 0f;
        }
    }
}

/// <summary>
/// Reports a 10% bonus fraction for Gold and none for any other resource.
/// </summary>
public class Gold10p : BasePassiveSkill
{
    public override string icon { get { return "pskill_kinka"; } }

    public override float BonusCurrency(ResourceType type)
    {
        if (type == ResourceType.Gold)
        {
            return 0.10f;
        }
        return 0f;
    }
}

/// <summary>
/// Active at 50% health or more, including exactly half; adds 30% of attack power.
/// </summary>
public class GreaterHalfHealthAtkPwr30p : BasePassiveSkill
{
    public override bool isActive { get { return health.percent >= 0.5f; } }

    public override float bonusAttackPower
    {
        get
        {
            if (isActive)
            {
                return character.hero.hero.attackPower * 0.3f;
            }
            return 0f;
        }
    }
}

/// <summary>
/// Active at or below half health, including exactly 0.5; adds 20% of attack power.
/// </summary>
public class HalfHealthAtkPwr20p : BasePassiveSkill
{
    public override bool isActive { get { return health.percent <= 0.5f; } }

    public override float bonusAttackPower
    {
        get
        {
            if (health.percent <= 0.5f)
            {
                return character.hero.hero.attackPower * 0.2f;
            }
            return 0f;
        }
    }

    void Start()
    {
    }
}

public class HalfHealthAtkPwr30p : BasePassiveSkill
{
    public override bool isActive { get { return health.percent <= 0.5f; } }

    public override float bonusAttackPower
    {
        get
        {
            if (isActive)
            {
                return character.hero.hero.attackPower * 0.3f;
            }
            return 0f;
        }
    }
}

public class HalfHealthAtkPwr50p : BasePassiveSkill
{
    public override bool isActive { get { return health.percent <= 0.5f; } }

    public override float bonusAttackPower
    {
        get
        {
            if (isActive)
            {
                return character.hero.hero.attackPower * 0.5f;
            }
            return 0f;
        }
    }
}

/// <summary>
/// Adds a flat 20% of attack power to bonusAttackPower whatever the health.
/// </summary>
public class HealPower20p : BasePassiveSkill
{
    public override string icon { get { return "pskill_hp"; } }

    public override float bonusAttackPower { get { return character.hero.hero.attackPower * 0.2f; } }
}

public class HealPower30p : BasePassiveSkill
{
    public override string icon { get { return "pskill_hp"; } }

    public override float bonusAttackPower { get { return character.hero.hero.attackPower * 0.3f; } }
}

/// <summary>
/// The threshold is 0.66, slightly under two thirds, so a hero at 0.665 still qualifies.
/// </summary>
public class HealthTwoThirdsAtkPwr10p : BasePassiveSkill
{
    float bonus = 0.1f;

    public override bool isActive { get { return health.percent >= 0.66f; } }

    public override float bonusAttackPower
    {
        get
        {
            if (isActive)
            {
                return character.hero.hero.attackPower * bonus;
            }
            return 0f;
        }
    }
}

/// <summary>
/// Grants 30% extra attack power for 10 s of game time after a hero on the same layer dies. A
/// further death restarts the window at 10 s instead of stacking.
/// </summary>
public class HeroDeathAtkPwr30p : BasePassiveSkill
{
    float time;
    float duration = 10f;

    public override bool isActive { get { return time > 0f; } }

    public override float bonusAttackPower
    {
        get
        {
            if (time > 0f)
            {
                return character.hero.hero.attackPower * 0.3f;
            }
            return 0f;
        }
    }

    void Start()
    {
        // Subscribes to a static event; the matching unsubscribe in OnDestroy stops the event from
        // calling this component after it is destroyed.
        Hero.OnHeroDeath += HandleOnHeroDeath;
    }

    void OnDestroy()
    {
        Hero.OnHeroDeath -= HandleOnHeroDeath;
    }

    void HandleOnHeroDeath(Hero hero)
    {
        if (hero == null)
        {
            return;
        }

        // Layer equality serves as the ally test: only deaths of heroes on this object's layer
        // start the timer.
        if (hero.gameObject.layer == gameObject.layer)
        {
            time = duration;
        }
    }

    void Update()
    {
        // time can end slightly below 0; isActive and the bonus both test > 0, so that still
        // counts as expired.
        if (time > 0f)
        {
            time -= GameTime.deltaTime;
        }
    }
}

/// <summary>
/// Uses the same 10 s window after an ally hero's death as the 30% version, with a 50% bonus.
/// </summary>
public class HeroDeathAtkPwr50p : BasePassiveSkill
{
    float time;
    float duration = 10f;

	public override bool isActive { get { return time > 0f; } }

    public override float bonusAttackPower
    {
        get
        {
            if (time > 0f)
            {
                return character.hero.hero.attackPower * 0.5f;
            }
            return 0f;
        }
    }

    void Start()
    {
        Hero.OnHeroDeath += HandleOnHeroDeath;
    }

    void OnDestroy()
    {
        Hero.OnHeroDeath -= HandleOnHeroDeath;
    }

    void HandleOnHeroDeath(Hero hero)
    {
        if (hero.gameObject.layer == gameObject.layer)
        {
            time = duration;
        }
    }

    void Update()
    {
        if (time > 0f)
        {
            time -= GameTime.deltaTime;
        }
    }
}

/// <summary>
/// Raises movement speed by 30% once; for example, 4 becomes 5.2.
/// </summary>
public class MoveSpeed30p : BasePassiveSkill
{
    public override string icon { get { return "pskill_spd"; } }

    IEnumerator Start()
    {
        // Start runs as a coroutine, so the change is applied at the end of the first frame, after
        // that frame's other Start calls.
        yield return new WaitForEndOfFrame();
        character.movementSpeed += (character.movementSpeed * 0.3f);
    }
}

public class Range1up : BasePassiveSkill
{
    public override string icon { get { return "pskill_range"; } }

    void Start()
    {
        // Adds one unit of attack range, once, in Start.
        character.attackRange++;
    }
}

public class Range2up : BasePassiveSkill
{
    public override string icon { get { return "pskill_range"; } }

    void Start()
    {
        character.attackRange += 2f;
    }
}

/// <summary>
/// Heals 10% of the hero's max health every 30 s of game time.
/// </summary>
public class Regen10pPer30s : BasePassiveSkill
{
    float time;
    HeroInstance hero;
    float interval = 30f;

    public override string icon { get { return "pskill_hp"; } }

    void Start()
    {
        // Caches the hero instance so each tick reads its current maxHealth.
        hero = character.hero.hero;
    }

    protected override void Update()
    {
        time += GameTime.deltaTime;
        if (time >= interval)
        {
            health.Heal(hero.maxHealth * 0.10f);
            // The timer is reset to 0 instead of having the interval subtracted, so any leftover
            // time from the frame is discarded.
            time = 0f;
        }
    }
}

/// <summary>
/// Heals 1% of max health every 3 s of game time; this variant also runs the base Update first.
/// </summary>
public class Regen1pPer3s : BasePassiveSkill
{
    HeroInstance hero;

    float time;
    float tickTime = 3f;

    public override string icon { get { return "pskill_hp"; } }

    void Start()
    {
        hero = character.hero.hero;
    }

    protected override void Update()
    {
        base.Update();

        time += GameTime.deltaTime;

        if (time >= tickTime)
        {
            health.Heal(hero.maxHealth * 0.01f);
            time = 0f;
        }
    }
}

/// <summary>
/// Heals 2% of max health every 3 s, using the same reset-to-zero timer.
/// </summary>
public class Regen2pPer3s : BasePassiveSkill
{
    float time;
    HeroInstance hero;
    float interval = 3f;

    public override string icon { get { return "pskill_hp"; } }

    void Start()
    {
        hero = character.hero.hero;
    }

    protected override void Update()
    {
        time += GameTime.deltaTime;
        if (time >= interval)
        {
            health.Heal(hero.maxHealth * 0.02f);
            time = 0f;
        }
    }
}

/// <summary>
/// Heals 30% of max health every 30 s of game time.
/// </summary>
public class Regen30pPer30s : BasePassiveSkill
{
    float time;
    HeroInstance hero;
    float interval = 30f;

    public override string icon { get { return "pskill_hp"; } }

    void Start()
    {
        hero = character.hero.hero;
    }

    protected override void Update()
    {
        time += GameTime.deltaTime;
        if (time >= interval)
        {
            health.Heal(hero.maxHealth * 0.30f);
            time = 0f;
        }
    }
}

/// <summary>
/// Heals 3% of max health every 3 s of game time.
/// </summary>
public class Regen3pPer3s : BasePassiveSkill
{
    float time;
    HeroInstance hero;
    float interval = 3f;

    public override string icon { get { return "pskill_hp"; } }

    void Start()
    {
        hero = character.hero.hero;
    }

    protected override void Update()
    {
        time += GameTime.deltaTime;
        if (time >= interval)
        {
            health.Heal(hero.maxHealth * 0.03f);
            time = 0f;
        }
    }
}

/// <summary>
/// The skill bonus is attackPower × 0.10 × 0.10, which is 1% of attack power: an attackPower of 200
/// adds 2 to skill attack power.
/// </summary>
public class SkillAtkPower10p : BasePassiveSkill
{
    public override string icon { get { return "pskill_skill"; } }

    public override float bonusSkillAttackPower { get { return character.hero.hero.attackPower * 0.10f * 0.10f; } }
    
}

/// <summary>
/// 0.10 × 0.20 gives 2% of attack power.
/// </summary>
public class SkillAtkPower20p : BasePassiveSkill
{
    public override string icon { get { return "pskill_skill"; } }

    public override float bonusSkillAttackPower { get { return character.hero.hero.attackPower * 0.10f * 0.20f; } }
    
}

/// <summary>
/// 0.10 × 0.30 gives 3% of attack power.
/// </summary>
public class SkillAtkPower30p : BasePassiveSkill
{
    public override string icon { get { return "pskill_skill"; } }

    public override float bonusSkillAttackPower { get { return character.hero.hero.attackPower * 0.10f * 0.30f; } }
    
}

/// <summary>
/// 0.10 × 0.50 gives 5% of attack power.
/// </summary>
public class SkillAtkPower50p : BasePassiveSkill
{
    public override string icon { get { return "pskill_skill"; } }

    public override float bonusSkillAttackPower { get { return character.hero.hero.attackPower * 0.10f * 0.50f; } }
    
}

/// <summary>
/// Adds 10% of attack power while the hero is within 7 units of the town hall, which is located
/// once in Start.
/// </summary>
public class THAtkPwrUp10p : BasePassiveSkill
{
    GridObject townHall;
    float range = 7f;
    float amount = 0.1f;

    public override bool isActive { get { return DistanceToTownHall() <= range; } }

    public override float bonusAttackPower
    {
        get
        {
            if (DistanceToTownHall() <= range)
            {
                return character.hero.hero.attackPower * amount;
            }
            return 0f;
        }
    }

    void Start()
    {
        // Scans every GridObject in the scene, and the last one whose idString is "town_hall"
        // wins. If none matches, townHall stays null and the bonus never applies.
        GridObject[] objs = FindObjectsOfType<GridObject>();

        foreach (GridObject obj in objs)
        {
            if (obj.mapObject.idString.Equals("town_hall"))
            {
                townHall = obj;
            }
        }
    }

    /// <summary>
    /// Measures full 3D distance, so height difference counts. Returning float.MaxValue when no
    /// town hall was found keeps the range test false.
    /// </summary>
    float DistanceToTownHall()
    {
        if (townHall == null)
        {
            return float.MaxValue;
        }

        return Vector3.Distance(transform.position, townHall.transform.position);
    }
}

/// <summary>
/// Same as the 10% town hall skill, with a 20% bonus.
/// </summary>
public class THtkPwrUp20p : BasePassiveSkill
{
    GridObject townHall;
    float range = 7f;
    float amount = 0.2f;

    public override bool isActive { get { return DistanceToTownHall() <= range; } }

    public override float bonusAttackPower
    {
        get
        {
            if (DistanceToTownHall() <= range)
            {
                return character.hero.hero.attackPower * amount;
            }
            return 0f;
        }
    }

    void Start()
    {
        GridObject[] objs = FindObjectsOfType<GridObject>();

        foreach (GridObject obj in objs)
        {
            if (obj.mapObject.idString.Equals("town_hall"))
            {
                townHall = obj;
            }
        }
    }

    float DistanceToTownHall()
    {
        if (townHall == null)
        {
            return float.MaxValue;
        }

        return Vector3.Distance(transform.position, townHall.transform.position);
    }
}

/// <summary>
/// Heals 1% of max health for each full second spent within 7 units of the town hall.
/// </summary>
public class THRegenHp1p : BasePassiveSkill
{
    float regenPerTick;
    float time;
    HeroInstance hero;
    GridObject townHall;

    float tickTime = 1f;
    float range = 7f;

    public override string icon { get { return "pskill_hp"; } }

    public override bool isActive { get { return DistanceToTownHall() <= range; } }

    void Start()
    {
        hero = character.hero.hero;
        regenPerTick = hero.maxHealth * 0.01f;

        GridObject[] objs = FindObjectsOfType<GridObject>();

        foreach (GridObject obj in objs)
        {
            if (obj.mapObject.idString.Equals("town_hall"))
            {
                townHall = obj;
            }
        }
    }

    float DistanceToTownHall()
    {
        if (townHall == null)
        {
            return float.MaxValue;
        }

        return Vector3.Distance(transform.position, townHall.transform.position);
    }

    protected override void Update()
    {
        base.Update();

        if (DistanceToTownHall() <= range)
        {
            time += GameTime.deltaTime;

            if (time >= tickTime)
            {
                time = 0f;
                health.Heal(hero.maxHealth * 0.01f);
            }
        }
        else
        {
            // Leaving range clears the partial second, so a heal needs one continuous second
            // inside range.
            time = 0f;
        }
    }
}

/// <summary>
/// Heals 2% of max health for each continuous second spent within 7 units of its anchor object.
/// </summary>
public class THRegenHp2p : BasePassiveSkill
{
    float regenPerTick;
    float time;
    HeroInstance hero;
    GridObject townHall;

    float tickTime = 1f;
    float range = 7f;

    public override string icon { get { return "pskill_hp"; } }

    public override bool isActive { get { return DistanceToTownHall() <= range; } }

    void Start()
    {
        hero = character.hero.hero;
        regenPerTick = hero.maxHealth * 0.02f;

        GridObject[] objs = FindObjectsOfType<GridObject>();

        foreach (GridObject obj in objs)
        {
            // Unlike the 1% variant, the anchor is the first GridObject with awardStar set, not
            // one matched by idString.
            if (obj.awardStar)
            {
                townHall = obj;
                break;
            }
        }
    }

    float DistanceToTownHall()
    {
        if (townHall == null)
        {
            return float.MaxValue;
        }

        return Vector3.Distance(transform.position, townHall.transform.position);
    }

    protected override void Update()
    {
        base.Update();

        if (DistanceToTownHall() <= range)
        {
            time += GameTime.deltaTime;

            if (time >= tickTime)
            {
                time = 0f;
                health.Heal(hero.maxHealth * 0.02f);
            }
        }
        else
        {
            time = 0f;
        }
    }
}

/// <summary>
/// Doubles movement speed for the first 5 s of game time, then writes back the speed recorded when
/// the boost began.
/// </summary>
public class TempMoveSpeedBoost : BasePassiveSkill
{
    /// <summary>
    /// Makes sure the speed is read and doubled only on the first Update.
    /// </summary>
    bool updated;
    float duration = 5f;
    float moveSpeed = 1f;

    public override string icon { get { return "pskill_spd"; } }

	public override bool isActive { get { return duration > 0f; } }

    void Start()
    {
    }

    protected override void Update()
    {
        if (duration > 0f)
        {
            if (!updated)
            {
                moveSpeed = character.movementSpeed;
                character.movementSpeed = moveSpeed * 2f;
                updated = true;
            }

            duration -= GameTime.deltaTime;

            if (duration <= 0f)
            {
                // Writes back the stored value, so any other change to movementSpeed made during
                // the 5 s is overwritten. Once duration reaches 0, Update does nothing further.
                character.movementSpeed = moveSpeed;
            }
        }
    }
}
