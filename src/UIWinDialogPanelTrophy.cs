using UnityEngine;

public class UIWinDialogPanelTrophy : MonoBehaviour
{
    ///Parent GameObject
    public GameObject ObjPanelBase;
    ///Particle system GameObject
    public GameObject ObjParticleSystem;

    ParticleSystem mPsys;

    void Awake() {
        // Cached once; ObjParticleSystem must carry a ParticleSystem.
        mPsys = ObjParticleSystem.GetComponent<ParticleSystem>();
    }

    ///Stops the particle effect
    public void StopParticles() {
        // Also stops child systems and removes visible particles immediately.
        mPsys.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
    }
}
