/*
 * Serializable pairs linking a troop definition to a count, and a hero instance to an experience
 * value.
 */
using UnityEngine;

namespace OBREZA
{
	[System.Serializable]
	public class TroopValuePair
	{
		public UnitDefinition troopUnitDefinition;
		public int count;
	}
}
namespace OBREZA
{
	[System.Serializable]
	public class HeroValuePair
	{
		public HeroInstance hero;
		public float exp;
	}
}
