/*
 * A pooled TextMeshPro UI label that flies and spins like the sprite effect but fades its text
 * colour by hand instead of with tweens. LifeCycle starts a fade-in and stores how long to stay
 * visible and how long to fade out. Update then steps through three flags (fading in, showing,
 * fading out), blending the alpha and deactivating the object at the end. When the showing phase
 * ends, it starts the fade-out and queues a pooled despawn. Init clears all of this state and
 * rerolls spin and velocity on Awake, on every spawn and from SetSpeeds.
 */
using UnityEngine;
using TMPro;
using Lean.Pool;

public class EffectMatchMadeLife : MonoBehaviour, IPoolable {
	public float LifeTime = 0.6f;
	public Vector3 VelocityMin;
	public Vector3 Acceleration;
	public Vector3 VelocityMax;
	public float mRotSpeedMin;
	public float mRotSpeedMax;

	private bool 	mIsFadingIn = false;
	private bool 	mIsFadingOut = false;
	private bool	mIsShowing = false;
	
	private float 	mFadeTimer = 0;
	private float 	mFadeOutTime = 0;
	private float 	mTotalFadeTime = 0;
	private Color 	mStartColor = Color.white;
	private Color 	mTargetColor = Color.white;
	private float 	mRotation = 1.0f;
	private TextMeshProUGUI mTMesh;
	private float mRotSpeed = 0.0f;
	private float mAlpha = 0.0f;
	private Transform mTform;
	private enum State { None=0, FadingIn, Living, FadingOut, Finished };
	private State mState = State.None;
	void Awake() {
		if(mTMesh == null) {
			Init();
		}
	}

	/// <summary>
	/// Puts the label back to an idle state before reuse, then caches components and rolls new spin
	/// and velocity values.
	/// </summary>
	void Init() {
		mIsFadingIn = false;
		mIsFadingOut = false;
		mIsShowing = false;
		mFadeTimer = 0;
		mFadeOutTime = 0;
		mTotalFadeTime = 0;
		mStartColor = Color.white;
		mTargetColor = Color.white;
		mRotation = 1.0f;
		mRotSpeed = 0.0f;
		mAlpha = 0.0f;
		mTform = null;
		//invisible
		mState = State.None;
		// cache component
		mTMesh = GetComponent<TextMeshProUGUI>();
		mTform = gameObject.GetComponent<Transform>();
		// rand rot
		float lRand = UnityEngine.Random.Range(0.0f, 1.0f);
		mRotSpeed = lRand*mRotSpeedMax + (1-lRand)*mRotSpeedMin;
		// rand velocity
		lRand = UnityEngine.Random.Range(0.0f, 1.0f);
		// The blend overwrites VelocityMin, which FixedUpdate then uses and decays as the current
		// velocity.
		VelocityMin = lRand*VelocityMax + (1-lRand)*VelocityMin;
	}
	
	public void SetText(string pText, bool pReverse) {
		if(mTMesh == null) {
			Init();
		}
		mTMesh.text = pText;
		if(pReverse) {
			// When pReverse is false the spin sign is left as is; Init is what sets it back to 1.
			mRotation = -1.0f;
			VelocityMin.x = -VelocityMin.x;
		}
	}

	// use this to instantiate even when mTMesh is null
	public void Fade(bool pFadeIn, float pTimer) {
		if(mTMesh == null) {
			Init();
		}
		if(pFadeIn) {
			gameObject.SetActive(true);
			// The current RGB is kept and only alpha is changed, so a tint set elsewhere survives
			// the fade.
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
			// A fade-out is ignored unless the label is fading in or showing, so a fade already
			// under way is not restarted.
			if(!mIsFadingIn && !mIsShowing) { return; }
			// Starting from the current colour lets a fade-out that interrupts a fade-in continue
			// from the partial alpha.
			mStartColor = mTMesh.color;
			mTargetColor = new Color(mStartColor.r, mStartColor.g, mStartColor.b, 0.0f);
			mIsFadingIn = false;
			mIsShowing = false;
			mIsFadingOut = true;
			mFadeTimer = pTimer;
			mTotalFadeTime = pTimer;
		}
	}
	
	void Update() {
		if(mIsFadingOut) {
			mFadeTimer -= Time.deltaTime;
			// t runs from 1 down to 0: with 0.5 s total and 0.1 s left, t is 0.2, so the colour is
			// 20% start and 80% target.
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
				Fade(false, mFadeOutTime);
                // The despawn is timed 0.1 s after the fade-out, which has already deactivated the
                // object by then.
                LeanPool.Despawn(this.gameObject, mFadeOutTime + 0.1f);
            }
		} else if(mIsFadingIn) {
			mFadeTimer -= Time.deltaTime;
			float t = mFadeTimer/(mTotalFadeTime);
			mTMesh.color = mStartColor*t + mTargetColor*(1.0f-t);
			if(mFadeTimer <= 0) {
				mIsFadingIn = false;
				mTMesh.color = mTargetColor;
				// With LifeTime at 0 or less the text stays opaque and never reaches the showing
				// phase, so nothing here queues a despawn.
				if(LifeTime > 0) {
					mIsShowing = true;
					mFadeTimer = LifeTime;
				}
			}
		}
	}
	
	void FixedUpdate() {
		// location; x, y
		mTform.Translate(VelocityMin*Time.deltaTime);
		// velocity
		VelocityMin -= Acceleration*Time.deltaTime;
		// rot
		float lRot = Time.deltaTime*mRotSpeed*mRotation;
		mTform.Rotate(new Vector3(0.0f, 0.0f, lRot), Space.Self);
	}
	
	public void SetSpeeds (Vector3 pFallingSpeed, Vector3 pFallingSpeedMax, Vector3 pAcceleration) {
		VelocityMin 	= pFallingSpeed;
		VelocityMax	 	= pFallingSpeedMax;
		Acceleration	= pAcceleration;
		Init();
	}
	
	public void LifeCycle(float pFadeInTime, float pLife, float pFadeOutTime) {
		if(mTMesh == null) { Init(); }
		Fade(true, pFadeInTime);
		// Setting these after Fade works because Update reads them only once the fade-in or
		// showing timer runs out.
		LifeTime = pLife;
		mFadeOutTime = pFadeOutTime;
	}

      // Poolable Interfaces

    public void OnSpawn()
    {
        Init();
    }

    public void OnDespawn()
    {
       
    }
}
