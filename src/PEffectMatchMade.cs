/*
 * A pooled burst of three particle systems whose colour and materials the caller can set, and
 * which despawns itself a fixed Lifetime after each spawn. The systems are cached on the first
 * spawn. SetColor and SetMaterial fetch their components directly, so they also work before that
 * first spawn.
 */
using UnityEngine;
using Lean.Pool;

public class PEffectMatchMade : MonoBehaviour, IPoolable
{
    public GameObject ObjShockWave; // possible extra feature
    public GameObject ObjCircularRune;
    public GameObject ObjSmoke;
    public GameObject ObjRandomRune1;
    public float      Lifetime = 1.0f;


    private ParticleSystem mPsysCircularRune;
    private ParticleSystem mPsysSmoke;
    private ParticleSystem mPsysRandomRune;

    private void Init()
    {

        mPsysCircularRune = ObjCircularRune.GetComponent<ParticleSystem>();
        mPsysSmoke = ObjSmoke.GetComponent<ParticleSystem>();
        mPsysRandomRune = ObjRandomRune1.GetComponent<ParticleSystem>();
    }
    
    public void SetMaterial(Material pMatCircularRune, Material pMatSmoke, Material pMatRandomRune1)
    {
        var cr = ObjCircularRune.GetComponent<ParticleSystemRenderer>();
        cr.material = pMatCircularRune;
        var smk = ObjSmoke.GetComponent<ParticleSystemRenderer>();
        smk.material = pMatSmoke;
        var rnd1 = ObjRandomRune1.GetComponent<ParticleSystemRenderer>();
        rnd1.material = pMatRandomRune1;
    }
    /// <summary>
    /// Only RGB is taken from pCol, so each system keeps its own start alpha.
    /// </summary>
    public void SetColor(Color pCol)
    {
        var mainModule = ObjCircularRune.GetComponent<ParticleSystem>().main;
        ParticleSystem.MinMaxGradient mmg = mainModule.startColor;
        Color col = mmg.color;
        mmg.color = new Color(pCol.r, pCol.g, pCol.b, col.a);
        mainModule.startColor = mmg;

        mainModule = ObjSmoke.GetComponent<ParticleSystem>().main;
        mmg = mainModule.startColor;
        col = mmg.color;
        mmg.color = new Color(pCol.r, pCol.g, pCol.b, col.a);
        mainModule.startColor = mmg;


        mainModule = ObjRandomRune1.GetComponent<ParticleSystem>().main;
        mmg = mainModule.startColor;
        col = mmg.color;
        mmg.color = new Color(pCol.r, pCol.g, pCol.b, col.a);
        mainModule.startColor = mmg;
    }
  
    public void OnSpawn()
    {
        // handle particle system pool
        LeanPool.Despawn(gameObject, Lifetime);
        // The despawn above is scheduled at every spawn, so with the default Lifetime of 1.0 each
        // burst lasts one second. The circular-rune system alone serves as the marker that Init
        // has run.
        if(mPsysCircularRune == null)
        {
            Init();
        }
        mPsysCircularRune.Play();
        mPsysSmoke.Play();
        mPsysRandomRune.Play();
    }

    public void OnDespawn()
    {
        mPsysCircularRune.Stop();
        mPsysSmoke.Stop();
        mPsysRandomRune.Stop();
    }
}
