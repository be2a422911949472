/*
 * Plays a MasterAudio sound group without keeping a handle to it: either the configured soundName
 * or a name passed in by the caller.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class AnimationSoundPlayer : MonoBehaviour 
{
	public string soundName = string.Empty;
	
	public void PlaySound() 
	{
		MasterAudio.PlaySoundAndForget(soundName);
	}
	
	public void PlaySoundWithName(string soundWithName) {
		
		MasterAudio.PlaySoundAndForget(soundWithName);
	}
}
