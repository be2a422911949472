/*
 * Binds a HeroInstance data record to a scene object. Assigning `hero` rebuilds the attack, skill
 * and passive components from the record's definition, then reinstantiates the visual model and
 * aura. Health component events keep the record's health value in step, and a death is broadcast
 * through the static OnHeroDeath event. Each frame, Update copies the Targeter's target and tints
 * the model when the ability's special attack flags share a bit with the target's. A static list
 * holds every Hero between Awake and OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;

using PathologicalGames;
using OBREZA;

public class Hero : MonoBehaviour
{
	public delegate void HeroDeathDelegate(Hero hero);
	
	public static event HeroDeathDelegate OnHeroDeath;
	
	/// <summary>
	/// Filled in Awake and emptied in OnDestroy; AllInstances hands out this same list, so a caller
	/// that edits it edits the registry.
	/// </summary>
	private static List<Hero> instances = new List<Hero>();
	public static List<Hero> AllInstances { get { return instances; } }

	/// <summary>
	/// Compares the exact layer number, not a layer mask, and builds a new list on every call,
	/// which is empty when nothing matches.
	/// </summary>
	public static List<Hero> AllInstancesWithLayer(int layer) {
		var output = new List<Hero>();
		foreach(Hero inst in instances) {
			if(inst.gameObject.layer == layer) output.Add(inst);
		}
		return output;
	}
	
	private HeroInstance _hero;
	/// <summary>
	/// SetAbility runs before UpdateModel, so the new ability and skill components already exist
	/// when the model and aura are spawned.
	/// </summary>
	public HeroInstance hero {
		get {
			return _hero;
		}
		set {
			_hero = value;
			SetAbility();
			UpdateModel();
		}
	}
	
	[SerializeField]
	private Transform artRootTransform;
	
	private GameObject model;
	private Health health;
	
	[SerializeField]
	private bool addSkills = true;
	
	private BaseHeroSkill heroSkill;
	[HideInInspector]
	public BasePassiveSkill passive1;
	[HideInInspector]
	public BasePassiveSkill passive2;
	
	private Character _character;
	public Character character
	{
		get {
			if (_character == null) {
				_character = GetComponent<Character>();
			}
			return _character;
		}
	}
	
	private TargetTracker targetTracker;
	
	/// <summary>
	/// Needs a Health component on the same object; the four handlers subscribed here are removed
	/// again in OnDestroy.
	/// </summary>
	void Awake()
	{
		instances.Add (this);
		
		targetTracker = FindObjectOfType<TargetTracker>();
		
		health = GetComponent<Health>();
		health.OnStart += HandleOnStart;
		health.OnDamaged += HandleOnDamaged;
		health.OnDeath += HandleOnDeath;
		health.OnHealed += HandleOnHealed;

		gameObject.AddComponent<OBREZA.PausableSteering>();
	}
	
	public bool playVoice = true;
	
	MeshRenderer[] heroMeshRenderers;
	
	Transform _target;
	/// <summary>
	/// Caches the target's Health so PulseHeroColor can read its flags without a lookup each frame;
	/// assigning null leaves the previous targetHealth in place.
	/// </summary>
	public Transform target
	{
		get { return _target; }
		set
		{
			_target = value;
			
			if (_target != null) targetHealth = _target.GetComponent<Health>();
		}
	}
	Health targetHealth;

	private Targeter _targeter;
	public Targeter targeter
	{
		get {
			if (!_targeter) {
				_targeter = GetComponent<Targeter>();
			}
			return _targeter;
		}
	}
			
	/// <summary>
	/// The target is reassigned only when the Targeter's target changes, so the GetComponent call
	/// in the setter runs once per change.
	/// </summary>
	void Update()
	{
		if (target != targeter.target)
		{
			target = targeter.target;
		}
		
		if (target)
			PulseHeroColor();
	}
	
	/// <summary>
	/// A bitwise AND is nonzero when any flag is shared. PingPong(Time.time * 7, 1) swings between
	/// 0 and 1 every 1/7 s, so at Time.time 0.1 the colour is 70% of the way to yellow.
	/// </summary>
	void PulseHeroColor()
	{
		if ((character.ability.specialAttackFlags & targetHealth.specialAttackFlags) != 0)
		{
			foreach (MeshRenderer renderer in heroMeshRenderers)
			{
				renderer.material.color = Color.Lerp(Color.white, Color.yellow, Mathf.PingPong(Time.time * 7, 1));
			}
		} else {
			foreach (MeshRenderer renderer in heroMeshRenderers)
			{
				renderer.material.color = Color.white;
			}
		}
	}
	
	void OnDestroy() {
		instances.Remove (this);
		
		health.OnStart -= HandleOnStart;
		health.OnDamaged -= HandleOnDamaged;
		health.OnDeath -= HandleOnDeath;
		health.OnHealed -= HandleOnHealed;
	}
	
	
	void HandleOnStart(Health health)
	{
		this.hero.FullHeal();
		

		// fix air unit hp bar height
		if (this.hero.definition.positionType == PositionType.Air_Kuchu)
		{
			health.hpBarHeight = 3.5f;
			health.SetupHealthBar();
		}
	}
	
	/// <summary>
	/// Clamps at zero: 5 health taking 8 damage gives -3, which becomes 0.
	/// </summary>
	void HandleOnDamaged(Health health, float damage)
	{
		hero.health -= damage;
		if (hero.health < 0) hero.health = 0;
	}
	
	/// <summary>
	/// Clamps at maxHealth: 90 of 100 healed by 25 gives 115, which becomes 100.
	/// </summary>
	void HandleOnHealed(Health health, float damage)
	{
		hero.health += damage;
		if (hero.health > hero.maxHealth) hero.health = hero.maxHealth;
	}
	
	/// <summary>
	/// The record's health is zeroed before subscribers run, so OnHeroDeath listeners already see
	/// the hero at 0.
	/// </summary>
	void HandleOnDeath(Health health)
	{
		if (playVoice) hero.definition.PlayVoice(12);

		hero.health = 0;
		if (OnHeroDeath != null) OnHeroDeath(this);
	}
	
	/// <summary>
	/// For healers this overrides the CanTargetAir = true that SetAbility sets, because the hero is
	/// normally assigned before Start runs.
	/// </summary>
	void Start ()
	{
		if (playVoice) hero.definition.PlayVoice(11);
	
		// healers can't shoot air units
		if (hero.definition.type == CharacterType.Healer_Kaifuku) {
			character.CanTargetAir = false;
		}
		
		heroMeshRenderers = artRootTransform.GetComponentsInChildren<MeshRenderer>();
	}

	Transform auraEffect;
	
	/// <summary>
	/// Does nothing when the definition names no aura. Otherwise it takes the effect from the
	/// "main" pool and pins it to the hero at local origin with unit scale.
	/// </summary>
	public void SpawnAura()
	{
		if (!string.IsNullOrEmpty(hero.definition.auraEffect))
		{
			auraEffect = PoolManager.Pools["main"].Spawn(hero.definition.auraEffect);
			auraEffect.parent = transform;
			auraEffect.localScale = Vector3.one;
			auraEffect.localPosition = Vector3.zero;
		}
	}
	
	/// <summary>
	/// The threshold is inclusive: experience 100 with expForLevelUp 100 raises the global flag.
	/// </summary>
	void UpdateGameState()
	{
		if (hero.experience >= hero.expForLevelUp)
		{
			Game.instance.heroCanLevelUp = true;
			
			// play sound
			hero.definition.PlayVoice(15);
		}
	}
	
	/// <summary>
	/// The old model is detached before Destroy because Destroy takes effect only at the end of the
	/// frame. Without that step, GetComponentsInChildren below would also collect the old model's
	/// renderers.
	/// </summary>
	void UpdateModel()
	{
		Debug.Log("Update Model Hero");
		if (_hero != null) {	
			if (model != null) { model.transform.parent = null; Destroy(model); }
			if (auraEffect != null) Destroy(auraEffect.gameObject);
			
			model = GameObject.Instantiate(_hero.definition.prefab) as GameObject;
			model.transform.parent = artRootTransform;
			model.transform.localPosition = Vector3.zero;
			model.transform.localScale = Vector3.one;
			model.transform.localEulerAngles = Vector3.zero;
			heroMeshRenderers = artRootTransform.GetComponentsInChildren<MeshRenderer>();
			
			gameObject.AddComponent<OBREZA.PausableAnimation>();
			
			SpawnAura();

		} else {
			Destroy(model);
			model = null;
			if (auraEffect != null) Destroy(auraEffect.gameObject);
		}
	}
	
	/// <summary>
	/// With addSkills off, nothing is changed. Otherwise the old ability, skill and passives are
	/// destroyed first, so reassigning a hero does not stack components.
	/// </summary>
	void SetAbility()
	{
		if (!addSkills)
		{
			return;
		}
		
		if (character.ability != null) {
			Destroy(character.ability);
			character.ability = null;
		}
		
		if (heroSkill != null) { Destroy(heroSkill); heroSkill = null; }
		if (passive1 != null) { Destroy(passive1); passive1 = null; }
		if (passive2 != null) { Destroy(passive2); passive2 = null; }
		
		// Default range
		character.attackRange = hero.definition.range;
		
		// Air heroes fly without gravity and get a raised collider. Their health flags mark them
		// as AirHero so that attackers' specialAttackFlags can match them.
		if (hero.definition.positionType == PositionType.Air_Kuchu)
		{
			character.flying = true;
			character.rigidbody.useGravity = false;
			
			BoxCollider box = GetComponent<BoxCollider>();
			box.center = new Vector3(0, 2, 0);
			
			character.health.specialAttackFlags = SpecialAttackType.AirHero;
			
		} else {
		
			BoxCollider box = GetComponent<BoxCollider>();
			box.center = new Vector3(0, 0.5f, 0);

			character.flying = false;
			
			character.health.specialAttackFlags = SpecialAttackType.GroundHero;
		}
		
		// Tank and Melee leave CanTargetAir as it was, since neither case writes it.
		switch (hero.definition.type) {
			case CharacterType.AirMagic_KuchuMahou:
				character.CanTargetAir = true;
				break;

			case CharacterType.Magic_Mahou:
				character.CanTargetAir = true;
				break;
				
			case CharacterType.Healer_Kaifuku:
				character.CanTargetAir = true;
				character.targetTeamUnits = true;
				break;
				
			case CharacterType.Range_Yumi:
				character.CanTargetAir = true;
				break;
				
			case CharacterType.Tank_Tate:
				
				break;
				
			case CharacterType.Melee_Kinsetsu:
				break;
		}
		
		// GetSkill may return null for any of the four IDs, and each null is handled separately
		// below.
		SkillDefinition basicAttack = OBREZA.SkillDatabase.instance.GetSkill(hero.definition.basicAttackId);
		SkillDefinition specialAttack = OBREZA.SkillDatabase.instance.GetSkill(hero.definition.skillId);
		SkillDefinition passive1Skill = OBREZA.SkillDatabase.instance.GetSkill(hero.definition.abilityId1);
		SkillDefinition passive2Skill = OBREZA.SkillDatabase.instance.GetSkill(hero.definition.abilityId2);
		
		BaseAbility newAbility = null;
		
		// Without a basic attack skill, the component is chosen by type. A type not listed here
		// leaves newAbility null.
		if (basicAttack == null)
		{
			// Patch for old system
			switch (hero.definition.type)
			{
				case CharacterType.Melee_Kinsetsu:
					newAbility = gameObject.AddComponent<Melee>();
					break;
					
				case CharacterType.AirMagic_KuchuMahou:
				case CharacterType.Magic_Mahou:
					character.CanTargetAir = true;
					newAbility = gameObject.AddComponent<Shoot>();
					break;
					
				case CharacterType.Healer_Kaifuku:
					character.CanTargetAir = true;
					Shoot newAbilityScript = gameObject.AddComponent<Shoot>();
					newAbilityScript.retargetOnComplete = true;
					newAbility = newAbilityScript;
					break;
					
				case CharacterType.Range_Yumi:
					character.CanTargetAir = true;
					newAbility = gameObject.AddComponent<Shoot>();
					break;
					
				case CharacterType.Tank_Tate:
					newAbility = gameObject.AddComponent<Melee>();
					break;

			}
			character.ability = newAbility;
		}
		else
		{
			// The skill's script decides which component is added, and the result is cast to
			// BaseAbility before its parameters and definition are applied.
			newAbility = character.gameObject.AddComponent(basicAttack.script) as BaseAbility;
			newAbility.UpdateParameters(basicAttack.parameter1, basicAttack.parameter2);
			newAbility.UpdateWillSkillDef(basicAttack);
			
			character.ability = newAbility;
		}
		
		// The Healer case keeps whatever flags the ability component starts with. This switch must
		// run before the skill block, because heroSkill copies these flags.
		switch (hero.definition.type)
		{
			case CharacterType.Melee_Kinsetsu:
				character.ability.specialAttackFlags = SpecialAttackType.Wall;
				break;
				
			case CharacterType.Magic_Mahou:
				character.ability.specialAttackFlags = SpecialAttackType.GroundHero;
				break;
			
			case CharacterType.AirMagic_KuchuMahou:
				character.ability.specialAttackFlags = SpecialAttackType.GroundHero;
				break;
				
			case CharacterType.Healer_Kaifuku:
				break;
				
			case CharacterType.Range_Yumi:
				character.ability.specialAttackFlags = SpecialAttackType.AirHero;
				break;
				
			case CharacterType.Tank_Tate:
				character.ability.specialAttackFlags = SpecialAttackType.DefenseStructure;
				break;
			
		}
		character.ability.specialAttackMultiplier = hero.specialMultiplier;

		
		// When the script is not a BaseHeroSkill, the cast yields null, the error is logged and
		// heroSkill stays null.
		if (specialAttack != null)
		{
			heroSkill = character.gameObject.AddComponent(specialAttack.script) as BaseHeroSkill;
			
			if (heroSkill != null) {
			heroSkill.specialAttackFlags = character.ability.specialAttackFlags;
				heroSkill.specialAttackMultiplier = hero.specialMultiplier;
			
				heroSkill.SetDefinition(specialAttack);

			}
			else 
			{
				Debug.LogError("Hero Skill " + specialAttack.idString +  " script " + specialAttack.script + " does not exist");
			}
			
			
		} else
		{
			Debug.Log ("Hero has no skill: " + hero.definition.idString);
		}
		
		// Passives whose script is not a BasePassiveSkill are skipped without a log entry.
		if (passive1Skill != null)
		{
			passive1 = character.gameObject.AddComponent(passive1Skill.script) as BasePassiveSkill;
			
			if (passive1 != null)
			{
				passive1.SetDefinition(passive1Skill);
			}
		}
		
		if (passive2Skill != null)
		{
			passive2 = character.gameObject.AddComponent(passive2Skill.script) as BasePassiveSkill;
			
			if (passive2 != null)
			{
				passive2.SetDefinition(passive2Skill);
			}
		}
		
	}
	
	/// <summary>
	/// Queues heroSkill on the Character as its next skill. heroSkill is null when the definition
	/// has no usable skill.
	/// </summary>
	public void ActivateSkill()
	{
		MasterAudio.PlaySoundAndForget("UI Buy");
		
		character.SetNextUseSkill(heroSkill);
		hero.definition.PlayVoice(10);
	}
}
