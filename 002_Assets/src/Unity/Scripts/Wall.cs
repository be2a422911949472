/*
 * Makes pathing through a wall cheaper as it takes damage. When it dies, clears every character's
 * target.
 */
using UnityEngine;
using System.Collections.Generic;
using PathologicalGames;

[RequireComponent(typeof(Health))]
public class Wall : MapObjectController {

	Health health;

	void Start () {
		
		health = GetComponent<Health>();
		health.OnDamaged += HandleOnDamaged;
		health.OnDeath += HandleOnDeath;

		gridObject.traversalCost = 30;
	}

	void HandleOnDeath (Health health)
	{
		List<Character> characters = Character.AllInstances;
		foreach (Character character in characters) {
			character.target = null;
		}
	}

	void HandleOnDamaged (Health health, float damage)
	{
		// A wall starts at a cost of 30. Damage equal to half its maximum hitpoints lowers the
		// cost by 11, to 19.
		gridObject.traversalCost -= (22 * (damage / health.maxHitpoints));
	}
}
