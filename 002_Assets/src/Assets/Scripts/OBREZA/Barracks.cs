// A barracks: trains its queued troops one at a time (each paid when queued, taking its level's training time) and sends them to the army camps when there is room; the queue is kept in its map object.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using GameSparks.Core;
using UnityEngine;

namespace OBREZA {
	/// <summary>
	/// The queue is first in, first out: only trainingQueue[0] advances. Each troop type has at
	/// most one item, because EnqueueTroop adds to an existing item of the same type.
	/// </summary>
	public class Barracks : MapObjectController {
		public List<TrainingQueueItem> trainingQueue = new List<TrainingQueueItem>();

		/// <summary>
		/// Raised by QueueUpdated after the queue is loaded, a troop is enqueued or dequeued, and
		/// each troop finishes.
		/// </summary>
		public event Action<Barracks> OnQueueUpdated;

		public int trainingCapacity {
			get { return (int)mapObject.unit.GetProperty(UnitPropertyType.TrainingCapacity, mapObject.level); }
		}

		public int usedTrainingCapacity {
			get {
				int used = 0;
				// Capacity is counted in housing space, not troops: 3 troops of housing 5 use 15.
				foreach (TrainingQueueItem item in trainingQueue) used += item.count * Housing(item.troopUnitDefinition);
				return used;
			}
		}

		public float totalTimeLeft {
			get {
				float time = 0f;
				// Each item counts all its remaining troops at full time, minus the progress
				// already made. Count 3 at 10 s each with 4 s done gives 26 s.
				foreach (TrainingQueueItem item in trainingQueue) time += item.count * item.timeRequired - item.time;
				return time;
			}
		}

		public float boostTimeLeft {
			get { return mapObject.remainingBoostTime; }
		}

		static int Housing(UnitDefinition unitDefinition) {
			// Housing is read at level 1 and never below 1, so a unit with no capacity cost still
			// takes one slot.
			return Mathf.Max(1, (int)unitDefinition.GetProperty(UnitPropertyType.CapacityCost, 1));
		}

		static UnitLevel TrainingLevel(UnitDefinition unitDefinition) {
			// Uses the player's level for this unit minus one as the index into the unit's levels.
			return unitDefinition.GetLevel(Game.instance.UnitLevel(unitDefinition) - 1);
		}

		/// <summary>
		/// Waits for the map object, then restores the queue only on the player's own map. Entries
		/// are "id:count:time" joined by commas, with time in invariant culture. timeRequired is
		/// recomputed from the current level, not saved.
		/// </summary>
		IEnumerator Start() {
			while (!mapObject) yield return null;
			string saved;
			if (!Game.isPlayerMap || !mapObject.metadata.TryGetValue("trainingQueue", out saved) || saved.Length == 0) yield break;
			foreach (string entry in saved.Split(',')) {
				string[] field = entry.Split(':');
				UnitDefinition unitDefinition = UnitDatabase.instance.GetUnitById(field[0]);
				trainingQueue.Add(new TrainingQueueItem { troopUnitDefinition = unitDefinition, count = int.Parse(field[1]),
					time = float.Parse(field[2], CultureInfo.InvariantCulture), timeRequired = TrainingLevel(unitDefinition).time });
			}
			// Training went on while the game was closed.
			Train((float)(DateTime.UtcNow - new DateTime(long.Parse(mapObject.metadata["trainingSaved"]))).TotalSeconds);
			QueueUpdated();
		}

		void Update() {
			if (!Game.isPlayerMap || !mapObject || mapObject.underConstruction) return;
			// Double speed while boosted. The boost time counts down every frame the barracks is
			// not under construction, whether anything trains or not.
			float speed = mapObject.remainingBoostTime > 0f ? 2f : 1f;
			mapObject.remainingBoostTime -= Time.deltaTime;
			if (trainingQueue.Count > 0) {
				Train(Time.deltaTime * speed);
				// The queue is saved every frame while training, so the stored progress and
				// timestamp stay current.
				SaveQueue();
			}
			TrainingQueueItem item = PeekTroopQueue();
			if (item != null) {
				if (hudTimer == null) SetupTimerPopup();
				hudTimer.time = totalTimeLeft;
				// The HUD timer shows the whole queue's time left and the front troop's progress
				// as a fraction (4 of 10 s gives 0.4). It is created lazily and released once the
				// queue is empty.
				hudTimer.rate = item.time / item.timeRequired;
				if (!hudTimer.isShowingTimer) hudTimer.ShowTimer();
			} else if (hudTimer != null) {
				hudTimer.HideTimer();
				ReleaseTimerPopup();
			}
		}

		void Train(float seconds) {
			while (trainingQueue.Count > 0) {
				TrainingQueueItem item = trainingQueue[0];
				// Spends the seconds on the front item one troop at a time, carrying leftover time
				// forward. With 25 s, count 3, 10 s each and 4 s done, two troops finish and the
				// third is left at 9 s.
				float step = Mathf.Min(seconds, item.timeRequired - item.time);
				item.time += step;
				seconds -= step;
				// Stops when the seconds run out partway through a troop, or when the camps are
				// full. A held-back troop stays at its full time and retries on every later call
				// with a step of zero.
				if (item.time < item.timeRequired || !FinishTroop(item)) return;
			}
		}

