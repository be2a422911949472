using UnityEngine;
using System.Collections.Generic;

using Apex;
using Apex.Services;
using Apex.WorldGeometry;

using PathologicalGames;

namespace OBREZA
{
	/// <summary>
	/// Used as the root for instantiated clan castle troop prefabs.
	/// Finds particular components in sub-children to instantiate animations and particle effects.
	/// </summary>
	public class Troop : MonoBehaviour, IHandleMessage<GameMessage> {

		// experimental - used to mark certain units as 'troop production', which controls SC visual effects among other things
		[UnitIndexAttribute]
		public string unitId;

		public ArmyCamp armyCamp { get; set; }
		public Transform artRootTransform;
		private TargetTracker targetTracker;

		/// <summary>
		/// Static, so counts are shared by all troops. Start adds one per unitId and OnDestroy
		/// removes one. Keys are never removed.
		/// </summary>
		private static Dictionary<string, int> spawnCount = new Dictionary<string, int>();

		/// <summary>
		/// An id that has never spawned returns 0.
		/// </summary>
		public static int CountSpawned(string idString)
		{
			int count = 0;
			if (spawnCount.ContainsKey(idString)) {
				count = spawnCount[idString];
			}
			return count;
		}

		// Use this for initialization
		void Awake()
		{
			targetTracker = FindObjectOfType<TargetTracker>();

			if (artRootTransform) {
				UnitDefinition unitDefinition = UnitDatabase.instance.GetUnitById(unitId);

				if (unitDefinition) {
					int level = Game.instance.UnitLevel(unitDefinition);
					int index = 0;
					UnitLevel unitLevel = unitDefinition.levels[index];
					if (unitLevel.artPrefab) {
						GameObject art = Instantiate(unitLevel.artPrefab) as GameObject;
						if (art) {
							art.name = "Model";
							var t = art.transform;
							t.parent = artRootTransform;
							t.localPosition = Vector3.zero;
							t.localScale = Vector3.one;
							// PausableAnimation is added only when art was created, while
							// PausableSteering is always added.
							gameObject.AddComponent<PausableAnimation>();
						}
					} else {
						Debug.Log("No art prefab defined for " + unitDefinition.idString + " level " + level + ".");
					}
				}
			} else {
				Debug.Log("No art root defined for troop " + name + ".");
			}
			gameObject.AddComponent<PausableSteering>();
		}

		void OnEnable()
		{
			// Subscribing in OnEnable and unsubscribing in OnDisable keeps disabled troops off the
			// message bus.
			GameServices.messageBus.Subscribe<GameMessage>(this);
		}

		void OnDisable()
		{
			GameServices.messageBus.Unsubscribe<GameMessage>(this);
		}

		void Start()
		{
			// In the map editor the target tracker is switched off so troops do not seek targets.
			if (targetTracker && MapEditorController.instance) {
				targetTracker.gameObject.SetActive(false);
			}

			GameServices.messageBus.Post(this);

			if (!string.IsNullOrEmpty(unitId)) {
				if (spawnCount.ContainsKey(unitId)) {
					spawnCount[unitId]++;
				} else {
					spawnCount[unitId] = 1;
				}
			}
		}

		void FixedUpdate()
		{
			// hack to prevent null rigidbody task pool exception that appears to be a bug in Apex's IsSleeping implementation
			if (rigidbody.IsSleeping())
				rigidbody.WakeUp();
		}
		
		public void Handle(GameMessage message)
		{
			switch (message.type) {
			case GameMessage.Type.DidFinishBattle:
				break;
			}
		}

		void OnDestroy()
		{
			if (!string.IsNullOrEmpty(unitId)) {
				if (spawnCount.ContainsKey(unitId)) {
					spawnCount[unitId]--;
				}
			}
		}
	}
}
