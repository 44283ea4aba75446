/*
 * Drives a pooled sprite effect that fades in, flies along a sine-bowed path to a target, then
 * fades out, fires an optional game event and returns itself to the pool. A caller sets it up with
 * BeginMovement or BeginMovementS and starts it with Fade(true, ...). Update then steps a state
 * machine through the fade-in, and when that ends it sets mIsMoving, which hands control to
 * FixedUpdate for the flight. When FixedUpdate lands on mTarget it clears mIsMoving, and Update
 * reacts by fading out and despawning.
 */
using UnityEngine;
using Lean.Pool;

public class EffectUnlockRune : MonoBehaviour, IPoolable
{
    public bool DisplayParticleSystem;
    public Vector3 mTarget = Vector3.zero;
    public float mCurveMagnitude = 10f;
    public string EventToFireOnEnd = "";
    public int RuneLockID = -1;

    Vector3 mStartPos = Vector3.zero;
    Vector3 mDpos = Vector3.zero;
    Vector3 mRotPerUpdate = Vector3.zero;
    /// <summary>
    /// Picks the axis the arc bows along; BeginMovementS chooses x when the trip is mostly vertical
    /// and y otherwise, so the bulge runs sideways to the travel.
    /// </summary>
    bool mCurveAlongX = true;

    Transform mTform;
    bool mIsMoving;

    float mMoveTimeTotal;
    float mMoveTimer;

    enum State
    {
        None,
        BeginFadeIn,
        FadingIn,
        Living,
        FadingOut,
        Finished
    }
    State mState;
    float mFadeTimer;
    float mDelay;

    int mDirX;

    ParticleSystem mPsys;
    SpriteAnimSimpleIc mSpriteAnim;
    Transform mTransform;

    float mCurveMagToUse = 0f;

    void Init()
    {
        mTform = gameObject.GetComponent<Transform>();
        mPsys = gameObject.GetComponent<ParticleSystem>();
        mSpriteAnim = gameObject.GetComponent<SpriteAnimSimpleIc>();
        gameObject.GetComponent<SpriteRenderer>().color = new Color(255f, 255f, 255f, 0f);
        mStartPos = Vector3.zero;
        mDpos = Vector3.zero;
        mMoveTimeTotal = 0f;
        mMoveTimer = 0f;
        mState = State.None;
        mFadeTimer = 0f;
        mIsMoving = false;

        // The int overload of Random.Range excludes its upper bound, so this yields -1 or 0, and
        // mapping 0 to 1 leaves an even choice of side.
        mDirX = UnityEngine.Random.Range(-1, 1);

        if (mDirX == 0)
        {
            mDirX = 1;
        }
    }

    // Use this for initialization
    void Start()
    {
        if (mTform == null)
        {
            Init();
        }
    }

    // Update is called once per frame
    void Update()
    {
        // On the first frame after Fade(true), the effect snaps to the start, shrinks to 0.1 and
        // starts tweens held back by mDelay. Adding mDelay to mFadeTimer makes FadingIn last delay
        // plus fade time, for example 0.5 + 0.2 = 0.7 s.
        if (mState == State.BeginFadeIn)
        {
            mState = State.FadingIn;

            mTform.position = mStartPos;
            mTform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
            LeanTween.scale(gameObject, Vector3.one * 0.3f, mFadeTimer).setEase(LeanTweenType.easeOutBack).setDelay(mDelay);
            LeanTween.alpha(gameObject, 1.0f, mFadeTimer).setDelay(mDelay);

            mFadeTimer += mDelay;
        }
        else if (mState == State.FadingIn)
        {
            mFadeTimer -= Time.deltaTime;

            if (mFadeTimer <= 0.0f)
            {
                mState = State.Living;
                mIsMoving = true;
            }
        }
        else if (mState == State.Living)
        {
            // mIsMoving goes false only when FixedUpdate has landed the effect, so this branch
            // starts the exit.
            if (!mIsMoving)
            {
                var lTimer = 0.3f;
                mState = State.FadingOut;

                LeanTween.scale(gameObject, Vector3.one * 0.32f, 0.1f).setEase(LeanTweenType.easeInBack);

                // Fade(false) sets mFadeTimer to 0.3 s for the FadingOut branch to count down and
                // stops the particle system.
                Fade(false, lTimer, 0.1f);

                mSpriteAnim.FinishAnimating();
                LeanTween.delayedCall(0.2f, () =>
                {
                    if (!string.IsNullOrEmpty(EventToFireOnEnd))
                    {
                        GameEventManagerIc.EnqueueEvent(EventToFireOnEnd, RuneLockID);
                    }
                });
            }
        }
        else if (mState == State.FadingOut)
        {
            mFadeTimer -= Time.deltaTime;

            if (mFadeTimer <= 0.0f)
            {
                mState = State.Finished;
                LeanPool.Despawn(gameObject, 0.4f);
            }
        }
    }

