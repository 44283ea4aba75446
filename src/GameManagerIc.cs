/*
 * Tracks the game's top-level state and the current run's level, difficulty, win and lose
 * conditions and play stats, and turns queued events into scene loads, saves and level progress.
 * Update moves None to Loading on the first frame and runs the Loading step once: it loads a level
 * set, either from editor prefs or a default set, applies the player's audio, quality and language
 * settings, and moves to Logo. Later state changes come from EnqueueSceneSwitch events and from
 * GamePause. Save data comes in through _LoadSaveGame, which normalises it into mPlayStats, and
 * goes out through SaveGame. The static accessors forward to the first instance, so they need its
 * Awake to have run.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using I2.Loc;

public class GameManagerIc : MonoBehaviour 
{
	public enum GameState
	{
		None = 0,
		Loading,
		Logo,
		Credits,
		MainMenu,
		GamePlay,
		Tower,
		Paused,
		CutScene
	}

	static GameManagerIc 	_mInstance = null;

	/// <summary>
	/// Changed only by Update, GameManagerEventHandler and GamePause.
	/// </summary>
	GameState				mState = GameState.None;

	/// <summary>
	/// Replaced by a fresh instance in Start, so values set on this one between Awake and Start are
	/// discarded.
	/// </summary>
	private GameDataIc		mGameData = new GameDataIc();

	// Use this for initialization
	private void Awake() 
	{
		// Only the first instance survives and is kept across scene loads; later copies destroy
		// themselves.
		if (_mInstance != null)
		{
			GameObject.Destroy(this.gameObject);
			return;
		}
		_mInstance = this;
		DontDestroyOnLoad(this);

		//Turing animations
		LeanTween.init(8192);
	}

	/// <summary>
	/// Unregisters from GameEventManagerIc so it stops calling handlers on a destroyed object.
	/// </summary>
	private void OnDestroy()
	{
		RemoveEventHandlers();
	}

	// Use this for initialization
	void Start ()
	{
		//Enable some of the info logs(usefull in debugging some issues )
		GenLog.AllowOutputType(GenLog.LogType.Info);

		mGameData = new GameDataIc();
		// Registering in Start needs GameEventManagerIc's instance to have run Awake first.
		AddEventHandlers();
	}

	private void Update()
	{
		// None lasts a single frame; Loading runs its body once and then moves to Logo.
		if (mState == GameState.None)
		{
			mState = GameState.Loading;
		}
		else if (mState == GameState.Loading)
		{
			// When the editor key is present, the level set and start values come from PlayerPrefs
			// instead of the default set.
			if (PlayerPrefs.HasKey("EditorPlayFile") == true)
			{
				LoadGameStartValuesFromEditor();
			}
			else 
			{
				//Load the level set
				LevelDataMananger.LoadLevels("ToG1");
				// LevelDataMananger keys its sets by the loading path, so this must be the same
				// string that was passed to LoadLevels.
				SetLevelFilePath("ToG1");

				//Generate the tower
				if (TowerGenerator.IsInitialized() == false)
				{
					// The tower is generated only once, even if Loading is entered again through
					// the Logo scene.
					TowerGenerator.Init();
				}
			}

			//Set the values from Plr game settings
			PlrGameSettingsManager.PlayerGameSettingsData lPlrSettings = PlrGameSettingsManager.GetPlrSettingsData();
			AudioManager.SetMixerGroupVolume("Music", lPlrSettings.mMasterVolume);
			AudioManager.SetMixerGroupVolume("Sfx", lPlrSettings.mSoundFXVolume);
			// Setting 0 maps to quality level 1 and any value of 1 or more maps to 2; a negative
			// value leaves quality unchanged.
			if (lPlrSettings.mGraphicsQuality == 0)
			{
				QualitySettings.SetQualityLevel(1);
			}
			else if(lPlrSettings.mGraphicsQuality >= 1)
			{
				QualitySettings.SetQualityLevel(2);
			}
			// A null or empty language keeps the language already active.
			if (string.IsNullOrEmpty(lPlrSettings.mLanguage) == false)     
			{
				LocalizationManager.CurrentLanguage = lPlrSettings.mLanguage;
			}

			//Set the game state
			mState = GameState.Logo;
		}
	}

	private void AddEventHandlers()
	{
		GameEventManagerIc.AddHandler("EnqueueSceneSwitch", GameManagerEventHandler);
		GameEventManagerIc.AddHandler("SaveGame", GameManagerEventHandler);
		GameEventManagerIc.AddHandler("LoadGame", GameManagerEventHandler);
        GameEventManagerIc.AddHandler("PlayerWon", GameManagerEventHandler);
		GameEventManagerIc.AddHandler("PlayerLost", GameManagerEventHandler);
	}

	private void RemoveEventHandlers()
	{
		GameEventManagerIc.RemoveHandler("EnqueueSceneSwitch", GameManagerEventHandler);
		GameEventManagerIc.RemoveHandler("SaveGame", GameManagerEventHandler);
		GameEventManagerIc.RemoveHandler("LoadGame", GameManagerEventHandler);
        GameEventManagerIc.RemoveHandler("PlayerWon", GameManagerEventHandler);
		GameEventManagerIc.RemoveHandler("PlayerLost", GameManagerEventHandler);
	}

	/// <summary>
	/// One handler serves all five registered types and branches on mEventType.
	/// </summary>
	private void GameManagerEventHandler(GameEventIc pEvent)
	{
		if (pEvent.mEventType == "EnqueueSceneSwitch")
		{
			// Sent as a bare name or as object[]{ name }.
			string lSceneToLoad = pEvent.mEventData as string ?? (string)((object[])pEvent.mEventData)[0];

			// Any scene whose name contains HiddenObject also counts as gameplay.
			if (lSceneToLoad == "Game" || lSceneToLoad == "MiniGames" || lSceneToLoad.Contains("HiddenObject") == true)
			{
				mState = GameState.GamePlay;
			}
			else if (lSceneToLoad == "MainMenu")
			{
				mState = GameState.MainMenu;
			}
			else if (lSceneToLoad == "Logo")
			{
				mState = GameState.Loading;
			}
			else if (lSceneToLoad == "Credits")
			{
				mState = GameState.Credits;
			}
			else if (lSceneToLoad == "Tower")
			{
				// The save is reloaded before the Tower scene loads, so it sees the stored
				// progress.
				_LoadSaveGame();
				mState = GameState.Tower;
			}
			else if (lSceneToLoad == "Cutscene" || lSceneToLoad == "EndScene")
			{
				mState = GameState.CutScene;
			}

            //Reset the Mouse Cursor
            MouseCursorManager.SetMouseCursor(MouseCursorManager.MouseCursorId.Pointer);

			// A name that matches none of the branches is still loaded, and the state stays as it
			// was.
			SceneManager.LoadScene(lSceneToLoad);
		}
		else if (pEvent.mEventType == "SaveGame")
		{
			// The win or loss path of SaveGame is chosen from mLevelWon in the current play stats.
			SaveGame(mGameData.mPlayStats.mLevelWon);
		}
		else if (pEvent.mEventType == "LoadGame")
		{
			_LoadSaveGame();

			// Editor values are applied after the save load, so they override the level it set.
			if(PlayerPrefs.HasKey("EditorPlayFile") == true)
			{
				LoadGameStartValuesFromEditor();
			}
		}
		else if (pEvent.mEventType == "PlayerWon")
		{
			// Progress advances only when the finished level is the furthest unlocked one or
			// beyond. For example, winning level 4 with saved level 4 stores 5; if the set has 5
			// levels, the end flags are set and the saved level wraps to 0. Winning level 2 with
			// saved level 4 changes nothing.
			if (mGameData.mCurrentLevel >= mGameData.mPlayStats.mPlrSaveData.mCurLevel)
			{
				mGameData.mPlayStats.mPlrSaveData.mCurLevel = mGameData.mCurrentLevel + 1;

				//Check if game is complete
				if (mGameData.mPlayStats.mPlrSaveData.mCurLevel >= GetTotalLevels())
				{
					//Show the cutscene which also switches the tower on the main menu
					mGameData.mPlayStats.mPlrSaveData.mPlayerStats.mShowGameEndingCutscene = true;
					mGameData.mPlayStats.mPlrSaveData.mShowEndCutScene = true;
					mGameData.mPlayStats.mPlrSaveData.mPlayerStats.mWholeTowerScroll = true;

                    //Player is basically starting on level 0 again
                    mGameData.mPlayStats.mPlrSaveData.mCurLevel = 0;
                }
            }
        }
	}

	/// <summary>
	/// Advances the saved level by one and makes it the current level as well.
	/// </summary>
	public static void TempSkipLevel()
	{
		_mInstance.mGameData.mPlayStats.mPlrSaveData.mCurLevel += 1;
		_mInstance.mGameData.mCurrentLevel = _mInstance.mGameData.mPlayStats.mPlrSaveData.mCurLevel;
	}

	/// <summary>
	/// Loads the current profile's save, creating and committing a new one when none loads, then
	/// repairs its fields and hands them to the play stats.
	/// </summary>
	public void _LoadSaveGame()
	{
		string lCurProfile = PlrProfileManager.GetCurrentProfile();
		PlrProfileManager.PlayerProfileData lProfile = PlrProfileManager.GetPlrProfile(lCurProfile);

		//Load the save files from PlayerPrefs
		SaveGameManager.LoadSave(lProfile.mSaveFileName);

		//If save not loaded then create new
		if (SaveGameManager.IsSaveLoaded() == false)
		{
			SaveGameManager.CreateSaveData(lCurProfile, lProfile.mSaveFileName);
			SaveGameManager.Save();
		}

		//Get the saved data
		PlayerSaveDataIc lSaveData = SaveGameManager.GetSaveData();
		// Out-of-range levels restart at 0. With a 3-level set, a saved 3 becomes 0; if the set is
		// not loaded the count is -1, so every saved level becomes 0.
		if (lSaveData.mCurLevel <= 0)
		{
			lSaveData.mCurLevel = 0;
		}
        if (lSaveData.mCurLevel >= LevelDataMananger.GetLevelSetNumLevels(GetLevelFilePath()))
        {
            lSaveData.mCurLevel = 0;
        }
		if (lSaveData.mTutorialSteps == null)
		{
			lSaveData.mTutorialSteps = new List<bool>();
		}

		// Arrays shorter than three entries are replaced by a new all-false array of three.
		if (lSaveData.mHOGHelpCheck == null || lSaveData.mHOGHelpCheck.Length < 3)
		{
			lSaveData.mHOGHelpCheck = new bool[3];
		}

		// Tops up to 20 entries, so a list of 5 gets 15 more.
		if (lSaveData.mTutorialSteps.Count < 20)
		{
			lSaveData.mTutorialSteps.Capacity = 20;
			for (int i = lSaveData.mTutorialSteps.Count; i < 20; ++i)
			{
				lSaveData.mTutorialSteps.Add(false);
			}
		}

		//Set the player stats from saved data and copy as
		//Game progress to be stored to the saved data
		try
		{
			// If either step throws, the error is logged and the play stats keep their previous
			// save data, yet mCurrentLevel below is still taken from lSaveData.
			mGameData.mPlayStats.PartialReset();//We will be resetting only the temporary stats with every load. Defs because we need to additively play
			mGameData.mPlayStats.mPlrSaveData = lSaveData.Clone();
		}
		catch(System.Exception lExp)
		{
			GenLog.LogError("{0}.LoadSaveGame(): Playstats Error: {1}: Stacktrace:\n{2}", GetType().FullName, lExp.Message, lExp.StackTrace);
		}

		//Update the current level
		mGameData.mCurrentLevel = lSaveData.mCurLevel;
	}

	/// <summary>
	/// Chooses the stats manager from the game type: HOG, the four mini-games, and everything else,
	/// including the match-3 variants. The stats are then copied into the save data and committed.
	/// </summary>
	public void SaveGame(bool pGameWon)
	{
		//Copy to our save data
		if (mGameData.mGameType == GameTypes.HOG)
		{
			if (pGameWon == true)
			{
				HOGPlayStatsManager.CopyStatsToSaveGameOnWin();
			}
			else
			{
				HOGPlayStatsManager.CopyStatsToSaveGameOnLoss();
			}
		}
		else if (mGameData.mGameType == GameTypes.FIND_DIFFERENCES || mGameData.mGameType == GameTypes.JIGSAW || mGameData.mGameType == GameTypes.MEMORY || mGameData.mGameType == GameTypes.SLIDER)
		{
			if (pGameWon == true)
			{
				MiniGamePlaystatsManager.CopyStatsToSaveGameOnWin();
			}
			else
			{
				MiniGamePlaystatsManager.CopyStatsToSaveGameOnLoss();
			}

		}
		else //Match3
		{
			if (pGameWon == true)
			{
				PlayStatsManagerIc.CopyStatsToSaveGameOnWin();
			}
			else
			{
				PlayStatsManagerIc.CopyStatsToSaveGameOnLoss();
			}
		}

		//Set the save data
		SaveGameManager.SetSaveData(mGameData.mPlayStats.mPlrSaveData);

		//Commit the save
		SaveGameManager.Save();
	}

	private void UpdateCurrentLevelI(int pCurrentLevel)
	{
		mGameData.mCurrentLevel = pCurrentLevel;
	}

	public static void UpdateCurrentLevel(int pCurrentLevel)
	{
		_mInstance.UpdateCurrentLevelI(pCurrentLevel);
	}

	/// <summary>
	/// Level data is read before the state check, whatever the state. Only GamePlay with true
	/// pauses and only Paused with false resumes; any other combination does nothing.
	/// </summary>
	public static void GamePause(bool pPause)
	{
		LevelData lLvlData = LevelDataMananger.GetLevelData(GetLevelFilePath(), GetCurDifficulty(), GetCurrentLevel());
		if (_mInstance.mState == GameState.GamePlay)
		{
			if (pPause == true)
			{
				_mInstance.mState = GameState.Paused;

				//Tell rest of the system
				GameEventManagerIc.EnqueueEvent("GamePaused", 0);

				//Switch the input handlers
				if (lLvlData.mGamePlayMode == GameTypes.HOG)
				{
					HOGInputHandler.ToggleInputHandling(false);

				}
				else if (lLvlData.mGamePlayMode == GameTypes.MATCH3 || lLvlData.mGamePlayMode == GameTypes.MATCH3_SWIPE2 || lLvlData.mGamePlayMode == GameTypes.MATCH3_PUZZLE || lLvlData.mGamePlayMode == GameTypes.MATCH3_SWIPE_ANY)
				{
					InputHandlerIc.ToggleInputHandling(false);

					//also switch off any possible mid-air tile being swapped
					RuneSwapAndMatch.ToggleAutoMatch(false);
					RuneSpawner.ToggleAutoRuneFall(false);
				}
			}
		}
		else if (_mInstance.mState == GameState.Paused)
		{
			if (pPause == false)
			{
				_mInstance.mState = GameState.GamePlay;

				//Tell rest of the system
				GameEventManagerIc.EnqueueEvent("GameUnpaused", 0);

				//Switch the input handlers
				if (lLvlData.mGamePlayMode == GameTypes.HOG)
				{
					HOGInputHandler.ToggleInputHandling(true);

				}
				else if (lLvlData.mGamePlayMode == GameTypes.MATCH3 || lLvlData.mGamePlayMode == GameTypes.MATCH3_SWIPE2 || lLvlData.mGamePlayMode == GameTypes.MATCH3_PUZZLE || lLvlData.mGamePlayMode == GameTypes.MATCH3_SWIPE_ANY)
				{
					InputHandlerIc.ToggleInputHandling(true);

					//also switch on any possible mid-air tile being swapped
					RuneSwapAndMatch.ToggleAutoMatch(true);
					RuneSpawner.ToggleAutoRuneFall(true);
				}
			}
		}
	}

	/// <summary>
	/// The path is stored before loading because level lookups use it as their key. Missing keys
	/// give level 0 and difficulty 0, and win and lose conditions of 1.
	/// </summary>
	private void LoadGameStartValuesFromEditor()
	{
		//Set the level data
		string lLvlTextFile = PlayerPrefs.GetString("EditorPlayFile");
		SetLevelFilePath(lLvlTextFile);
		LevelDataMananger.LoadLevels(lLvlTextFile);

		//Set the level
		mGameData.mCurrentLevel = PlayerPrefs.GetInt("EditorPlayLevel");
		// SetCurDifficulty and SetLoseCondition also write into the save data, while
		// SetWinCondition does not.
		SetCurDifficulty(PlayerPrefs.GetInt("EditorPlayDifficulty", 0));
		SetWinCondition((GameWinningCondition)PlayerPrefs.GetInt("EditorWinningCond", 1));
		SetLoseCondition((GameLoseCondition)PlayerPrefs.GetInt("EditorLosingCond", 1));
	}

	public static bool IsInstantiated()
	{
		if (_mInstance == null)
		{
			return false;
		}
		return true;
	}

	public static bool IsGamePaused()
	{
		if (_mInstance != null && _mInstance.mState == GameState.Paused)
		{
			return true;
		}
		return false;
	}

	//Accessors
	public static void LoadSaveGame()
	{
		_mInstance._LoadSaveGame();
	}

	#region "Game Manager Getters"
	public static GameManagerIc GetInstance()
	{
		return _mInstance;
	}

	public static GameState GetGameState()
	{
		return _mInstance.mState;
	}

	/// <summary>
	/// Returns -1 only when mGameData is null; unlike the other getters it does not check for a
	/// missing instance.
	/// </summary>
	public static int GetCurrentLevel()
	{
		if (_mInstance.mGameData != null)
		{
			return _mInstance.mGameData.mCurrentLevel;
		}
		return -1;
	}

	public static PlayStatsIc GetPlayStats()
	{
		if (_mInstance != null && _mInstance.mGameData != null)
		{
			return _mInstance.mGameData.mPlayStats;
		}
		return null;
	}

	public static GameLoseCondition GetLoseCondition()
	{
		if (_mInstance != null && _mInstance.mGameData != null)
		{
			return _mInstance.mGameData.mLoseCond;
		}
		// With no instance or game data this falls back to TIMED rather than NONE.
		return GameLoseCondition.TIMED;
	}

	public static void SetLoseCondition(GameLoseCondition pCond)
	{
		if (_mInstance != null && _mInstance.mGameData != null)
		{
			_mInstance.mGameData.mLoseCond = pCond;

			//Also store the losing condition on save data as well
			_mInstance.mGameData.mPlayStats.mPlrSaveData.mCurLossCondition = (int)pCond;
		}
	}

	public static GameTypes GetGameType()
	{
		if (_mInstance != null && _mInstance.mGameData != null)
		{
			return _mInstance.mGameData.mGameType;
		}
		return GameTypes.MATCH3;
	}

	public static void SetGameType(GameTypes pType)
	{
		if (_mInstance != null && _mInstance.mGameData != null)
		{
			_mInstance.mGameData.mGameType = pType;
		}
	}

	public static GameWinningCondition GetWinCondition()
	{
		if (_mInstance != null && _mInstance.mGameData != null)
		{
			return _mInstance.mGameData.mWinCond;
		}
		return GameWinningCondition.NONE;
	}

	public static void SetWinCondition(GameWinningCondition pCond)
	{
		if (_mInstance != null && _mInstance.mGameData != null)
		{
			_mInstance.mGameData.mWinCond = pCond;
		}
	}

	public static string GetLevelFilePath()
	{
		if (_mInstance != null && _mInstance.mGameData != null)
		{
			return _mInstance.mGameData.mLevelPath;
		}
		return "";
	}

	public static void SetLevelFilePath(string pLvlPath)
	{
		if (_mInstance != null && _mInstance.mGameData != null)
		{
			_mInstance.mGameData.mLevelPath = pLvlPath;
		}
	}

	public static int GetCurDifficulty()
	{
		if (_mInstance != null && _mInstance.mGameData != null)
		{
			return _mInstance.mGameData.mCurrentDifficulty;
		}
		return 0;
	}

	public static void SetCurDifficulty(int pDifficulty)
	{
		if (_mInstance != null && _mInstance.mGameData != null)
		{
			_mInstance.mGameData.mCurrentDifficulty = pDifficulty;

			//Also store the difficulty on saved data
			_mInstance.mGameData.mPlayStats.mPlrSaveData.mCurDifficulty = pDifficulty;
		}
	}

	/// <summary>
	/// Counts easy-difficulty levels only, and gives -1 while the current set is not loaded.
	/// </summary>
	public static int GetTotalLevels()
	{
		return LevelDataMananger.GetLevelSetNumLevels(GetLevelFilePath());
	}
	#endregion "Game Manager Getters"
}
