using System.Collections;
using UnityEngine;

/// <summary>
/// Drives one match-3 level as a per-frame state machine: loads the level, starts the stats, the
/// HUD and the rune spawner, checks the win and the move or time limit, runs the end of the level
/// and leaves. The static API reaches the scene's single instance through _mInstance, so every
/// static call needs Awake to have run first.
/// </summary>
public class PlayHandler : MonoBehaviour
{
	public enum PlayState
	{
		None,
		Loading,
		/// <summary>
		/// The board settles after the move or time limit is reached. It comes before GamePlay in
		/// the order because UIHud refreshes the goal counters and the star bar for every state
		/// from EndGameEmerge on, which so includes play itself.
		/// </summary>
		EndGameEmerge,
		GamePlay,
		Waiting,
		WinDisplay,
		StartRemoveBoard,
		RemovingBoard,
		StatsDisplay,
		End
	}

	// Seconds the runes must stay still after the limit before the level is lost.
	const float SettleTime = 2.5f;

	private static PlayHandler _mInstance;

	public PanelFadeToBlack mLevelFader;
	public UIWinDialogSimple mWinDialog;
	public UILoseDialog mLoseDialog;

	private LevelData mCurrentLevelData;
	private GameLoseCondition mLoseCondition;
	private int mMaxMoves;
	private float mMaxTimer;
	private bool mFadeOutWhenEnd;

	private PlayState mState = PlayState.None;
	private PlayState mNextState;
	private float mTimer;

	void Awake()
	{
		_mInstance = this;
	}

	void Start()
	{
		mLevelFader.Fade(false, 0.4f, 0f);
		if (!TowerGenerator.IsInitialized())
		{
			TowerGenerator.Init();
		}

		TowerGenerator.SetToCurrentPosition();
		TowerGenerator.ToggleObjectsForOptimizedDrawing(false);
		AddHandlers();
	}

	void OnDestroy()
	{
		RemoveHandlers();
	}

	void AddHandlers()
	{
		GameEventManagerIc.AddHandler("GameEndFireworksEnded", PlayEventHandler);
		GameEventManagerIc.AddHandler("StartFadeOutGame", PlayEventHandler);
		GameEventManagerIc.AddHandler("WinDialogContinueGame", PlayEventHandler);
		GameEventManagerIc.AddHandler("WinDialogExitGame", PlayEventHandler);
	}

	void RemoveHandlers()
	{
		GameEventManagerIc.RemoveHandler("GameEndFireworksEnded", PlayEventHandler);
		GameEventManagerIc.RemoveHandler("StartFadeOutGame", PlayEventHandler);
		GameEventManagerIc.RemoveHandler("WinDialogContinueGame", PlayEventHandler);
		GameEventManagerIc.RemoveHandler("WinDialogExitGame", PlayEventHandler);
	}

	void Update()
	{
		// A paused game freezes the level, the settling countdown included; once the game has left
		// play (a quit to the tower reloads the save) nothing more is decided.
		if (GameManagerIc.GetGameState() != GameManagerIc.GameState.GamePlay)
		{
			return;
		}

		switch (mState)
		{
			case PlayState.None:
				mState = PlayState.Loading;
				break;
			case PlayState.Loading:
				if (GameManagerIc.GetGameState() == GameManagerIc.GameState.GamePlay)
				{
					LoadLevel();
				}
				break;
			case PlayState.GamePlay:
				// Nothing is decided before the runes have dropped in.
				if (BoardManager.GetBoardState() != BoardManager.State.Playing)
				{
					break;
				}
				if (HasPlayerWon())
				{
					PlayerWon();
				}
				else if (HasPlayerLost())
				{
					// The last move may still set off a cascade that wins, so input stops and the
					// board settles first.
					InputHandlerIc.ToggleInputHandling(false);
					mState = PlayState.EndGameEmerge;
					mTimer = SettleTime;
				}
				break;
			case PlayState.EndGameEmerge:
				if (HasPlayerWon())
				{
					PlayerWon();
				}
				else
				{
					// The countdown starts over while any rune still moves or disappears.
					mTimer = IsBoardSettled() ? mTimer - Time.deltaTime : SettleTime;
					if (mTimer <= 0f)
					{
						PlayerLost();
					}
				}
				break;
			case PlayState.Waiting:
				mTimer -= Time.deltaTime;
				if (mTimer <= 0f)
				{
					mState = mNextState;
				}
				break;
			case PlayState.StartRemoveBoard:
				// No more lines are cleared while the runes fall off the board.
				RuneSwapAndMatch.ToggleAutoMatch(false);
				GameEventManagerIc.EnqueueEvent("StartRunefall", "");
				GameEventManagerIc.EnqueueEvent("StartRemoveBoard", 0);
				TowerGenerator.SetTowerCoverAlpha(0f, 0.5f);
				mState = PlayState.RemovingBoard;
				mTimer = 1.5f;
				break;
			case PlayState.RemovingBoard:
				mTimer -= Time.deltaTime;
				if (mTimer <= 0f)
				{
					ShowResult();
				}
				break;
		}
	}

