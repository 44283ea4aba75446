/*
 * Plays a timed sequence of localized lines from CutsceneDataMain group 0, each with an optional
 * voice-over and actions. Update counts mTimer down: after a one second wait, BeginDisplayCutscene
 * starts at index -1 with a zero timer, so the next frame advances to entry 0. Whenever the timer
 * runs out, the expiring entry's "after" actions run, and then either DisplayCutsceneDataCurrent
 * shows the next entry and runs its "before" actions, or the sequence ends with fades and a
 * BeginGame event. A CutsceneButtonPress event zeroes the timer to skip ahead.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;

public class CutsceneHandler : MonoBehaviour
{
    public GameObject mTextMesh;
    public GameObject mWalker;
    public GameObject mFader;

    /// <summary>
    /// Countdown shared by the opening wait and by each entry; Update, the display coroutine and
    /// the button handler all write it.
    /// </summary>
    float mTimer;
    bool mIsCutsceneDisplaying;
    /// <summary>
    /// Together with mIsCutsceneDisplaying this gives three phases: waiting, displaying, and ended,
    /// in which Update does nothing.
    /// </summary>
    bool mIsCutsceneEnded;
    int mCutsceneGroup;
    int mCutsceneIx;
    CutsceneDataMain.CutsceneData mCutsceneDataCurrent;

    public float TextDisplayTime = 4.0f;

    // Object references
    FadeTmProText mTextFader;
    ManWalking mWalkerScript;

    // data
    string mVoiceOverLast;

    // Use this for initialization
    void Start ()
    {
        mTextFader = mTextMesh.GetComponent<FadeTmProText>();
        mWalkerScript = mWalker.GetComponent<ManWalking>();

        AddEventHandlers();

        mTimer = 1.0f;

        mFader.GetComponent<PanelFadeToBlack>().Fade( false, 0.3f, 0.0f );

        AudioManager.Fade( "menu", 0.5f, true, 0.0f );
        AudioManager.PlayMusic( "cutscene", false );
        AudioManager.Fade( "cutscene", 0.5f, false, 0.0f );
        PlayerPrefs.SetInt( "FadeInFromBlack", 0 );
    }

    void OnDestroy()
    {
        RemoveEventHandlers();
    }

    // Update is called once per frame
    void Update ()
    {
        if ( mIsCutsceneDisplaying )
        {
            mTimer -= Time.deltaTime;

            if ( mTimer <= 0.0f )
            {
                if ( mCutsceneDataCurrent != null && mCutsceneDataCurrent.mActions != null && mCutsceneDataCurrent.mActions.Length > 0 )
                {
                    for ( int i = 0; i < mCutsceneDataCurrent.mActions.Length; ++i )
                    {
                        ExecuteAction( mCutsceneDataCurrent.mActions[ i ], false );
                    }
                }

                int maxSize = CutsceneDataMain.GetCutsceneDataSize( mCutsceneGroup );
                // The sequence ends after the last entry's time runs out; with 3 entries, indexes
                // 0 to 2 are shown and the end comes while at 2. An empty group ends on the first
                // tick, since -1 >= -1.
                if ( mCutsceneIx >= maxSize - 1 )
                {
                    mIsCutsceneEnded = true;
                    mIsCutsceneDisplaying = false;
                    
                    mTextFader.Fade( false, 0.1f );
                    mFader.GetComponent<PanelFadeToBlack>().Fade( true, 0.3f, 0.0f );

                    GameEventManagerIc.EnqueueEvent( "BeginGame", 0.3f );
                }
                else
                {
                    mTimer = TextDisplayTime;
                    ++mCutsceneIx;

                    Debug.Log( "Displaying Cutscene" );
                    mCutsceneDataCurrent = CutsceneDataMain.GetCutsceneData( mCutsceneGroup, mCutsceneIx );

                    // Display time defaults to TextDisplayTime, is replaced by a positive
                    // mTimeDelay, and is replaced again by the coroutine if the entry has a
                    // voice-over.
                    if ( mCutsceneDataCurrent.mTimeDelay > Mathf.Epsilon )
                    {
                        mTimer = mCutsceneDataCurrent.mTimeDelay;
                    }

                    StartCoroutine( DisplayCutsceneDataCurrent() );
                }
            }
        }
        else if ( !mIsCutsceneEnded )
        {
            mTimer -= Time.deltaTime;

            if ( mTimer <= 0.0f )
            {
                BeginDisplayCutscene();
            }
        }
    }

    void BeginDisplayCutscene()
    {
        Debug.Log( "Begin Display Cutscene" );
        mIsCutsceneDisplaying = true;
        mCutsceneGroup = 0;
        mCutsceneIx = -1;
        mTimer = 0.0f;
    }

    IEnumerator DisplayCutsceneDataCurrent()
    {
        mTextFader.Fade( false, 0.1f );
        yield return new WaitForSeconds( 0.1f );

        string str = "";
        // Falls back to the raw text ID when it has no translation.
        if ( !string.IsNullOrEmpty( mCutsceneDataCurrent.mTextID ) )
        {
            str = LocalizationManager.GetTranslation( mCutsceneDataCurrent.mTextID );
        }

        if ( string.IsNullOrEmpty( str ) )
        {
            str = mCutsceneDataCurrent.mTextID;
        }

        mTextFader.SetText( str );
        mTextFader.Fade( true, 0.3f );

        // Stops the previous entry's voice-over so lines don't overlap.
        if ( !string.IsNullOrEmpty( mVoiceOverLast ) )
        {
            AudioManager.StopMusicSfx( mVoiceOverLast );
        }

        if ( !string.IsNullOrEmpty( mCutsceneDataCurrent.mVoiceover ) )
        {
            AudioManager.PlayMusic( mCutsceneDataCurrent.mVoiceover, false, 0.0f );
            mVoiceOverLast = mCutsceneDataCurrent.mVoiceover;
            // Overrides the delay set in Update: a 3.2 second clip holds the line for 4.7 seconds.
            mTimer = AudioManager.GetAudioLength( mCutsceneDataCurrent.mVoiceover ) + 1.5f;
        }

        if ( mCutsceneDataCurrent.mActions != null && mCutsceneDataCurrent.mActions.Length > 0 )
        {
            for ( int i = 0; i < mCutsceneDataCurrent.mActions.Length; ++i )
            {
                ExecuteAction( mCutsceneDataCurrent.mActions[ i ], true );
            }
        }
    }

    void ExecuteAction( CutsceneDataMain.Action pAction, bool pBefore )
    {
        // Expects mAction shaped as prefix_name; for example before_startwalk with data walker
        // reaches ManWalking as the event data {startwalk, walker}.
        string[] actionStr = pAction.mAction.Split( '_' );
        
        if ( pBefore )
        {
            // Only actions whose prefix matches the phase run: before when the entry is shown,
            // after when its time ends.
            if ( actionStr[ 0 ] != "before" )
            {
                return;
            }
        }
        else
        {
            if ( actionStr[ 0 ] != "after" )
            {
                return;
            }
        }

        GameEventManagerIc.EnqueueEvent( "ExecuteAction", new object[] { actionStr[ 1 ], pAction.mActionData } );
    }

    private void AddEventHandlers()
    {
        GameEventManagerIc.AddHandler( "CutsceneButtonPress", this.GameEventHandler );
    }

    private void RemoveEventHandlers()
    {
        GameEventManagerIc.RemoveHandler( "CutsceneButtonPress", this.GameEventHandler );
    }

    private void GameEventHandler( GameEventIc pEvent )
    {
        // Skipping works only while displaying; the next Update then advances.
        if ( pEvent.mEventType == "CutsceneButtonPress" && mIsCutsceneDisplaying )
        {
            mTimer = 0.0f;
        }
    }
}
