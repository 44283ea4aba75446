/*
 * Drives the in-game HUD: the lose-condition readout, up to four goal slots with remaining counts
 * and check marks, the score counter, the star progress bar, and the pause, options and quit
 * buttons. Awake publishes the instance for the static Init and FadeOut. Start caches widgets from
 * the UIObjs array and subscribes to game events. Init must follow Start, because it resets state
 * and lays out the goals for the loaded level. Each frame, Update reads the play stats from
 * GameManagerIc and refreshes the widgets for the current play state, while mRuneIdToUI links each
 * open goal to its count text until that goal is met.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class UIHud : MonoBehaviour
{
    //UPDATE ON AWAKE
    private static UIHud _mInstance;
    /// <summary>
    /// Maps a goal key (a rune id, RuneType.NA for tile clearing, or the star essence material) to
    /// the UIObjs index of its count text, 2 to 5 for slots 0 to 3. An entry is removed once its
    /// goal is met, so the check-mark animation plays only once per goal.
    /// </summary>
    private Dictionary<int, int>    mRuneIdToUI = new Dictionary<int, int>();

    //Internal
    private GameLoseCondition mLoseCond = GameLoseCondition.NONE;
    private GameWinningCondition mWinCond = GameWinningCondition.CLEAR_ALL_TILES;

    //Inspector internals
    public  GameObject[]    UIObjs;
    public  Sprite          TileSprite;
    public  Sprite          StarEssenceSprite;
    /// <summary>
    /// Only the y of PosStart and PosEnd is used: Fade slides the HUD to PosEnd.y when showing and
    /// to PosStart.y when hiding, keeping its current x.
    /// </summary>
    public  Vector2 PosStart;
    public  Vector2 PosEnd;
    public  PanelFadeToBlack LevelFader;

    //UI Objects
    Text    mLoseConditionVal;
    Text    mLoseCondition;
    Text    mScoreText;
    Image   mStarProgressBar;

    [HideInInspector]
    public int      mStarsAchieved;

    //Internals
    float   mLoseValue;
    /// <summary>
    /// mScoreCur is the last score read from the play stats, mScoreShowing is the value the counter
    /// displays, and mDScore is the per-frame step that moves the display toward mScoreCur.
    /// </summary>
    int     mScoreCur;
    int     mScoreShowing;
    int     mDScore;

    //MiniGame
    public  bool    mIsMiniGame = false;

    void Awake()
    {
        _mInstance = this;
    }

    void Start()
    {
        // OnDestroy removes the same handlers, so the event manager does not keep calling a
        // destroyed HUD.
        AddEventHandlers();
    
        //Init references and data
        mLoseCondition      = UIObjs[0].GetComponent<Text>();
        mLoseConditionVal    = UIObjs[1].GetComponent<Text>();        
        mLoseConditionVal.text = mLoseValue.ToString();

        mScoreText = UIObjs[6].GetComponent<Text>();
        mStarProgressBar = UIObjs[7].GetComponent<Image>();
        mStarProgressBar.fillAmount = 0f;
    }

    void OnDestroy()
    {
        RemoveEventHandlers();
    }

    void Update()
    {
        // Once the game has left play the HUD reads no more stats: entering the tower reloads the
        // save, and with it the goal counts, while this scene still runs its last frame.
        if (GameManagerIc.GetGameState() != GameManagerIc.GameState.GamePlay)
        {
            return;
        }

        // In a minigame both flags come from MiniGameManager, otherwise from PlayHandler. The >=
        // checks rely on enum order, so every state declared from EndGameEmerge onward counts as
        // above gameplay.
        bool isInGamePlay = false;
        bool isAboveGameplay = false;

        if( mIsMiniGame)
        {
            isInGamePlay = (MiniGameManager.GetGameState() == MiniGameManager.MiniGameState.GamePlay);
            isAboveGameplay = ((int)MiniGameManager.GetGameState() >= (int)MiniGameManager.MiniGameState.EndGameEmerge);
        }
        else
        {
            PlayHandler.PlayState playState = PlayHandler.GetPlayState();
            isInGamePlay = (playState == PlayHandler.PlayState.GamePlay);
            isAboveGameplay = ((int)playState >= (int)PlayHandler.PlayState.EndGameEmerge);
        }

        if( isInGamePlay)
        {
            // Only the timer or the move count is refreshed, and only while play is live. For any
            // other lose condition the value text stays as InitInternal left it, which is empty
            // for timeless levels.
            if( mLoseCond == GameLoseCondition.TIMED)
            {
                UpdateTimer();
            }
            else if (mLoseCond == GameLoseCondition.MAX_ACTIONS)
            {
                UpdateMoves();
            }
        }

        if (isAboveGameplay)
        {            
            // PlayHandler orders EndGameEmerge before GamePlay, so goal counters, the score and the
            // star bar refresh during play and after it (the end fireworks still score).
            UpdateMaterials();
            UpdateScore();
            UpdateStarProgressBar2();
        }
    }

    //Internals
    public void OnButtonPress(int pButtonID)
    {
        // Button IDs: 8 opens the pause panel (UIObjs[12]) and freezes play, 10 opens the options
        // panel (UIObjs[14]), 11 closes the pause panel and unfreezes play, and 9 leaves for the
        // Tower scene. Any other ID only plays the click.
        AudioManager.PlaySfx("ui_button_click_big");

        if (pButtonID == 8)
        {
            UIObjs[12].GetComponent<Fadeable>().Fade(true, 0.5f, 0.5f);
            AudioManager.PlaySfx("sfx_dialog_appears_whoosh");

            //Freeze the game
            GameManagerIc.GamePause(true);
            if( mIsMiniGame)
            {
                MiniGameManager.Pause(true);
            }
        }
        else if (pButtonID == 10)
        {
            UIObjs[14].GetComponent<OptionsPanel>().Fade(true, 0.3f, 0.2f, true);
        }
        else if (pButtonID == 11)
        {
            //Unfreeze the game
            GameManagerIc.GamePause(false);
            if (mIsMiniGame)
            {
                MiniGameManager.Pause(false);
            }
            UIObjs[12].GetComponent<Fadeable>().Fade(false, 0.3f, 0.2f);
            AudioManager.PlaySfx("ui_button_click_big");
            AudioManager.PlaySfx("sfx_dialog_disappears_whoosh");
        }
        else if (pButtonID == 9)
        {
            AudioManager.PlaySfx("sfx_dialog_disappears_whoosh");
            LevelFader.Fade(true, 0.5f, 0f);
            // The switch is enqueued after 0.5 s, the same length as the fade to black started
            // above, so the screen is dark before the scene changes.
            StartCoroutine(EnqueueSceneSwitchDelayed("Tower", 0.5f));
            TowerGenerator.SetTowerCoverAlpha(0f, 0.5f);
            TowerGenerator.ToggleObjectsForOptimizedDrawing(true);
        }
    }

    IEnumerator EnqueueSceneSwitchDelayed(string pSceneToSwitchTo, float pDelay)
    {
        yield return new WaitForSeconds(pDelay);

        GameEventManagerIc.EnqueueEvent("EnqueueSceneSwitch", new object[] { pSceneToSwitchTo });
    }

    /// <summary>
    /// Hiding leaves the object active, so a later Fade(true) only tweens it back into place.
    /// </summary>
    public void Fade(bool pFadeIn, float pTimer, float pDelay)
    {
        if (pFadeIn)
        {
            gameObject.SetActive(true);
            RectTransform form = gameObject.GetComponent<RectTransform>();
            LeanTween.move(form, new Vector3(form.anchoredPosition.x, PosEnd.y, 0), pTimer).setEase(LeanTweenType.easeOutQuad).setDelay(pDelay);
        }
        else
        {
            RectTransform form = gameObject.GetComponent<RectTransform>();
            LeanTween.move(form, new Vector3(form.anchoredPosition.x, PosStart.y, 0), pTimer).setEase(LeanTweenType.easeInQuad).setDelay(pDelay);
        }
    }

    /// <summary>
    /// Resets the HUD for a new level and builds the goal slots. It uses mStarProgressBar and
    /// mLoseCondition, which are assigned in Start, so it must run after Start.
    /// </summary>
    public void InitInternal()
    {
        mStarProgressBar.fillAmount = 0f;

        mRuneIdToUI = new Dictionary<int, int>();
        mStarsAchieved = 0;

        mLoseValue = 0f;
        mScoreCur = 0;
        mScoreShowing = 0;
        mDScore = 0;

        Fade(true, 0.5f, 0.5f);

        LevelData playLevelData = mIsMiniGame ? MiniGameManager.GetLevelData() : PlayHandler.GetLevelData();
        // If PlayerPrefs has the EditorPlayFile key, the lose condition comes from the level data;
        // otherwise it comes from GameManagerIc. The win condition always comes from the level
        // data.
        mLoseCond = PlayerPrefs.HasKey("EditorPlayFile") ? playLevelData.mLoseCond : GameManagerIc.GetLoseCondition();
        mWinCond = playLevelData.mWinningCond;

        if (mLoseCond == GameLoseCondition.MAX_ACTIONS)
        {
            mLoseCondition.GetComponent<Text>().text = I2.Loc.LocalizationManager.GetTranslation("UI_MOVES_LEFT");
            // mLoseVals is indexed by the lose condition's enum value, so each condition reads its
            // own limit, for example the move limit for MAX_ACTIONS.
            mLoseValue = playLevelData.mLoseVals[(int)(GameLoseCondition.MAX_ACTIONS)];
        }
        else if (mLoseCond == GameLoseCondition.TIMED)
        {
            mLoseCondition.GetComponent<Text>().text = I2.Loc.LocalizationManager.GetTranslation("UI_TIME_LEFT");
            mLoseValue = playLevelData.mLoseVals[(int)(GameLoseCondition.TIMED)];
        }
        else
        {
            mLoseCondition.GetComponent<Text>().text = I2.Loc.LocalizationManager.GetTranslation("UI_Timeless_Caps");
            mLoseConditionVal.GetComponent<Text>().text = "";
            mLoseValue = 0f;
        }

        //Hide goal-related stuff
        for (int idx = 19; idx <= 22; ++idx)
        {
            if (UIObjs[idx] == null)
                continue;
            CanvasGroup uiCG = UIObjs[idx].GetComponent<CanvasGroup>();
            uiCG.alpha = 0f;
        }

        // 26–29 are the check marks for slots 0 to 3. They are hidden until a goal is met.
        for (int idx = 26; idx <= 29; ++idx)
        {
            if (UIObjs[idx] == null)
                continue;
            CanvasGroup cg = UIObjs[idx].GetComponent<CanvasGroup>();
            cg.alpha = 0f;
        }

        //Show objective images
        PlayStatsIc p = GameManagerIc.GetPlayStats();
        // Tile clearing uses slot 0 for the remaining actions, plus slot 1 for essence when star
        // essence lies on the board. Rune goals fill slots in the iteration order of
        // mRunesCountToWin.
        if (mWinCond == GameWinningCondition.CLEAR_ALL_TILES)
        {
            int idx = 19;

            CanvasGroup uiCG = UIObjs[idx].GetComponent<CanvasGroup>();
            uiCG.alpha = 1f;

            Text txt = UIObjs[2].GetComponent<Text>();
            txt.text = p.mOneStarActions.ToString();

            Image img = UIObjs[15].GetComponent<Image>();
            img.sprite = TileSprite;

            // RuneType.NA is the key for the tile goal, and 2 is the count text of slot 0.
            mRuneIdToUI[(int)RuneType.NA] = 2;

            //Add support for Star Essence
            if (p.mStarEssenceOnBoard > 0)
            {
                idx = 1;
                CanvasGroup uiCG2 = UIObjs[19 + idx].GetComponent<CanvasGroup>();
                uiCG2.alpha = 1f;

                Text txt2 = UIObjs[2 + idx].GetComponent<Text>();
                txt2.text = p.mStarEssenceOnBoard.ToString();

                Image img2 = UIObjs[15 + idx].GetComponent<Image>();
                img2.sprite = StarEssenceSprite;

                // With idx = 1 this goal uses text 3, icon 16 and group 20, and its map entry
                // points UpdateMaterials at text 3.
                mRuneIdToUI[(int)GameConstants.MaterialType.StarEssence] = 2 + idx;
            }
        }
        else if (mWinCond == GameWinningCondition.MAKE_RUNE_FALL || mWinCond == GameWinningCondition.MATCH_RUNES)
        {
            int idx = 0;
            foreach  (KeyValuePair<int, int> runeToWin in p.mRunesCountToWin)
            {
                // A missing slot object still uses up its position, so later goals keep their slot
                // index. That goal gets no map entry and is never updated.
                if (UIObjs[19 + idx] == null)
                {
                    idx++;
                    continue;
                }
                CanvasGroup uiCG = UIObjs[19+idx].GetComponent<CanvasGroup>();
                uiCG.alpha = 1f;
                                                
                Text txt = UIObjs[2 + idx].GetComponent<Text>();
                txt.text = runeToWin.Value.ToString();

                Image img = UIObjs[15 + idx].GetComponent<Image>();
                img.sprite = RuneSpawner.GetRuneSpriteArray(runeToWin.Key)[0];

                mRuneIdToUI[runeToWin.Key] = 2 + idx;

                idx++;
            }
        }
    }

    /// <summary>
    /// Refreshes each open goal's remaining count. When a count reaches 0 or below, it clears the
    /// number, fades in the slot's check mark, pulses the icon to 1.2 scale and back, and drops the
    /// goal from mRuneIdToUI so this happens once.
    /// </summary>
    public void UpdateMaterials()
    {
        PlayStatsIc p = GameManagerIc.GetPlayStats();

        if (mWinCond == GameWinningCondition.CLEAR_ALL_TILES)
        {
            int idx = 0;

            if(mRuneIdToUI.ContainsKey((int)RuneType.NA))
            {
                idx = mRuneIdToUI[(int)RuneType.NA];

                // For example, 30 required with 27 done leaves 3; at 30 or more done the goal
                // completes.
                int reqNum = p.mOneStarActions - p.mOneStarActionsDone;
                if (reqNum <= 0)
                {
                    UIObjs[idx].GetComponent<Text>().text = "";
                    // The slot is recovered from the text index: text 2 is slot 0, so its check
                    // mark is UIObjs[26] and its icon is UIObjs[15].
                    int slotIdx = idx - 2;
                    LeanTween.alphaCanvas(UIObjs[slotIdx + 26].GetComponent<CanvasGroup>(), 1f, 0.2f);

                    RectTransform checkRect = UIObjs[slotIdx + 15].GetComponent<RectTransform>();
                    LeanTween.scale(checkRect, new Vector3(1.2f, 1.2f, 1f), 0.1f).setEase(LeanTweenType.easeOutQuad);
                    LeanTween.scale(checkRect, new Vector3(1f, 1f, 1f), 0.1f).setEase(LeanTweenType.easeInQuad).setDelay(0.15f);

                    mRuneIdToUI.Remove((int)RuneType.NA);
                }
                else
                {
                    UIObjs[idx].GetComponent<Text>().text = reqNum.ToString();
                }
            }

            //Check star essence collection
            if( mRuneIdToUI.ContainsKey((int)GameConstants.MaterialType.StarEssence))
            {
                idx = mRuneIdToUI[(int)GameConstants.MaterialType.StarEssence];
                int reqNum = p.mStarEssenceOnBoard - p.mStarEssenceObtained;
                if( reqNum <= 0)
                {
                    UIObjs[idx].GetComponent<Text>().text = "";
                    int slotIdx = idx - 2;
                    LeanTween.alphaCanvas(UIObjs[slotIdx + 26].GetComponent<CanvasGroup>(), 1f, 0.2f);

                    RectTransform checkRect = UIObjs[slotIdx + 15].GetComponent<RectTransform>();
                    LeanTween.scale(checkRect, new Vector3(1.2f, 1.2f, 1f), 0.1f).setEase(LeanTweenType.easeOutQuad);
                    LeanTween.scale(checkRect, new Vector3(1f, 1f, 1f), 0.1f).setEase(LeanTweenType.easeInQuad).setDelay(0.15f);

                    mRuneIdToUI.Remove((int)GameConstants.MaterialType.StarEssence);
                }
                else
                {
                    UIObjs[idx].GetComponent<Text>().text = reqNum.ToString();
                }                
            }

        }
        else if (mWinCond == GameWinningCondition.MAKE_RUNE_FALL || mWinCond == GameWinningCondition.MATCH_RUNES)
        {
            // Removal waits until after the loop, because changing a Dictionary while enumerating
            // it throws. Only the last goal met in this pass is removed; any other goal met in the
            // same pass repeats its check animation and is removed on a later frame.
            int keyToClear = -1;

            foreach (KeyValuePair<int, int> runeIdToUI in mRuneIdToUI)
            {
                if (!p.mRunesCountToWin.ContainsKey(runeIdToUI.Key))
                {
                    GenLog.LogError("{0}.UpdateMaterials(): Key {1} not found in aPlayStats.mRunesCountToWin.", GetType().FullName, runeIdToUI.Key);
                    continue;
                }
                int idx = runeIdToUI.Value;
                // Unlike the tile goal, this value is read directly as the number still needed.
                int reqNum = p.mRunesCountToWin[runeIdToUI.Key];

                if (reqNum <= 0)
                {
                    UIObjs[idx].GetComponent<Text>().text = "";
                    int slotIdx = idx - 2;
                    LeanTween.alphaCanvas(UIObjs[slotIdx + 26].GetComponent<CanvasGroup>(), 1f, 0.2f);

                    RectTransform checkRect = UIObjs[slotIdx + 15].GetComponent<RectTransform>();
                    LeanTween.scale(checkRect, new Vector3(1.2f, 1.2f, 1f), 0.1f).setEase(LeanTweenType.easeOutQuad);
                    LeanTween.scale(checkRect, new Vector3(1f, 1f, 1f), 0.1f).setEase(LeanTweenType.easeInQuad).setDelay(0.15f);

                    keyToClear = runeIdToUI.Key;
                }
                else
                {
                    UIObjs[idx].GetComponent<Text>().text = reqNum.ToString();
                }
            }

            if (keyToClear > -1)
            {
                mRuneIdToUI.Remove(keyToClear);
            }
        }
    }

    public void UpdateTimer()
    {
        PlayStatsIc p = GameManagerIc.GetPlayStats();

        // The cast truncates toward zero: a limit of 60 with 12.7 s played gives 47, shown as "00:
        // 47".
        int time = (int)(mLoseValue - p.mPlayTimer);

        SetTimerText(time);
    }

    public void UpdateMoves()
    {
        PlayStatsIc p = GameManagerIc.GetPlayStats();

        // For example, a limit of 20 with 3 moves made shows 17.
        mLoseConditionVal.text = (mLoseValue - p.mMoves).ToString();
    }

    public void UpdateScore()
    {
        PlayStatsIc p = GameManagerIc.GetPlayStats();

        if (p.mScore > mScoreCur)
        {
            mScoreCur = p.mScore;
            // The step closes the gap in about one second at the current frame rate. For example,
            // a gap of 600 at 0.016 s per frame gives 9.6, truncated to 9 points per frame.
            mDScore = (int)((mScoreCur - mScoreShowing) * Time.deltaTime);

            RectTransform rect = mScoreText.rectTransform;
            LeanTween.scale(rect, new Vector3(1.2f, 1.2f, 1f), 0.1f).setEase(LeanTweenType.easeOutQuad);
            LeanTween.scale(rect, new Vector3(1f, 1f, 1f), 0.1f).setEase(LeanTweenType.easeInQuad).setDelay(0.15f);
        }

        if (mScoreShowing < mScoreCur)
        {
            mScoreShowing += mDScore;

            // For steps under 2 (small gaps or high frame rates) the display snaps to the target,
            // so it can never stall at a step of 0; a step past the target also ends on it.
            if (Mathf.Abs(mDScore) < 2 || mScoreShowing > mScoreCur)
                mScoreShowing = mScoreCur;
            mScoreText.text = mScoreShowing.ToString();
        }
    }

    /// <summary>
    /// Maps one-star action progress onto the bar. Below the requirement the bar fills up to 0.58,
    /// and each 5 extra actions then cover the next band. With 40 required, 43 done gives excess 3
    /// and 0.58 + 0.22 * 3 / 5 = 0.712 with one star; 47 done gives excess 7 and 0.8 + 0.2 * 2 / 5
    /// = 0.88 with two stars.
    /// </summary>
    public void UpdateStarProgressBar()
    {
        PlayStatsIc p = GameManagerIc.GetPlayStats();

        float frac = (float)p.mOneStarActionsDone / (float)p.mOneStarActions;

        if (p.mOneStarActionsDone < p.mOneStarActions)
        {
            mStarProgressBar.fillAmount = 0.58f * frac;
        }
        else
        {
            float plusFillAmountEvery = 5f;//1 full bar = 2 stars
            float excess = p.mOneStarActionsDone - p.mOneStarActions;

            bool incrStar = false;
            int oldStarsAchieved = 0;

            //2 stars
            if (excess > plusFillAmountEvery)
            {
                mStarProgressBar.fillAmount = 0.8f + 0.2f * (excess - plusFillAmountEvery) / plusFillAmountEvery;

                if (mStarsAchieved <= 1)
                {
                    oldStarsAchieved = mStarsAchieved;
                    mStarsAchieved = 2;
                    incrStar = true;
                }
                else if (mStarsAchieved == 2 && mStarProgressBar.fillAmount >= 1f)
                {
                    oldStarsAchieved = mStarsAchieved;
                    mStarsAchieved = 3;
                    incrStar = true;
                }
            }
            else
            {
                if(mStarsAchieved == 0)
                {
                    oldStarsAchieved = mStarsAchieved;
                    mStarsAchieved = 1;
                    incrStar = true;
                }
                mStarProgressBar.fillAmount = 0.58f + 0.22f * excess / plusFillAmountEvery;
            }

            if (incrStar)
            {
                // Star icons start at UIObjs[23], so a single-star gain animates the icon of the
                // star just earned; for example, an old count of 1 animates UIObjs[24].
                RectTransform starRect = UIObjs[oldStarsAchieved + 23].GetComponent<RectTransform>();
                LeanTween.scale(starRect, new Vector3(2f, 2f, 1f), 0.1f).setEase(LeanTweenType.easeOutQuad);
                LeanTween.rotate(starRect, 361f, 0.5f);
            }
        }
    }

    /// <summary>
    /// Maps the fractional star count onto the same bands: 0 to 1 star fills 0 to 0.58, 1 to 2
    /// stars fills 0.58 to 0.8, and from 2 stars the bar grows 0.15 per star from 0.8. For example,
    /// 1.5 stars gives 0.69 and 3 stars gives 0.95.
    /// </summary>
    public void UpdateStarProgressBar2()
    {
        PlayStatsIc p = GameManagerIc.GetPlayStats();

        float starProgress = p.mStars;
        if(starProgress < 1f)
        {
            mStarProgressBar.fillAmount = 0.58f*starProgress;
            return;
        }

        //at this point we are trying to achieve 2 stars
        starProgress -= 1f;
        if (starProgress < 1f)
        {
            mStarProgressBar.fillAmount = 0.58f + 0.22f * (starProgress);
            return;
        }

        //at this point we are trying to achieve 3 stars
        starProgress -= 1f;
                
        mStarProgressBar.fillAmount = 0.8f + 0.15f * (starProgress);
    }

    /// <summary>
    /// Formats whole seconds as minutes and seconds, with a space after the colon and a leading
    /// zero on values below 10. For example, 75 gives "01: 15", 605 gives "10: 05", and any
    /// negative value gives "00: 00".
    /// </summary>
    public void SetTimerText(int timer)
    {
        int min = Mathf.FloorToInt(timer/ 60);
        int sec = timer % 60;

        if (timer < 0)
            mLoseConditionVal.text = "00: 00";
        else if (min < 10)
        {
            if (sec >= 10)
                mLoseConditionVal.text = "0" + min + ": " + sec;
            else
                mLoseConditionVal.text = "0" + min + ": 0" + sec;
        }
        else
        {
            if (sec >= 10)
                mLoseConditionVal.text = min + ": " + sec;
            else
                mLoseConditionVal.text = min + ": 0" + sec;
        }
    }

    void AddEventHandlers()
    {
        GameEventManagerIc.AddHandler("StartRemoveBoard", HudEventHandler);
        GameEventManagerIc.AddHandler("GameEndFireworksSpawned", HudEventHandler);
        GameEventManagerIc.AddHandler("StarEssenceGained", HudEventHandler);
        GameEventManagerIc.AddHandler("LanguageChanged", HudEventHandler);
    }
    void RemoveEventHandlers()
    {
        GameEventManagerIc.RemoveHandler("StartRemoveBoard", HudEventHandler);
        GameEventManagerIc.RemoveHandler("GameEndFireworksSpawned", HudEventHandler);
        GameEventManagerIc.RemoveHandler("StarEssenceGained", HudEventHandler);
        GameEventManagerIc.RemoveHandler("LanguageChanged", HudEventHandler);
    }
    /// <summary>
    /// Hides the HUD when the board starts to be removed, turns the lose-condition line into a
    /// fireworks counter, plays the essence particles, and re-translates the lose-condition label.
    /// </summary>
    void HudEventHandler(GameEventIc pEvent)
    {
        if (pEvent.mEventType == "StartRemoveBoard")
        {
            Fade(false, 0.5f, 0.5f);
        }
        else if (pEvent.mEventType == "GameEndFireworksSpawned")
        {
            // The event data must be a boxed int. This text stays only while play is outside its
            // GamePlay state, since UpdateTimer and UpdateMoves write this field during GamePlay.
            int fireworksLeft = (int)pEvent.mEventData;
            mLoseConditionVal.text = fireworksLeft.ToString();
            mLoseCondition.text = I2.Loc.LocalizationManager.GetTranslation("UI_FIREWORKS");
        }
        else if (pEvent.mEventType == "StarEssenceGained")
        {
            ParticleSystem ps = UIObjs[31].GetComponent<ParticleSystem>();
            ps.Play();
        }
        else if (pEvent.mEventType == "LanguageChanged")
        {
            if (mLoseCond == GameLoseCondition.MAX_ACTIONS)
            {
                mLoseCondition.GetComponent<Text>().text = I2.Loc.LocalizationManager.GetTranslation("UI_MOVES_LEFT");
            }
            else if (mLoseCond == GameLoseCondition.TIMED)
            {
                mLoseCondition.GetComponent<Text>().text = I2.Loc.LocalizationManager.GetTranslation("UI_TIME_LEFT");
            }
            else
            {
                mLoseCondition.GetComponent<Text>().text = I2.Loc.LocalizationManager.GetTranslation("UI_Timeless_Caps");
            }
        }
    }

    /// <summary>
    /// Both static calls throw if no HUD has run Awake, because _mInstance is still null then.
    /// </summary>
    public static void Init()
    {
        _mInstance.InitInternal();
    }
    public static void FadeOut()
    {
        _mInstance.Fade(false, 0.5f, 0.5f);
    }
}
