/*
 * Animates a picked object flying to its entry in the list of objects to find. mObjData.mState
 * drives the sequence. State 1 asks for the list entry whose id is the "ObjectPickedID" user value
 * and starts a pulse; the "TakeHOGListObjText" reply moves it to state 2. State 2 waits for the
 * pulse to end. State 3 waits 0.4 s, then starts a 0.7 s curved, spinning, shrinking flight. State
 * 4 fades the object out, and state 5 asks for the list entry to be removed. FixedUpdate does the
 * pulse and the flight.
 */
using UnityEngine;

public class HOGSceneObjPicked : HOGSceneOBJI
{
    /// <summary>
    /// Makes sure the list entry is requested once, not every frame spent in state 1.
    /// </summary>
    bool mRequestedHOGListItem = false;
    /// <summary>
    /// Makes sure the removal request is sent once.
    /// </summary>
    bool mRemovedHOGListItem = false;
    GameObject mObjHOGListItem = null;
    TextObjToFind mHOGListItem = null;
    Vector3 mTarget = Vector3.zero;
    /// <summary>
    /// Peak sideways offset of the flight curve, in world units.
    /// </summary>
    public float mCurveMagnitude = 60.0f;

    Transform mTform = null;
    Vector3 mStartPos = Vector3.zero, mDpos = Vector3.zero;
    bool mIsMoving = false;
    float mMoveTimeTotal = 0.0f;
    float mMoveTimer = 0.0f;
    int mDirX = 1;

    /// <summary>
    /// Starts above mSizeAnimTimeTotal, so no pulse runs until state 1 resets it to zero.
    /// </summary>
    float mSizeAnimTimer = 99.0f;
    public float mSizeAnimTimeTotal = 1.0f;
    Vector3  mLocalScaleOrig;



    // Start is called before the first frame update
    void Start()
    {
        AddEventHandlers();
    }

    void OnDestroy()
    {
        RemoveEventHandlers();
    }

    // Update is called once per frame
    void Update()
    {
        // set object coming towards HOGlist
        if (mObjData.mState == 1)
        {
            if (mRequestedHOGListItem == false)
            {
                mRequestedHOGListItem = true;
                string aObjectPickedID = GetUserData("ObjectPickedID");
                GameEventManagerIc.EnqueueEvent("GetHOGListObjByID", new object[] { aObjectPickedID });
                mSizeAnimTimer = 0.0f;
                // The scale is saved so the pulse can scale from it and restore it exactly.
                mLocalScaleOrig = transform.localScale;
            }
        }
        else if (mObjData.mState == 2)       // if doing size rotation animation, wait until over
        {
            mObjData.mStateTimer -= Time.deltaTime;
            // Leaves state 2 only when the pulse has finished, whatever the timer says.
            if (mSizeAnimTimer >= mSizeAnimTimeTotal)
            {
                mObjData.mState++;
                mObjData.mStateTimer = 0.4f;
            }
        }
        else if (mObjData.mState == 3)       // wait before starting movement
        {
            mObjData.mStateTimer -= Time.deltaTime;
            if (mObjData.mStateTimer <= 0.0f)
            {
                mObjData.mState++;
                mObjData.mStateTimer = 0.7f;
                // The flight aims at the list item's world origin; BeginMovement overwrites the
                // mTarget taken from GetCentre in the event handler.
                Vector3 aTarget = mObjHOGListItem.transform.TransformPoint(Vector3.zero);
                BeginMovement(aTarget, mObjData.mStateTimer );
            }
        }
        else if (mObjData.mState == 4)       // wait for movement to finish
        {
            mObjData.mStateTimer -= Time.deltaTime;
            if (mObjData.mStateTimer <= 0.0f)
            {
                mObjData.mState++;
                // The fade ends by deactivating the object.
                Fade(false, 0.1f, 0.0f);
            }
        }
        else if (mObjData.mState == 5)
        {
            if (mRemovedHOGListItem == false)
            {
                mRemovedHOGListItem = true;
                string aObjectPickedID = GetUserData("ObjectPickedID");
                GameEventManagerIc.EnqueueEvent("RemoveHOGListObjByID", new object[] { aObjectPickedID });
            }
            // The timer is already at or below zero from state 4, so state 6 is reached on the
            // first frame in state 5.
            mObjData.mStateTimer -= Time.deltaTime;
            if (mObjData.mStateTimer <= 0.0f)
            {
                mObjData.mState++;
            }
        }
    }

