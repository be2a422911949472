/*
 * Runs a production building that builds up one resource type over time, shows a collect button
 * once enough has built up, and pays its contents to the player when harvested or, in battle, when
 * damaged or destroyed. Start waits until a MapObject is bound, loads the rate and capacity for
 * its level, restores the saved amount and adds what was produced since the map object's last
 * update time. Each frame, Update adds rate times frame time (doubled while a boost timer runs),
 * clamps the amount to capacity, and refreshes state, button, boost indicator and fill sprite. In
 * attack mode production stops, the amount comes from the map object's per-resource value, and
 * health events pay out resource in proportion to lost health, writing what is left back to the
 * map object.
 */
using UnityEngine;
using System;
using System.Collections;
using PathologicalGames;
using SimpleJSON;

public class ResourceProducer : MapObjectController {
	
	/// <summary>
	/// Turns the per-hour ProductionRate property into a per-second rate; for example, 7200 per
	/// hour gives 2 per second.
	/// </summary>
	private const float SECONDS_PER_HOUR = 3600.0f;

	public ResourceType resourceType;
	/// <summary>
	/// Stored amount. Update clamps it to 0..resourceCapacity, but the offline catch-up in Start
	/// can push it over capacity until the next Update that runs production.
	/// </summary>
	public float resource;
	public float resourcePerSecond = 1.0f;
	public float resourceCapacity = 1000.0f;
	/// <summary>
	/// Cleared on death so that Update stops switching fill sprites and the last one stays.
	/// </summary>
	public bool updateSprite = true;

	/// <summary>
	/// Pooled boost effect. It is non-null exactly while Update shows the boost visuals, so it also
	/// serves as the spawned flag.
	/// </summary>
	private Transform boostEffect;
	private PopupHudButton _hudButton;

#pragma warning disable 649 // Kill "never assigned to" warning
    [SerializeField]
	private GameObject boostIndicatorGameObject;
#pragma warning restore 649 // Kill "never assigned to" warning

	/// <summary>
	/// Seconds the collect button stays hidden after a harvest; collectIconPopupTime counts up
	/// towards it only while the button is hidden.
	/// </summary>
	private float collectIconPopupInterval = 10.0f;
	private float collectIconPopupTime = 0f;
	private State _state = State.Idle;
	private Health _health;
	/// <summary>
	/// Health fraction at the last battle payout; the next hit pays the drop from this value times
	/// resourceTotal.
	/// </summary>
	private float prevPercent = 1.0f;
	/// <summary>
	/// Set by EnterAttackMode. It stops Update and makes Start skip restoring saved amounts and
	/// offline gain.
	/// </summary>
	private bool attackMode = false;
	/// <summary>
	/// Amount held when the battle started, the base that damage percentages apply to.
	/// </summary>
	private float resourceTotal;

	public enum State {
		Idle,
		Building,
		Producing,
		Full,
	}

	public delegate void ResourceAwardDelegate(ResourceProducer producer, float amount);
	public event ResourceAwardDelegate OnResourceAward;
	
	#region Properties

	/// <summary>
	/// Fill ratio; for example, 600 of 1000 gives 0.6. Used for sprite choice and the 20% button
	/// threshold.
	/// </summary>
	private float resourcePercent {
		get {
			return resource / resourceCapacity;
		}
	}

	public PopupHudButton hudButton {
		get {
			return _hudButton;
		}
	}

	public State state {
		get {
			return _state;
		}

		private set {
			_state = value;
		}
	}
	
	/// <summary>
	/// Looked up once and cached; null when the GameObject has no Health component.
	/// </summary>
	public Health health {
		get {
			if (_health == null)
			{
				_health = gameObject.GetComponent<Health>();
			}
			return _health;
		}
	}

	#endregion

	#region Unity Lifecycle

