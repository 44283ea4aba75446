/*
 * A pooled star that flies from its current position to a target along a sideways sine bulge while
 * spinning, then raises a StarEssenceGained event and fades out. Callers arm the appearance with
 * Fade(true, time, delay) and set the path with BeginMovement. The appearance tweens start in
 * Update on the next frame, and once the fade-in time plus delay has passed, movement is enabled
 * for FixedUpdate. When the star reaches the target, Update finds Living with no movement, starts
 * the fade-out, which stops the particle system, finishes the sprite animation, and finally
 * despawns the object.
 */
using UnityEngine;
using Lean.Pool;

public class EffectStarEssence : MonoBehaviour, IPoolable {
	public Vector3 mTarget = Vector3.zero;
	public float mCurveMagnitude = 10.0f;
	private Vector3 mStartPos = Vector3.zero;
	private Vector3 mDpos = Vector3.zero;
	private Vector3 mRotPerUpdate = Vector3.zero;
	private Transform mTform;
	private bool mIsMoving = false;
	private float mMoveTimeTotal = 0.0f;
	private float mMoveTimer = 0.0f;
	private enum State { None=0, BeginFadeIn, FadingIn, Living, FadingOut, Finished };
	private State mState = State.None;
	private float mFadeTimer = 0.0f;
	private float mDelay;
	private int mDirX;
	private ParticleSystem mPsys;
	private SpriteAnimSimpleIc mSpriteAnim;
	private Transform mTransform;
	
	private void Init() {
		mTform = gameObject.GetComponent<Transform>();
		mPsys = gameObject.GetComponent<ParticleSystem>();
		mSpriteAnim = gameObject.GetComponent<SpriteAnimSimpleIc>();

		// reset alpha
		gameObject.GetComponent<SpriteRenderer>().color = new Color(255.0f, 255.0f, 255.0f, 0.0f);
		
		// reset vecs
		mStartPos = Vector3.zero;
		mDpos = Vector3.zero;
		// time
		mMoveTimeTotal = 0.0f;
		mMoveTimer = 0.0f;
		// state
		mState = State.None;
		mFadeTimer = 0.0f;
		mIsMoving = false;
		// random side to curve
		mDirX = Random.Range (-1, 1);
		if (mDirX == 0) {
			mDirX = 1;
		}
	}
	
	void Start () {
		if(mTform == null) {
			Init();
		}
	}
	
	void Update() {
		if (mState == State.BeginFadeIn) {
			mState = State.FadingIn;
			// set pos and scale
			mTform.position = mStartPos;
			mTform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
			// Scale tweens at once while alpha waits for mDelay, so the timer is extended by the
			// delay to cover both.
			LeanTween.scale (gameObject, Vector3.one * 0.4f, mFadeTimer).setEase (LeanTweenType.easeOutBack);
			LeanTween.alpha(gameObject, 1.0f, mFadeTimer).setDelay (mDelay);
			mFadeTimer += mDelay;
		} else if(mState == State.FadingIn) {
			mFadeTimer -= Time.deltaTime;
			if(mFadeTimer <= 0.0f) {
				mState = State.Living;
				mIsMoving = true;
			}
		} else if(mState == State.Living) {
			if (!mIsMoving) {
				// schedule a hide
				float timer = 0.3f;
				mState = State.FadingOut;
				Fade (false, timer, 0.1f);
				mSpriteAnim.FinishAnimating ();
			}
		}  else if(mState == State.FadingOut) {
			mFadeTimer -= Time.deltaTime;
			if(mFadeTimer <= 0.0f) {
				mState = State.Finished;
				LeanPool.Despawn(gameObject, 0.4f);
			}
		}
	}
	
	void FixedUpdate() {
		// location; x, y
		if (!mIsMoving) {
			return;
		}

		mMoveTimer += Time.deltaTime;
		// mMoveTimer starts at minus the delay, so the star holds still until that much physics
		// time has passed.
		if (mMoveTimer <= 0.0f) {
			return;
		}
        if(!mSpriteAnim.IsAnimating())
            mSpriteAnim.StartAnimating ();
        
		// target reached?
		if (mMoveTimer >= mMoveTimeTotal) {
			mIsMoving = false;
			mTform.position = mTarget;
			GameEventManagerIc.EnqueueEvent("StarEssenceGained", "");
			base.transform.rotation = Quaternion.identity;
		} else {
			base.transform.Rotate(mRotPerUpdate * Time.deltaTime);

			// X - Lerp from start to partialTarget
			mTform.position = mStartPos + mDpos*mMoveTimer;
			
			Vector3 V = Vector3.zero;
			// lRad goes from 0 to pi, so the sideways offset is 0 at both ends and peaks mid-trip:
			// with magnitude 10, the offset is 10*mDirX at halfway.
			float lRad = (mMoveTimer/mMoveTimeTotal)*Mathf.PI;
			V.x = Mathf.Sin(lRad)*mCurveMagnitude*mDirX;
			mTform.position += V;
		}
	}
	
	public void BeginMovement(Vector3 pTarget, float pTime, float pDelay) {
		if (mTform == null) {
			Init();
		}
		mTarget = pTarget;
		mStartPos = mTform.position;
		mDpos = (mTarget - mStartPos) / pTime;

		// A fixed angle divided by the travel time gives the same total spin however long the trip
		// is.
		mRotPerUpdate.z = 1440.36f / pTime;

		mTransform = this.gameObject.transform;
		mMoveTimer = -pDelay;
		mMoveTimeTotal = pTime;
	}
	
	public void Fade(bool pFadeIn, float pTimer, float pDelay) {
		if(pFadeIn) {
			if(mTform == null) {
				Init();
			}
			gameObject.SetActive(true);
			mState = State.BeginFadeIn;
			mFadeTimer = pTimer;
			mDelay = pDelay;
		} else {
			mState = State.FadingOut;
			mFadeTimer = pTimer;
			LeanTween.alpha(gameObject, 0.0f, pTimer*0.9f).setDelay(pDelay);
			mPsys.Stop();
		}
	}

    // Poolable Interfaces

    public void OnSpawn()
    {
        // Init resets alpha, timers and state on each spawn before the particles restart.
        Init();
        mPsys.Play();
    }

    public void OnDespawn()
    {
        mPsys.Stop();
    }
}
