using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Persistent singleton that plays sounds and music by clip name. The clips sit in the mixer groups
/// set in the Inspector (mMixerData, named "Music" and "Sfx"); each sound plays on an AudioSource of
/// its own, routed to the mixer group of its clip. Unknown names are ignored.
/// </summary>
public class AudioManager : MonoBehaviour
{
	/// <summary>
	/// A source idle this long is destroyed; the next play of its clip makes a new one.
	/// </summary>
	private const float IdleTimeToRemove = 30.0f;

	public AudioMixerDataIc[] mMixerData;

	static AudioManager _mInstance = null;

	private Dictionary<string, AudioMixerDataIc> mGroups = new Dictionary<string, AudioMixerDataIc>();
	private Dictionary<string, AudioDataIc> mAudioData = new Dictionary<string, AudioDataIc>();
	/// <summary>
	/// The sources made for each clip name; a sound started while its others still play gets a new
	/// one, so the same sound can overlap.
	/// </summary>
	private Dictionary<string, List<AudioCurrentlyPlayingIc>> mPlaying = new Dictionary<string, List<AudioCurrentlyPlayingIc>>();
	private List<AudioFadeDataIc> mFades = new List<AudioFadeDataIc>();

	private void Awake()
	{
		if (_mInstance != null)
		{
			GameObject.Destroy(this.gameObject);
			return;
		}
		_mInstance = this;
		DontDestroyOnLoad(this);

		for (int i = 0; i < mMixerData.Length; i++)
		{
			mGroups[mMixerData[i].mName] = mMixerData[i];
			foreach (AudioClip lClip in mMixerData[i].mAudioClips)
			{
				mAudioData[lClip.name] = new AudioDataIc { mAudioClip = lClip, mAudioGroup = mMixerData[i].mName };
			}
		}
	}

	void Update()
	{
		// A fade waits out its delay, then moves the volume by mDv a second; a fade-out that reaches
		// 0 stops its source.
		for (int i = mFades.Count - 1; i >= 0; i--)
		{
			AudioFadeDataIc lFade = mFades[i];
			if (lFade.mDelay > 0.0f)
			{
				lFade.mDelay -= Time.deltaTime;
				mFades[i] = lFade;
				continue;
			}
			float lVolume = lFade.mAudioSource.volume + (lFade.mFadingIn ? lFade.mDv : -lFade.mDv) * Time.deltaTime;
			lFade.mAudioSource.volume = Mathf.Clamp01(lVolume);
			if (lVolume >= 1.0f || lVolume <= 0.0f)
			{
				if (lFade.mFadingIn == false)
				{
					lFade.mAudioSource.Stop();
				}
				mFades.RemoveAt(i);
			}
		}

		foreach (List<AudioCurrentlyPlayingIc> lSources in mPlaying.Values)
		{
			for (int i = lSources.Count - 1; i >= 0; i--)
			{
				AudioCurrentlyPlayingIc lPlaying = lSources[i];
				lPlaying.mNonPlayingTimer = lPlaying.mAudioSource.isPlaying ? 0.0f : lPlaying.mNonPlayingTimer + Time.deltaTime;
				if (lPlaying.mNonPlayingTimer > IdleTimeToRemove)
				{
					Destroy(lPlaying.mAudioSource);
					lSources.RemoveAt(i);
				}
			}
		}
	}

	/// <summary>
	/// Source pSourceIx of the clip, made if missing; -1 takes the first idle one. Null for an
	/// unknown name.
	/// </summary>
	private AudioSource GetSource(string pAudioId, int pSourceIx)
	{
		AudioDataIc lData;
		if (string.IsNullOrEmpty(pAudioId) || mAudioData.TryGetValue(pAudioId, out lData) == false)
		{
			return null;
		}

		List<AudioCurrentlyPlayingIc> lSources;
		if (mPlaying.TryGetValue(pAudioId, out lSources) == false)
		{
			lSources = new List<AudioCurrentlyPlayingIc>();
			mPlaying[pAudioId] = lSources;
		}
		if (pSourceIx >= 0 && pSourceIx < lSources.Count)
		{
			return lSources[pSourceIx].mAudioSource;
		}
		if (pSourceIx < 0)
		{
			foreach (AudioCurrentlyPlayingIc lPlaying in lSources)
			{
				if (lPlaying.mAudioSource.isPlaying == false)
				{
					return lPlaying.mAudioSource;
				}
			}
		}

		AudioSource lSource = gameObject.AddComponent<AudioSource>();
		lSource.playOnAwake = false;
		lSource.clip = lData.mAudioClip;
		lSource.outputAudioMixerGroup = mGroups[lData.mAudioGroup].mMixerGroup;
		lSources.Add(new AudioCurrentlyPlayingIc(lSource));
		return lSource;
	}