	/// <summary>
	/// A coroutine so it can wait frame by frame for the MapObject; in editor mode it ends at once
	/// and keeps the defaults.
	/// </summary>
	private IEnumerator Start() {

		if (Game.editorMode) {
			yield break;
		}

		// Wait for a MapObject to get bound to this ResourceProducer
		while (!mapObject) {
			yield return null;
		}

		// Load stat data
		UnitDefinition unitData = UnitDatabase.instance.GetUnitById(mapObject.idString);
		// Missing properties are only logged; the GetProperty calls below still run.
		if (!unitData.HasProperty(UnitPropertyType.ProductionRate)) {
			Debug.LogError("Resource Producer has no production rate property");
		}
		
		if (!unitData.HasProperty(UnitPropertyType.Capacity)) {
			Debug.LogError("Resource Producer has no capacity property");
		}
		
		resourcePerSecond = unitData.GetProperty(UnitPropertyType.ProductionRate, mapObject.level) / SECONDS_PER_HOUR;
		resourceCapacity = unitData.GetProperty(UnitPropertyType.Capacity, mapObject.level);

		// In attack mode the amount comes from EnterAttackMode instead, so saved data and offline
		// production are not applied here.
		if (!attackMode) {
			if (mapObject.json != null) {
				// Load resources
				resource = mapObject.json["resources"].AsFloat;
				// Load boost timer 
				if(mapObject.json["boostTime"] != null) {
					mapObject.remainingBoostTime = mapObject.json["boostTime"].AsFloat;
				}
			}
			// A NaN would carry into every later sum and the clamp, so it is reset to 0.
			if(float.IsNaN(resource)) {
				Debug.LogError("Resource Producer has NaN resources!");
				resource = 0;
			}

			// Get the current time
			DateTime lastUpdate;
			// Offline production is seconds since lastUpdate times rate; for example, 1800 s at 2
			// per second adds 3600. It is not clamped here, since the first producing Update
			// clamps it. If the string does not parse, nothing is added.
			if (DateTime.TryParse (mapObject.lastUpdate, out lastUpdate)) {
				float diffInSeconds = (float)(DateTime.Now - lastUpdate).TotalSeconds;
				resource += diffInSeconds * resourcePerSecond;
			}
		}

		// No button in battle or in the editor
		if (OnlineBattleController.instance == null && SingleplayerController.instance == null && BattleReplayController.instance == null && RescueEventBattleController.instance == null && RankingEventBattleController.instance == null) {
			SetupButton();
		}

		if (BattleReplayController.instance != null) {
			Game.instance.FillReplayProducers(resourceType);
		}
	}

	/// <summary>
	/// Mirrors OnDisable so the handlers are not registered twice across enable cycles.
	/// </summary>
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

	void Awake() {
		switch (resourceType) {
#pragma warning disable 612
		case ResourceType.Gold:
#pragma warning restore 612
			Game.instance.goldMines.Add(this);
			break;
		case ResourceType.Elixir:
			Game.instance.elixirCollectors.Add(this);
			break;
		case ResourceType.DarkElixir:
			Game.instance.darkElixirDrills.Add(this);
			break;
		}
	}
	
	void OnDestroy() {
		ReleaseButton();

		switch (resourceType) {
#pragma warning disable 612
		case ResourceType.Gold:
#pragma warning restore 612
			Game.instance.goldMines.Remove(this);
			break;
		case ResourceType.Elixir:
			Game.instance.elixirCollectors.Remove(this);
			break;
		case ResourceType.DarkElixir:
			Game.instance.darkElixirDrills.Remove(this);
			break;
		}
	}

	/// <summary>
	/// Editor and attack mode skip production and every display update.
	/// </summary>
	void Update() {
		if (Game.editorMode || attackMode) {
			return;
		}

		UpdateState();

		MapObject mapObject = gridObject.mapObject;
		if (mapObject) {
			
			// Zero out boost timer if still under construction
			if(mapObject.underConstruction) {
				// Boost time does not run down during construction; it is wiped instead.
				mapObject.remainingBoostTime = 0;
			} else {
				// Resource gain
				float resourcePerSecond = this.resourcePerSecond;
				
				// Speed boost
				if (mapObject.remainingBoostTime > 0) {
					// Spawned once and kept for the whole boost, parented to this producer with
					// scale and position reset.
					if (boostEffect == null) {
						boostEffect = PoolManager.Pools["main"].Spawn("ResourceBuilderBoost");
						boostEffect.parent = transform;
						boostEffect.localScale = Vector3.one;
						boostEffect.localPosition = Vector3.zero;
					}
					if (!gridObject.artRootAnimation.isPlaying) {
						gridObject.artRootAnimation.Play("SpeedUp");
					}
					// The boost doubles the rate. remainingBoostTime counts down by frame time and
					// may dip below 0, which the > 0 test treats as ended.
					resourcePerSecond = 2.0f * this.resourcePerSecond;
					mapObject.remainingBoostTime -= Time.deltaTime;
				} else {
					// Remove boost effect
					if (boostEffect != null) {
						// Unparented before despawning so the pooled instance does not stay under
						// this producer.
						boostEffect.transform.parent = null;
						PoolManager.Pools["main"].Despawn(boostEffect);
						boostEffect = null;
						gridObject.artRootAnimation.Stop();
					}
				}
				
				// Adding and clamping the resource amount
				resource = Mathf.Clamp(resource + resourcePerSecond * Time.deltaTime, 0f, resourceCapacity);
			}
		}

		UpdateHudButton();
		UpdateBoostIndicator();

		// Keep sprite up to date
		if (updateSprite) {
			UpdateSprite();
		}
	}
	#endregion