    public override void Fade(bool pFadeIn, float pFadeTimer, float pDelay)
    {
        if (pFadeIn)
        {
            LeanTween.alpha(gameObject, 1.0f, pFadeTimer).setDelay(pDelay);
            // A fade-in resets the sequence state to 1 and sets the timer to the fade time plus
            // one second.
            mObjData.mState = 1;
            mObjData.mStateTimer = pFadeTimer + 1.0f;
        }
        else
        {
            // Stops running tweens on this object, such as the shrink from BeginMovement, before
            // the fade starts.
            LeanTween.cancel(gameObject);

            // handle on complete
            LeanTween.alpha(gameObject, 0.0f, pFadeTimer).setDelay(pDelay).setOnComplete(() =>
            {
                // Once inactive, the object's Update and FixedUpdate stop running.
                gameObject.SetActive(false);
            });
        }
    }

    void AddEventHandlers()
    {
        GameEventManagerIc.AddHandler("TakeHOGListObjText", GameEventHandler);
    }
    void RemoveEventHandlers()
    {
        GameEventManagerIc.RemoveHandler("TakeHOGListObjText", GameEventHandler);
    }
    void GameEventHandler(GameEventIc pEvent)
    {
        if (pEvent.mEventType == "TakeHOGListObjText")
        {
            object[] aParam = (object[])pEvent.mEventData;
            string aObjectPickedID = GetUserData("ObjectPickedID");

            // Every picked object listens to the same event, so the reply is matched by id.
            if ((string)aParam[0] == aObjectPickedID)
            {
                mHOGListItem = (TextObjToFind)aParam[1];
                mTarget = mHOGListItem.GetCentre();
                mObjHOGListItem = mHOGListItem.gameObject;

                // Moves state 1 to 2, so the pulse wait in state 2 can begin.
                mObjData.mState++;
            }
        }       
    }



    /// <summary>
    /// Called lazily by BeginMovement the first time it runs.
    /// </summary>
    void Init()
    {
        mTform = this.gameObject.GetComponent<Transform>();
        mStartPos = Vector3.zero;
        mDpos = Vector3.zero;
        mMoveTimeTotal = 0.0f;
        mMoveTimer = 0.0f;
        mIsMoving = false;
        mDirX = 1;
    }

    public void BeginMovement(Vector3 pTarget, float pTime)
    {
        if (mTform == null)
        {
            Init();
        }

        mTarget = pTarget;
        mStartPos = mTform.position;
        // Velocity per second. A distance of (7,0,0) over 0.7 s gives (10,0,0).
        mDpos = (mTarget - mStartPos) / pTime;

        // Shrinks to one sixth of unit scale, not of the current scale.
        LeanTween.scale(gameObject, ( Vector3.one/6.0f), pTime);

        mIsMoving = true;
        mMoveTimer = 0.0f;
        mMoveTimeTotal = pTime;
    }

    void FixedUpdate()
    {
        if (mSizeAnimTimer < mSizeAnimTimeTotal)
        {
            mSizeAnimTimer += Time.deltaTime;
            // The angle covers two full turns over the pulse, so the factor 0.92 + 0.08·cos swings
            // 1.0, 0.84, 1.0, 0.84, 1.0.
            float angle = 2.0f * (mSizeAnimTimer / mSizeAnimTimeTotal) * (2.0f * Mathf.PI);
            float factor = 0.92f + 0.08f * Mathf.Cos(angle);
            transform.localScale = mLocalScaleOrig * factor;
            if(mSizeAnimTimer >= mSizeAnimTimeTotal)
            {
                // Snaps back to the saved scale so no small factor is left over.
                transform.localScale = mLocalScaleOrig;
            }
        }

        if (mIsMoving == false)
        {
            return;
        }

        mMoveTimer += Time.deltaTime;
        if (mMoveTimer >= mMoveTimeTotal)
        {
            mIsMoving = false;
            // At the end the object lands exactly on the target, and the curve offset is dropped.
            mTform.position = mTarget;
            return;
        }

        mTform.position = mStartPos + mDpos * mMoveTimer;


        // add some curve
        Vector3 aCurvePos = Vector3.zero;
        // sin(π·t) is 0 at both ends and 1 halfway. With mCurveMagnitude 60 and mDirX 1, the
        // halfway offset is (-60, 60, 0).
        float aAngle = ((mMoveTimer / mMoveTimeTotal) * Mathf.PI);
        aCurvePos.y = Mathf.Sin(aAngle) * mCurveMagnitude * mDirX;
        aCurvePos.x = -Mathf.Sin(aAngle) * mCurveMagnitude * mDirX;
        mTform.position += aCurvePos;
        // Inside FixedUpdate, Time.deltaTime is the fixed step, so this spins 720 degrees per
        // second, about 504 degrees over a 0.7 s flight.
        float rot = Time.deltaTime * 2.0f * 360.0f;
        mTform.Rotate(new Vector3(0.0f, 0.0f, rot));
    }
}
