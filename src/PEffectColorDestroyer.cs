/*
 * A pooled particle effect that moves along a point path by tweening to one point at a time, which
 * gives the look of an arc, and despawns itself after a set lifetime. SetTimer sets the lifetime
 * and MoveOnPath2 sets the path; if neither is called, the effect stays in place and never
 * despawns itself. OnSpawn resets the state through Init and restarts the particle systems with
 * their first-found emission rates. When the lifetime runs out, Update schedules the despawn after
 * the fade time and sets smoke and random-rune emission to zero, so existing particles can fade
 * out.
 */
using UnityEngine;
using Lean.Pool;
// It consists of a half circular arc with circular rune particles and smoke
public class PeffectColorDestroyer : MonoBehaviour, IPoolable
{
public GameObject ObjSmoke;
public GameObject ObjRandomRune;
public GameObject ObjCircularRune;
  public TrailRenderer mTrailRenderer;
    float mLifetime = 0f;
    float mFadeOutTime = 0f;
    int mPathIx = 0; // points to current point on path
    /// <summary>
    /// Time left on the current path segment; the next segment starts only when this reaches zero
    /// and no tween is running.
    /// </summary>
    float mTimer = 0f;
    float mPathTimer = 0f;
    /// <summary>
    /// Points in local space; index 0 is the starting point and is never tweened to.
    /// </summary>
    Vector3[] mPath; // for fake arc
    bool mStartArc = false;
    ParticleSystem mPsys1;
    ParticleSystem mPsys2;
    ParticleSystem mPsys3;
    /// <summary>
    /// Emission rates of the smoke and random-rune systems as first found; the end of each use sets
    /// them to zero, and each spawn puts them back.
    /// </summary>
    ParticleSystem.MinMaxCurve mRate1;
    ParticleSystem.MinMaxCurve mRate2;

    /// <summary>
    /// Looks up the particle systems only once; their emission rates are captured at that first
    /// lookup, before any use has set them to zero.
    /// </summary>
    private void Init()
    {

        mLifetime = 0f;
        mFadeOutTime = 0f; // time to complete fade
        mPathIx = 0; // points to current point on path
        mTimer = 0f;
        mPathTimer = 0;

        mStartArc = false;

        if (mPsys1 == null)
        {
            mPsys1 = ObjSmoke.GetComponent<ParticleSystem>();
            if (mPsys1 != null)
            {
                mRate1 = mPsys1.emission.rateOverTime;
            }
        }


        if (mPsys2 == null)
        {
            mPsys2 = ObjRandomRune.GetComponent<ParticleSystem>();
            if (mPsys2 != null)
            {
                mRate2 = mPsys2.emission.rateOverTime;
            }
        }

        if (mPsys3 == null)
        {
            mPsys3 = ObjCircularRune.GetComponent<ParticleSystem>();
        }


    }



    void Update()
    {

        if (mLifetime > 0f)
        {
            mLifetime -= Time.deltaTime;
            if (mLifetime <= 0f)
            {
                // The despawn is delayed by the fade time, so particles already emitted can play
                // out while new emission is zero.
                LeanPool.Despawn(gameObject, mFadeOutTime);

                if (mPsys1 != null)
                {
                    var em = mPsys1.emission;
                    em.rateOverTime = new ParticleSystem.MinMaxCurve(0f);

                    em = mPsys2.emission;
                    em.rateOverTime = new ParticleSystem.MinMaxCurve(0f);
                }
            }
        }

        if (mStartArc)
        {
            mTimer-= Time.deltaTime;
            // Also waiting for the tween to finish keeps segments from overlapping when frame
            // times drift.
            if (mTimer <= 0f && !LeanTween.isTweening(gameObject))
            {
                if (mPathIx < (mPath.Length - 1))
                {
                    mPathIx++;
                    Vector3 vix = mPath[mPathIx];
                    // A point with a NaN coordinate is skipped without moving the object, but the
                    // timer still advances, so the path continues.
                    if (!float.IsNaN(vix.x) && !float.IsNaN(vix.y) && !float.IsNaN(vix.z))
                    {
                        LeanTween.moveLocal(gameObject, vix, mPathTimer);
                    }
                    mTimer = mPathTimer;
                    return;

                }
                else
                {
                    mTimer = 0f;
                    mStartArc = false;
                }
            }
        }

    }
    
