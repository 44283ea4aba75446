/*
 * Runs one round of a memory, jigsaw or slider mini-game as a state machine stepped from Update.
 * mState holds the current step, and mNextState with mTimer makes a timed hop through Waiting.
 * Loading builds the board from the current level data once the global game state reaches
 * GamePlay. The board reports the outcome through the static GameEnded. Then the events
 * "FinishedRemoveBoard", "WinDialogContinueGame" and "StartFadeOutGame" carry the round through
 * the win or lose dialog to the exit. The static methods use the instance stored in Awake, so they
 * need Awake to have run first.
 */
using System.Collections;
using UnityEngine;

public class MiniGameManager: MonoBehaviour {
  public enum MiniGameState {
    None,
    Loading,
    GamePlay,
    Pause,
    Waiting,
    WinDisplay,
    StatsDisplay,
    LooseChoice,
    WaitForStateChange,
    StartRemoveBoard,
    RemovingBoard,
    FadeOut,
    End,
    /// <summary>
    /// This name is an alias with the same underlying value as Waiting, so a check against either
    /// name matches the same state.
    /// </summary>
    EndGameEmerge = Waiting
  }

  private static MiniGameManager mInstance;
  private LevelData mCurrentLevelData;
  private int mCurrentLevelIx;
  /// <summary>
  /// Counts down, in seconds, only while the gameplay track is silent during GamePlay. The first
  /// restart comes after about one silent second, and each later one after 20 more silent seconds.
  /// </summary>
  private float mPlayingCounterMusic = 1.0f;
  /* ------------ Mono Behavior Methods ----------------------- */
  void Awake() {
    // Every static method works on the last instance that ran Awake, so a second manager in the
    // scene would replace the first.
    mInstance = this;
  }

  void Start() {
    mLevelFader.Fade(false, 0.4f, 0f);
    if (!TowerGenerator.IsInitialized()) {
      TowerGenerator.Init();
    }

    TowerGenerator.SetToCurrentPosition();
    TowerGenerator.ToggleObjectsForOptimizedDrawing(false);
    // Starting from None means the first Update only moves to Loading, so board setup waits at
    // least one frame after Start.
    mState = MiniGameState.None;
    AddHandlers();
  }
  
  void AddHandlers() {
    GameEventManagerIc.AddHandler("GameEndFireworksEnded", MiniGameEventHandler);
    GameEventManagerIc.AddHandler("FinishedRemoveBoard", MiniGameEventHandler);
    GameEventManagerIc.AddHandler("StartFadeOutGame", MiniGameEventHandler);
    GameEventManagerIc.AddHandler("WinDialogContinueGame", MiniGameEventHandler);
  }

  private void OnDestroy() {
    RemoveHandlers();
  }
  void RemoveHandlers() {
    GameEventManagerIc.RemoveHandler("GameEndFireworksEnded", MiniGameEventHandler);
    GameEventManagerIc.RemoveHandler("FinishedRemoveBoard", MiniGameEventHandler);
    GameEventManagerIc.RemoveHandler("StartFadeOutGame", MiniGameEventHandler);
    GameEventManagerIc.RemoveHandler("WinDialogContinueGame", MiniGameEventHandler);
  }

  public static void Pause(bool pPause) {
    if (pPause) {
      // The current state is parked in mPausedState so unpausing can restore it; a Waiting round
      // keeps its pending target in mNextState.
      mInstance.mPausedState = mInstance.mState;
      mInstance.mState = MiniGameState.Pause;
    }
    else {
      // Unpausing without a prior pause restores whatever mPausedState last held, not necessarily
      // the state before.
      mInstance.mState = mInstance.mPausedState;
    }
  }

