/*
 * A pooled world-space TextMeshPro label that fades in, stays for a set time, fades out and
 * returns to the pool, with an optional one-shot pulse of its scale. LifeCycle drives a three-flag
 * colour fade: Update blends the alpha during fade-in and fade-out, counts down the showing time,
 * deactivates the object when it is fully faded and queues a despawn. SizeCycle runs separately
 * from the fade and can overlap it. On spawn, a non-empty TextKey is translated through the I2
 * localization manager into the text, and the renderer gets a fixed sorting layer. On despawn, all
 * timers and flags are cleared.
 */
using UnityEngine;
using Lean.Pool;
using TMPro;

public class EffectTextMeshText : MonoBehaviour, IPoolable {
	public string TextKey = "";
	private bool mIsFadingIn = false;
	private bool mIsFadingOut = false;
	private bool mIsShowing = false;
	private float mFadeTimer = 0;
	private float mFadeOutTime = 0;
	private float mLifeTime = 0;
	private float mTotalFadeTime;
	private Color mStartColor = Color.white;
	private Color mTargetColor = Color.white;
	private TextMeshPro mTMesh;

    // size cycle
    private bool mIsSizeCycle = false;
    private float mSizeCycleDelay = 0.0f;
    private float mSizeCycleTimer = 0.0f;
    private float mSizeCycleTotalTime = 0.0f;
    private float mSizeCycleAccu = 0.0f;
    private Vector3 mSizeCycleScaleOrig;

	void Awake() {
		// Cached here; OnSpawn fetches it again if it is still missing.
		mTMesh = GetComponent<TextMeshPro>();
	}

	void Init() {
		mIsFadingIn = false;
		mIsFadingOut = false;
		mIsShowing = false;
		mFadeTimer = 0;
		mFadeOutTime = 0;
		mLifeTime = 0;
		mStartColor = Color.white;
		mTargetColor = Color.white;

        mIsSizeCycle = false;
        mSizeCycleDelay = 0.0f;
        mSizeCycleTimer = 0.0f;
        mSizeCycleTotalTime = 0.0f;
        mSizeCycleAccu = 0.0f;
        mTotalFadeTime = 0.0f;
	}
	
	void Update() {
		if(mIsFadingOut) {
			mFadeTimer -= Time.deltaTime;
			float t = mFadeTimer/(mTotalFadeTime);
			mTMesh.color = mStartColor*t + mTargetColor*(1.0f-t);
			if(mFadeTimer <= 0) {
				mIsFadingOut = false;
				mTMesh.color = mTargetColor;
				gameObject.SetActive(false);
			}
		} else if(mIsShowing) {
			mFadeTimer -= Time.deltaTime;
			if(mFadeTimer <= 0) {
				// Starts from the current colour, so the fade-out runs from fully opaque to clear
				// over mFadeOutTime.
				Fade(false, mFadeOutTime);
                // The despawn comes 0.1 s after the fade-out has deactivated the object.
                LeanPool.Despawn(this.gameObject, mFadeOutTime + 0.1f);
            }
		} else if(mIsFadingIn) {
			mFadeTimer -= Time.deltaTime;
			float t = mFadeTimer/(mTotalFadeTime);
			mTMesh.color = mStartColor*t + mTargetColor*(1.0f-t);
			if(mFadeTimer <= 0) {
				mIsFadingIn = false;
				mTMesh.color = mTargetColor;
				// A life of 0 or less leaves the text opaque and never queues a despawn from here.
				if(mLifeTime > 0) {
					mIsShowing = true;
					mFadeTimer = mLifeTime;
				}
			}
		}

        if (mIsSizeCycle) {
            mSizeCycleDelay -= Time.deltaTime;
            if (mSizeCycleDelay <= 0.0f) {
                // starting cycle
                if (mSizeCycleDelay > -99.0f) {
                    mSizeCycleScaleOrig = gameObject.transform.localScale;
                    mSizeCycleDelay = -99.0f;
                }

                // One full sine period over the duration, added as (0.1, 0.1, 1.0) times lPart: at
                // 0.25 s of a 1 s cycle lPart is 1, and at 0.75 s it is -1.
                float lPart = Mathf.Sin(mSizeCycleAccu/mSizeCycleTotalTime * Mathf.PI*2);
                Vector3 lCurrSize = mSizeCycleScaleOrig + new Vector3(0.1f, 0.1f, 1.0f)*lPart;
                gameObject.transform.localScale = lCurrSize;
                mSizeCycleAccu += Time.deltaTime;
                mSizeCycleTimer += Time.deltaTime;
                if (mSizeCycleTimer >= mSizeCycleTotalTime) {
                    mIsSizeCycle = false;
				    // Ends on the exact captured scale, so the last sine frame leaves no offset
				    // behind.
				    gameObject.transform.localScale = mSizeCycleScaleOrig;
                }
            }
        }
	}

	public void Fade(bool pFadeIn, float pTimer) {
		if(pFadeIn) {
			gameObject.SetActive(true);
			mStartColor = mTMesh.color;
			mTargetColor = new Color(mStartColor.r, mStartColor.g, mStartColor.b, 1.0f);
			mStartColor = new Color(mStartColor.r, mStartColor.g, mStartColor.b, 0.0f);
			mTMesh.color = mStartColor;
			
			mIsFadingIn = true;
			mIsShowing = false;
			mIsFadingOut = false;
			mFadeTimer = pTimer;
			mTotalFadeTime = pTimer;
		} else {
			// A fade-out is ignored unless the label is fading in or showing, so an active
			// fade-out is not restarted.
			if(!mIsFadingIn && !mIsShowing) { return; }
			mStartColor = mTMesh.color;
			mTargetColor = new Color(mStartColor.r, mStartColor.g, mStartColor.b, 0.0f);
			mIsFadingIn = false;
			mIsShowing = false;
			mIsFadingOut = true;
			mFadeTimer = pTimer;
			mTotalFadeTime = pTimer;
		}
	}
	
	public void LifeCycle(float pFadeInTime, float pLife, float pFadeOutTime) {
		Fade(true, pFadeInTime);
		mLifeTime = pLife;
		mFadeOutTime = pFadeOutTime;
	}

    /// <summary>
    /// The delay counts down first; the pulse then runs for pDuration and restores the scale it
    /// found when it began.
    /// </summary>
    public void SizeCycle(float pDuration, float pDelay) {
        mIsSizeCycle = true;
        mSizeCycleDelay = pDelay;
        mSizeCycleTimer = 0.0f;
        mSizeCycleTotalTime = pDuration;
        mSizeCycleAccu = 0.0f;
    }

    // Poolable Interfaces

    public void OnSpawn()
    {
        if(!string.IsNullOrEmpty(TextKey))
        {
            string textReplaced = I2.Loc.LocalizationManager.GetTranslation(TextKey);
            if(mTMesh == null)
            {
                mTMesh = GetComponent<TextMeshPro>();
            }
            mTMesh.text = textReplaced;
            MeshRenderer mrend = gameObject.GetComponent<MeshRenderer>();
            if(mrend != null)
            {
                // Fixed sorting layer and order for the localized text's mesh renderer, applied
                // only when TextKey is set.
                mrend.sortingLayerName = "OnTower";
                mrend.sortingOrder = 25;
            }
        }
    }

    public void OnDespawn()
    {
        // Clears flags and timers so the next spawn starts idle; colour and scale are left as they
        // were.
        Init();
    }
}