	void LoadLevel()
	{
		int lLevelIx = GameManagerIc.GetCurrentLevel();
		mCurrentLevelData = LevelDataMananger.GetLevelData(GameManagerIc.GetLevelFilePath(), GameManagerIc.GetCurDifficulty(), lLevelIx);

		mLoseCondition = GameManagerIc.GetLoseCondition();
		// A level launched from the editor takes its lose rule from the level file instead of the
		// game setting.
		if (PlayerPrefs.HasKey("EditorPlayFile"))
		{
			mLoseCondition = mCurrentLevelData.mLoseCond;
		}
		mMaxMoves = (int)mCurrentLevelData.mLoseVals[0];
		mMaxTimer = mCurrentLevelData.mLoseVals[1];
		// Replaying a level the player already passed ends with a fade to black instead of the
		// tower scroll.
		mFadeOutWhenEnd = GameManagerIc.GetPlayStats().mPlrSaveData.mCurLevel > lLevelIx;

		// GamePlay is set first: the board, the spawner and the matcher start once they see it.
		mState = PlayState.GamePlay;
		PlayStatsManagerIc.InitWinStats();
		UIHud.Init();
		RuneSpawner.InitialSetup();

		GameEventManagerIc.EnqueueEvent("PlayBegins", "");
		TowerGenerator.SetTowerCoverAlpha(75f / 100, 0.5f);
	}

	/// <summary>
	/// One star is the win, e.g. every tile cleared or every asked rune matched.
	/// </summary>
	bool HasPlayerWon()
	{
		PlayStatsIc lStats = GameManagerIc.GetPlayStats();
		return lStats.mOneStarActionsDone >= lStats.mOneStarActions;
	}

	bool HasPlayerLost()
	{
		PlayStatsIc lStats = GameManagerIc.GetPlayStats();

		if (mLoseCondition == GameLoseCondition.MOVES)
		{
			return lStats.mMoves >= mMaxMoves;
		}
		if (mLoseCondition == GameLoseCondition.TIMED)
		{
			return lStats.mPlayTimer >= mMaxTimer;
		}
		return false;
	}

