// Stand-in for the sound manager asset (global SoundManager): there is no audio device here, so a sound
// or playlist asked for plays nothing, and muting only holds the choice.
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public static bool MusicMuted { get; private set; }
    public static bool SFXMuted { get; private set; }

    public static void PlaySFX(AudioClip clip) { }
    public static void MuteMusic(bool toggle) { MusicMuted = toggle; }
    public static void MuteSFX(bool toggle) { SFXMuted = toggle; }
    public static void SetCrossDuration(float duration) { }
    public static void PlayList(AudioClip[] list, System.Action onPlaylistEnd) { }
}
