// Stand-in for UnityEngine audio (AudioSource, AudioClip, UnityEngine.Audio mixer): timing only, each sound started is printed.
using UnityEngine.Audio;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		// every clip is a blank placeholder of 1 s
		public float length => 1f;
	}

	// Plays in unscaled time, like real audio.
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop, playOnAwake = true;
		public AudioMixerGroup outputAudioMixerGroup;

		bool mPlaying;
		float mStart;

		static float Now => Time.unscaledTime;
		float Length => clip != null ? clip.length : 0f;

		public bool isPlaying => mPlaying && (loop || Now < mStart + Length);

		public float time
		{
			get
			{
				if (!mPlaying) return 0f;
				float lPos = Mathf.Max(0f, Now - mStart);
				return loop ? lPos % Length : Mathf.Min(lPos, Length);
			}
			set => mStart = Now - value;
		}

		public void Play() => PlayDelayed(0f);

		public void PlayDelayed(float pDelay)
		{
			if (clip == null) return;
			mPlaying = true;
			mStart = Now + pDelay;
			Headless.Out.WriteLine("[sound] " + clip.name + " (" + (outputAudioMixerGroup != null ? outputAudioMixerGroup.name : "-") + ")");
		}

		public void Stop() => mPlaying = false;
	}
}

namespace UnityEngine.Audio
{
	// Nothing is mixed headless: a volume set is taken and not heard.
	public class AudioMixer : Object
	{
		public bool SetFloat(string pName, float pValue) => true;
	}

	public class AudioMixerGroup : Object
	{
		public AudioMixer audioMixer;
	}
}
