/*
 * A pooled sprite particle that picks a random spin rate and launch velocity, then drifts and
 * spins every physics step while LeanTween tweens fade and scale it in and out. Callers set speeds
 * through SetSpeeds, then call SetSprite, which can mirror the motion, then Fade(true, ...) to
 * start the cycle. Update counts down the fade-in and LifeTime, then starts a fade-out and hands
 * the object back to the pool. VelocityMin is overwritten with the chosen velocity and decays from
 * there, so it holds the live velocity rather than a bound.
 */
using UnityEngine;
using Lean.Pool;

public class EffectMatchMade : MonoBehaviour, IPoolable {
	public float LifeTime = 10.0f;
	public Vector3 VelocityMin;
	public Vector3 Acceleration;
	public Vector3 VelocityMax;
	public float mRotSpeedMin = 128.0f;
	public float mRotSpeedMax = 256.0f;
	
	private float mRotation = 1.0f;
	
	private SpriteRenderer mRenderer;
	private Transform mTform;
	
	private enum State { None=0, FadingIn, Living, FadingOut, Finished };
	
	private float mFadeTimer = 0.0f;
	private float mRotSpeed = 0.0f;
	private State mState = State.None;
	
	void Init() {
		mRenderer = gameObject.GetComponent<SpriteRenderer>();
		mTform = gameObject.GetComponent<Transform>();
		// rand rot
		float lRand = UnityEngine.Random.Range(0.0f, 1.0f);
		// Linear blend between the two spin limits: with the defaults and lRand 0.25, the result
		// is 0.25*256 + 0.75*128 = 160 degrees per second.
		mRotSpeed = lRand*mRotSpeedMax + (1-lRand)*mRotSpeedMin;
		// rand velocity
		lRand = UnityEngine.Random.Range(0.0f, 1.0f);
		// The blended result replaces VelocityMin, and FixedUpdate moves the object by it and
		// decays it.
		VelocityMin = lRand*VelocityMax + (1-lRand)*VelocityMin;
	}
	
	public void SetSprite(Sprite pSpr, bool pReverse) {
		if(mRenderer == null) {
			Init();
		}
		mRenderer.sprite = pSpr;
		// Resets the spin sign so a reused instance that is not reversed spins the default way.
		mRotation = 1.0f;
		if(pReverse) {
			mRotation = -1.0f;
			// Reversing flips both the spin direction and the horizontal drift, so the effect
			// heads to the other side.
			VelocityMin.x = -VelocityMin.x;
		}
	}
	
	public void Fade(bool pFadeIn, float pTimer) {
		if(pFadeIn) {
			mState = State.FadingIn;
			mFadeTimer = pTimer;
			// Alpha reaches full at 80% of the fade time, while the scale grows from 0.1 to 0.35
			// over the whole time.
			LeanTween.alpha(gameObject, 1.0f, pTimer*0.8f);
			gameObject.transform.localScale = new Vector3(0.1f, 0.1f, 1.0f);
			LeanTween.scale(gameObject, new Vector3(0.35f, 0.35f, 1.0f), pTimer).setEase(LeanTweenType.easeInQuad);
		} else {
			mState = State.FadingOut;
			mFadeTimer = pTimer;
			LeanTween.alpha(gameObject, 0.0f, pTimer*0.9f);
			LeanTween.scale(gameObject, new Vector3(0.1f, 0.1f, 1.0f), pTimer).setEase(LeanTweenType.easeOutQuad);
		}
	}
	
	void Update() {
		if(mState == State.FadingIn) {
			mFadeTimer -= Time.deltaTime;
			if(mFadeTimer <= 0.0f) {
				mState = State.Living;
				mFadeTimer = LifeTime;
			}
		}
		else if(mState == State.Living) {
			mFadeTimer -= Time.deltaTime;
			if(mFadeTimer <= 0.0f) {
				// Update has no FadingOut branch, so once this fade starts the timer is no longer
				// checked.
				Fade(false, 0.5f);
                // The 0.52 s despawn delay lets the 0.5 s fade finish first.
                LeanPool.Despawn(this.gameObject, 0.52f);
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
		VelocityMin		= pFallingSpeed;
		VelocityMax		= pFallingSpeedMax;
		Acceleration	= pAcceleration;
		Init();
	}

    // Poolable Interfaces

    public void OnSpawn()
    {
        if(mRenderer == null)
        {
            Init();
        }
    }

    public void OnDespawn()
    {
     
    }
}
