/*
 * Drives one play of a hidden-object scene. Start picks the object set from the current level's
 * data, has HOGHandler enable those objects and HOGListHandler build the name list, then pauses
 * input; the first Update starts play and enables input. The Update state machine then waits for
 * HOGObjectsAllFound, requests the win dialog after a delay, and on StartFadeOutGame saves and
 * counts down to leaving the scene. Object picks and hint use arrive as events and are handled in
 * GameEventHandler.
 */
using UnityEngine;
using System.Collections.Generic;

public class HOGPlayHandler : MonoBehaviour 
{
	//=======================================
	public enum State
	{
		/// <summary>
		/// States in the order play moves through them. EndDialogShowing has no case in Update;
		/// only StartFadeOutGame moves the machine out of it.
		/// </summary>
		None,
		Playing,
		PlayFinished,
		EndDialogShowing,
		FadingStart,
		Ending,
		Finished
	};

	//---------------------------------------
	private static HOGPlayHandler                  _mInstance;
	public 		   HOGHandler                      mHOGHandler;
	public         HOGListHandler                  mHOGListHandler;

	private        State                           mState           = State.None;
	private        float                           mStateTimer      = 0.0f;
	/// <summary>
	/// Set by HintButtonActivated and read once at fade-out to credit a completion without hints.
	/// </summary>
	private 	   bool			                   mHintUsed        = false;
	/// <summary>
	/// Seconds of silence before the level music is restarted: one second at first, then twenty
	/// after each restart.
	/// </summary>
	private float                           mPlayingCounterMusic = 1f;
	//---------------------------------------
	void Awake()
	{
		if(_mInstance != null)
			GenLog.LogError("HOGPlayHandler(): Error: Another Instance Exists!");
		// A second instance logs an error but still replaces the first, so GetPlayState reports
		// the newest one.
		_mInstance = this;
	}

	//---------------------------------------------
	void Start()
	{
		AddEventHandlers();
		// The tower is initialized only if that hasn't happened already; its parts are then hidden
		// for this scene.
		if (!TowerGenerator.IsInitialized()) 
		{
			TowerGenerator.Init();
		}
		TowerGenerator.SetToCurrentPosition();
		TowerGenerator.ToggleDisplayTowerParts(false);

		// Without a game manager, object set 0 is used.
		if (GameManagerIc.IsInstantiated ()) {
			int          lLvlIx     = GameManagerIc.GetCurrentLevel ();
			int          lDiff      = GameManagerIc.GetCurDifficulty ();
			string       lLvlFile   = GameManagerIc.GetLevelFilePath ();
			// mLoseVals[1] of the level data picks the object set in mHOGData (mLoseVals[0] picked
			// this scene); an out-of-range value logs an error and falls back to set 0.
			int          lHOGSceneIx = (int)LevelDataMananger.GetLevelData(lLvlFile,lDiff,lLvlIx).mLoseVals[1];

			if ( lHOGSceneIx >= 0 && lHOGSceneIx < mHOGHandler.GetNumHogData () )
			{
				mHOGHandler.Init (lHOGSceneIx);
			}
			else
			{
				Debug.LogErrorFormat("ERROR: aLvlIx is {0}, Num Levels Are: {1}",lHOGSceneIx.ToString(),mHOGHandler.GetNumHogData());
				mHOGHandler.Init (0);
			}
		} else {
			mHOGHandler.Init (0);
		}
			

		// The list is built from HOGHandler's scripts, so Init must have run first.
		List<HOGSceneOBJI>          lHOGSceneOBJIs = mHOGHandler.GetObjScriptsInUse ();
		mHOGListHandler.LoadHogListText (lHOGSceneOBJIs);
		HOGPlayStatsManager.InitWinStats();

		// Input stays paused until the first Update, which switches to Playing and enables it.
		HOGInputHandler.ToggleInputHandling( false );

	}

	//---------------------------------------------
	void OnDestroy()
	{
		RemoveEventHandlers();
	}

	//---------------------------------------------
	void Update()
	{
		switch (mState) 
		{
			case State.None:
				// Runs on the first frame only, since the state leaves None immediately.
				mState = State.Playing;
				HOGInputHandler.ToggleInputHandling( true );
				GameEventManagerIc.EnqueueEvent ( "HOGBeginPlay", 0 );
                GameEventManagerIc.EnqueueEvent ( "PlayBegins", "");
			break;

			case State.Playing:
				PlayStatsIc     lPlayStats = GameManagerIc.GetPlayStats ();
				if( lPlayStats != null )
				{
					// Counts down only while the player's last game track is silent. If it stops,
					// it restarts after one second, and after 20 silent seconds each time after
					// that.
					if( AudioManager.IsPlaying(lPlayStats.mPlrSaveData.mPlayerStats.mLastGameMusicStr) == false )
					{
						mPlayingCounterMusic -= Time.deltaTime;
						if( mPlayingCounterMusic <= 0.0f )
						{
							AudioManager.PlayMusic( lPlayStats.mPlrSaveData.mPlayerStats.mLastGameMusicStr );
							AudioManager.Fade(lPlayStats.mPlrSaveData.mPlayerStats.mLastGameMusicStr,0.5f);
							mPlayingCounterMusic = 20.0f;
						}
					}
				}
				break;
			
			case State.PlayFinished:
				mStateTimer -= Time.deltaTime;
				if( mStateTimer <= 0.0f )
				{
                    // The 2.9 s delay set on HOGObjectsAllFound has passed. The dialog request is
                    // sent once, because the state changes right after.
                    GameEventManagerIc.EnqueueEvent("HOGShowWinDialog", 2, 300000);
					mState       = State.EndDialogShowing;
				}
				break;

			case State.FadingStart:
				mStateTimer -= Time.deltaTime;
				if( mStateTimer <= 0.0f )
				{
					mStateTimer = 0.1f;
					mState      = State.Ending;
				}
				break;

			case State.Ending:
				mStateTimer -= Time.deltaTime;
				if( mStateTimer <= 0.0f )
				{
					ExitToMenu();
					mState = State.Finished;
				}
				break;
		}
	
	}

