/*
 * Drives the mini-game HUD: the lose-condition label and value (moves left, time left or none), an
 * animated score counter, a star progress bar, and the pause, options and quit buttons. Init
 * resets the HUD for a level and slides the panel in. After that, Update reads the shared play
 * stats each frame during gameplay and later states to refresh the text and bar. UI elements come
 * from fixed slots in UIObjs (0 label, 1 value, 2 score, 3 star bar, 8 pause dialog, 9 options
 * panel), so the inspector order must match. Game events slide the panel out when the board is
 * removed and repurpose the labels for the end-of-game fireworks count.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using I2.Loc;

public class MinigameUIHud : MonoBehaviour 
{
    private static MinigameUIHud _mInstance = null;

    public GameObject[] UIObjs;
    public Vector2 PosStart;
    public Vector2 PosEnd;
    public PanelFadeToBlack LevelFader;

    /// <summary>
    /// Cleared on every Init.
    /// </summary>
    private Dictionary<int, int> mRuneIdToUI = new Dictionary<int, int>();

    private Text mLoseConditionVal;
    private Text mLoseCondition;
    private Text mScoreText;
    private Image mStarProgressBar;
    
    [HideInInspector]
    public int mStarsAchieved = 0;
    
    private GameLoseCondition mLoseCond = GameLoseCondition.NONE;
    private GameWinningCondition mWinCond = GameWinningCondition.CLEAR_ALL_TILES;
    private float mLoseValue = 0;
    private int mScoreCur = 0;
    /// <summary>
    /// mScoreCur is the score being counted toward, mScoreShowing the number on screen, and mDScore
    /// the per-frame step between them.
    /// </summary>
    private int mScoreShowing = 0;
    private int mDScore = 0;

    void Awake()
    {
        _mInstance = this;
    }

    // Use this for initialization
    void Start()
    {
        AddEventHandlers();
        
        // Start needs the first four UIObjs slots filled with the expected Text and Image
        // components.
        mLoseCondition = UIObjs[0].GetComponent<Text>();
        mLoseConditionVal = UIObjs[1].GetComponent<Text>();
        mLoseConditionVal.text = mLoseValue.ToString ();

        mScoreText = UIObjs[2].GetComponent<Text>();
        mStarProgressBar = UIObjs[3].GetComponent<Image>();
        mStarProgressBar.fillAmount = 0;
    }

    void OnDestroy()
    {
        RemoveEventHandlers();
    }

    /// <summary>
    /// Losing focus during play opens the pause dialog and pauses both managers. The check on the
    /// paused state avoids fading the dialog in a second time.
    /// </summary>
    void OnApplicationFocus(bool pHasFocus)
    {
        if( !pHasFocus && !GameManagerIc.IsGamePaused() )
        {
            GameManagerIc.GamePause(!pHasFocus);
            MiniGameManager.Pause(!pHasFocus);
            UIObjs[8].GetComponent<Fadeable>().Fade(true, 0.5f, 0.5f);
        }
    }

    void Update()
    {
        bool lShowTimerAndScore = false;

        // The comparison relies on the state enum ordering gameplay before the end states, so the
        // HUD keeps updating through them.
        bool lShowTimerOrScore = ( MiniGameManager.GetGameState() >= MiniGameManager.MiniGameState.GamePlay );
        lShowTimerAndScore = ( MiniGameManager.GetGameState() >= MiniGameManager.MiniGameState.GamePlay );
    
        if( lShowTimerOrScore )
        {
            if (mLoseCond == GameLoseCondition.TIMED) {
                UpdateTimer();
            }
            else if( mLoseCond == GameLoseCondition.MOVES )
            {
                UpdateMoves();
            }   
            UpdateScore();
        }

        if( lShowTimerAndScore )
        {
            UpdateStarProgressBar2();
        }
    }

    /// <summary>
    /// Buttons pass fixed IDs from the UI: 4 pause, 5 quit to the world map, 6 options, 7 resume,
    /// and 10 skip the mini-game.
    /// </summary>
    public void OnButtonPress(int pButtonID)
    {
        // 8 = PauseDialog
        // 9 = OptionsDialog

        AudioManager.PlaySfx("ui_button_click_big");

        // pauseButton
        if ( pButtonID == 4 )
        {
            UIObjs[8].GetComponent<Fadeable>().Fade(true, 0.5f, 0.5f);
            AudioManager.PlaySfx("sfx_dialog_appears_whoosh");
            GameManagerIc.GamePause(true);
            MiniGameManager.Pause(true);
        }
        // optionsButton
        else if ( pButtonID == 6 )
        {
            UIObjs[9].GetComponent<OptionsPanel>().Fade(true, 0.3f, 0.2f, true);
        }
        // resumeGame
        else if ( pButtonID == 7 )
        {
            GameManagerIc.GamePause(false);
            MiniGameManager.Pause(false);
            UIObjs[8].GetComponent<Fadeable>().Fade(false, 0.3f, 0.2f);
            AudioManager.PlaySfx("ui_button_click_big");
            AudioManager.PlaySfx("sfx_dialog_disappears_whoosh");
        }
        // quitToWorldMap
        else if ( pButtonID == 5 )
        {
            AudioManager.PlaySfx("sfx_dialog_disappears_whoosh");
            LevelFader.Fade(true, 0.5f, 0.0f);
            // The scene switch waits 0.5 seconds, the same length as the level fade, so the screen
            // is dark before the scene changes.
            StartCoroutine(EnqueueSceneSwitchDelayed("Tower", 0.5f));
            TowerGenerator.SetTowerCoverAlpha(0.0f, 0.5f);
        }
        else if( pButtonID == 10 ) // feature button press in pause menu, for winning automatically
        {
            GameEventManagerIc.EnqueueEvent("SkipMinigame", "");
        }
    }

    private IEnumerator EnqueueSceneSwitchDelayed(string pSceneToSwitchTo, float pDelay)
    {
        yield return new WaitForSeconds(pDelay);
        GameEventManagerIc.EnqueueEvent("EnqueueSceneSwitch", new object[] { pSceneToSwitchTo } );
    }


    /// <summary>
    /// The panel only slides vertically and keeps its current x. Fading in activates it and tweens
    /// to PosEnd.y, while fading out tweens to PosStart.y and leaves it active.
    /// </summary>
    public void Fade(bool pFadeIn, float pTimer, float pDelay )
    {
        if ( pFadeIn )
        {
            gameObject.SetActive(true);
            RectTransform lRect0 = gameObject.GetComponent<RectTransform>();

            LeanTween.move(lRect0, new Vector3(lRect0.anchoredPosition.x, PosEnd.y, 0), pTimer)
                .setEase(LeanTweenType.easeOutQuad).setDelay(pDelay);
        }
        else
        {
            RectTransform lRect0 = gameObject.GetComponent<RectTransform>();

            LeanTween.move(lRect0, new Vector3(lRect0.anchoredPosition.x, PosStart.y, 0), pTimer)
                .setEase(LeanTweenType.easeInQuad).setDelay(pDelay);
        }
    }


    /// <summary>
    /// Resets all HUD state for a new level, since the same instance is reused between plays. The
    /// lose value comes from slot 0 of the level's lose values for move limits and slot 1 for time
    /// limits, the same slots the stats manager uses.
    /// </summary>
    public void InitInternal(GameLoseCondition pLoseCond)
    {
        mStarProgressBar.fillAmount = 0;

        mRuneIdToUI = new Dictionary<int, int>();
        mStarsAchieved = 0;

        mLoseValue = 0;

        mScoreCur = 0;
        mScoreShowing = 0;
        mDScore = 0;


        Fade(true, 0.5f, 0.5f);
        LevelData lLevel = MiniGameManager.GetLevelData();
        mLoseCond = pLoseCond;
        mWinCond = lLevel.mWinningCond;

        if ( mLoseCond == GameLoseCondition.MOVES )
        {
            mLoseCondition.GetComponent<Text>().text = LocalizationManager.GetTranslation("UI_MOVES_LEFT");
            mLoseValue = lLevel.mLoseVals [0];
        }
        else if ( mLoseCond == GameLoseCondition.TIMED )
        {
            mLoseCondition.GetComponent<Text>().text = LocalizationManager.GetTranslation("UI_TIME_LEFT");
            mLoseValue = lLevel.mLoseVals [1];
        }
        else
        {
            mLoseCondition.GetComponent<Text>().text = LocalizationManager.GetTranslation("UI_Timeless_Caps");
            mLoseConditionVal.GetComponent<Text>().text = "";
            mLoseValue = 0;
        }
    }
    
    public void UpdateTimer()
    {
        PlayStatsIc lStats = GameManagerIc.GetPlayStats();
        // Time left is truncated to whole seconds and clamped at 0 once the timer runs past the
        // limit.
        int lShowTime = (int)(mLoseValue - lStats.mPlayTimer);
        if (lShowTime < 0) {
            lShowTime = 0;
        }
        SetTimerText(lShowTime);
    }

    public void UpdateMoves()
    {
        PlayStatsIc lStats = GameManagerIc.GetPlayStats();
        int lShowMoves = (int)(mLoseValue - lStats.mMoves);
        if (lShowMoves < 0) {
            lShowMoves = 0;
        }
        mLoseConditionVal.text = lShowMoves.ToString();
    }
    
    public void UpdateScore()
    {
        PlayStatsIc lStats = GameManagerIc.GetPlayStats();
        if (lStats.mScore > mScoreCur)
        {
            mScoreCur = lStats.mScore;

            // The step is the remaining difference times this frame's delta, set once per score
            // increase, so the counter climbs at a fixed rate. For example, a 10000 gain at a
            // 0.016-second frame steps 160 per frame. The two scale tweens pulse the text to 1.2
            // and back.
            mDScore = (int)(((float)(mScoreCur - mScoreShowing) * Time.deltaTime / 1.0f));
            LeanTween.scale(mScoreText.rectTransform, new Vector3(1.2f, 1.2f, 1), 0.1f).setEase (LeanTweenType.easeOutQuad);
            LeanTween.scale(mScoreText.rectTransform, new Vector3(1, 1, 1), 0.1f).setEase (LeanTweenType.easeInQuad).setDelay (0.15f);
        }
        if (mScoreShowing < mScoreCur)
        {
            mScoreShowing += mDScore;
            // Once steps fall below 2 points the display jumps to the target so it never stalls
            // short of it; a step past the target also ends on it.
            if (Mathf.Abs (mDScore) < 2 || mScoreShowing > mScoreCur) {
                mScoreShowing = mScoreCur;
            }
            mScoreText.text = mScoreShowing.ToString();
        }
    }
    
    /// <summary>
    /// Progress toward the goal fills 0 to 0.58. Up to five extra actions fill 0.58 to 0.8. More
    /// than five fill from 0.8 and reach 1.0 at ten extra. mStarsAchieved moves up one step per
    /// call as each band is entered.
    /// </summary>
    public void UpdateStarProgressBar()
    {
        PlayStatsIc lStats = GameManagerIc.GetPlayStats();
        float lPerc = ((float)lStats.mOneStarActionsDone / (float)lStats.mOneStarActions);

        if ( lStats.mOneStarActionsDone < lStats.mOneStarActions )
        {
            mStarProgressBar.fillAmount = 0.58f * lPerc;
        }
        else
        {
            float lActions = 5f;
            float lExtraActions = (float)(lStats.mOneStarActionsDone - lStats.mOneStarActions);
            if (lExtraActions > lActions)
            {
                mStarProgressBar.fillAmount = 0.8f + 0.2f*(lExtraActions-lActions)/lActions;
                if ( mStarsAchieved <= 1 ) {
                    mStarsAchieved = 2;
                }
                else if(mStarsAchieved == 2 && mStarProgressBar.fillAmount >= 1.0f)
                {
                    mStarsAchieved = 3;
                }
            }
            else
            {
                if ( mStarsAchieved == 0 ) { mStarsAchieved = 1; }
                mStarProgressBar.fillAmount = 0.58f + 0.22f * (lExtraActions) / lActions;
            }
        }
    }


    /// <summary>
    /// Draws the bar from the float rating: below 1 it fills 0.58 × rating, from 1 to 2 it adds
    /// 0.22 per star above 1, and from 2 it adds 0.15 per star above 2. For example, 0.6 fills
    /// 0.348, 1.5 fills 0.69, and 3 stars fill 0.95.
    /// </summary>
    public void UpdateStarProgressBar2()
    {
        float lVal = GameManagerIc.GetPlayStats().mStars;
        if (lVal < 1)
        {
            mStarProgressBar.fillAmount = 0.58f * lVal;
        }
        else
        {
            lVal -= 1;
            if (lVal < 1)
            {
                mStarProgressBar.fillAmount = 0.58f + 0.22f * lVal;
            }
            else
            {
                lVal -= 1;
                mStarProgressBar.fillAmount = 0.8f + 0.15f * lVal;
            }
        }
    }


    public void SetTimerText(int timer)
    {
        // Integer division gives whole minutes. For example, 125 seconds shows as "02: 05", with
        // both parts zero-padded to two digits.
        int minutes = Mathf.FloorToInt(timer / 60);
        int seconds = timer % 60;
        if(timer < 0)
        {
            mLoseConditionVal.text = "00: 00";
            return;
        }
        if(minutes < 10)
        {
            if(seconds >= 10) mLoseConditionVal.text = "0" + minutes + ": " + seconds;
            else mLoseConditionVal.text =  "0" + minutes + ": 0" + seconds;
        }
        else
        {
            if(seconds >=10) mLoseConditionVal.text = "" + minutes + ": " + seconds;
            else mLoseConditionVal.text = "" + minutes + ": 0" + seconds;
        }
    }


    private void AddEventHandlers()
    {
        GameEventManagerIc.AddHandler("StartRemoveBoard", HudEventHandler);
        GameEventManagerIc.AddHandler("GameEndFireworksSpawned", HudEventHandler);
    }

    private void RemoveEventHandlers()
    {
        GameEventManagerIc.RemoveHandler("StartRemoveBoard", HudEventHandler);
        GameEventManagerIc.RemoveHandler("GameEndFireworksSpawned", HudEventHandler);
    }

    private void HudEventHandler( GameEventIc pEvent )
    {
        if ( pEvent.mEventType == "StartRemoveBoard" )
        {
            Fade(false, 0.5f, 0.5f);
        }
        else if ( pEvent.mEventType == "GameEndFireworksSpawned" )
        {
            // The event data must be a boxed int, otherwise the cast throws.
            int lVal = (int)pEvent.mEventData;

            mLoseConditionVal.text = lVal.ToString();
            mLoseCondition.text = LocalizationManager.GetTranslation("UI_FIREWORKS");
        }
    }


    /// <summary>
    /// Static entry points reach the HUD through the instance set in Awake, so they need the HUD to
    /// exist in the scene.
    /// </summary>
    public static void Init(GameLoseCondition pLoseCond)
    {
        _mInstance.InitInternal(pLoseCond);
    }

    public static void FadeOut()
    {
        _mInstance.Fade(false, 0.5f, 0.5f);
    }
}