	/// <summary>
	/// Starts at full volume and drops any fade still running on the source.
	/// </summary>
	private AudioSource Play(string pAudioId, int pSourceIx, bool pLoop, float pDelay)
	{
		AudioSource lSource = GetSource(pAudioId, pSourceIx);
		if (lSource != null)
		{
			mFades.RemoveAll(f => f.mAudioSource == lSource);
			lSource.loop = pLoop;
			lSource.volume = 1.0f;
			lSource.PlayDelayed(pDelay);
		}
		return lSource;
	}

	// =====================================================================
	//                          Public Interface
	// =====================================================================

	/// <param name="pSourceIx">Which of the sound's sources; -1 takes an idle one, so it can overlap itself.</param>
	public static void PlaySfx(string pSfxName, int pSourceIx = -1, float delay = 0.0f)
	{
		_mInstance.Play(pSfxName, pSourceIx, false, delay);
	}

	/// <summary>
	/// Returns the looping source, which the caller stops; null for an unknown name.
	/// </summary>
	public static AudioSource PlaySfxLooped(string pSfxName, float pDelay = 0.0f)
	{
		return _mInstance.Play(pSfxName, -1, true, pDelay);
	}

	/// <summary>
	/// A track always plays on its first source, so playing it again restarts it. Other music keeps
	/// playing: callers fade it out.
	/// </summary>
	public static void PlayMusic(string pMusicName, bool pLoop = false, float pDelay = 0.0f)
	{
		_mInstance.Play(pMusicName, 0, pLoop, pDelay);
	}

	/// <summary>
	/// Fades the first source of a playing sound in from 0 or out to 0 over pTime, after pDelay;
	/// a fade-out then stops it. Replaces a fade already running on it.
	/// </summary>
	public static void Fade(string pAudioId, float pTime, bool pFadeOut = false, float pDelay = 0.0f)
	{
		if (IsPlaying(pAudioId) == false)
		{
			return;
		}
		AudioSource lSource = _mInstance.mPlaying[pAudioId][0].mAudioSource;
		_mInstance.mFades.RemoveAll(f => f.mAudioSource == lSource);
		if (pFadeOut == false)
		{
			lSource.volume = 0.0f;
		}
		_mInstance.mFades.Add(new AudioFadeDataIc { mAudioSource = lSource, mAudioID = pAudioId, mDv = 1.0f / pTime, mFadingIn = !pFadeOut, mDelay = pDelay });
	}

	public static void StopMusicSfx(string pAudioId)
	{
		List<AudioCurrentlyPlayingIc> lSources;
		if (string.IsNullOrEmpty(pAudioId) || _mInstance.mPlaying.TryGetValue(pAudioId, out lSources) == false)
		{
			return;
		}
		foreach (AudioCurrentlyPlayingIc lPlaying in lSources)
		{
			lPlaying.mAudioSource.Stop();
		}
		_mInstance.mFades.RemoveAll(f => f.mAudioID == pAudioId);
	}

	public static bool IsPlaying(string pAudioId)
	{
		List<AudioCurrentlyPlayingIc> lSources;
		if (string.IsNullOrEmpty(pAudioId) || _mInstance.mPlaying.TryGetValue(pAudioId, out lSources) == false)
		{
			return false;
		}
		return lSources.Exists(s => s.mAudioSource.isPlaying);
	}

	public static bool IsInitialized()
	{
		return _mInstance != null;
	}

	/// <summary>
	/// pVolume runs 0..1 as the options sliders do; the mixer's exposed parameter takes decibels,
	/// so 1 gives 0 dB and 0 gives -80 dB (silence).
	/// </summary>
	public static void SetMixerGroupVolume(string pGroupName, float pVolume)
	{
		AudioMixerDataIc lGroup;
		if (_mInstance.mGroups.TryGetValue(pGroupName, out lGroup))
		{
			lGroup.mMixerGroup.audioMixer.SetFloat(lGroup.mExposedVolVariableName, Mathf.Log10(Mathf.Max(pVolume, 0.0001f)) * 20.0f);
		}
	}

	/// <summary>
	/// Length of the clip in seconds, 0 for an unknown name.
	/// </summary>
	public static float GetAudioLength(string pAudioId)
	{
		AudioDataIc lData;
		if (string.IsNullOrEmpty(pAudioId) || _mInstance.mAudioData.TryGetValue(pAudioId, out lData) == false)
		{
			return 0.0f;
		}
		return lData.mAudioClip.length;
	}
}
