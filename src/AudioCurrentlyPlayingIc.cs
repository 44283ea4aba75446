/*
 * Pairs one AudioSource with a float timer, which the constructor starts at zero.
 */
using UnityEngine;

public class AudioCurrentlyPlayingIc
{
    public AudioSource mAudioSource;
    public float mNonPlayingTimer;

    public AudioCurrentlyPlayingIc(AudioSource pAudioSrc)
    {
       mAudioSource = pAudioSrc;
       mNonPlayingTimer = 0f;
    }
}
