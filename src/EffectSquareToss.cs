/*
 * A pooled tossed square, built from a base sprite and an optional top sprite on a child object,
 * thrown with a random velocity and spin and faded with LeanTween alpha tweens. It keeps
 * FallingSpeed and FallingSpeedMax as a fixed range and flies with the private copy mFallingSpeed,
 * so each reuse rolls a fresh velocity from the same range. On spawn, an instance that already has
 * its components is reset through InitData rather than fetching them again. Update leaves Living
 * after LifeTime, or FadingOut after a fade the caller started, by queuing a despawn and entering
 * Finished, which no branch handles.
 */
using UnityEngine;
using Lean.Pool;

public class EffectSquareToss : MonoBehaviour, IPoolable {
	public float LifeTime = 10.0f;
	public GameObject TopObj;
	public Vector3 FallingSpeed;
	public Vector3 Acceleration;
	public Vector3 FallingSpeedMax;
	public float mRotSpeedMin = 128.0f;
	public float mRotSpeedMax = 256.0f;
	
	private float mRotation = 1.0f;
	
	private SpriteRenderer mRenderer;
	private Transform mTform;
	
	private SpriteRenderer mTopRenderer;
	private Transform mTformTop;
	
	private bool mTopSpriteToo;
	
	private enum State { None=0, FadingIn, Living, FadingOut, Finished };
	
	private float mFadeTimer = 0.0f;
	private float mRotSpeed = 0.0f;
	private State mState = State.None;
	private Vector3 mFallingSpeed = Vector3.zero;
	
	void Start() {
		if(mRenderer == null) {
			Init();
		}
	}
	
	void Init() {
		mRenderer = gameObject.GetComponent<SpriteRenderer>();
		mTform = gameObject.GetComponent<Transform>();
		
		// TopObj must be assigned; Init reads the top sprite's renderer and transform from it.
		mTopRenderer = TopObj.GetComponent<SpriteRenderer>();
		mTformTop = TopObj.GetComponent<Transform>();
		
		InitData();
	}
	
	void InitData() {
		// rand rot
		float lRand = UnityEngine.Random.Range(0.0f, 1.0f);
		mRotSpeed = lRand*mRotSpeedMax + (1-lRand)*mRotSpeedMin;
		// rand velocity
		lRand = UnityEngine.Random.Range(0.0f, 1.0f);
		// Blend within the range: with FallingSpeed (0, 2, 0), FallingSpeedMax (0, 6, 0) and lRand
		// 0.5, the launch velocity is (0, 4, 0).
		mFallingSpeed = lRand*FallingSpeedMax + (1-lRand)*FallingSpeed;
		// reset rot
		mTform.rotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
		// The top sprite is off until SetSprite supplies one, so Fade leaves TopObj untouched
		// until then.
		mTopSpriteToo = false;
		mRotation = 1.0f;
		mFadeTimer = 0.0f;
	}
	
	public void SetSprite(Sprite pSpr, Sprite pTopSpr, bool pReverse) {
		if(mRenderer == null) {
			Init();
		}
		mRenderer.sprite = pSpr;
		if(pTopSpr != null) {
			mTopRenderer.sprite = pTopSpr;
			mTopRenderer.enabled = true;
			mTopSpriteToo = true;
		} else {
			// A null top sprite hides the child renderer, and Fade then skips it.
			mTopRenderer.enabled = false;
		}
		if(pReverse) {
			mRotation = -1.0f;
			// Mirrors the spin and the horizontal throw together.
			mFallingSpeed.x = -mFallingSpeed.x;
		}
	}
	
	public void Fade(bool pFadeIn, float pTimer) {
		if(pFadeIn) {
			mState = State.FadingIn;
			mFadeTimer = pTimer;
			// The alpha tween ends at 90% of the fade time, before the state timer moves to
			// Living.
			LeanTween.alpha(gameObject, 1.0f, pTimer*0.9f);
			if(mTopSpriteToo) {
				LeanTween.alpha(TopObj, 1.0f, pTimer*0.9f);
			}
		} else {
			
			mState = State.FadingOut;
			mFadeTimer = pTimer;
			LeanTween.alpha(gameObject, 0.0f, pTimer*0.9f);
			if(mTopSpriteToo) {
				LeanTween.alpha(TopObj, 0.0f, pTimer*0.9f);
			}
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
				Fade(false, 0.2f);
                // Despawn 0.21 s after a 0.2 s fade so the alpha tween finishes first; Finished
                // keeps the fading-out state from queuing a second one.
                LeanPool.Despawn(this.gameObject, 0.21f);
                mState = State.Finished;
            }
		}
		else if(mState == State.FadingOut) {
			mFadeTimer -= Time.deltaTime;
			if(mFadeTimer <= 0.0f) {
                // A fade-out started by the caller despawns almost as soon as its timer runs out.
                LeanPool.Despawn(this.gameObject, 0.02f);
                mState = State.Finished;
			}
		}
	}
	
	void FixedUpdate() {		
		// location; x, y
		mTform.Translate(mFallingSpeed*Time.deltaTime);
		// velocity
		mFallingSpeed -= Acceleration*Time.deltaTime;
		// rot
		float lRot = Time.deltaTime*mRotSpeed*mRotation;
		mTform.Rotate(new Vector3(0.0f, 0.0f, lRot), Space.Self);
	}

	public void SetSpeeds (Vector3 pFallingSpeed, Vector3 pFallingSpeedMax, Vector3 pAcceleration) {
		FallingSpeed 	= pFallingSpeed;
		FallingSpeedMax	= pFallingSpeedMax;
		Acceleration	= pAcceleration;
		Init();
	}

	/// <summary>
	/// Returns a reused instance to idle and rerolls its flight values without fetching components
	/// again.
	/// </summary>
	private void Reset() {
		mState = State.None;
		mFadeTimer = 0.0f;
		InitData();
	}

    // Poolable Interfaces

    public void OnSpawn()
    {
        if(mRenderer == null)
        {
            Init();
        }
        else
        {
            Reset();
        }
    }

    public void OnDespawn()
    {
        
    }
}
