// Stand-in for UnityEngine.ParticleSystem (+ modules, ParticleSystemRenderer): play state and settable values, no particles drawn.
namespace UnityEngine
{
	public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

	public class ParticleSystemRenderer : Renderer
	{
	}

	public class ParticleSystem : Component
	{
		bool mPlaying;
		internal MinMaxGradient mStartColor = new MinMaxGradient(Color.white);
		internal MinMaxCurve mStartLifetime = new MinMaxCurve(5f), mRateOverTime = new MinMaxCurve(10f);
		internal bool mEmissionEnabled = true;

		public bool isPlaying => mPlaying;
		public int particleCount { get; private set; }

		// Modules are views onto the system, as in Unity: setting a value on a copy changes the system.
		public MainModule main => new MainModule { mSystem = this };
		public EmissionModule emission => new EmissionModule { mSystem = this };

		public void Play(bool pWithChildren = true)
		{
			foreach (ParticleSystem lPs in Systems(pWithChildren)) lPs.mPlaying = true;
		}

		public void Stop(bool pWithChildren = true, ParticleSystemStopBehavior pBehavior = ParticleSystemStopBehavior.StopEmitting)
		{
			foreach (ParticleSystem lPs in Systems(pWithChildren))
			{
				lPs.mPlaying = false;
				if (pBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) lPs.particleCount = 0;
			}
		}

		public void Clear(bool pWithChildren = true)
		{
			foreach (ParticleSystem lPs in Systems(pWithChildren)) lPs.particleCount = 0;
		}

		public void Emit(int pCount) => particleCount += pCount;

		ParticleSystem[] Systems(bool pWithChildren) => pWithChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };

		// A min/max pair in Unity; the code reads only the constant (its max) and the colour.
		public struct MinMaxCurve
		{
			public float constantMax;
			public MinMaxCurve(float pConstant) { constantMax = pConstant; }
		}

		public struct MinMaxGradient
		{
			public Color color;
			public MinMaxGradient(Color pColor) { color = pColor; }
		}

		public struct MainModule
		{
			internal ParticleSystem mSystem;
			public MinMaxGradient startColor { get => mSystem.mStartColor; set => mSystem.mStartColor = value; }
			public MinMaxCurve startLifetime { get => mSystem.mStartLifetime; set => mSystem.mStartLifetime = value; }
		}

		public struct EmissionModule
		{
			internal ParticleSystem mSystem;
			public bool enabled { get => mSystem.mEmissionEnabled; set => mSystem.mEmissionEnabled = value; }
			public MinMaxCurve rateOverTime { get => mSystem.mRateOverTime; set => mSystem.mRateOverTime = value; }
		}
	}
}
