// Marks the enemy clan castle building of a map (the map editor offers to set the troops it holds).
using UnityEngine;

namespace OBREZA {
	public class EnemyClanCastle : MonoBehaviour {
	}
}
