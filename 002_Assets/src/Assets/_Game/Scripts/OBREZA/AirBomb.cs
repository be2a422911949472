/*
 * Runs a one-shot air trap that fires through a separate mechanism object, whose target tracker
 * and fire controller call this component's handlers while it is enabled. After sorting, the
 * targets are cut down to targetable ones, other than the bomb itself, whose attributes share a
 * bit with attributeMask. A disarmed bomb empties the fire list and firing disarms it. The armed
 * flag is loaded from the map object and saved back to it, and Rearm buys it back with dark
 * elixir.
 */
using UnityEngine;
using System.Collections.Generic;
using Apex;
using Apex.Common;
using Apex.Units;
using PathologicalGames;

namespace OBREZA {
	public class AirBomb : MonoBehaviour {
		[SerializeField]
		private GameObject mechanismGameObject;

		[SerializeField]
		private GameObject triggeredGameObject;

		[AttributeProperty()]
		public int attributeMask;

		private GridObject gridObject;
		private MapObject mapObject;
		private TargetTracker mechanismTargetTracker;
		private FireController mechanismFireController;

		public bool isArmed {
			get { return _isArmed; }
			// Every change of the flag goes through here, so the triggered object's visibility
			// follows it.
			set { _isArmed = value; if (triggeredGameObject) { triggeredGameObject.SetActive(!_isArmed); } }
		}
		private bool _isArmed = true;

		public float rearmCost {
			get {
				float cost = 0f;
				// With no grid object the cost stays 0; otherwise it is read at the map object's
				// level, or at level 1 when there is none.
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
				mapObject = gridObject.mapObject;
			}

			if (mechanismGameObject) {
				mechanismTargetTracker = mechanismGameObject.GetComponent<TargetTracker>();
				mechanismFireController = mechanismGameObject.GetComponent<FireController>();
			}
		}

		void Start () {
			DisableColliders();
			// A stored value of 0 means disarmed and any other value means armed; with no map
			// object the bomb starts armed.
			isArmed = mapObject ? mapObject["isArmed"] != 0f : true;
		}

		private void DisableColliders () {
			Collider[] colliders = GetComponents<Collider>();
			foreach (Collider collider in colliders) {
				collider.enabled = false;
			}
		}

		void OnEnable() {
			if (mechanismTargetTracker) {
				// Handlers are added here and removed in OnDisable, so re-enabling does not
				// register them twice.
				mechanismTargetTracker.AddOnPostSortDelegate(OnPostSort);
			}

			if (mechanismFireController) {
				mechanismFireController.AddOnPreFireDelegate(OnPreFire);
				mechanismFireController.AddOnFireDelegate(OnFire);
			} 
		}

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
			Debug.Log ("Destroying seeking air bomb.");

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
				
				// Check for target attributes.
				IHaveAttributes actor = target.gameObject.As<IHaveAttributes>();
				// A target is kept only when at least one bit matches: attributes 0b0110 pass with
				// mask 0b0100 and are dropped with mask 0b0001.
				if (((int)actor.attributes & attributeMask) == 0) {
					continue;
				}
				
				// If we get this far, add this target!
				filteredTargets.Add(target);
	    	}

	    	// The caller's list is refilled in place rather than replaced, so the tracker sees the
	    	// filtered result.
	    	targets.Clear ();
	    	targets.AddRange (filteredTargets);
		}

		private void OnPreFire(TargetList targets) {
			if (!isArmed) {
				targets.Clear();
			}
		}

		private void OnFire(TargetList targets) {
			isArmed = false;
		}

		public void Rearm () {
			if (!isArmed) {
				if (Game.instance.ChargeResource(ResourceType.DarkElixir, rearmCost)) {
					isArmed = true;
					Debug.Log ("Rearming air bomb for " + rearmCost + " gold.");
					MasterAudio.PlaySoundAndForget("UI Buy");
				} else {
					Debug.Log ("Rearming air bomb requires " + rearmCost + " gold.");
					MasterAudio.PlaySoundAndForget("UI Error");
				}
			} else {
				Debug.Log("The air bomb is already armed.");
				MasterAudio.PlaySoundAndForget("UI Error");
			}
		}
	}
}
