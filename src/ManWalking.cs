/*
 * Animates a walking sprite figure that is driven by ExecuteAction events whose data is walker.
 * While the animation flag is on, Update steps through WalkingSprites every TimePerFrame seconds.
 * While walking, it tweens to each WalkPath point in turn, one every WalkTimePerStep seconds, and
 * rescales the figure from its local y. After the last point's tween starts, walking and animation
 * stop and the figure fades out.
 */
using UnityEngine;

public class ManWalking : MonoBehaviour
{
    public float TimePerFrame = 0.1f;
    public float WalkTimePerStep = 1.0f;

    public Sprite[] WalkingSprites;
    public Vector3[] WalkPath;

    float mWalkAnimTimer;
    int mCurIx;
    SpriteRenderer mRend;
    bool mWalking;
    int mWalkIx;
    float mWalkTimer;
    bool mWalkAnimPlaying = true;
    /// <summary>
    /// Scale captured when walking starts; each frame's scale is a multiple of it, so scaling
    /// doesn't compound.
    /// </summary>
    Vector3 mLocalScaleOld = Vector3.one;

    // Use this for initialization
    void Start ()
    {
        mWalkAnimTimer = TimePerFrame;
        mRend = this.gameObject.GetComponent<SpriteRenderer>();
        AddEventHandlers();
    }

    void OnDestroy()
    {
        RemoveEventHandlers();
    }
    
    // Update is called once per frame
    void Update ()
    {
		if (mWalkAnimPlaying)
		{
			mWalkAnimTimer -= Time.deltaTime;

			if ( mWalkAnimTimer <= 0.0f )
			{
				mWalkAnimTimer = TimePerFrame;
				++mCurIx;

				if ( mCurIx > WalkingSprites.Length - 1 )
				{
					mCurIx = 0;
				}

				mRend.sprite = WalkingSprites[ mCurIx ];
			}
		}

		if (mWalking)
		{
			mWalkTimer -= Time.deltaTime;

			// ToggleWalk zeroes the timer, so the first step starts on the next frame.
			if ( mWalkTimer < 0.0f )
			{
				// Each move lasts as long as the interval between steps, and cancelling first
				// drops any unfinished move or fade on this object.
				LeanTween.cancel( this.gameObject );
				LeanTween.moveLocal( this.gameObject, WalkPath[ mWalkIx ], WalkTimePerStep );
				mWalkTimer = WalkTimePerStep;
				++mWalkIx;

				if ( mWalkIx > WalkPath.Length - 1 )
				{
					mWalking = false;
					ToggleWalkAnim( false );
					Fade( false, 0.1f, 0.0f );
				}
			}

			Vector3 locPos = this.transform.localPosition;
			// With |y| = 352 the scale is 1x the stored scale, with 262 it is 0.5x, and with 442
			// it is 1.5x.
			float scaleModifier = ( Mathf.Abs(352.0f) - Mathf.Abs( locPos.y ) ) / 90.0f;
			float magScale = 1.0f - scaleModifier * 0.5f;
			this.transform.localScale = mLocalScaleOld * magScale;
		}
    }

    public void ToggleWalk( bool pTurnOn )
    {
        mWalking = pTurnOn;

        if ( pTurnOn )
        {
            mWalkTimer = 0.0f;
            mWalkIx = 0;
            mLocalScaleOld = this.transform.localScale;
            AudioManager.PlaySfx( "sfx_footsteps_ground", -1, 0.5f );
        }
    }

    public void ToggleWalkAnim( bool pTurnOn )
    {
        mWalkAnimPlaying = pTurnOn;
    }

    public void Fade( bool pFadeIn, float pFadeTime, float pDelay )
    {
        if ( pFadeIn )
        {
            LeanTween.alpha( this.gameObject, 1.0f, pFadeTime ).setDelay( pDelay );
        }
        else
        {
            LeanTween.alpha( this.gameObject, 0.0f, pFadeTime ).setDelay( pDelay );
        }
    }

    private void AddEventHandlers()
    {
        GameEventManagerIc.AddHandler( "ExecuteAction", this.GameEventHandler );
    }

    private void RemoveEventHandlers()
    {
        GameEventManagerIc.RemoveHandler( "ExecuteAction", this.GameEventHandler );
    }

    private void GameEventHandler( GameEventIc pEvent )
    {
        if ( pEvent.mEventType == "ExecuteAction" )
        {
            // Data is the {name, data} array built by CutsceneHandler.ExecuteAction.
            object[] args = (object[])pEvent.mEventData;
            string action = (string)args[ 0 ];
            string walker = (string)args[ 1 ];

            if ( walker != "walker" )
            {
                return;
            }

            if ( action == "fadein" )
            {
                Fade( true, 0.1f, 0.0f );
                // Only matters if walking is already on; startwalk resets the timer to 0.
                mWalkTimer = 0.2f;
            }
            else if ( action == "fadeout" )
            {
                Fade( false, 0.1f, 0.0f );
            }
            else if ( action == "startwalk" )
            {
                ToggleWalk( true );
                ToggleWalkAnim( true );
            }
            else if ( action == "endwalk" )
            {
                ToggleWalk( false );
                ToggleWalkAnim( false );
            }
        }
    }
}
