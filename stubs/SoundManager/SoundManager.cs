// Stand-in for the sound manager asset (global SoundManager): there is no audio device here, so a sound
// asked for is only remembered as the last one played.
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public static AudioClip LastSFX { get; private set; }

    public static void PlaySFX(AudioClip clip) { LastSFX = clip; }
}