  /// <summary>
  /// Each frame handles only the current state. States with no case here, such as WinDisplay,
  /// StartRemoveBoard, WaitForStateChange and End, hold until an event handler or a static call
  /// changes mState.
  /// </summary>
  private void Update() {
    // While paused, nothing below runs, so a Waiting countdown and the lose check are frozen as
    // well.
    if (IsPaused()) 
      return;
    
    switch (mState) {
      case MiniGameState.None:
        mState = MiniGameState.Loading;
        break;
      case MiniGameState.Loading:
        // Stays in Loading and retries every frame until the global game manager reports GamePlay.
        if (GameManagerIc.GetGameState() == GameManagerIc.GameState.GamePlay) {
          mState = MiniGameState.GamePlay;
          mCurrentLevelIx = GameManagerIc.GetCurrentLevel();
          // ----------------------------------------------------------
          int difficulty = GameManagerIc.GetCurDifficulty();
          string path = GameManagerIc.GetLevelFilePath();
          mCurrentLevelData = LevelDataMananger.GetLevelData(path, difficulty, mCurrentLevelIx);
          // ----------------------------------------------------------

          mLoseCondition = GameManagerIc.GetLoseCondition();
          // When the "EditorPlayFile" preference is set, the lose condition comes from the level
          // data instead of from the global game manager.
          if (PlayerPrefs.HasKey("EditorPlayFile")) {
            mLoseCondition = mCurrentLevelData.mLoseCond;
          }
          // ----------------------------------------------------------
          mMaxMoves = (int)mCurrentLevelData.mLoseVals[0];
          mMaxTimer = mCurrentLevelData.mLoseVals[1];
          mFadeOutWhenEnd = false;
          PlayStatsIc sPlay = GameManagerIc.GetPlayStats();
          // If the saved progress level is already past this level, the round is a replay, and it
          // fades out on exit instead of scrolling the tower.
          if (sPlay.mPlrSaveData.mCurLevel > mCurrentLevelIx) {
            mFadeOutWhenEnd = true;
          }
          MiniGamePlaystatsManager.InitWinStats();
          MinigameUIHud.Init(mLoseCondition);
          // ----------------------------------------------------------
          if (mCurrentLevelData.mGamePlayMode == GameTypes.MEMORY) {
            GameObject instance = UnityEngine.Object.Instantiate(mMemoryCardPrefab);
            MemoryBoardManager mb = instance.GetComponent<MemoryBoardManager>();
            // Difficulty 1 picks the larger 6x5 grid, and any other value gives 6x4.
            mb.mGridSize = difficulty == 1 ? MemoryBoardManager.GridSize.GS_6X5 : MemoryBoardManager.GridSize.GS_6X4;
            mb.Init();

            mMemoryBoardManager = mb;
            mVisualEffects.mBoard = instance;
          }
          else if (mCurrentLevelData.mGamePlayMode == GameTypes.JIGSAW) {
            // The jigsaw board is an existing object that is activated and reused, not
            // instantiated like the other two boards.
            GameObject instance = mJigsawPrefab;
            instance.SetActive(true);
            JigsawBoardManager mb = instance.GetComponent<JigsawBoardManager>();
            mb.mCamera = Camera.main;
            // A saved puzzle index past the last puzzle wraps back to 0: with 12 puzzles, index 12
            // restarts at puzzle 0. The slider branch applies the same rule to its levels.
            if (sPlay.mPlrSaveData.mJigsawPuzzleIx > mb.GetPuzzleNum() - 1) {
              sPlay.mPlrSaveData.mJigsawPuzzleIx = 0;
            }

            mb.Init(sPlay.mPlrSaveData.mJigsawPuzzleIx);

            mJigsawBoardManager = mb;
            mVisualEffects.mBoard = instance;
          }
          else if (mCurrentLevelData.mGamePlayMode == GameTypes.SLIDER) {
            GameObject instance = UnityEngine.Object.Instantiate(mSliderPrefab);
            SliderBoardManager mb = instance.GetComponent<SliderBoardManager>();
            mb.LoadSliderData("SliderGameData");
            bool isBigger = (difficulty == 1) ? true : false;
            if (sPlay.mPlrSaveData.mSliderPuzzleIx > mb.GetSliderLevelNum(isBigger) - 1) {
              sPlay.mPlrSaveData.mSliderPuzzleIx = 0;
            }

            mb.Init(isBigger, sPlay.mPlrSaveData.mSliderPuzzleIx);

            mSliderBoardManager = mb;
            mVisualEffects.mBoard = instance;
          }
          else {
            // An unknown game type gets no board and no "PlayBegins" event, and the round leaves
            // through FadeOut on the next frame.
            mState = MiniGameState.FadeOut;
            Debug.Log("Incorrect GameType"); return;
          }

          GameEventManagerIc.EnqueueEvent("PlayBegins", "");
          TowerGenerator.SetTowerCoverAlpha(75f / 100, 0.5f);
        }
        break;
      // mTimer drops by the frame time, and mNextState is entered on the first frame it reaches
      // zero. At 60 fps, a 0.5 s wait takes 30 frames.
      case MiniGameState.Waiting:
        mTimer -= Time.deltaTime;
        if (mTimer <= 0f) {
          mState = mNextState;
        }
        break;
      case MiniGameState.GamePlay:
        GameManagerIc.GetPlayStats();
        // If the gameplay track has stopped, it is restarted with a fade once mPlayingCounterMusic
        // runs out.
        if (!AudioManager.IsPlaying("jigsaw")) {
          mPlayingCounterMusic = mPlayingCounterMusic - Time.deltaTime;
          if (mPlayingCounterMusic <= 0f) {
            AudioManager.PlayMusic("jigsaw");
            AudioManager.Fade("jigsaw", 0.5f, false);
            mPlayingCounterMusic = 20f;
          }
        }
        // Lost only passes the loss on to the active board. mState stays GamePlay until GameEnded
        // or an event handler changes it.
        if (HasPlayerLost()) {
          Lost();
        }
        break;
      // Shows the win dialog once, then holds in WaitForStateChange until "WinDialogContinueGame"
      // arrives.
      case MiniGameState.StatsDisplay:
        mWinDialog.SetActive(true);
        mState = MiniGameState.WaitForStateChange;
        break;
      // After a loss, waits 1.5 s and then holds in StartRemoveBoard until "FinishedRemoveBoard"
      // is handled.
      case MiniGameState.LooseChoice:
        mState = MiniGameState.Waiting;
        mNextState = MiniGameState.StartRemoveBoard;
        mTimer = 1.5f;
        break;
      // Moving straight to End makes sure the exit request is enqueued only once.
      case MiniGameState.FadeOut:
        _BackToLevelMap();
        mState = MiniGameState.End;
        break;
    }
  }

