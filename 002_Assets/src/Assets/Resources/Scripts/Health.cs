/*
 * Holds a unit's hitpoints, applies damage, healing and upward impulses, and mirrors the result on
 * a popup health bar. Hits arrive through the Targetable's on-hit delegate, which is subscribed
 * only while the component is enabled, and each named effect is routed to Damage, Heal or Bounce.
 * Until Start copies the maximum from the unit instance and clears the immune flag, Damage and
 * Heal do nothing. Listeners learn of changes through OnStart, OnDamaged, OnHealed and OnDeath.
 */
using UnityEngine;
using Apex;
using PathologicalGames;

public class Health : MonoBehaviour
{	
	[BitMask(typeof(SpecialAttackType))]
	public SpecialAttackType specialAttackFlags;
	
	public bool alwaysShow = false;
	public delegate void HealthDelegate(Health health);
	public delegate void HealthDamageDelegate(Health health, float damage);
	
	private bool _dead = false;
	
	public float percent
	{
		get
		{
			// Fraction of the maximum, clamped to 0..1: 30 of 120 hitpoints gives 0.25.
			return Mathf.Clamp01(hitpoints / (float)maxHitpoints);
		}
	}
		
	public bool dead
	{
		// Computed from hitpoints on each read, unlike _dead, which CheckDead latches.
		get { return hitpoints <= 0; }
	}

	private PopupHealthBar _healthBar;
	public float hpBarHeight = 2.5f;
	public PopupHealthBar healthBar {
		get {
			if (_healthBar == null) {
				if(gameObject.layer == GameConfig.EnemyUnitLayer) _healthBar = PopupHudRoot.GetNewHealthBar(true);
				else _healthBar = PopupHudRoot.GetNewHealthBar(false);

				// SetupHealthBar reads the healthBar getter again; _healthBar is already set by
				// then, so no second bar is requested.
				if (_healthBar != null) SetupHealthBar();
			}
			
			return _healthBar;
		}
	}
	
	private Hero _hero;
	public Hero hero
	{
		get {
			if (_hero == null) {
				_hero = GetComponent<Hero>();
			}
			return _hero;
		}
	}
	
	public bool ui = true;
	public float maxHitpoints = 100.0f;
	public float hitpoints = 100.0f;
	
	private bool immune = true;
	
	public event HealthDelegate OnStart;
	public event HealthDelegate OnDeath;
	public event HealthDamageDelegate OnDamaged;
	public event HealthDamageDelegate OnHealed;
	
	
	private IUnitInstance unitInstance;
	private Targetable targetable;
	private GameObject followTarget;

	void Awake ()
	{
		unitInstance = this.As<IUnitInstance>(false);
		targetable = this.As<Targetable>(false);
	}
	
	void OnEnable ()
	{
		if (targetable) targetable.AddOnHitDelegate(OnHit);
		
		if (_healthBar) _healthBar.gameObject.SetActive(true);
	}
	
	void OnDisable ()
	{
		if (targetable) targetable.RemoveOnHitDelegate(OnHit);
		
		if (_healthBar) _healthBar.gameObject.SetActive(false);
	}
	
	public void OnHit(HitEffectList hitEffects, Target target)
	{
		foreach (HitEffect effect in hitEffects)
		{
			// Names are matched exactly; an effect with any other name is skipped.
			if (effect.name == "Damage") Damage(effect.value);
			if (effect.name == "Heal") Heal(effect.value);
			if (effect.name == "Bounce") Bounce(effect.value);
		}
	}
	
	public void SetupHealthBar()
	{
		if (followTarget == null)
		{
			// The pivot is created once as a child, then moved hpBarHeight above the unit on each
			// call so the bar follows at that offset.
			followTarget = new GameObject("HealthBarPivot");
			followTarget.transform.parent = transform;
		}
		
		Vector3 pos = transform.position;
		pos.y += hpBarHeight;
		followTarget.transform.position = pos;
		
		healthBar.SetFollowTarget(followTarget.transform);
		
		if (healthBar.levelSprite != null)
		{
			if (healthBar.level == null || hero == null) healthBar.levelSprite.gameObject.SetActive(false);
			else healthBar.level.text = hero.hero.level.ToString("0");
		}
	}
	
	void Start ()
	{
		maxHitpoints = unitInstance.maxHitpoints;
		hitpoints = unitInstance.maxHitpoints;
		
		if (OnStart != null) OnStart(this);
		
		immune = false;
		
		if (alwaysShow && ui) healthBar.value = 1;
	}
	
	void OnDestroy() {
		if (_healthBar != null) {
			GameObject.Destroy(_healthBar.gameObject);
		}
	}
	
	public void Damage(float value)
	{
		Damage(value, 0, 1);
	}
	
	public void Damage(float value, SpecialAttackType specialType, float specialMultiplier = 1f)
	{
		if (immune) return;
		
		if (!_dead)
		{
			// The multiplier applies only when the attack type shares a bit with this unit's
			// flags.
			if ((specialType & specialAttackFlags) != 0)
				value *= specialMultiplier;
			
			// Caps the loss at the remaining hitpoints, so a 60 point hit on 40 hitpoints
			// subtracts and reports 40.
			if (value > hitpoints) value = hitpoints;
			
			hitpoints -= value;
			if (ui) healthBar.value = percent;
			
			if (OnDamaged != null) OnDamaged(this, value);
			
			CheckDead();
		}
		else {
			Debug.Log("Applying damage to already dead thing " + name + " : " + specialMultiplier);
		}
	}

	public void Heal(float value)
	{
		if (immune) return;
		
		if (!_dead)
		{
			hitpoints += value;
			if (hitpoints > maxHitpoints) hitpoints = maxHitpoints;
			
			if (ui) healthBar.value = percent;
			if (OnHealed != null) OnHealed(this, value);
			
			CheckDead();
		}
	}
	
	public void Bounce(float value)
	{
		rigidbody.AddForce(0f, value, 0f, ForceMode.Impulse);
	}
	private void CheckDead()
	{
		// _dead is latched and the bar hidden only when OnDeath has a subscriber.
		if (dead && OnDeath != null)
		{
			_dead = true;
			
			OnDeath(this);
			
			healthBar.value = 0;
			healthBar.gameObject.SetActive(false);
		}
	}
}
