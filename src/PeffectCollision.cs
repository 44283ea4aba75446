/*
 * Plays the particle system on ObjParticleSystem when Lean Pool spawns this object, and stops it
 * on despawn.
 */
using Lean.Pool;
using UnityEngine;

public class PeffectCollision : MonoBehaviour, IPoolable
{
    public GameObject ObjParticleSystem;
    private ParticleSystem mPsys;

    public void OnSpawn()
    {
        mPsys = ObjParticleSystem.GetComponent<ParticleSystem>();
        mPsys.Play();
    }
    public void OnDespawn()
    {
        // mPsys stays null until the first OnSpawn.
        if (mPsys != null)
        {
            mPsys.Stop();
        }
    }
}
