/*
 * Pushes back each Character near this object whose layer is in the mask and whose rigidbody, if
 * any, is not heavier than maxMass, moving it along the reverse of its own facing. The push
 * distance is knockbackDistance, cut short at the nearest collider on this object's layer behind
 * the character, and knockbackCurve is passed along to Character.Knockback.
 */
using UnityEngine;

namespace OBREZA {
	public class Knockback : MonoBehaviour {
		public AnimationCurve knockbackCurve;
		
		public LayerMask layerMask;
		public float maxMass = 1;
		public float maxCost = 1;
		
		public float targetRadius = 0.5f;
		public float knockbackDistance = 1;
		
		void Awake () {
			if (knockbackCurve == null) {
				knockbackCurve= AnimationCurve.Linear(0, 0, 1, 1);
			}
		}
		
		public void DoKnockback (Transform targetTransform){
			Collider[] hitColliders = Physics.OverlapSphere(this.transform.position, targetRadius);
			
			foreach (var hitCollider in hitColliders) {
				//if the collided thing is too heavy
				if (hitCollider.rigidbody != null && hitCollider.rigidbody.mass > maxMass) {
					continue;
				}
				
				if ( (layerMask.value & (1<<hitCollider.gameObject.layer)) == 0) {
					continue;
				}
				
				Character character = hitCollider.gameObject.GetComponent<Character>();		
				if (!character) {
					continue;	
				}
				
				Vector3 dir = (hitCollider.transform.forward * -1);
				var layer = 1 << this.gameObject.layer;
				RaycastHit hit;
				
				float newK;
				//do a raycast in the direction of the knockback
				if (Physics.Raycast(hitCollider.transform.position, dir, out hit, knockbackDistance, layer)) {
					// With a distance of 1 and a collider 0.4 behind, the character is pushed 0.4.
					newK = hit.distance;				
				} else {
					newK = knockbackDistance;
				}
					
				character.Knockback(dir, newK, knockbackCurve);				
			}
			
		}
		
		
	}
}
