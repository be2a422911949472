/*
 * Persists the music and sound-effect switches in PlayerPrefs and applies them to the scene's
 * MasterAudio and PlaylistController, once at Start and again whenever UpdateMusic or
 * UpdateSoundFx is called after a setting changes.
 */
using UnityEngine;

public class SoundPrefs : MonoBehaviour {

	public static bool music
	{
        set
        {
            // Stored as the text of the bool; the getter's bool.Parse reads it back, and a key
            // that was never set defaults to on.
            PlayerPrefs.SetString("music", value.ToString());
        }
        get
        {
            return bool.Parse(PlayerPrefs.GetString("music", "true"));
        }
		
	}

    

    public static bool soundFx
    {
        get
        {
            return bool.Parse(PlayerPrefs.GetString("soundFx", "true"));

        }
        set
        {

            PlayerPrefs.SetString("soundFx", value.ToString());
        }
    }

	void Start () {

        UpdateMusic();
        UpdateSoundFx();
	}

    public void UpdateMusic()
    {
        MasterAudio audio = FindObjectOfType<MasterAudio>();
        PlaylistController playlistController = FindObjectOfType<PlaylistController>();

        // The playlist is muted first, then unmuted only when music is on, with the volume and
        // both mute flags set to match the setting.
        playlistController.MutePlaylist();
        if (SoundPrefs.music == true)
        {
            playlistController.playlistVolume = 1.0f;
            playlistController.UnmutePlaylist();
        }
        else
        {
            playlistController.playlistVolume = 0.0f;
            playlistController.MutePlaylist();
        }

        playlistController.isMuted = !SoundPrefs.music;
        audio.playlistsMuted = !SoundPrefs.music;
    }

    public void UpdateSoundFx()
    {
        MasterAudio audio = FindObjectOfType<MasterAudio>();

        audio.mixerMuted = !(SoundPrefs.soundFx);

        foreach (GroupBus group in audio.groupBuses)
        {
            group.isMuted = !(SoundPrefs.soundFx);
        }
    }
}
