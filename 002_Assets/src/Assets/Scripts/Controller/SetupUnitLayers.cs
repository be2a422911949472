/*
 * Puts the unit and its children on the player or enemy unit layer when it wakes, chosen by
 * Game.isPlayerMap, and points every TargetTracker beneath it, inactive ones included, at the
 * opposite side's unit layer.
 */
using UnityEngine;
using PathologicalGames;

using Apex.Common;

namespace OBREZA
{
	public class SetupUnitLayers : MonoBehaviour
	{		
		void Awake ()
		{
			if (Game.isPlayerMap) 
			{
				SetupAsPlayer();
			} 
			else 
			{
				SetupAsEnemy();
			}
		}
		
		void SetupAsPlayer()
		{
			NGUITools.SetLayer(gameObject, LayerMask.NameToLayer("PlayerUnit"));
			
			TargetTracker[] targetTrackers = GetComponentsInChildren<TargetTracker>(true);
			
			foreach (TargetTracker targetTracker in targetTrackers) 
			{
				// targetLayers is a bit mask, so the layer index is shifted into a bit, while
				// perimeterLayer takes the plain layer index.
				targetTracker.targetLayers = (1 << LayerMask.NameToLayer("EnemyUnit"));
				targetTracker.perimeterLayer = LayerMask.NameToLayer("PlayerTracker");
			}	
		}
		
		void SetupAsEnemy()
		{
			NGUITools.SetLayer(gameObject, LayerMask.NameToLayer("EnemyUnit"));
			
			TargetTracker[] targetTrackers = GetComponentsInChildren<TargetTracker>(true);
			
			foreach (TargetTracker targetTracker in targetTrackers) 
			{
				targetTracker.targetLayers = (1 << LayerMask.NameToLayer("PlayerUnit"));
				targetTracker.perimeterLayer = LayerMask.NameToLayer("EnemyTracker");
			}	
		}	
	}
}