    /// <summary>
    /// Only RGB is taken from pCol, so each particle system keeps its own start alpha; the trail
    /// gets the full colour, including its alpha.
    /// </summary>
    public void SetColor(Color pCol)
    {
        if (mPsys1 != null)
        {
            var mainModule = mPsys1.main;
            ParticleSystem.MinMaxGradient mmg = mainModule.startColor;
            Color col = mmg.color;
            mmg.color = new Color(pCol.r, pCol.g, pCol.b, col.a);
            mainModule.startColor = mmg;
        }

        if (mPsys2 != null)
        {
            var mainModule = mPsys2.main;
            ParticleSystem.MinMaxGradient mmg = mainModule.startColor;
            Color col = mmg.color;
            mmg.color = new Color(pCol.r, pCol.g, pCol.b, col.a);
            mainModule.startColor = mmg;
        }

        if (mPsys3 != null)
        {
            var mainModule = mPsys3.main;
            ParticleSystem.MinMaxGradient mmg = mainModule.startColor;
            Color col = mmg.color;
            mmg.color = new Color(pCol.r, pCol.g, pCol.b, col.a);
            mainModule.startColor = mmg;
        }

        if (mTrailRenderer != null)
        {
            mTrailRenderer.startColor = pCol;
            mTrailRenderer.endColor = pCol;
        }
    }

    public void SetTimer(float pMoveTime, float pMoveDelay, float pFadeOutDelay)
    {
        // The lifetime covers the start delay as well as the move time.
        mLifetime = pMoveTime + pMoveDelay;
        mFadeOutTime = pFadeOutDelay;
    }



    public void MoveOnPath2(Vector3[] pPath, float pTimer, float pDelay)
    {
        // this function gives the illusion of a parabolic arc.

        mPath = pPath;

        // Each segment gets an equal share of the time. Example: 1.0s over 5 points gives 0.2s per
        // segment, but point 0 is skipped, so only 4 segments run and the motion takes 0.8s plus
        // the delay.
        mPathTimer = pTimer / pPath.Length;

        mPathIx = 1; // zeroth is on the starting point

        Vector3 vix = pPath[mPathIx];
        if (!float.IsNaN(vix.x) && !float.IsNaN(vix.y) && !float.IsNaN(vix.z))
        {
            if (pDelay <= 0.0001f)
            {
                LeanTween.moveLocal(gameObject, pPath[mPathIx], mPathTimer);
            }
            else
            {
                LeanTween.moveLocal(gameObject, pPath[mPathIx], mPathTimer).setDelay(pDelay);
            }
        }

        // The delay is included in the first wait, so the second tween does not start while the
        // first is still delayed.
        mTimer = mPathTimer + pDelay;

        mStartArc = true;
    }

    public void OnSpawn()
    {
        // Init runs first, so the rates restored below are the cached original values.
        Init();
        if (mPsys1 != null)
        {
            var em = mPsys1.emission;
            em.rateOverTime = mRate1;
            mPsys1.Play();
        }

        if (mPsys2 != null)
        {
            var em = mPsys2.emission;
            em.rateOverTime = mRate2;
            mPsys2.Play();
        }

        if (mPsys3 != null)
        {
            mPsys3.Play();
        }

        if (mTrailRenderer != null)
        {
            // Clearing the trail keeps it from streaking from where the previous use ended.
            mTrailRenderer.Clear();
        }
    }

    public void OnDespawn()
    {
        if (mPsys1 != null)
        {
            mPsys1.Stop();
        }

        if (mPsys2 != null)
        {
            mPsys2.Stop();
        }

        if (mPsys3 != null)
        {
            mPsys3.Stop();
        }

    }
}