  /// <summary>
  /// The limit is inclusive: with mMaxMoves 20, reaching 20 moves loses. A lose condition other
  /// than MOVES or TIMED never loses here.
  /// </summary>
  private bool HasPlayerLost() {
    PlayStatsIc sPlayData = GameManagerIc.GetPlayStats();

    if (mLoseCondition == GameLoseCondition.MOVES) {
      if (sPlayData.mMoves >= mMaxMoves) {
        return true;
      }
    }
    else if (mLoseCondition == GameLoseCondition.TIMED) {
      if (sPlayData.mPlayTimer >= mMaxTimer) {
        return true;
      }
    }
    return false;
  }

  /// <summary>
  /// Any mode other than MEMORY or JIGSAW is sent to the slider board.
  /// </summary>
  private void Lost() {
    if (mCurrentLevelData.mGamePlayMode == GameTypes.MEMORY) {
      mMemoryBoardManager.Lost();
    }
    else if (mCurrentLevelData.mGamePlayMode == GameTypes.JIGSAW) {
      mJigsawBoardManager.Lost();
    }
    else {
      mSliderBoardManager.Lost();
    }
  }

  void MiniGameEventHandler(GameEventIc pEvent) {
    if (pEvent.mEventType == "FinishedRemoveBoard") {
      MinigameUIHud.FadeOut();
      PlayStatsIc lStats = GameManagerIc.GetPlayStats();
      // A win reaches StatsDisplay after 0.05 s, while a loss shows the lose dialog at once. Both
      // paths enqueue "SaveGame" with the won flag.
      if (lStats.mLevelWon) {
        mState = MiniGameState.Waiting;
        mNextState = MiniGameState.StatsDisplay;
        mTimer = 0.05f;
        GameEventManagerIc.EnqueueEvent("SaveGame", lStats.mLevelWon);
      }
      else {
        GameLost();
        GameEventManagerIc.EnqueueEvent("SaveGame", lStats.mLevelWon);
        mState = MiniGameState.WaitForStateChange;
      }
    }
    else if (pEvent.mEventType == "StartFadeOutGame") {
      // Forces the fade-out exit whatever the replay check in Loading decided.
      mFadeOutWhenEnd = true;
      StartCoroutine(EndGameWithDelay(0.01f));
    }
    else if (pEvent.mEventType == "WinDialogContinueGame") {
      // Waiting toward End keeps Update from doing anything else while the exit coroutine runs. A
      // replay leaves almost at once; otherwise the tower scrolls, and the exit waits the returned
      // scroll time plus 0.5 s.
      mState = MiniGameState.Waiting;
      mNextState = MiniGameState.End;
      mTimer = 0.3f;
      if (mFadeOutWhenEnd) {
        StartCoroutine(EndGameWithDelay(0.01f));
      }
      else {
        float delay = TowerGenerator.UpdateAndScrollTower(true);
        StartCoroutine(EndGameWithDelay(delay + 0.5f));
      }
    }
  }

  /// <summary>
  /// Waits pDelay. For a fade-out exit it then sets "FadeInFromBlack" and lets the fader run for
  /// 0.4 s before asking to leave.
  /// </summary>
  IEnumerator EndGameWithDelay(float pDelay) {
    yield return new WaitForSeconds(pDelay);
    if (mFadeOutWhenEnd) {
      PlayerPrefs.SetInt("FadeInFromBlack", 1);
      mLevelFader.Fade(true, 0.4f, 0f);
      yield return new WaitForSeconds(0.4f);
    }

    _BackToLevelMap();
  }

