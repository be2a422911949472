// Stand-in for Dark Tonic's Master Audio PlaylistController: keeps the current playlist, its volume and mute state; plays nothing.
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
	public class PlaylistController : MonoBehaviour
	{
		public static readonly List<PlaylistController> Instances = new List<PlaylistController>();

		public string currentPlaylistName;
		public float playlistVolume = 1f;
		public bool isMuted;

		void Awake() { Instances.Add(this); }
		void OnDestroy() { Instances.Remove(this); }

		public void MutePlaylist() { isMuted = true; }
		public void UnmutePlaylist() { isMuted = false; }

		public void ChangePlaylist(string playlistName, bool playFirstClip = true)
		{
			currentPlaylistName = playlistName;
		}
	}
}
