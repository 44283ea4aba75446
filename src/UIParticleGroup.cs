/*
 * Plays or stops every UI particle system in its list together, optionally playing them on Start;
 * a null or empty list is ignored.
 */
using UnityEngine;
using System;
using UnityEngine.UI.Extensions;

public class UIParticleGroup :
	MonoBehaviour
{
	public UIParticleSystem[] mUIParticles;
	public bool PlayOnStart;

	private void Start()
	{
		if(PlayOnStart == true){
			Play();
		}
	}
	public void Play()
	{
		if( mUIParticles == null || mUIParticles.Length == 0 ){
			return;
		}

		Array.ForEach(mUIParticles, aP => aP.Play());
	}

	public void Stop()
	{
		if( mUIParticles == null || mUIParticles.Length == 0 ){
			return;
		}

		Array.ForEach(mUIParticles, aP => aP.Stop());
	}
}