	/// <summary>
	/// Chooses one of four fill sprites by quarter. Below 0.25 gives the default, then variants 2,
	/// 3 and 4; for example, 0.6 selects variant 3. Nothing changes during construction.
	/// </summary>
	public void UpdateSprite() {
		if (mapObject != null && !mapObject.underConstruction && gridObject.structureSprite != null) {
			if (resourcePercent < 0.25f) {
				gridObject.structureSprite.sprite = gridObject.unitDefinition.LoadStructureSprite(mapObject.level);
			} else if (resourcePercent < 0.50f) {
				gridObject.structureSprite.sprite = gridObject.unitDefinition.LoadStructureSprite(mapObject.level, 2);
			} else if (resourcePercent < 0.75f) {
				gridObject.structureSprite.sprite = gridObject.unitDefinition.LoadStructureSprite(mapObject.level, 3);
			} else {
				gridObject.structureSprite.sprite = gridObject.unitDefinition.LoadStructureSprite(mapObject.level, 4);
			}
		}
	}

	/// <summary>
	/// Construction takes priority, then whether the amount is below capacity; with no MapObject
	/// the state is left unchanged.
	/// </summary>
	private void UpdateState() {
		MapObject mapObject = gridObject.mapObject;
		if (mapObject) {
			if (mapObject.underConstruction) {
				state = State.Building;
			} else if (resource < resourceCapacity) {
				state = State.Producing;
			} else {
				state = State.Full;
			}
		}
	}
	
	private void UpdateHudButton() {
		
		if (hudButton) {
			// Display update resource icon above the collector, take in the amounts collected
			if (gridObject.mapObject) {

				// Shows the button once 10 s have passed since the last harvest and the producer
				// is at least 20% full with over 10 units, for example 200 of 1000. While any
				// condition fails, the timer grows and the button is hidden.
				if ((collectIconPopupTime >= collectIconPopupInterval) &&
				    (resourcePercent >= 0.20) && (resource > 10)) {
					if(!hudButton.IsShowing) {
						hudButton.Show();
						hudButton.resourceIcon.resourceType = resourceType;
						// Game's harvest flag is raised when a button appears and cleared by
						// Harvest.
						Game.instance.canHarvestResource = true;
					}
				} else {
					collectIconPopupTime += Time.deltaTime;
					if(hudButton.IsShowing) {
						hudButton.Hide();
					}
				}

			} else if (hudButton.IsShowing) {
				hudButton.Hide();
			}
		}
	}
	
	private void UpdateBoostIndicator() {
		if (boostIndicatorGameObject && gridObject.mapObject) {
			boostIndicatorGameObject.SetActive(gridObject.mapObject.remainingBoostTime > 0f);
		}
	}
	
	private void SetupButton() {
		// Created only once, with Harvest wired to the button's click.
		if(_hudButton == null) {
			_hudButton = PopupHudRoot.GetNewButton();
			_hudButton.SetFollowTarget(gridObject.followTarget.transform);
			EventDelegate.Add(_hudButton.button.onClick, Harvest);
		}
	}

	private void ReleaseButton() {
		if (_hudButton != null) {
			EventDelegate.Remove(_hudButton.button.onClick, Harvest);
		}
	}
	
