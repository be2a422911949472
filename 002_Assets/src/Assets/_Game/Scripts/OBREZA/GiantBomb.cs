/*
 * Runs a one-shot ground trap through a separate mechanism object, whose target tracker and fire
 * controller call this component's handlers while it is enabled. Post-sort filtering keeps every
 * targetable target other than the bomb itself. A disarmed bomb clears the fire list, and firing
 * disarms it. The armed flag is restored from the map object in Start and saved back when the bomb
 * is destroyed, and Rearm buys it back with dark elixir.
 */
using UnityEngine;
using System.Collections.Generic;
using PathologicalGames;
using Apex.Units;
using Apex.Common;

namespace OBREZA {
	public class GiantBomb : MonoBehaviour {
		[SerializeField]
		private GameObject mechanismGameObject;

		[SerializeField]
		private GameObject triggeredGameObject;

		[AttributeProperty()]
		public int exceptionsMask;

		private GridObject gridObject;
		private MapObject mapObject;
		private TargetTracker mechanismTargetTracker;
		private FireController mechanismFireController;

		public bool isArmed {
			get { return _isArmed; }
			set { _isArmed = value; if (triggeredGameObject) { triggeredGameObject.SetActive(!_isArmed); } }
		}
		private bool _isArmed = true;

		public float rearmCost {
			get {
				float cost = 0f;
				if (gridObject) {
					int level = gridObject.mapObject ? gridObject.mapObject.level : 1;
					cost = gridObject.unitDefinition.GetProperty(UnitPropertyType.RearmCost, level);
				} 
				return cost;
			}
		}

		void Awake() {
			gridObject = gameObject.GetComponent<GridObject>();
			if(gridObject) {
				// The map object is cached once here, and Start and OnDestroy use this cached
				// reference.
				mapObject = gridObject.mapObject;
			}

			if (mechanismGameObject) {
				mechanismTargetTracker = mechanismGameObject.GetComponent<TargetTracker>();
				mechanismFireController = mechanismGameObject.GetComponent<FireController>();
			}
		}

		void Start () {
			// Nonzero means armed; this is the value OnDestroy writes as 1 or 0.
			isArmed = mapObject ? mapObject["isArmed"] != 0f : true;
		}

		void OnEnable() {
			if (mechanismTargetTracker) {
				mechanismTargetTracker.AddOnPostSortDelegate(OnPostSort);
			}

			if (mechanismFireController) {
				mechanismFireController.AddOnPreFireDelegate(OnPreFire);
				mechanismFireController.AddOnFireDelegate(OnFire);
			} 
		}

		/// <summary>
		/// Removing the same handlers that OnEnable added keeps the mechanism from calling into a
		/// disabled bomb.
		/// </summary>
		void OnDisable() {
			if (mechanismTargetTracker) {
				mechanismTargetTracker.RemoveOnPostSortDelegate(OnPostSort);
			}

			if (mechanismFireController) {
				mechanismFireController.RemoveOnPreFireDelegate(OnPreFire);
				mechanismFireController.RemoveOnFireDelegate(OnFire);
			}			
		}

		void OnDestroy () {
			Debug.Log ("Destroying giant bomb.");

			if (mapObject) {
				mapObject["isArmed"] = (isArmed ? 1f : 0f);
			}
		}

		private void OnPostSort(TargetList targets) {	
			TargetList filteredTargets = new TargetList();
			for (int i = 0; i < targets.Count; i++) {
				Target target = targets[i];
				if (target.gameObject == gameObject) {
					continue;
				}

				// Is the target currently targetable?
				if (target.targetable.isTargetable == false) {
					continue;
				}
				
				// If we get this far, add this target!
				filteredTargets.Add(target);
	    	}

	    	// Refilling the caller's list in place hands the filtered set back to the tracker.
	    	targets.Clear ();
	    	targets.AddRange (filteredTargets);
		}

		private void OnPreFire(TargetList targets) {
			if (!isArmed) {
				// An empty list leaves the fire controller nothing to hit while the bomb is
				// disarmed.
				targets.Clear();
			}
		}

		private void OnFire(TargetList targets) {
			isArmed = false;
		}

		public void Rearm () {
			if (!isArmed) {
				// Only a disarmed bomb is charged, and the price comes from rearmCost, which is 0
				// without a grid object.
				if (Game.instance.ChargeResource(ResourceType.DarkElixir, rearmCost)) {
					isArmed = true;
					Debug.Log ("Rearming giant bomb for " + rearmCost + " gold.");
					MasterAudio.PlaySoundAndForget("UI Buy");
				} else {
					Debug.Log ("Rearming giant bomb requires " + rearmCost + " gold.");
					MasterAudio.PlaySoundAndForget("UI Error");
				}
			} else {
				Debug.Log("The giant bomb is already armed.");
				MasterAudio.PlaySoundAndForget("UI Error");
			}
		}
	}
}