	//-------------------------------------------------
	void AddEventHandlers()
	{
		GameEventManagerIc.AddHandler( "ObjectActivatedHOG" , GameEventHandler );
		GameEventManagerIc.AddHandler( "HOGObjectsAllFound" , GameEventHandler );
		GameEventManagerIc.AddHandler ( "StartFadeOutGame" , GameEventHandler );
		GameEventManagerIc.AddHandler ( "HintButtonNotFilled" , GameEventHandler );
		GameEventManagerIc.AddHandler ( "HintButtonActivated" , GameEventHandler );
	}

	//-------------------------------------------------
	void RemoveEventHandlers()
	{
		GameEventManagerIc.RemoveHandler( "ObjectActivatedHOG" , GameEventHandler );
		GameEventManagerIc.RemoveHandler( "HOGObjectsAllFound" , GameEventHandler );
		GameEventManagerIc.RemoveHandler ( "StartFadeOutGame" , GameEventHandler );
		GameEventManagerIc.RemoveHandler ( "HintButtonNotFilled" , GameEventHandler );
		GameEventManagerIc.RemoveHandler ( "HintButtonActivated" , GameEventHandler );
	}

	//-------------------------------------------------
	private void GameEventHandler(GameEventIc pEvent)
	{
		if( pEvent.mEventType == "ObjectActivatedHOG" )
		{
			// Event data layout: [0] the picked object's script, [1] a position, [2] a particle
			// object that is shown, faded in, made unclickable and tagged with the picked object's
			// id.
			object[]                aData         = (object[])pEvent.mEventData;	
			HOGSceneOBJI            aOBJScript    = (HOGSceneOBJI)aData[0];
			Vector3                 aOBJPos       = (Vector3)aData[1];
			GameObject              aParticle     = (GameObject)aData[2];	
			aParticle.SetActive ( true );
			HOGSceneOBJI            aPartScript   = aParticle.GetComponent<HOGSceneOBJI> ();
			aPartScript.Fade (true, 0.3f);
			aPartScript.ToggleCollider (false);
			aPartScript.StoreUserData ("ObjectPickedID", aOBJScript.mObjData.mId);
		}
		else if( pEvent.mEventType == "HOGObjectsAllFound" )
		{
            GameEventManagerIc.EnqueueEvent("PlayerWon", "");
			if (GameManagerIc.IsInstantiated ()) 
			{
				GameManagerIc.GetPlayStats ().mLevelWon = true;
			}
			// Input is paused at once, so no further clicks count while the win sequence plays.
			HOGInputHandler.ToggleInputHandling( false );
			mState       = State.PlayFinished;
			mStateTimer  = 2.9f;
		}
		else if( pEvent.mEventType == "StartFadeOutGame" )
		{
			PlayStatsIc     lPlayStats       = GameManagerIc.GetPlayStats();
			if (mHintUsed == false && lPlayStats != null)
				lPlayStats.mPlrSaveData.mPlayerStats.mCountHOGCompletedWithoutHint++;
			GameEventManagerIc.EnqueueEvent ( "SaveGame", "" );
			mState = State.FadingStart;
			// The event data must be a boxed float. For example, 0.5 gives 0.55 s in FadingStart,
			// then a further 0.1 s in Ending before ExitToMenu.
			mStateTimer = 0.05f + (float)(pEvent.mEventData);
		}
		else if( pEvent.mEventType == "HintButtonNotFilled" )
		{
			GameEventManagerIc.EnqueueEvent ( "DisplayInfoTextTop", "UI_PleaseWaitHint");
		}
		else if( pEvent.mEventType == "HintButtonActivated" )
		{
			mHintUsed = true;
		}
	}

	//---------------------------------------------
	private void ExitToMenu()
	{
		// The EditorPlayFile key routes back to the GameEditor scene. It is deleted and saved
		// first, so later plays go through EndCurrentGame.
		if (PlayerPrefs.HasKey ("EditorPlayFile")) 
		{
			PlayerPrefs.DeleteKey ("EditorPlayFile");
			PlayerPrefs.Save ();
			GameEventManagerIc.EnqueueEvent ( "EnqueueSceneSwitch", "GameEditor" );
		} 
		else 
		{
			GameEventManagerIc.EnqueueEvent ( "EndCurrentGame", 0f );
		}
	}

	//---------------------------------------------
	public static State GetPlayState()
	{
		if (_mInstance != null )
		{
			return _mInstance.mState;
		}
		// With no instance, the state reads as None.
		return State.None;
	}
}
