/*
 * Holds one resource type in a storage building, registers with Game's storage list for that type,
 * and gets its amount through Game's fill calls at start. In battle, Health events pay out the
 * amount in proportion to lost health, play award feedback, raise OnResourceAward and write what
 * remains back to the map object. The fill sprite tracks the amount against per-level capacity.
 */
using UnityEngine;
using System.Collections.Generic;
using PathologicalGames;

[RequireComponent (typeof(GridObject))]
public class ResourceStorage : MonoBehaviour {

	public ResourceType resourceType;

	public delegate void ResourceAwardDelegate(ResourceStorage storage, float amount);
	public event ResourceAwardDelegate OnResourceAward;
	
	#region Properties
	private GridObject _gridObject;
	private Health _health;

	/// <summary>
	/// Public so Unity serializes it; the resourceAmount property reads and writes it with no extra
	/// logic.
	/// </summary>
	public  float _resourceAmount;

	public GridObject gridObject {
		get {
			if (_gridObject == null)
			{
				_gridObject = gameObject.GetComponent<GridObject>();
			}
			return _gridObject;
		}
	}

	public Health health {
		get {
			if (_health == null)
			{
				_health = gameObject.GetComponent<Health>();
			}
			return _health;
		}
	}

	public float resourceAmount {
		get {
			return _resourceAmount;
		}
		set {
			_resourceAmount = value;
		}
	}

	/// <summary>
	/// Null without a GridObject or a bound map object, which makes maxResourceAmount return 0.
	/// </summary>
	public UnitDefinition buildingDefinition {
		get {
			if(gridObject == null) {
				return null;
			}
			if(gridObject.mapObject == null) {
				return null;
			}

			return gridObject.mapObject.unit;
		}
	}

	/// <summary>
	/// Per-level capacity for this type, with level defaulting to 1 when there is no map object. A
	/// missing definition or any other type gives 0.
	/// </summary>
	public float maxResourceAmount {
		get {
			int level = 1;
			if(gridObject.mapObject != null) {
				level = gridObject.mapObject.level;
			}

			if(buildingDefinition != null) {
				if(resourceType == ResourceType.Gold) {
					return buildingDefinition.GetProperty(
						UnitPropertyType.StorageCapacityGold, level);
				} else if(resourceType == ResourceType.Elixir) {
					return buildingDefinition.GetProperty(
						UnitPropertyType.StorageCapacityElixir, level);
				} else if(resourceType == ResourceType.DarkElixir) {
					return buildingDefinition.GetProperty(
						UnitPropertyType.StorageCapacityDarkElixir, level);
				}
			}

			return 0;
		}
	}
	#endregion

	#region Unity Lifecycle
	void Awake()
	{
		switch(resourceType) {
#pragma warning disable 612
		case ResourceType.Gold:
#pragma warning restore 612
			Game.instance.goldStorages.Add(this);
			break;
		case ResourceType.Elixir:
			Game.instance.elixirStorages.Add(this);
			break;
		case ResourceType.DarkElixir:
			Game.instance.darkElixirStorages.Add(this);
			break;
		}
	}

	void OnDestroy()
	{
		switch(resourceType) {
#pragma warning disable 612
		case ResourceType.Gold:
#pragma warning restore 612
			Game.instance.goldStorages.Remove(this);
			break;
		case ResourceType.Elixir:
			Game.instance.elixirStorages.Remove(this);
			break;
		case ResourceType.DarkElixir:
			Game.instance.darkElixirStorages.Remove(this);
			break;
		}
	}

	void OnEnable() {
		health.OnStart += HandleOnStart;
		health.OnDamaged += HandleOnDamaged;
		health.OnDeath += HandleOnDeath;
	}

	void OnDisable() {
		health.OnStart -= HandleOnStart;
		health.OnDamaged -= HandleOnDamaged;
		health.OnDeath -= HandleOnDeath;
	}

	/// <summary>
	/// In editor mode the amount is first read from the map object. The fill call then depends on
	/// the mode: battle, replay, or the player's own base. resourceTotal records the amount present
	/// afterwards as the base for damage payouts.
	/// </summary>
	void Start() {

		if(Game.editorMode) {
			ReadMapObjectResource();
		}
        if( SingleplayerController.instance != null ||
            OnlineBattleController.instance != null
          )
		{
			Game.instance.FillBattleStorage(resourceType);
		}else if(BattleReplayController.instance != null){
			Game.instance.FillReplayStorage(resourceType);
		}else{
			Game.instance.FillStorage(resourceType);
		}

		resourceTotal = resourceAmount;
	}

	void Update() {
		if (updateSprite) {
			UpdateSprite();
		}
	}
	#endregion

	private void HandleOnStart(Health health) {
		prevPercent = 1.0f;
		resourceTotal = resourceAmount;
	}
	