    void FixedUpdate()
    {
        if (!mIsMoving)
        {
            return;
        }

        // Inside FixedUpdate, Time.deltaTime returns the fixed step.
        mMoveTimer += Time.deltaTime;

        if(mMoveTimer <= 0)
        {
            return;
        }

        if (!mSpriteAnim.IsAnimating())
        {
            mSpriteAnim.StartAnimating();
        }

        if (mMoveTimer >= mMoveTimeTotal) // test if movement should stop.
        {
            mIsMoving = false;
            mTform.position = mTarget;
            transform.rotation = Quaternion.identity;
        }
        else
        {
            // mDpos is a per-second velocity, so when mMoveTimer reaches mMoveTimeTotal this lands
            // exactly on mTarget.
            mTform.position = mStartPos + (mDpos * mMoveTimer);

            Vector3 lDisp = Vector3.zero;
            // Theta runs from 0 to π, so the offset is zero at both ends and peaks mid-flight: in
            // a 2 s flight at 1 s, theta is π/2 and the offset is the full mCurveMagToUse times
            // mDirX.
            float lTheta = (mMoveTimer / mMoveTimeTotal) * Mathf.PI;

            if (mCurveAlongX)
            {
                lDisp.x = Mathf.Sin(lTheta) * mCurveMagToUse * mDirX;
            }
            else
            {
                lDisp.y = Mathf.Sin(lTheta) * mCurveMagToUse * mDirX;
            }

            mTform.position += lDisp;
        }
    }

    /// <summary>
    /// Sets up a flight lasting pTime seconds. Because mMoveTimer starts at -pDelay, the effect
    /// waits that long after fade-in before moving.
    /// </summary>
    public void BeginMovement(Vector3 pTarget, float pTime, float pDelay)
    {
        if (mTform == null)
        {
            Init();
        }

        mTarget = pTarget;

        mStartPos = mTform.position;
        mDpos = (mTarget - mStartPos) / pTime;
        mRotPerUpdate.z = (360 * 4.001f) / pTime;
        mCurveMagToUse = mCurveMagnitude;

        mTransform = gameObject.transform; // used after Lean has been loaded off the pool...
        mMoveTimer = -pDelay;
        mMoveTimeTotal = pTime;
    }

    /// <summary>
    /// Sets up a flight at pSpeed units per second, so the duration is distance divided by speed;
    /// for example, 300 units at 600 per second takes 0.5 s.
    /// </summary>
    public void BeginMovementS(Vector3 pTarget, float pSpeed, float pDelay)
    {
        if (mTform == null)
        {
            Init();
        }

        mTarget = pTarget;

        mStartPos = mTform.position;
        Vector3 lDisp = (mTarget - mStartPos);

        float lTime = lDisp.magnitude / pSpeed;

        mDpos = (mTarget - mStartPos) / lTime;
        mRotPerUpdate.z = (360 * 4.001f) / lTime;

        mCurveAlongX = false;

        if (Mathf.Abs(lDisp.y) > Mathf.Abs(lDisp.x))
        {
            mCurveAlongX = true;
        }


        mCurveMagToUse = mCurveMagnitude;

        float lMag = lDisp.magnitude;

        // Trips shorter than 384 units get a proportionally smaller arc: 192 units with a
        // magnitude of 10 gives 5.
        if (lMag < 384f)
        {
            mCurveMagToUse = lMag * mCurveMagnitude / 384f;
        }

        mTransform = gameObject.transform;
        mMoveTimer = -pDelay;
        mMoveTimeTotal = lTime;
    }

    /// <summary>
    /// Fading in only arms BeginFadeIn for Update to act on, while fading out starts the alpha
    /// tween at once and finishes it at 90% of pTimer.
    /// </summary>
    public void Fade(bool pFadeIn, float pTimer, float pDelay)
    {
        if (pFadeIn)
        {
            if (mTform == null)
            {
                Init();
            }

            gameObject.SetActive(true);

            mState = State.BeginFadeIn;
            mFadeTimer = pTimer;
            mDelay = pDelay;
        }
        else
        {
            mState = State.FadingOut;
            mFadeTimer = pTimer;
            LeanTween.alpha(gameObject, 0.0f, pTimer * 0.9f).setDelay(pDelay);
            mPsys.Stop();
        }
    }

    /// <summary>
    /// Each reuse restarts from the state that Init resets, so a movement setup and Fade must be
    /// called again after every spawn.
    /// </summary>
    public void OnSpawn()
    {
        Init();
        if (DisplayParticleSystem)
        {
            mPsys.Play();
        }
    }

    public void OnDespawn()
    {
        mPsys.Stop();
    }
}
