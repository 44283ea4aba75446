// Stand-in for UnityEngine audio (AudioSource, AudioClip, UnityEngine.Audio mixer): timing only, each sound started is printed.
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		internal float mLength = 1f;

		public float length => mLength;

		public static AudioClip Create(string pName, int pLengthSamples, int pChannels, int pFrequency, bool pStream) =>
			new AudioClip { name = pName, mLength = (float)pLengthSamples / pFrequency };
	}

	// Plays in unscaled time, like real audio.
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, pitch = 1f;
		public bool loop, mute, playOnAwake = true;
		public AudioMixerGroup outputAudioMixerGroup;

		bool mPlaying;
		float mStart, mPausedAt = -1f, mOneShotEnd;

		static float Now => Time.unscaledTime;
		float Length => clip != null ? clip.length : 0f;

		public bool isPlaying => (mPlaying && mPausedAt < 0f && (loop || Now < mStart + Length)) || Now < mOneShotEnd;

		public float time
		{
			get
			{
				if (!mPlaying) return 0f;
				float lPos = Mathf.Max(0f, (mPausedAt >= 0f ? mPausedAt : Now) - mStart);
				return loop ? lPos % Length : Mathf.Min(lPos, Length);
			}
			set => mStart = Now - value;
		}

		public void Play() => PlayDelayed(0f);

		public void PlayDelayed(float pDelay)
		{
			if (clip == null) return;
			mPlaying = true;
			mPausedAt = -1f;
			mStart = Now + pDelay;
			Print(clip);
		}

		public void PlayOneShot(AudioClip pClip, float pVolumeScale = 1f)
		{
			mOneShotEnd = Mathf.Max(mOneShotEnd, Now + pClip.length);
			Print(pClip);
		}

		public void Stop()
		{
			mPlaying = false;
			mPausedAt = -1f;
			mOneShotEnd = 0f;
		}

		public void Pause()
		{
			if (mPlaying && mPausedAt < 0f) mPausedAt = Now;
		}

		public void UnPause()
		{
			if (mPausedAt < 0f) return;
			mStart += Now - mPausedAt;
			mPausedAt = -1f;
		}

		void Print(AudioClip pClip) =>
			Headless.Out.WriteLine("[sound] " + pClip.name + " (" + (outputAudioMixerGroup != null ? outputAudioMixerGroup.name : "-") + ")");
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		readonly Dictionary<string, float> mFloats = new Dictionary<string, float>();

		public bool SetFloat(string pName, float pValue)
		{
			mFloats[pName] = pValue;
			return true;
		}

		public bool GetFloat(string pName, out float pValue) => mFloats.TryGetValue(pName, out pValue);
	}

	public class AudioMixerGroup : Object
	{
		public AudioMixer audioMixer;
	}
}
