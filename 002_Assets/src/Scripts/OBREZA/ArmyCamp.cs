/*
 * Army camp buildings that gather troops not yet assigned to a camp. The static numberOnMap rises
 * and falls with enable and disable, and availableToBuild subtracts it from a quota looked up by
 * town hall level. While enabled, each camp listens for Troop messages on the message bus. Handle
 * invites a campless troop if the queue is below troopsCapacity, which comes from the
 * TroopCapacity property at the map object's level. Invited troops are assigned, queued and walked
 * to a random point beside the camp. OnDragEnd sends every queued troop back around the camp's
 * current position.
 */
using System.Collections.Generic;
using Apex;
using Apex.Services;
using Apex.Steering;
using UnityEngine;

namespace OBREZA
{
    public class ArmyCamp : MapObjectController,
    IHandleMessage<Troop>
    {
        public Queue<Troop> troopsQueue = new Queue<Troop>();


        /// <summary>
        /// Indexed by TownHall.level; e.g. at level 3 with one camp enabled, availableToBuild is 2
        /// - 1 = 1.
        /// </summary>
        static int[] numberAvailableForTownHallLevel = new int[] {  0, 1, 1, 2, 2, 3, 3, 4, 4, 4,  4 };
        static int numberOnMap = 0;
        public static int availableToBuild
        {
            get
            {
                return numberAvailableForTownHallLevel[TownHall.level] - numberOnMap;
            }
        }

        public static List<ArmyCamp> instances = new List<ArmyCamp>();

        public override string displayName
        {
            get
            {
                // Clamps the current troop count at zero so the label never shows a negative
                // number.
                return gridObject.unitDefinition.name + "(" + Mathf.Max(0, Game.instance.troops) + "/" + Game.instance.maxTroops + ")";
            }
        }

        void Awake()
        {
            instances.Add(this);
        }

        void Start()
        {
        }

        void OnDestroy()
        {
            instances.Remove(this);
        }

        void OnEnable()
        {
            // Counting follows enable state, so a disabled camp no longer uses up a build slot.
            numberOnMap++;
            GameServices.messageBus.Subscribe<Troop>(this);
        }

        void OnDisable()
        {
            numberOnMap--;
            GameServices.messageBus.Unsubscribe<Troop>(this);
        }

        public void Handle(Troop troop)
        {
            if (troop.armyCamp == null)
            {
                // Capacity is measured by queue size; with capacity 0 the camp invites no troop at
                // all.
                if( troopsQueue.Count < troopsCapacity)
                {
                    InviteTroop(troop);
                }
            }
        }

        public int troopsCapacity
        {
            get
            {
                // Stays 0 when the grid object, map object or TroopCapacity property is missing;
                // if the property appears twice, the last match wins.
                int troopsCapacity = 0;
                if (gridObject)
                {
                    MapObject mapObject = gridObject.mapObject;
                    if (mapObject)
                    {
                        int level = mapObject.level;
                        UnitDefinition unitDefinition = mapObject.unit;
                        foreach (UnitProperty property in unitDefinition.properties)
                        {
                            if (property.type == UnitPropertyType.TroopCapacity)
                            {
                                troopsCapacity = (int)property.GetValueForLevel(level);
                            }
                        }
                    }
                }
                return troopsCapacity;
            }
        }

        void InviteTroop(Troop troop)
        {
            Character c = troop.GetComponent<Character>();
            // A troop whose Character component is enabled is left alone and not assigned to this
            // camp.
            if (c != null && c.enabled)
            {
                return;
            }

            troop.armyCamp = this;
            troopsQueue.Enqueue(troop);

            IMovable moveable = troop.As<IMovable>();

            // Picks a point 1.5 units from the camp on the horizontal plane; e.g. theta 0 gives
            // position + (1.5, 0, 0).
            float theta = Random.Range(0, 2 * Mathf.PI);

            Vector3 target = transform.position + 1.5f * new Vector3(Mathf.Cos(theta), 0, Mathf.Sin(theta));

            // Send them back to camp
            moveable.MoveTo(target, false);
            troop.collider.enabled = false;

        }

        void OnDragEnd()
        {
            foreach (Troop troop in troopsQueue)
            {
                Vector3 location = transform.position;
                // Each troop gets its own offset of up to 2 units on x and z, scattering them over
                // a 4 by 4 square around the camp.
                location.x += Random.Range(-2f, 2f);
                location.z += Random.Range(-2f, 2f);

                IMovable moveable = troop.As<IMovable>();
                moveable.MoveTo(location, false);
            }
        }
    }

    public class TrainingQueueItem
    {
        public UnitDefinition troopUnitDefinition;
        public int count;
        public float time;
        public float timeRequired;
        public bool wait;
    }
}
