using UnityEngine;

/// <summary>
/// Sound and music front: one-shot sounds and one background track through MusicPlayer. Nothing
/// plays while enabled is false; Prefs.soundEnabled gates sounds and Prefs.musicEnabled music.
/// </summary>
public static class Audio
{
    public static bool enabled = true;

    public static void PlayClip(AudioClip clip, float volume = 1f)
    {
        // Heard at the listener; before the game camera exists, at the origin.
        PlayClipAt(clip, Stc.camera != null ? Stc.camera.transform.position : Vector3.zero, volume, 1f, false);
    }

    /// <summary>
    /// PlayClipAtPoint takes no pitch, so the pitch and the flag are only kept for the callers.
    /// </summary>
    public static void PlayClipAt(AudioClip clip, Vector3 position, float volume, float pitch, bool spatial)
    {
        if (!enabled || !Prefs.soundEnabled || clip == null)
        {
            return;
        }

        AudioSource.PlayClipAtPoint(clip, position, volume);
    }

    /// <summary>
    /// Plays the clip on the MusicPlayer, making it on first use; a track already playing the same
    /// clip goes on uninterrupted.
    /// </summary>
    public static void PlayTrack(AudioClip clip, bool loop)
    {
        if (!enabled || !Prefs.musicEnabled || clip == null)
        {
            return;
        }

        MusicPlayer player = MusicPlayer.instance;
        if (player == null)
        {
            GameObject go = new GameObject("MusicPlayer");
            AudioSource source = go.AddComponent<AudioSource>();
            player = go.AddComponent<MusicPlayer>();
            player.source = source;
            Object.DontDestroyOnLoad(go);
        }
        else if (player.source.clip == clip && player.source.isPlaying)
        {
            return;
        }

        player.source.clip = clip;
        player.source.loop = loop;
        player.source.Play();
    }

    public static void StopAllMusic()
    {
        if (MusicPlayer.instance != null)
        {
            MusicPlayer.instance.source.Stop();
            MusicPlayer.instance.Stop();
        }
    }
}