	/// <summary>
	/// Refuses while a boost is running. Otherwise it reads the BoostCost property for the current
	/// level (0 if absent) and asks for gem confirmation.
	/// </summary>
	public void Boost() {
		if(mapObject.remainingBoostTime > 0f) {
			AlertPanel.LocalizedShow("alreadyBoosted", "alreadyBoostedText");
			return;
		}

		UnitDefinition unitDefinition = mapObject.unit;
		float cost = 0;
		foreach (UnitProperty property in unitDefinition.properties) {
			if (property.type == UnitPropertyType.BoostCost) {
				cost = property.GetValueForLevel(mapObject.level);
				break;
			}
		}

		AlertPanel.LocalizedShow("gemUseConfirm", "gemUseConfirmText", cost, (bool value) => {
			if(value) {
				if(cost > Game.instance.gems) {
					MasterAudio.PlaySoundAndForget("UI Error");
				}
				
				int uniqueId = mapObject.uniqueId;
				GameSparks.Core.GSRequestData data = new GameSparks.Core.GSRequestData();
				data.AddNumber("uniqueId", uniqueId);
				// The local timer gains 24 hours (86400 s) only in the success callback, so a
				// failed request leaves it unchanged.
				GameClient.SendEventRequest("RESOURCE_BOOST", "EVENT_DATA", data,
					response => {
						MasterAudio.PlaySoundAndForget("se_017");
						mapObject.remainingBoostTime += 24f * 3600;
					},
					errorResponse => {
						AlertPanel.LocalizedShow("boostError", "boostErrorText");
						MasterAudio.PlaySoundAndForget("UI Error");
				}, true);
			}
		}, true);
	}

	/// <summary>
	/// Moves the stored amount into the player's totals. The free space per type is max minus
	/// current.
	/// </summary>
	public void Harvest() {
		Color color = Color.white;
		float amount = 0;

		switch (resourceType) {
#pragma warning disable 612
		case ResourceType.Gold:
#pragma warning restore 612
			MasterAudio.PlaySoundAndForget("se_027");
			color = GameConfig.GoldColor;
			amount = Game.instance.maxGold - Game.instance.gold;
			break;
		case ResourceType.Elixir:
			MasterAudio.PlaySoundAndForget("se_028");
			color = GameConfig.ElixirColor;
			amount = Game.instance.maxElixir - Game.instance.elixir;
			break;
		case ResourceType.DarkElixir:
			MasterAudio.PlaySoundAndForget("se_029");
			color = GameConfig.DarkElixirColor;
			amount = Game.instance.maxDarkElixir - Game.instance.darkElixir;
			break;
		}

		// Less than one unit is not collected.
		if (resource < 1) {
			return;
		}

		SpawnEffect();

		// Example: 500 stored with 300 free space shows 300 in the floating text and leaves 500 -
		// 300 = 200 in the producer.
		float amountToAdd = resource;

		// Clamp to the free storage space
		if (amountToAdd > amount) {
			amountToAdd = amount;
		}

		if (hudButton != null) {
			hudButton.hudText.Add(Mathf.FloorToInt(amountToAdd), color, 0);
		}
				
		// Submit a collection event to GameSparks
		GameSparks.Core.GSRequestData data = new GameSparks.Core.GSRequestData();
		data.AddNumber("uniqueId", mapObject.uniqueId);
		data.AddString("type", resourceType.ToString());
		GameClient.SendEventRequest("RESOURCE_COLLECTION", "RC_DATA", data, false);

		// Update the Game/HUD display
		Game.instance.AddResource(resourceType, Mathf.Round(resource));
		resource = resource - Mathf.Round(amountToAdd);
		// Restarts the delay so the button stays hidden for at least 10 s after a harvest.
		collectIconPopupTime = 0;
		Game.instance.canHarvestResource = false;
	}

	/// <summary>
	/// Harvests only while the collect button is visible.
	/// </summary>
	public void OnClick(){
		if(hudButton != null && hudButton.IsShowing){
			Harvest();
		}
	}

	/// <summary>
	/// Freezes production and takes both the amount and the damage base from the map object.
	/// </summary>
	public void EnterAttackMode() {
		attackMode = true;
		ReadMapObjectResource();
	}
	
