/*
 * Audio records: a serializable clip tagged with a group name, and a non-serialized record for
 * fading an audio source after a delay.
 */
using System;
using UnityEngine;

//=======================================================
[Serializable]
public struct AudioDataIc
{
	public AudioClip mAudioClip;
	public string mAudioGroup;
}

//=======================================================
public struct AudioFadeDataIc
{
	public AudioSource mAudioSource;
	public string mAudioID;

	public float mDv;
	public bool mFadingIn;
	public float mDelay;
}
