/*
 * A pooled effect that plays all assigned particle systems on spawn and stops their emission
 * ShowTime seconds later. Despawning stops and clears them. It never despawns itself, and with no
 * systems assigned, spawning does nothing.
 */
using UnityEngine;
using Lean.Pool;

public class PEffectShuffle : MonoBehaviour, IPoolable
{
    public ParticleSystem[] ParticleSystems;
    public float ShowTime = 1f;
    private float mTimer;


    void Update()
    {
        if (mTimer > 0f)
        {
            mTimer -= Time.deltaTime;
            // Stop lets live particles finish; they are cleared only on despawn.
            if (mTimer <= 0f)
            {
                if(ParticleSystems==null || ParticleSystems.Length == 0)
                {
                    return;
                }

                for (int ix = 0; ix < ParticleSystems.Length; ix++)
                {
                    ParticleSystems[ix].Stop();
                }
            }
        }
        
    }

    public void OnSpawn()
    {
        // handle particle system pool

        if (ParticleSystems == null || ParticleSystems.Length == 0)
        {
            return;
        }
        // Each spawn restarts the countdown from ShowTime.
        mTimer = ShowTime;
        for (int ix = 0; ix < ParticleSystems.Length; ix++)
        {
            ParticleSystems[ix].Play();
        }
    }

    public void OnDespawn()
    {
        if (ParticleSystems == null || ParticleSystems.Length == 0)
        {
            return;
        }

        for (int ix = 0; ix < ParticleSystems.Length; ix++)
        {
            ParticleSystems[ix].Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        }
    }
}