	/// <summary>
	/// Loads like Start, but ignores attackMode and resets the amount to 0 when there is no JSON,
	/// before adding offline production.
	/// </summary>
	private void OnMapObjectUpdated() {
		// Load stat data
		UnitDefinition unitDefinition = UnitDatabase.instance.GetUnitById(mapObject.idString);
		if (!unitDefinition.HasProperty(UnitPropertyType.ProductionRate)) {
			Debug.LogError("Resource Producer has no production rate property");
		}
		
		if (!unitDefinition.HasProperty(UnitPropertyType.Capacity)) {
			Debug.LogError("Resource Producer has no capacity property");
		}
		
		resourcePerSecond = unitDefinition.GetProperty(UnitPropertyType.ProductionRate, mapObject.level) / SECONDS_PER_HOUR;
		resourceCapacity = unitDefinition.GetProperty(UnitPropertyType.Capacity, mapObject.level);

		if (mapObject.json != null) {
			resource = mapObject.json["resources"].AsFloat;
			Debug.Log("Resource: " + resource);
		} else {
			resource = 0;
		}
		if(float.IsNaN(resource)) {
			Debug.LogError("Resource Producer has NaN resources!");
			resource = 0;
		}

		// Get the current time
		DateTime lastUpdate;
		if (DateTime.TryParse (mapObject.lastUpdate, out lastUpdate)) {
			float diffInSeconds = (float)(DateTime.Now - lastUpdate).TotalSeconds;
			resource += diffInSeconds * resourcePerSecond;
		}
	}

	/// <summary>
	/// Battle start resets the baseline to full health, with the current amount as the total to
	/// share out.
	/// </summary>
	private void HandleOnStart(Health health) {
		prevPercent = 1.0f;
		resourceTotal = resource;
	}
	
	/// <summary>
	/// Pays the share of resourceTotal matching health lost since the last payout. Example: with a
	/// total of 1000, health going from 1.0 to 0.75 pays 250 and leaves 750; a drop to 0.5 pays
	/// another 250. A hit that leaves the percent unchanged pays nothing.
	/// </summary>
	private void HandleOnDamaged(Health health, float damage) {
		float percentDifference = prevPercent - health.percent;
		float recoveredAmount = percentDifference * resourceTotal;
		if (recoveredAmount != 0) {
			PlayResourceAwardSound();
			SpawnEffect();
			Game.instance.AddResource(resourceType, recoveredAmount);
			resource -= recoveredAmount;
			prevPercent = health.percent;
			if (OnResourceAward != null) {
				OnResourceAward(this, recoveredAmount);
			}
			// Keeps the map object's per-resource value in step with what remains.
			WriteMapObjectResource();
		}
	}
	
	/// <summary>
	/// Pays whatever is left on destruction, then zeroes the amount and saves it.
	/// </summary>
	private void HandleOnDeath(Health health) {
		updateSprite = false;
		if (resource != 0) {
			PlayResourceAwardSound();
			Game.instance.AddResource(resourceType, resource);
			if (OnResourceAward != null) {
				OnResourceAward(this, resource);
			}
			resource = 0;
			WriteMapObjectResource();
		}
	}

	#region Resource Awarding
	private void PlayResourceAwardSound() {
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

	/// <summary>
	/// Maps the type to the key shared with WriteMapObjectResource; an unmatched type leaves the
	/// amount as is. resourceTotal is set either way, so damage shares start from the current
	/// amount.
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
			resource = gridObject.mapObject[resourceKey];
		}
		resourceTotal = resource;
	}


	/// <summary>
	/// Spawns the type's collect effect from the main pool one unit above the producer, turned -90
	/// degrees about X.
	/// </summary>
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
	/// Writes to the same key that ReadMapObjectResource reads; it needs gridObject.mapObject to be
	/// bound.
	/// </summary>
	public void WriteMapObjectResource () {
		switch (resourceType) {
#pragma warning disable 612
		case ResourceType.Gold:
#pragma warning restore 612
			gridObject.mapObject["gold"] = resource;
			break;
		case ResourceType.Elixir:
			gridObject.mapObject["elixir"] = resource;
			break;
		case ResourceType.DarkElixir:
			gridObject.mapObject["darkElixir"] = resource;
			break;
		}
	}
	#endregion
}
