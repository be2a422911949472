/*
 * Drives one battle unit, either a troop or a hero, as a state machine that Update advances once
 * per frame while game time runs. LookForTarget picks a target and then goes to Attack, Move or
 * Pathfinding. Path results come back through HandleResult and arrival events through Handle, and
 * these switch the unit to Move, Retarget, Attack or back to LookForTarget. Stats are read from
 * the Hero component when present and otherwise from the unit's database definition at its level.
 * A static list of live instances lets ForceReplanning clear every unit's target at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;
using Apex;
using Apex.Messages;
using Apex.PathFinding;
using Apex.Services;
using Apex.Steering;
using Apex.Steering.Components;
using Apex.Units;
using Apex.WorldGeometry;
using OBREZA;

public class Character : Targeter, IUnitInstance,
                         Apex.Services.IHandleMessage<UnitNavigationEventMessage> {
	public Transform homeTransform;
	public string deathEffect = "";

	float warmupTime = 0.25F;

	//------ Components
	private Troop _troop;
	private Hero _hero;
	private Animator _animator;
	private AnimationEventListener _animationEventListener;
	private Health _health;
	//------

	//------ Units
	private static List<Character> instances = new List<Character>();

	/// <summary>
	/// Awake adds each unit to this shared list and OnDestroy removes it, so the list holds every
	/// live Character across the scene.
	/// </summary>
	public static List<Character> AllInstances {
		get { return instances; }
	}
	//------

	//------ Components
	public Troop troop {
		get {
			// Unity's overloaded bool test is used, so a destroyed component counts as missing and
			// the lookup runs again on the next access.
			if (!_troop) {
				_troop = GetComponent<Troop>();
			}
			return _troop;
		}
	} // get

	public Hero hero {
		get {
			if (!_hero) {
				_hero = GetComponent<Hero>();
			}
			return _hero;
		}
	} // get

	public Animator animator {
		get {
			if (!_animator) {
				Animator[] animators = GetComponentsInChildren<Animator>();
				int count = animators.Length;
				if (count > 0) {
					// When several Animators exist under this object, the last one returned by
					// GetComponentsInChildren is used.
					_animator = animators[count - 1];
				} // if
			} // if
			return _animator;
		}
	} // get

	public AnimationEventListener animationEventListener {
		get {
			if (!_animationEventListener) {
				_animationEventListener = GetComponentInChildren<AnimationEventListener>();
			}
			return _animationEventListener;
		}
	} // get

	public Health health {
		get {
			if (!_health) {
				_health = GetComponent<Health>();
			}
			return _health;
		}
	} // get

	public UnitComponent unitComponent {
		get {
			// Unlike the other component getters this is not cached, so each access does a fresh
			// GetComponent.
			return GetComponent<UnitComponent>();
		}
	} // get
   //------

   //------ Properties
   public UnitDefinition unitDefinition {
		get {
			// The definition is looked up in the database on every access; without a Troop
			// component this is null, which is the case for heroes.
			if (troop)
				return UnitDatabase.instance.GetUnitById(troop.unitId);
			return null;
		}
	} // get

   int _level;

   /// <summary>
   /// Level of the unit. It is only determined for units on the player unit layer.
   /// </summary>
   public int level
   {
      get
      {
         // If we need to, set the level.
         if (_level == 0 && gameObject.layer == LayerMask.NameToLayer("PlayerUnit"))
         {
            if (unitDefinition)
               _level = Game.instance.UnitLevel(unitDefinition);
            // A hero's own level overrides the one taken from the troop definition.
            if (hero)
               _level = hero.hero.level;

            // If we still don't have a level, just set it to 1 and log a warning.
            if (_level == 0) {
               _level = 1;
               Debug.LogWarning("The level could not be determined for unit " + unitDefinition.name + ". Assuming level " + _level + ".");
            }
         }

         return _level;
      }
      set
      {
         _level = value;
      }
   } // get

	/// <summary>
	/// How many hitpoints this unit may have at max.
	/// </summary>
	public float maxHitpoints {
		get {
			// The default of 1 holds only when there is no definition, because TryGetProperty must
			// assign its out argument whatever it returns. A Hero then overrides both.
			float maxHitpoints = 1;
			if (unitDefinition)
				unitDefinition.TryGetProperty(UnitPropertyType.Hitpoints, level, out maxHitpoints);
			if (hero)
				maxHitpoints = hero.hero.maxHealth;
			return maxHitpoints;
		}
	}
   //------

   //------ Targeting
   public bool ignoreWalls;
	public bool preferWalledTargets;
	public bool flying;
   //------

   //------ Abilities & Skills
   BaseAbility oneTimeSkill;
	BasePassiveSkill[] _passives;
	public string soundGroup = "";
	bool oneTimeSkillUsed;
   //------

   //------ Movement
   public float movementSpeed {
		get {
			// Speed is stored on the speed component at one fifth of its value. Example: setting
			// 10 writes walkSpeed = runSpeed = 2, and reading returns 2 * 5 = 10.
			return speedComponent.walkSpeed * 5;
		}
		set {
			speedComponent.walkSpeed = value * 0.2f;
			speedComponent.runSpeed = value * 0.2f;
			speedComponent.Refresh();
		}
	}

	[SerializeField] private Animator aiAnimator;
   //------


   //------ Attack Range
   public float attackRange = 1.0f;
	Vector3 lastPt = Vector3.zero;
	bool firstTarget = true;

   /// <returns>
   /// Attack power for this entity. The base value based on Hero component (or unit in database -> in the future,
   /// this wil be changed).
   /// </returns>
   public float attackPower
	{
		get
		{
			float attackPower = 0f;
			
			if (hero)
			{
				// Heroes add the passive bonuses and then scale by 0.1. Example: attack 200 with a
				// passive bonus of 20 gives (200 + 20) * 0.1 = 22. Troops use the Damage property
				// at their level, and no passive bonus is added.
				attackPower = hero.hero.attackPower;
				attackPower += bonusAttackPower;
				attackPower *= 0.1f;
			} else if (unitDefinition) {
				attackPower = unitDefinition.GetProperty(UnitPropertyType.Damage, level);
			}
         return attackPower;
      }
	} // get

   /// <returns>
   /// Skill related attack power.
   /// </returns>
   public float skillAttackPower
	{
		get
		{
			if (hero != null)
			{
			}
         // Skill damage is the regular attack power, bonuses included, plus every passive's skill
         // bonus.
         return attackPower + bonusSkillPower;
      }
	}

	/// <returns>
	/// Have not added bonuses.
	/// </returns>
	public float baseAttackPower
	{
		get
		{
			float attackPower = 0f;
			
			if (hero)
			{
				attackPower = hero.hero.attackPower;
				// Same scaling as attackPower, but without the passive bonus.
				attackPower *= 0.1f;
			} else if (unitDefinition) {
				attackPower = unitDefinition.GetProperty(UnitPropertyType.Damage, level);
			}
         return attackPower;
      }
	} // get

	/// <summary>
	/// Add passive attack damages.
	/// </summary>
	public float bonusAttackPower
	{
		get
		{
			float bonusAttackPower = 0;
			foreach (BasePassiveSkill b in passives)
				bonusAttackPower += b.bonusAttackPower;
			return bonusAttackPower;
		}
	}

	/// <summary>
	/// Add passive skill damages.
	/// </summary>
	public float bonusSkillPower
	{
		get
		{
			float bonusSkillPower = 0;
			foreach (BasePassiveSkill b in passives)
				bonusSkillPower += b.bonusSkillAttackPower;
			return bonusSkillPower;
		}
	} // get

   /// <summary>
   /// The passive skills registered on this unit.
   /// </summary>
   public BasePassiveSkill[] passives
	{
		get
		{
			if (_passives == null)
				_passives = GetComponents<BasePassiveSkill>();

			return _passives;
		}
	} // get
   //------

   //------ Private consstructs
	IGrid grid;
	SteerForPathComponent unit;
   HumanoidSpeedComponent speedComponent;

   bool dropPriorities;
   //------

   void Awake()
	{
		instances.Add(this);

		// The grid is picked by the world origin, so all units share the grid that covers the
		// origin.
		grid = GridManager.instance.GetGrid(Vector3.zero);
		unit = this.As<SteerForPathComponent>();
		speedComponent = GetComponent<HumanoidSpeedComponent>();

		if (targetTracker != null) {
			// This sets how far the target tracker searches, on all three axes.
			targetTracker.range = new Vector3(57, 57, 57);
		}
	}

	void OnDestroy()
	{
		instances.Remove(this);
	}

	protected override void OnEnable()
	{
		base.OnEnable();

		// The subscription is made in OnEnable and removed in OnDisable, so a disabled unit
		// receives no navigation events and the death handler is never registered twice.
		GameServices.messageBus.Subscribe<UnitNavigationEventMessage>(this);
		if (health)
		{
			health.OnDeath += HandleOnDeath;
		}
	}

	protected override void OnDisable()
	{
		base.OnDisable();

		GameServices.messageBus.Unsubscribe<UnitNavigationEventMessage>(this);
		if (health)
		{
			health.OnDeath -= HandleOnDeath;
		}
	}

	void Start()
	{
		if (hero)
		{
         attackRange = hero.hero.definition.range;
         movementSpeed = hero.hero.definition.movementSpeed;
		}
      else
      {
         // Troops read their movement speed at level 1 whatever their actual level is.
         movementSpeed = unitDefinition.GetProperty(UnitPropertyType.MovementSpeed, 1);
		}
		// The default range of exactly 1 is raised to 1.2; any other value, including a hero's, is
		// kept.
		if (attackRange == 1)
		{
			attackRange = 1.2f;
		}

		if (!string.IsNullOrEmpty(soundGroup))
		{
			MasterAudio.PlaySoundAndForget(soundGroup);
		}

		// The hash is static and shared by all instances; each Start recomputes the same value.
		animSpeedHash = Animator.StringToHash("speed");

		if (aiAnimator)
		{
			aiAnimator.SetBool("isFlying", flying);
		}

		EnableTracker();
		DisableTracker();

		// _state starts at its default, LookForTarget (the first enum member), so the first target
		// search runs here in Start.
		UpdateState();
	}

	void HandleOnDeath(Health health)
	{
		MasterAudio.PlaySoundAndForget("se_089");

		// A configured deathEffect takes precedence. Otherwise a troop without a Hero gets
		// "Troop_Died", and a hero gets a variant chosen by isTakenoko. The GameObject is
		// destroyed after the effect is spawned in every case.
		if (!string.IsNullOrEmpty(deathEffect))
		{
			Transform eff = PoolManager.Pools["main"].Spawn(deathEffect);
			eff.position = transform.position;
		}
		else if (hero == null && troop != null)
		{
			PoolManager.Pools["main"].Spawn("Troop_Died", transform.position, Quaternion.identity);
		}
		else if (hero != null)
		{
			if (hero.hero.isTakenoko)
			{
				Transform eff = PoolManager.Pools["main"].Spawn("TakenokoHeroDeath");
				eff.position = transform.position;
			}
			else
			{
				PoolManager.Pools["main"].Spawn("HeroDeath", transform.position, Quaternion.Euler(90, 0, 0));
			}
		}
		Destroy(this.gameObject);
	}

	void Update()
	{
		// Keep y=0
		Vector3 p = this.transform.position;
		// Units are kept on the ground plane every frame, flying units included.
		p.y = 0;
		this.transform.position = p;

		if (GameTime.scale != 0)
		{
			lastPt = this.transform.position;

			UpdateState();
		}
		else
		{
			// Freeze position
			if (lastPt != Vector3.zero)
			{
				this.transform.position = lastPt;
			}
			else
			{
				lastPt = this.transform.position;
			}
			
			// A paused unit that is moving drops its path and target, so it searches again once
			// time resumes.
			if (state == CharacterState.Move)
			{
				CancelMoveTo();
				target = null;
				state = CharacterState.LookForTarget;
			}
		}
	}

	void OnDrawGizmosSelected()
	{
      if (gizmos)
      {
		   Gizmos.color = new Color(1f, 0.0f, 0.0f, 0.5f);
		   Gizmos.DrawSphere(transform.position, attackRange);
      }
	}

   public bool gizmos = true;

   public void EnableTracker()
	{
		// With targetTeamUnits the tracker targets its own layer and uses the opposing team's
		// layer as its perimeter. Otherwise the perimeter is its own layer and it targets the
		// other team. targetLayers is a bit mask, so layer 9 becomes 1 << 9 = 512.
		if (targetTeamUnits) {
			targetTracker.targetLayers = 1 << this.gameObject.layer;
			if (gameObject.layer == GameConfig.PlayerUnitLayer)
			{
				targetTracker.perimeterLayer = GameConfig.EnemyUnitLayer;
			}
			else
			{
				targetTracker.perimeterLayer = GameConfig.PlayerUnitLayer;
			}
		} else {
			targetTracker.perimeterLayer = this.gameObject.layer;

			if (this.gameObject.layer == GameConfig.PlayerUnitLayer)
			{
				targetTracker.targetLayers = 1 << GameConfig.EnemyUnitLayer;
			}
			else
			{
				targetTracker.targetLayers = 1 << GameConfig.PlayerUnitLayer;
			}
		}
	} // function
   
	public void DisableTracker()
	{
	}

	public void SetNextUseSkill(BaseAbility nextSkill)
	{
      oneTimeSkill = nextSkill;

      // Reset the current target to enable the new skill to be used immediately.
      target = null;
		oneTimeSkillUsed = false;
   }

   /// <summary>
   /// Move to a new position.
   /// </summary>
   /// <param name="position"></param>
   /// <param name="append"></param>
   void MoveTo(Vector3 position, bool append = false)
	{
		// Give an edge-case a tiny extra boost in a desired direction.
		Vector3 dif = transform.position - position;
		// The request point is pulled 0.1% of the way back toward the unit. Example: a unit at
		// (10,0,0) moving to the origin queries (0.01,0,0). If no walkable cell is found, no move
		// is issued.
		dif *= 0.001f;

		Cell cell = grid.GetNearestWalkableCell(position + dif,
			transform.position, true, int.MaxValue, unit.attributes);
		if (cell != null) {
			unit.MoveTo(cell.position, append);
		}
	} // function
   
   /// <summary>
   /// Stops the current movement.
   /// </summary>
   void CancelMoveTo()
	{
		unit.Stop();
   }
   
   enum CharacterState
	{
		LookForTarget,
		Pathfinding,
		Retarget,
		Attack,
		Move,
		Idle,
		Knockback
	} // enum

	public override Transform target {
		get {
			return base.target;
		}
		set {
			base.target = value;
		}
	} // get

   /// <summary>
   /// Clears the target of every unit so that each one plans again.
   /// </summary>
   public static void ForceReplanning()
   {
      List<Character> instances = AllInstances;
      foreach (Character c in instances)
      {
         c.target = null;
      }
   } // function

   bool movingHome;

	CharacterState _state;
	float moveUpdateTime;
	CharacterState state
	{
		get {
			return _state;
		}
		set {
			// Assigning the current state again does nothing. A real change runs ExitState for the
			// old state before EnterState for the new one.
			if (value != _state) {
				ExitState(_state);
				_state = value;
				EnterState(_state);
			}
		}
	}

	void EnterState(CharacterState toState)
	{
		// Entering any state other than Idle or LookForTarget abandons a walk back home and stops
		// that movement.
		if (toState == CharacterState.Idle || toState == CharacterState.LookForTarget)
		{
		}
		else if (movingHome)
		{
			movingHome = false;
			CancelMoveTo();
		}
		switch (toState)
		{
		case CharacterState.LookForTarget:
		case CharacterState.Idle:
			break;

		case CharacterState.Attack:
			// The cooldown starts on entry, before UpdateStateAttack first checks ability.IsReady.
			if (ability != null)
				ability.StartCooldown();

			break;

		case CharacterState.Knockback:
			EnterStateKnockback();
			break;
		}
	}

	void UpdateState()
	{
		switch (state)
		{
			case CharacterState.Idle:
				UpdateStateIdle();
				break;
			case CharacterState.LookForTarget:
				UpdateStateLookForTarget();
				break;
			case CharacterState.Attack:
				UpdateStateAttack();
				break;
			case CharacterState.Move:
				UpdateStateMove();
				break;
			case CharacterState.Pathfinding:
				UpdateStatePathfinding();
				break;
			case CharacterState.Retarget:
				UpdateStateRetarget();
				break;
			case CharacterState.Knockback:
				UpdateStateKnockback();
				break;
		}
	}

	void ExitState(CharacterState fromState)
	{
		switch (fromState)
		{
		case CharacterState.Knockback:
			ExitStateKnockback();
			break;
		}
	}

	void UpdateStateIdle()
	{
		if (homeTransform)
		{
			Vector3 pos = transform.position;
			Vector3 dest = homeTransform.position;
			float dist = (pos - dest).sqrMagnitude;
			// sqrMagnitude > 1 means the unit is more than one unit of distance from home.
			// movingHome stops the move from being reissued every frame.
			if (dist > 1 && !movingHome)
			{
				if (animator && animator.GetFloat(animSpeedHash) == 0)
					animator.SetFloat(animSpeedHash, 1);

				MoveTo(homeTransform.position);
				movingHome = true;
			}
		}
		// Idle lasts a single update: the unit always goes back to searching, and a walk home
		// keeps running meanwhile.
		state = CharacterState.LookForTarget;
   } // function

	void UpdateStatePathfinding()
	{
	} // function

   void UpdateStateLookForTarget()
	{
		Transform target = SelectTarget();
		if (target)
		{
			DisableTracker();
			
			CancelMoveTo();
			this.target = target;

			if (!this.target) {
				Debug.LogError("No target!");
			}

			// Flying units skip pathfinding and go straight to Move. A ground unit already in
			// range attacks; otherwise it waits in Pathfinding for HandleResult.
			if (flying)
			{
				if (firstTarget)
				{
					firstTarget = false;
					transform.LookAt(this.target);
					
					TargetCrosshair.Target(this.target);
				}
				state = CharacterState.Move;
			}
			else if (InAttackRange(this.target))
			{
				if (firstTarget)
				{
					firstTarget = false;
					transform.LookAt(this.target);
					
					TargetCrosshair.Target(this.target);
				}
				state = CharacterState.Attack;
			}
			else
			{
				state = CharacterState.Pathfinding;
				MoveTo(this.target.position);
			} // if
		}
		else if (preferWalledTargets)
		{
			preferWalledTargets = false;
			ClearIgnoreTargets();
		} else {
			state = CharacterState.Idle;
		}
	} // function

	void UpdateStateRetarget()
	{
		if (target == null)
		{
			// Retarget is entered from HandleResult after a blocking wall became the target, and
			// it paths to that wall.
			state = CharacterState.LookForTarget;
			ClearIgnoreTargets();
		}
		else
		{
			unit.Stop();
			
			state = CharacterState.Pathfinding;
			MoveTo(target.position);
		}
	} // function

	void NotifyNearbyUnitsOfAttack()
	{
		// Any Character within radius 10 on a different layer is told to prioritize this unit as
		// its target.
		Collider[] cs = Physics.OverlapSphere(transform.position, 10);
		foreach (Collider c in cs)
		{
			if (c.gameObject.layer == this.gameObject.layer) {
				// Same team.
			} else {
				Character other = c.GetComponent<Character>();
				if (other != null) {
					other.PrioritizeTarget(this.transform);
				}
			}
		}
	}

	void UpdateStateAttack()
	{
		if (this.target)
		{
			if (!InAttackRange(this.target))
			{
				if (flying)
				{
					state = CharacterState.Move;
				}
				else
				{
					state = CharacterState.Pathfinding;
					MoveTo(this.target.position);
				}
			}
			else
			{
				transform.LookAt(this.target);
				
				if (animator)
				{
					animator.SetFloat(animSpeedHash, 0);
				}

				if (ability.IsReady)
				{
					// While a one-time skill is set it replaces the normal attack and the attack
					// notification. Once it is neither ready nor running it is cleared, so normal
					// attacks resume on later updates.
					if (oneTimeSkill != null)
					{
						if (oneTimeSkill.IsReady)
						{
							if (!oneTimeSkillUsed)
								oneTimeSkill.Activate();
						}
						else if (!oneTimeSkill.IsRunning)
						{
							oneTimeSkill = null;
						}
					}
					else
					{
						ability.Activate();
						NotifyNearbyUnitsOfAttack();
					}
					

				}
			}
		} else {
			state = CharacterState.LookForTarget;
		}
	}
   
	static int animSpeedHash = 0;
	
	void UpdateStateMove()
	{
		if (this.target)
		{
			if (animator && animator.GetFloat(animSpeedHash) == 0)
				animator.SetFloat(animSpeedHash, 1);
			
			if (InAttackRange(this.target))
			{
				state = CharacterState.Attack;

				if (!flying)
					CancelMoveTo();
			}
			else if (flying)
			{
				// Fly straight towards target if flying.
				Vector3 pt = transform.position;
				// Height is ignored, so flying units close in on the target horizontally. They
				// move at a quarter of movementSpeed per second: a speed of 8 gives 2 units per
				// second.
				Vector3 movement = this.target.position - transform.position;
				movement.y = 0;
				movement.Normalize();
				pt += movement * movementSpeed * 0.25f * GameTime.deltaTime;
				this.transform.position = pt;

				transform.LookAt(this.target);
			}
			else
			{
				// Fine-tune to our target
				moveUpdateTime += GameTime.deltaTime;
				// Ground units re-path to the target at most every 0.1 s, and only when the target
				// is a Character, since static grid objects don't move.
				if (moveUpdateTime > 0.1f)
				{
					moveUpdateTime = 0;
					
					// Prevents from following a static GridObject
					Character character = target.GetComponent<Character>();
					if (character != null)
					{
						MoveTo(this.target.position);
					}
				}
			}
		} else {
			if (!flying)
				CancelMoveTo();
			
			animator.SetFloat(animSpeedHash, 0);
			state = CharacterState.LookForTarget;
		}
	}

	void EnterStateKnockback()
	{
		CancelMoveTo();
		// Movement is stopped and the walk animation set to 0 for the length of the knockback.
		animator.SetFloat(animSpeedHash, 0);
	}

   void UpdateStateKnockback()
	{
	} // function

	void ExitStateKnockback()
	{
		if (this.target)
		{
			// Leaving knockback paths toward the existing target again, because the move was
			// cancelled on entry.
			MoveTo(this.target.position);
		}
	}

   /// <summary>
   /// Removes this unit. This will not destroy this object immediately, but lets that
   /// process roll on its own. This preserves to maximize safety.
   /// </summary>
   public void RemoveUnit()
	{
		// To prevent the unit from being abnormally destroyed, only the following components are disabled.
		this.enabled = false;
		// Everything that steers, moves or tracks targets is disabled but the object is left
		// alive, unlike HandleOnDeath, which destroys it.
		base.GetComponent<SteerForPathComponent>().enabled = false;
		base.GetComponent<SteerableUnitComponent>().enabled = false;
		base.GetComponent<HumanoidSpeedComponent>().enabled = false;
		base.GetComponent<TurnableUnitComponent>().enabled = false;
		base.GetComponent<UnitComponent>().enabled = false;
		base.GetComponent<TargetTracker>().enabled = false; // Cease attacking.
	} // function

	public override bool HandleResult(PathResult result, SteerForPathComponent steerer)
	{
		// Results are ignored unless the unit is still waiting for a path, so late results after a
		// state change have no effect.
		if (state != CharacterState.Pathfinding)
			return false;

		if (!base.enabled)
			return false;

		if (result.status == PathingStatus.Complete)
		{
			if (target == null) {
				return false;
			}

			GridObject targetGridObject = target.GetComponent<GridObject>();

			Character otherCharacter = target.GetComponent<Character>();

			if (!flying) {

				Vector2 pos = new Vector2(Mathf.Floor(transform.position.x), Mathf.Floor(transform.position.z));
				// For ground units the path is walked up to but not including its last point. Each
				// point is reduced to whole grid coordinates and the unit's own cell is skipped.
				// The first wall of the other team that isn't the current target becomes the new
				// target, and the move switches to Retarget.
				for (int i = 0; i < result.path.count - 1; i++)
				{
					Vector3 pt = result.path.PeekFront(i).position;
					Vector2 p = new Vector2((int)pt.x, (int)pt.z);
					if (p == pos)
						continue;
					
					Grid grid = Grid.instance;
					GridObject obj = grid.objectAtPosition(p);
					if (obj != null) {
						if (targetGridObject == null || targetGridObject != obj) {
							if (gameObject.layer != obj.gameObject.layer)
							{
								if (obj.unitDefinition.idString.Equals("walls") || obj.unitDefinition.idString.Equals("enemy_wall")) {
									steerer.Stop();
									this.target = obj.transform;
									state = CharacterState.Retarget;

									return true;
								}
							}
						}
					}
				} // for
				
				// With preferWalledTargets, a non-wall grid target that was reached without
				// meeting a wall is put on the ignore list so the search can try other targets.
				if (targetGridObject != null && preferWalledTargets && !targetGridObject.unitDefinition.idString.Equals("walls") && !targetGridObject.unitDefinition.idString.Equals("enemy_wall"))
				{
					steerer.Stop();
					
					IgnoreTarget(target);
					state = CharacterState.LookForTarget;
					
					this.target = null;
				}
				else
				{
					if (firstTarget)
					{
						firstTarget = false;
						transform.LookAt(this.target);
						
						TargetCrosshair.Target(this.target);
					}

					ClearIgnoreTargets();
					state = CharacterState.Move;
				}
			} else {
				if (firstTarget)
				{
					firstTarget = false;
					transform.LookAt(this.target);
					
					TargetCrosshair.Target(this.target);
				}

				ClearIgnoreTargets();
				state = CharacterState.Move;
				return true;
			}
		}
		else if (result.status == PathingStatus.NoRouteExists)
		{
			// An unreachable target is ignored from now on so the next search doesn't choose it
			// again.
			if (target != null)
			{
				IgnoreTarget(target);
				this.target = null;
			}
			state = CharacterState.LookForTarget;
      }
		else
		{
			Debug.Log("What to do in an else case? ");
		}
		return false;
	}  // function

	public void Handle(UnitNavigationEventMessage message)
	{
		// The message bus delivers every unit's navigation events to every subscriber, so events
		// meant for other objects are skipped here.
		if (message.entity == this.gameObject)
		{

			switch (message.eventCode)
			{
				case UnitNavigationEventMessage.Event.DestinationReached:
					OnDestinationReached();
					break;
				default:
					if (target != null) {
						Debug.Log("Other Event: " + message.eventCode.ToString() + " trying to reach " + target.name);
					}
					break;
			}
		}
   } // function

   void OnDestinationReached()
	{
		// Reaching home resets the walk animation only when it was set by the walk home.
		if (movingHome)
		{
			movingHome = false;
			if (animator && animator.GetFloat(animSpeedHash) == 1)
				animator.SetFloat(animSpeedHash, 0);
		}

		if (target != null && !InAttackRange(target)) {
			state = CharacterState.LookForTarget;
		} else if (target != null) {
			state = CharacterState.Attack;
		} else {
			state = CharacterState.LookForTarget;
		}
   } // function

   public override void OnTargetInterrupt(Transform target)
	{
		// The target is replaced without a state change, so the current state carries on with the
		// new target.
		this.target = target;
	}

   bool InAttackRange(Transform obj)
	{
		if (!obj)
			Debug.LogError("Missing target object!");

		bool inRange = false;

		Vector3 p1 = (transform.position - obj.position).normalized;
		
		float gridObjectSizeWidth = 0;
		
		GridObject gridObj = obj.GetComponent<GridObject>();
		if (gridObj != null)
		{
			// The range is stretched by the target object's half-size along the direction to it.
			// Example: for a 3x3 object straight east, (1,0,0) becomes (1.5,0,0), giving 1.2 + 1.5
			// = 2.7.
			p1.x *= gridObj.size.x * 0.5f;
			p1.z *= gridObj.size.y * 0.5f;
			gridObjectSizeWidth += p1.magnitude;
		}

		float range = attackRange + gridObjectSizeWidth;
		if (Vector3.Distance(target.transform.position, transform.position) <= range) {
			inRange = true;
		}

		if (aiAnimator)
		{
			// Each range check also updates the AI animator's flag.
			aiAnimator.SetBool("inAttackRange", inRange);
		}
		
		return inRange;
	} // function

	public void Knockback(Vector3 direction, float distance, AnimationCurve curve)
	{
		StartCoroutine(KnockbackCoroutine(direction, distance, curve));
	}

	IEnumerator KnockbackCoroutine(Vector3 direction, float distance, AnimationCurve curve)
	{
		float duration = 0.3f;
		float time = 0;
		
		Transform _transform = this.transform;
		
		Vector3 startPosition = _transform.position;
		Vector3 stopPosition = startPosition + direction * distance;
		
		state = CharacterState.Knockback;
		while (time < duration)
		{
			// The curve is evaluated with elapsed seconds (0 to about 0.3), not a 0–1 fraction,
			// and Lerp clamps its result between the start and stop points.
			base.transform.position = Vector3.Lerp(startPosition, stopPosition, curve.Evaluate(time));
			yield return null;
			time += GameTime.deltaTime;
		}
		// After knockback the unit resumes moving when it still has a target; otherwise it goes
		// Idle, which then starts a new search.
		state = target ? CharacterState.Move : CharacterState.Idle;
	}
}