		// One troop of the item is trained: it joins the army (an army camp takes it in), or waits while the camps are full.
		bool FinishTroop(TrainingQueueItem item) {
			UnitDefinition unitDefinition = item.troopUnitDefinition;
			// wait marks a troop held back by full camps: at 48 of 50 troops, a troop with housing
			// 5 waits. It is recomputed on every finish attempt.
			item.wait = Game.instance.troops + Housing(unitDefinition) > Game.instance.maxTroops;
			if (item.wait) return false;
			item.time = 0f;
			// An item is removed when its last troop is done, so the next item becomes the front.
			if (--item.count == 0) trainingQueue.Remove(item);
			Game.instance.AddTroops(unitDefinition, 1);
			Game.instance.didTrainTroop = true;
			GameController.instance.SpawnUpdatedTroops();
			SendEvent("FINISH_TROOP", "unitData", unitDefinition);
			QueueUpdated();
			return true;
		}

		void SendEvent(string eventName, string attribute, UnitDefinition unitDefinition) {
			GSRequestData data = new GSRequestData();
			data.AddNumber("uniqueId", mapObject.uniqueId);
			if (unitDefinition != null) data.AddString("troopType", unitDefinition.idString);
			GameClient.SendEventRequest(eventName, attribute, data);
		}

		void QueueUpdated() {
			SaveQueue();
			if (OnQueueUpdated != null) OnQueueUpdated(this);
		}

		void SaveQueue() {
			List<string> entries = new List<string>();
			foreach (TrainingQueueItem item in trainingQueue)
				entries.Add(item.troopUnitDefinition.idString + ":" + item.count + ":" + item.time.ToString(CultureInfo.InvariantCulture));
			mapObject.metadata["trainingQueue"] = string.Join(",", entries.ToArray());
			// The save time in ticks lets Start work out how long training went on while the game
			// was closed.
			mapObject.metadata["trainingSaved"] = DateTime.UtcNow.Ticks.ToString();
		}

		public void EnqueueTroop(UnitDefinition unitDefinition) {
			UnitLevel level = TrainingLevel(unitDefinition);
			// Refused with an error sound when the unit is locked, when the troop would exceed
			// training capacity, or when the cost can't be charged. The charge is checked last, so
			// nothing is paid on the other failures.
			if (IsUnitLocked(unitDefinition) || usedTrainingCapacity + Housing(unitDefinition) > trainingCapacity
				|| !Game.instance.ChargeResource(level.costType, level.cost)) {
				MasterAudio.PlaySoundAndForget("UI Error");
				return;
			}
			TrainingQueueItem item = trainingQueue.Find(i => i.troopUnitDefinition == unitDefinition);
			if (item == null) {
				item = new TrainingQueueItem { troopUnitDefinition = unitDefinition, timeRequired = level.time };
				trainingQueue.Add(item);
			}
			item.count++;
			SendEvent("ENQUEUE_TROOP", "ENQUEUE_TROOP_DATA", unitDefinition);
			QueueUpdated();
		}

		// Cancels one troop of the item and gives back its training cost.
		public void DequeueTroop(TrainingQueueItem item) {
			UnitLevel level = TrainingLevel(item.troopUnitDefinition);
			// Refunds the cost at the current training level. The item's progress is kept unless
			// the item is removed.
			Game.instance.AddResource(level.costType, level.cost);
			if (--item.count == 0) trainingQueue.Remove(item);
			QueueUpdated();
		}

		public TrainingQueueItem PeekTroopQueue() {
			return trainingQueue.Count > 0 ? trainingQueue[0] : null;
		}

		// Pays gems for the time left and trains the whole queue at once (as far as the army camps have room).
		public void FinishTrainingNow() {
			if (trainingQueue.Count == 0) return;
			// The gem price is based on the time left. Train then gets all of that time, so the
			// queue empties unless the camps fill first, and anything held back goes on training
			// normally.
			if (!Game.instance.ChargeResource(ResourceType.Gems, Game.FinishNowCost(totalTimeLeft))) {
				MasterAudio.PlaySoundAndForget("UI Error");
				return;
			}
			SendEvent("FINISH_TROOP_NOW", "EVENT_DATA", null);
			Train(totalTimeLeft);
		}

		// Gems for two hours of double training speed.
		public void Boost() {
			if (mapObject.remainingBoostTime > 0f) {
				AlertPanel.LocalizedShow("alreadyBoosted", "alreadyBoostedText");
				return;
			}
			float cost = mapObject.unit.GetProperty(UnitPropertyType.BoostCost, mapObject.level);
			AlertPanel.LocalizedShow("gemUseConfirm", "gemUseConfirmText", cost, (bool ok) => {
				if (!ok) return;
				if (!Game.instance.ChargeResource(ResourceType.Gems, cost)) {
					MasterAudio.PlaySoundAndForget("UI Error");
					return;
				}
				SendEvent("RESOURCE_BOOST", "EVENT_DATA", null);
				MasterAudio.PlaySoundAndForget("se_017");
				// 7200 seconds is two hours of the double speed that Update counts down.
				mapObject.remainingBoostTime = 7200f;
			}, true);
		}

		// A troop is trained from the barracks level that its first level requires.
		public bool IsUnitLocked(UnitDefinition unitDefinition) {
			return unitDefinition.GetRequirementValue(UnitUpgradeRequirementType.Barracks) > mapObject.level;
		}
	}
}
