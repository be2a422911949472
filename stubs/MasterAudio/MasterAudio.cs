// Stand-in for Dark Tonic's Master Audio (MasterAudio, GroupBus): keeps the mixer and playlist mute states and a log of the sounds asked for; plays nothing.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
	public class MasterAudio : MonoBehaviour
	{
		public static readonly List<string> soundsPlayed = new List<string>();

		public bool mixerMuted;
		public bool playlistsMuted;
		public List<GroupBus> groupBuses = new List<GroupBus>();

		public static void PlaySoundAndForget(string sType, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null)
		{
			MasterAudio mixer = FindObjectOfType<MasterAudio>();
			if (mixer != null && mixer.mixerMuted) return;
			soundsPlayed.Add(sType);
		}

		public static void StopAllOfSound(string sType) { }
	}

	[Serializable]
	public class GroupBus
	{
		public bool isMuted;
	}
}
