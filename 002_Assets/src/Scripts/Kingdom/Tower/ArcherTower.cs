/*
 * Drives a tower that shows one of two models and shoots at targets in range once its tracker is
 * switched on. Awake disables the tracker and clears its target layers, so the tower stays idle
 * until EnterAttackMode sets battle layers and enables it. Start sizes the tracker from the unit's
 * AttackRange at the map object's level. Each Update shows either the takenoko or the archer
 * model, drops a target beyond range.x, picks a new one if needed, and turns both models toward it
 * before firing a ready ability. Death disables this component and the tracker.
 */
using UnityEngine;

public class ArcherTower : Targeter
{
	public Transform archer;
	public Transform takenoko;
	private GridObject _gridObject;
	private Health _health;
	public GridObject gridObject
	{
		get
		{
			if (this._gridObject == null)
			{
				this._gridObject = base.gameObject.GetComponent<GridObject>();
			}
			return this._gridObject;
		}
	}
	public MapObject mapObject
	{
		get
		{
			return this.gridObject.mapObject;
		}
	}
	public Health health
	{
		get
		{
			if (this._health == null)
			{
				this._health = base.GetComponent<Health>();
			}
			return this._health;
		}
	}
	private void Awake()
	{
		if (this.targetTracker != null)
		{
			this.targetTracker.enabled = false;
			// A zero mask matches no layer, so nothing can be targeted until InitForBattle sets
			// one.
			this.targetTracker.targetLayers = 0;
			this.targetTracker.perimeterLayer = base.gameObject.layer;
		}
		if (this.health != null)
		{
			this.health.OnDeath += new Health.HealthDelegate(this.HandleOnDeath);
		}
	}
	private void Start()
	{
		if (this.gridObject.unitDefinition != null && this.gridObject.unitDefinition.HasProperty(UnitPropertyType.AttackRange))
		{
			// Falls back to level 1 when no map object is attached.
			int level = 1;
			if (this.mapObject != null)
			{
				level = this.mapObject.level;
			}
			float property = this.gridObject.unitDefinition.GetProperty(UnitPropertyType.AttackRange, level);
			// All three axes get the same value; Update compares distances against x only.
			this.targetTracker.range = new Vector3(property, property, property);
		}
	}
	private void Update()
	{
		if (this.mapObject != null && this.mapObject.isTakenoko)
		{
			this.takenoko.gameObject.SetActive(true);
			this.archer.gameObject.SetActive(false);
		}
		else
		{
			this.takenoko.gameObject.SetActive(false);
			this.archer.gameObject.SetActive(true);
		}
		if (this.targetTracker != null && this.targetTracker.enabled && !this.mapObject.underConstruction)
		{
			// Full 3D distance is used, so height difference also counts toward leaving range.
			if (this.target != null && Vector3.Distance(this.target.position, base.transform.position) > this.targetTracker.range.x)
			{
				this.target = null;
			}
			if (this.target == null)
			{
				this.target = this.SelectTarget();
			}
			if (this.target != null && this.ability != null && this.ability.IsReady)
			{
				this.FaceArcher(this.target);
				this.ability.Activate();
			}
		}
	}
	private void FaceArcher(Transform lookAtTarget)
	{
		Vector3 a = lookAtTarget.position - base.transform.position;
		// Zeroing y keeps both models upright, turning them only about the vertical axis.
		a.y = 0f;
		a.Normalize();
		this.archer.rotation = Quaternion.LookRotation(a, Vector3.up);
		this.takenoko.rotation = this.archer.rotation;
	}
	private void InitForVillage()
	{
		base.gameObject.layer = LayerMask.NameToLayer("PlayerUnit");
		this.targetTracker.perimeterLayer = LayerMask.NameToLayer("PlayerUnit");
		this.targetTracker.targetLayers = 0;
	}
	private void InitForBattle()
	{
		base.gameObject.layer = LayerMask.NameToLayer("EnemyUnit");
		this.targetTracker.perimeterLayer = LayerMask.NameToLayer("EnemyUnit");
		// Only the PlayerUnit bit is set, so the tower, now on the EnemyUnit layer, targets player
		// units alone.
		this.targetTracker.targetLayers = 1 << LayerMask.NameToLayer("PlayerUnit");
	}
	private void EnterAttackMode()
	{
		Debug.Log(base.name + " EnterAttackMode");
		this.InitForBattle();
		this.targetTracker.enabled = true;
	}
	private void HandleOnDeath(Health health)
	{
		base.enabled = false;
		this.targetTracker.enabled = false;
	}
}