	bool IsBoardSettled()
	{
		foreach (Rune lRune in RuneSpawner.GetRunesInPlay())
		{
			if (lRune.mRuneData.mState != Rune.State.Normal)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// The win is told at once; the fireworks follow and GameEndFireworksEnded moves on.
	/// </summary>
	void PlayerWon()
	{
		InputHandlerIc.ToggleInputHandling(false);

		PlayStatsIc lStats = GameManagerIc.GetPlayStats();
		lStats.mLevelWon = true;
		GameEventManagerIc.EnqueueEvent("UpdateAchievement", "");
		GameEventManagerIc.EnqueueEvent("PlayerWon", "");
		GameEventManagerIc.EnqueueEvent("GameEndFireworks", new object[] { 0.5f, lStats });

		mState = PlayState.WinDisplay;
	}

	void PlayerLost()
	{
		GameManagerIc.GetPlayStats().mLevelWon = false;
		GameEventManagerIc.EnqueueEvent("PlayerLost", "");

		mState = PlayState.Waiting;
		mNextState = PlayState.StartRemoveBoard;
		mTimer = 0.5f;
	}

	/// <summary>
	/// Saves once the board is gone, then shows the win or lose dialog; their events end the level.
	/// </summary>
	void ShowResult()
	{
		PlayStatsIc lStats = GameManagerIc.GetPlayStats();
		GameEventManagerIc.EnqueueEvent("SaveGame", lStats.mLevelWon);

		if (lStats.mLevelWon)
		{
			mWinDialog.Show((int)lStats.mStars, lStats.mScore, 0.5f);
		}
		else
		{
			mLoseDialog.Setup(mLoseCondition == GameLoseCondition.TIMED ? "UI_OutOfTime" : "UI_OutOfMoves");
			PlayerPrefs.SetInt("FadeInFromBlack", 1);
			mLoseDialog.Fade(true, 0.5f, 0f);
		}

		mState = PlayState.StatsDisplay;
	}

	void PlayEventHandler(GameEventIc pEvent)
	{
		if (pEvent.mEventType == "GameEndFireworksEnded")
		{
			// The last fireworks go off for a moment before the runes fall.
			mState = PlayState.Waiting;
			mNextState = PlayState.StartRemoveBoard;
			mTimer = 1f;
		}
		else if (pEvent.mEventType == "StartFadeOutGame" || pEvent.mEventType == "WinDialogExitGame")
		{
			mFadeOutWhenEnd = true;
			StartCoroutine(EndGameWithDelay(0.01f));
		}
		else if (pEvent.mEventType == "WinDialogContinueGame")
		{
			// The payload is the time of the tower scroll the dialog started; the level is left
			// after it.
			StartCoroutine(EndGameWithDelay(mFadeOutWhenEnd ? 0.01f : (float)pEvent.mEventData + 0.5f));
		}
	}

	IEnumerator EndGameWithDelay(float pDelay)
	{
		yield return new WaitForSeconds(pDelay);
		if (mFadeOutWhenEnd)
		{
			// Tells the next scene to fade in from black, matching the fade out done here.
			PlayerPrefs.SetInt("FadeInFromBlack", 1);
			mLevelFader.Fade(true, 0.4f, 0f);
			yield return new WaitForSeconds(0.4f);
		}

		BackToLevelMap();
	}

	void BackToLevelMap()
	{
		mState = PlayState.End;
		// Editor test plays go back to the editor and clear the flag so the next normal run uses
		// the game settings.
		if (PlayerPrefs.HasKey("EditorPlayFile"))
		{
			PlayerPrefs.DeleteKey("EditorPlayFile");
			PlayerPrefs.Save();
			GameEventManagerIc.EnqueueEvent("EnqueueSceneSwitch", new object[] { "GameEditor" });
		}
		else
		{
			GameEventManagerIc.EnqueueEvent("EndCurrentGame", 0.5f);
		}
	}

	public static PlayState GetPlayState()
	{
		if (_mInstance != null)
		{
			return _mInstance.mState;
		}
		return PlayState.None;
	}

	public static LevelData GetLevelData()
	{
		return _mInstance.mCurrentLevelData;
	}

	public static GameTypes GetPlayMode()
	{
		return _mInstance.mCurrentLevelData.mGamePlayMode;
	}

	public static string GetLevelSetName()
	{
		return LevelDataMananger.GetLevelSetName(GameManagerIc.GetLevelFilePath());
	}

	/// <summary>
	/// The life runes: +1 gives a move back, -1 takes one.
	/// </summary>
	public static void ModifyLifeCounterS(int pDelta)
	{
		GameManagerIc.GetPlayStats().mMoves -= pDelta;
	}
}