  IEnumerator EnqueueSceneSwitchDelayed(string pSceneToSwitchTo, float pDelay) {
    yield return new WaitForSeconds(pDelay);
    GameEventManagerIc.EnqueueEvent("EnqueueSceneSwitch", pSceneToSwitchTo);
  }

  // WIN LOSS UI
  // -----------------------------------------
  void GameLost() {
    UILoseDialog losedialog = mLoseDialog.GetComponent<UILoseDialog>();
    if (mLoseCondition == GameLoseCondition.MOVES) {
      losedialog.Setup("UI_OutOfMoves");
    }
    else if (mLoseCondition == GameLoseCondition.TIMED) {
      losedialog.Setup("UI_OutOfTime");
    }
    PlayerPrefs.SetInt("FadeInFromBlack", 1);
    losedialog.Fade(true, 0.5f, 0f);
  }
  // -----------------------------------------

  void _BackToLevelMap() {
    // Clearing the key means a later normal play is not treated as an editor play.
    if (PlayerPrefs.HasKey("EditorPlayFile")) {
      PlayerPrefs.DeleteKey("EditorPlayFile");
      PlayerPrefs.Save();
      GameEventManagerIc.EnqueueEvent("EnqueueSceneSwitch", "GameEditor");
    }
    else {
      // Normal plays end by enqueueing "EndCurrentGame" with 0.5 as its data.
      GameEventManagerIc.EnqueueEvent("EndCurrentGame", 0.5f);
    }
  }

  /* ------------ STATIC METHODS -------------------------------- */
  public static void GameEnded(bool pWon) {
    // Board removal starts on both paths. A win counts only while the round is in GamePlay, so a
    // repeated win report is ignored. The Waiting hop then leads to WinDisplay, which holds until
    // "FinishedRemoveBoard".
    TowerGenerator.SetTowerCoverAlpha(0f, 0.5f);
    GameEventManagerIc.EnqueueEvent("StartRemoveBoard", 0);
    if (pWon) {
      if (mInstance.mState == MiniGameState.GamePlay) {
        mInstance.mState = MiniGameState.Waiting;
        mInstance.mNextState = MiniGameState.WinDisplay;
        mInstance.mTimer = 0.5f;

        PlayStatsIc pStat = GameManagerIc.GetPlayStats();
        pStat.mLevelWon = true;
        pStat.mStarEssenceObtained = 1;
        // Moving the saved index forward makes the next jigsaw or slider round load the next
        // puzzle. The wrap in Loading brings it back to 0 after the last one.
        switch (mInstance.mCurrentLevelData.mGamePlayMode) {
          case GameTypes.JIGSAW:
            pStat.mPlrSaveData.mJigsawPuzzleIx++;
            break;
          case GameTypes.SLIDER:
            pStat.mPlrSaveData.mSliderPuzzleIx++;
            break;
        }
        GameEventManagerIc.EnqueueEvent("UpdateAchievement", "");
        GameEventManagerIc.EnqueueEvent("PlayerWon", "");
      }
    }
    else {
      // A loss is accepted from any state and reaches LooseChoice after 0.5 s.
      mInstance.mState = MiniGameState.Waiting;
      mInstance.mNextState = MiniGameState.LooseChoice;
      mInstance.mTimer = 0.5f;
      GameManagerIc.GetPlayStats().mLevelWon = false;
      GameEventManagerIc.EnqueueEvent("PlayerLost", "");
    }
  }

  public static bool IsPaused() {
    return mInstance.mState == MiniGameState.Pause;
  }

  public static MiniGameState GetGameState() {
    return mInstance.mState;
  }

  public static LevelData GetLevelData() {
    return mInstance.mCurrentLevelData;
  }

  public static void BackToLevelMap() {
    mInstance._BackToLevelMap();
  }

  /* ------------ SERIALIZE EDITOR VAIRABLE --------------------- */
  public VisualEffectsManagerAk mVisualEffects;
  public PanelFadeToBlack mLevelFader;
  public GameObject mWinDialog;
  public GameObject mLoseDialog;
  public GameObject mMemoryCardPrefab;
  public GameObject mJigsawPrefab;
  public GameObject mSliderPrefab;

  private MemoryBoardManager mMemoryBoardManager;
  private JigsawBoardManager mJigsawBoardManager;
  private SliderBoardManager mSliderBoardManager;

  GameLoseCondition mLoseCondition;
  int mMaxMoves;
  float mMaxTimer;

  MiniGameState mState;

  MiniGameState mNextState;
  /// <summary>
  /// Written only when pausing, and read back when unpausing.
  /// </summary>
  MiniGameState mPausedState;
  float mTimer;

  /// <summary>
  /// True ends the round with a fade to black; false scrolls the tower before leaving.
  /// </summary>
  bool mFadeOutWhenEnd;
}