	/// <summary>
	/// Uses the same proportional payout as the producer. For example, with a total of 2000, health
	/// going from 1.0 to 0.6 pays 800 and leaves 1200.
	/// </summary>
	private void HandleOnDamaged(Health health, float damage) {
		float percentDifference = prevPercent - health.percent;
		float recoveredAmount = percentDifference * resourceTotal;
		if (recoveredAmount != 0) {
			PlayResourceAwardSound();
			SpawnEffect();
			Game.instance.AddResource(resourceType, recoveredAmount);
			resourceAmount -= recoveredAmount;
			prevPercent = health.percent;
			if (OnResourceAward != null) {
				OnResourceAward(this, recoveredAmount);
			}
			WriteMapObjectResource();
		}
	}
	
	/// <summary>
	/// Pays the remainder on destruction and freezes the sprite.
	/// </summary>
	private void HandleOnDeath(Health health) {
		updateSprite = false;
        if( resourceAmount != 0 ){
			PlayResourceAwardSound();
            Game.instance.AddResource(resourceType, resourceAmount);
            if (OnResourceAward != null)
            {
                OnResourceAward(this, resourceAmount);
            }
            resourceAmount = 0;
            WriteMapObjectResource();
        }
    }

    private void PlayResourceAwardSound() {
		// playResourceSound lets a caller silence award sounds while payouts go on.
		if (!playResourceSound) {
			return;
		}
		switch (resourceType) {
#pragma warning disable 612
		case ResourceType.Gold:
#pragma warning restore 612
			MasterAudio.PlaySoundAndForget("se_084");
			break;
		case ResourceType.Elixir:
			MasterAudio.PlaySoundAndForget("se_085");
			break;
		case ResourceType.DarkElixir:
			MasterAudio.PlaySoundAndForget("se_086");
			break;
		}
	}

	#region Sprites
	public bool updateSprite = true;
	public bool playResourceSound = true;
	
	/// <summary>
	/// The health fraction at the last payout and the amount at battle start; HandleOnDamaged
	/// multiplies their difference.
	/// </summary>
	private float prevPercent = 1.0f;
	private float resourceTotal;

	public void UpdateSprite() {
		if (!updateSprite || gridObject.mapObject == null) {
			return;
		}

		// Example: 1500 of 2000 is 0.75, which selects variant 4. With zero capacity the ratio is
		// infinite or NaN, which fails every < test and also lands on variant 4.
		var resourcePercent = resourceAmount / maxResourceAmount;
		if(gridObject.mapObject != null && !gridObject.mapObject.underConstruction) {
			if(gridObject.structureSprite != null) {
				if(resourcePercent < 0.25f) {
					gridObject.structureSprite.sprite = gridObject.unitDefinition.LoadStructureSprite(gridObject.mapObject.level);
				} else if(resourcePercent < 0.50f) {
					gridObject.structureSprite.sprite = gridObject.unitDefinition.LoadStructureSprite(gridObject.mapObject.level, 2);
				} else if(resourcePercent < 0.75f) {
					gridObject.structureSprite.sprite = gridObject.unitDefinition.LoadStructureSprite(gridObject.mapObject.level, 3);
				} else {
					gridObject.structureSprite.sprite = gridObject.unitDefinition.LoadStructureSprite(gridObject.mapObject.level, 4);
				}
			}
		}
	}

	/// <summary>
	/// Uses the same key mapping as WriteMapObjectResource. resourceTotal is reset even when no key
	/// matches.
	/// </summary>
	private void ReadMapObjectResource () {
		string resourceKey = null;

		switch (resourceType) {
#pragma warning disable 612
		case ResourceType.Gold:
#pragma warning restore 612
			resourceKey = "gold";
			break;
		case ResourceType.Elixir:
			resourceKey = "elixir";
			break;
		case ResourceType.DarkElixir:
			resourceKey = "darkElixir";
			break;
		}

		if (resourceKey != null && gridObject.mapObject) {
			resourceAmount = gridObject.mapObject[resourceKey];
		}
		resourceTotal = resourceAmount;
	}
	#endregion

	#region Resource Awarding
	public void SpawnEffect() {
		switch (resourceType) {
#pragma warning disable 612
		case ResourceType.Gold:
#pragma warning restore 612
			PoolManager.Pools["main"].Spawn("KinkaCollect", transform.position + Vector3.up, Quaternion.Euler(-90, 0, 0));
			break;
		case ResourceType.Elixir:
			PoolManager.Pools["main"].Spawn("KinokosuiCollect", transform.position + Vector3.up, Quaternion.Euler(-90, 0, 0));
			break;
		case ResourceType.DarkElixir:
			PoolManager.Pools["main"].Spawn("NectarCollect", transform.position + Vector3.up, Quaternion.Euler(-90, 0, 0));
			break;
		}
	}

	/// <summary>
	/// Needs a bound map object.
	/// </summary>
	public void WriteMapObjectResource () {
		switch (resourceType) {
#pragma warning disable 612
		case ResourceType.Gold:
#pragma warning restore 612
			gridObject.mapObject["gold"] = resourceAmount;
			break;
		case ResourceType.Elixir:
			gridObject.mapObject["elixir"] = resourceAmount;
			break;
		case ResourceType.DarkElixir:
			gridObject.mapObject["darkElixir"] = resourceAmount;
			break;
		}
	}
	#endregion
}
