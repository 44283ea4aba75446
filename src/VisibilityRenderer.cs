/*
 * Hides its sprite renderers and stops its particle emission while the object's vertical span lies
 * wholly above or below the camera view. Start caches the emission rate and sprite height and runs
 * a first check, then Update rechecks about every 0.1 s while display checks are allowed.
 * AllowDisplayCheck turns that polling on or off, optionally for child instances too.
 * AllowCloudRenders zeroes or restores emission depending on the request and the graphics quality
 * setting.
 */
using System.Collections.Generic;
using UnityEngine;

public class VisibilityRenderer : MonoBehaviour
{
    //
    //--- Public ---------------------------------------
    //
    public List<SpriteRenderer> mAllRenders;
    public ParticleSystem mPsys;
    public float mHeight;

    //
    //--- Private ---------------------------------------
    //
    private bool mVisible = true;
    private Camera mCamera = null;
    private float mDisplayCheckTimer = 0.0f;
    private bool mDisplayCheck = true;
    /// <summary>
    /// Captured in Start so AllowCloudRenders can restore the rate after zeroing it.
    /// </summary>
    private ParticleSystem.MinMaxCurve mEmissionRate;

    //
    // Graphics setting check
    //
    private int mGraphicsQuality = 1;

    // Start is called before the first frame update
    void Start()
    {
        if (mPsys != null)
        {
            mEmissionRate = mPsys.emission.rateOverTime;
        }

        // With no sprites, the camera is not cached here. ActDeact still fetches it later.
        if (mAllRenders.Count <= 0)
        {
            return;
        }

        if (mAllRenders.Count > 0)
        {
            // Overwrites any mHeight set in the inspector with the height of the first sprite's
            // rect.
            mHeight = mAllRenders[0].sprite.rect.size.y;
        }

        mCamera = Camera.main;

        // Runs one check at once so the first frame already has the right visibility.
        ActDeact();
    }

    // Update is called once per frame
    void Update()
    {
        if (mDisplayCheck)
        {
            mDisplayCheckTimer -= Time.deltaTime;
            // The timer starts at 0, so the first Update checks at once; after that checks run
            // about every 0.1 s, not every frame.
            if (mDisplayCheckTimer <= 0.0f)
            {
                mDisplayCheckTimer = 0.1f;
                ActDeact();
            }
        }
    }

    private void ActDeact()
    {
        if (mCamera == null)
        {
            mCamera = Camera.main;
        }

        // The span is centred on the transform: with y 10 and mHeight 4 it covers 8 to 12 before
        // projection.
        float lMaxHeight = transform.position.y + mHeight / 2.0f;
        float lMinHeight = transform.position.y - mHeight / 2.0f;

        lMaxHeight = mCamera.WorldToViewportPoint(new Vector2(transform.position.x, lMaxHeight)).y;
        lMinHeight = mCamera.WorldToViewportPoint(new Vector2(transform.position.x, lMinHeight)).y;

        // Net result: hidden only when both edges project above 1, or both below 0, in viewport Y.
        // For example, 1.2 and 1.5 hides, while -0.1 and 0.3 shows. The second branch sees the
        // value the first one just set.
        if (mVisible == true)
        {
            if ((lMinHeight > 1.0f && lMaxHeight > 1.0f) || (lMinHeight < 0.0f && lMaxHeight < 0.0f))
            {
                mVisible = false;
            }
        }
        if (mVisible == false)
        {
            if (lMinHeight > 1.0f && lMaxHeight > 1.0f)
            {
            }
            else if (lMinHeight < 0.0f && lMaxHeight < 0.0f)
            {
            }
            else
            {
                mVisible = true;
            }
        }

        foreach (SpriteRenderer lRenderer in mAllRenders)
        {
            // Renderers under inactive objects are left unchanged.
            if (lRenderer.enabled != mVisible && lRenderer.gameObject.activeInHierarchy)
            {
                lRenderer.enabled = mVisible;
            }
        }

        if (mPsys != null)
        {
            if (mPsys.isPlaying != mVisible)
            {
                if (mVisible)
                {
                    mPsys.Play();
                }
                else
                {
                    // StopEmitting lets particles that are already alive finish instead of
                    // vanishing.
                    mPsys.Stop(true, ParticleSystemStopBehavior.StopEmitting);
                }
            }
        }
    }

    public void AllowDisplayCheck(bool pAllow, bool pRecursive)
    {
        mDisplayCheck = pAllow;

        if (pRecursive)
        {
            // GetComponentsInChildren also returns this component, so it gets the flag again
            // through the non-recursive call, which ends the recursion.
            VisibilityRenderer[] lRenderers = gameObject.GetComponentsInChildren<VisibilityRenderer>();
            if (lRenderers == null || lRenderers.Length <= 0)
            {
                return;
            }
            foreach (VisibilityRenderer lChild in lRenderers)
            {
                lChild.AllowDisplayCheck(pAllow, false);
            }
        }
    }

    public void AllowCloudRenders(bool pAllow)
    {
        bool lAllow = pAllow;

        //
        // Check graphics quality
        //
        PlrGameSettingsManager.PlayerGameSettingsData lPlrData = PlrGameSettingsManager.GetPlrSettingsData();
        mGraphicsQuality = lPlrData.mGraphicsQuality;
        // A quality below 1 forces particles off, whatever the caller asked for.
        if (mGraphicsQuality < 1)
        {
            lAllow = false;
        }

        //
        // Apply new graphics settings
        //
        if (mPsys != null)
        {
            // Zeroing the emission leaves the system playing, so allowing always restores the rate.
            if (lAllow || mPsys.isPlaying)
            {
                if (lAllow)
                {
                    var lEmission = mPsys.emission;
                    lEmission.rateOverTime = mEmissionRate;
                    mPsys.Play();
                }
                else
                {
                    var lEmission = mPsys.emission;
                    lEmission.rateOverTime = new ParticleSystem.MinMaxCurve(0);
                }
            }
        }
    }
}
