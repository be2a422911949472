/*
 * ExecuteAttack and ExecuteSkill raise OnAttack and OnSkill, and do nothing when no handler is
 * subscribed.
 */
using UnityEngine;

public class AnimationEventListener : MonoBehaviour
{
	public delegate void VoidDelegate();
	
	public event VoidDelegate OnAttack;
	public event VoidDelegate OnSkill;
	
	void ExecuteAttack() 
	{
		if (OnAttack != null) {
			OnAttack();
		}
	}
	
	void ExecuteSkill() 
	{
		if (OnSkill != null) {
			OnSkill();
		}
	}
}
