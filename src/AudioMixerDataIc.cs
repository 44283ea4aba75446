/*
 * Serializable record pairing a mixer group, a name, an exposed volume variable name and clips.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;

[Serializable]
public struct AudioMixerDataIc
{
	public AudioMixerGroup	mMixerGroup;
	public string			mName;
	public string			mExposedVolVariableName;
	public AudioClip[]		mAudioClips;
}
