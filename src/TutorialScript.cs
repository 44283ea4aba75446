/*
 * Runs the in-game tutorial prompts for three kinds of scene from one object that is kept across
 * scene loads. On each active-scene change it clears its per-scene flags, reloads the player
 * stats, and finds that scene's tutorial panels and indicator under the canvas. Update then drives
 * either the match-board help or the hidden-object help, depending on which flag was set. Game
 * events pass through EnqueueEvent into a queue that is drained one event per check, while the
 * rune, tile and winning-condition helps are found by scanning the board directly. Every prompt
 * sets mTutPanelShowing and resets mDelayTimer; the per-frame update or the RemoveTutPanel
 * coroutine then counts that timer down, hides the panel and indicator, and saves which helps were
 * seen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Only one instance survives: Awake destroys any later copy, and the static helpers at the end
/// read through _mInstance. Panel references stay unset until the first active-scene change after
/// Start, and until then Update does nothing because every scene flag is false.
/// </summary>
public class TutorialScript : MonoBehaviour
{
    /// <summary>
    /// Picks both the sprite and the direction in which the indicator is nudged off its target in
    /// SetupIndicatorGameObject and SetupIndicatorGameObject2.
    /// </summary>
    public enum IndicatorType : int
    {
        Circle,
        LeftArrow,
        UpArrow,
        RightArrow,
        DownArrow
    };

    /// <summary>
    /// Side of the target point where SetUIObjectPosition and SetUIObjectPosition2 put a panel. The
    /// panel's centre is pushed out by a gap plus half its width or height.
    /// </summary>
    public enum PositionMode : int
    {
        Right,
        Left,
        Top,
        Bottom
    };

    /// <summary>
    /// Keys of mTutorialScenes. SceneChangeHandler sets at most one of them to true for the scene
    /// being entered.
    /// </summary>
    public enum TutorialScene : int
    {
        Game,
        MiniGames,
        HOG
    }

    private List<bool> mEventAdded = new List<bool>();

    private static TutorialScript _mInstance;

    /// <summary>
    /// Inspector-assigned sprites that SetupIndicatorGameObject and SetupIndicatorGameObject2 copy
    /// onto both the indicator and its glow child.
    /// </summary>
    public Sprite CircleIndicator;
    public Sprite LeftArrow;
    public Sprite UpArrow;
    public Sprite RightArrow;
    public Sprite DownArrow;

    /// <summary>
    /// Scene objects looked up in SceneChangeHandler. Each scene kind assigns only some of them,
    /// and any field a scene does not assign keeps whatever the previous scene left there.
    /// </summary>
    private GameObject mInGameHelpPanel;
    private GameObject mIndicatorGobj;
    private GameObject mTutPanel;
    private GameObject mPowTutPanel;
    private GameObject mTridentPower;
    private GameObject mShufflePower;
    private GameObject mHelpAnimPanel;
    private GameObject mHelpWinningCondPanel;
    private MiniGameHelp mMiniGameHelp;

    private GameObject mHOGObject;

    private GameObject GameObjGlow;

    /// <summary>
    /// Renderers of the indicator and of its first child, the glow. Every indicator method assumes
    /// the current scene has set these.
    /// </summary>
    private SpriteRenderer mSpriteRendererIndicator;
    private SpriteRenderer mGlowSpriteRendererIndicator;

    private Image mIndicatorImage;
    private Image mGlowImage;

    /// <summary>
    /// Indicator lifetime state. mShowingIndicatorTimer counts down to the automatic hide,
    /// mFadeInIndicatorTimer holds back the pulse until the scale-in tween has ended, and mAngle is
    /// the pulse phase.
    /// </summary>
    private bool mShowingIndicator;
    private float mShowingIndicatorTimer;
    private float mFadeInIndicatorTimer;
    private float mAngle;

    private PlayStatsIc mPlayStats;
    /// <summary>
    /// FIFO of copied game events. ProcessEvents takes only the oldest one per call.
    /// </summary>
    private List<GameEventIc> mEventsToProcess = new List<GameEventIc>();

    /// <summary>
    /// Central flag that blocks new prompts while one is up. It is set by every prompt and cleared
    /// only where a panel is hidden.
    /// </summary>
    private bool mTutPanelShowing = false;
    private bool mGameMode = false;

    /// <summary>
    /// Seconds of Playing board state left before the next help check. It starts at 8, is set to 3
    /// after each check, and is held at 4 while a panel is up. It is not reset on scene change.
    /// </summary>
    private float mCheckTimer = 8f;

    /// <summary>
    /// mDelayTime is the reset value for mDelayTimer and also the indicator lifetime. With the
    /// default of 6, a prompt stays up about 6 s.
    /// </summary>
    public float mDelayTimer = 6f;
    public float mDelayTime = 6f;

    /// <summary>
    /// Which tutorial scene is active; Update reads these flags to pick the per-frame routine.
    /// </summary>
    private Dictionary<TutorialScene, bool> mTutorialScenes = new Dictionary<TutorialScene, bool>();

    private int mIncrementor;

    /// <summary>
    /// Base scale the pulse oscillates around. It is set from the target scale of the last
    /// indicator setup.
    /// </summary>
    private Vector3 mLocalScale;

    /// <summary>
    /// Canvas used for the TutorialUIElements lookups and for pixel-adjusting panel rects.
    /// </summary>
    private Canvas mCanvas;

    void Awake()
    {
        // A second copy is destroyed before it can add scene flags or subscribe in Start.
        if (_mInstance != null)
        {
            Destroy(gameObject);
        }
        else
        {
            _mInstance = this;

            // Keeps this object alive across scene loads, so its queue and timers carry over while
            // SceneChangeHandler swaps in the new scene's objects.
            DontDestroyOnLoad(this);

            // All flags start false, so Update does nothing until SceneChangeHandler marks a
            // scene.
            mTutorialScenes.Add(TutorialScene.Game, false);
            mTutorialScenes.Add(TutorialScene.HOG, false);
            mTutorialScenes.Add(TutorialScene.MiniGames, false);

            mLocalScale = Vector3.zero;
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        // Scene setup happens only through this handler, so the panel references are filled in on
        // the next active-scene change, not for the scene that was active when Start ran.
        SceneManager.activeSceneChanged += SceneChangeHandler;
        AddEventHandlers();
    }

    // Update is called once per frame
    void Update()
    {
        // The Game help takes precedence over HOG. MiniGames has no per-frame work here, because
        // its help is shown straight from EnqueueEvent.
        if (mTutorialScenes[TutorialScene.Game])
        {
            GamePlayHelpUpdate();
        }
        else if (mTutorialScenes[TutorialScene.HOG])
        {
            HOGHelpUpdate();
        }
    }

    private void GamePlayHelpUpdate()
    {
        // Nothing counts down, animates or hides while the board is not Playing, so an open panel
        // also waits.
        if (BoardManager.GetBoardState() != BoardManager.State.Playing) return;

        mCheckTimer -= Time.deltaTime;
        // A check needs the timer to have run out, help not skipped, and at least 1 s since the
        // last swap or match, so prompts never cover a move in progress.
        if (mCheckTimer <= 0f && mPlayStats.mPlrSaveData.mHelpIsSkipped == false &&
            RuneSwapAndMatch.GetTimeSinceLastSwapMatch() >= 1f)
        {
            // Setting this before the checks means a check that shows nothing runs again 3 s
            // later.
            mCheckTimer = 3f;

            // Priority to special runes heavier/earlier in the list
            if (!mTutPanelShowing) ShowRuneHelp();
            // Each later help runs only if the earlier ones left no panel up. So at most one
            // prompt starts per check, and queued events wait behind the board scans.
            if (!mTutPanelShowing) ShowWinningHelp();
            if (!mTutPanelShowing) ShowTileTuts();
            if (!mTutPanelShowing) ProcessEvents();

        }

        // Called every Playing frame, even with no panel up, so an indicator still times out and
        // hides on its own.
        AnimateIndicator();

        if (mTutPanelShowing)
        {
            // Holding the check timer at 4 means the next check comes at least 4 s after the panel
            // closes.
            mCheckTimer = 4f;
            mDelayTimer -= Time.deltaTime;

            bool pauseHelp = false;

            // Leaving GamePlay (for example a pause or menu state) closes the help at once instead
            // of letting it count down.
            if (PlayHandler.GetPlayState() != PlayHandler.PlayState.GamePlay) pauseHelp = true;

            // timer runs out. Also, check for outisde influences.
            if ((mDelayTimer < (mDelayTime - 1f) && mDelayTimer <= 0f) || (pauseHelp == true))
            {
                // With mDelayTime 6, the panel closes on the first frame where mDelayTimer is at
                // or below 0, about 6 s after a prompt reset it; the first clause adds nothing
                // while mDelayTime is at least 1. RemoveHelp zeroes the timer, so the panel closes
                // on the next frame.
                HideGameplayIndicator(0.1f);

                // All four panels are faded out whichever one was shown, so all four references
                // must be set in the Game scene.
                mTutPanel.GetComponent<TutorialInGamePanel>().Fade(false, 0.1f);
                mPowTutPanel.GetComponent<TutorialInGamePanel>().Fade(false, 0.1f);
                mInGameHelpPanel.GetComponent<TutorialInGamePanel>().Fade(false, 0.1f);
                mHelpWinningCondPanel.GetComponent<TutorialInGamePanel>().Fade(false, 0.1f);

                mTutPanelShowing = false;
                // Persists the seen flags that the prompt set when it was shown.
                SaveGameManager.SetSaveData(mPlayStats.mPlrSaveData);
                SaveGameManager.Save();

                // Restores the full countdown for the next prompt.
                mDelayTimer = mDelayTime;
            }
        }
    }

    private void HOGHelpUpdate()
    {
        // Handles one queued event per frame while no panel is up. The HOG coroutine keeps
        // mTutPanelShowing true during each step, so later events wait.
        if (mTutPanelShowing == false)
            ProcessEvents();
    }

    private void FindCanvas()
    {
        // FindObjectOfType returns the first active Canvas it finds. The lookups below assume that
        // canvas has a TutorialUIElements child.
        mCanvas = FindObjectOfType<Canvas>();
    }

    private void SceneChangeHandler(Scene pCurrent, Scene pNext)
    {
        // Clears every flag first, so a scene matching none of the names below leaves Update idle.
        mTutorialScenes[TutorialScene.Game] = false;
        mTutorialScenes[TutorialScene.HOG] = false;
        mTutorialScenes[TutorialScene.MiniGames] = false;

        // Stops any HOG step sequence or RemoveTutPanel loop started in the previous scene.
        StopAllCoroutines();

        // Reloaded on each scene change, because the save data is read and written through this
        // object.
        mPlayStats = GameManagerIc.GetPlayStats();

        // Exact name match, whereas the hidden-object branch below matches any scene name
        // containing HiddenObject.
        if (pNext.name == "Game")
        {
            FindCanvas();

            // GameObject.Find searches active objects by name and gives null when none exists.
            mHelpWinningCondPanel = GameObject.Find("WinningCondHelpPanel");

            // Transform.Find searches only direct children. A missing child makes the .gameObject
            // access below throw, so every named child must exist in the scene.
            var tutUIElements = mCanvas.transform.Find("TutorialUIElements");

            mInGameHelpPanel = tutUIElements.Find("MakeMatchPanels").gameObject;
            mIndicatorGobj = tutUIElements.Find("Indicator").gameObject;

            mTutPanel = tutUIElements.Find("TutorialPanels").gameObject;
            mPowTutPanel = tutUIElements.Find("PowTutPanels").gameObject;

            mHelpAnimPanel = tutUIElements.Find("Panel_HelpBG").gameObject;

            mTridentPower = GameObject.Find("SpritePowerTridentBase");
            mShufflePower = GameObject.Find("SpritePowerShuffleBase");

            // Init the Sprite Renderer
            mSpriteRendererIndicator  = mIndicatorGobj.GetComponent<SpriteRenderer>();
            // The glow is expected to be the indicator's first child; its alpha is pulsed by
            // AnimateIndicator.
            GameObjGlow               = mIndicatorGobj.transform.GetChild(0).gameObject;
            mGlowSpriteRendererIndicator = GameObjGlow.GetComponent<SpriteRenderer>();

            // Turns on GamePlayHelpUpdate, and lets the winning-condition help show once more in
            // this level.
            mTutorialScenes[TutorialScene.Game] = true;
            mPlayStats.mPlrSaveData.mPlayerStats.mWinningHelpShownThisLevel = false;
        }

        else if (pNext.name.Contains("HiddenObject"))
        {
            FindCanvas();

            var tutUIElements = mCanvas.transform.Find("TutorialUIElements");

            mIndicatorGobj = tutUIElements.Find("Indicator").gameObject;
            // In this scene the tutorial panel is found by position: it must be the first child of
            // TutorialUIElements.
            mTutPanel = tutUIElements.transform.GetChild(0).gameObject;
            // Its position is captured as the target of the second HOG step.
            mHOGObject = GameObject.Find("SceneObjBanner");

            // Init the Sprite Renderer
            mSpriteRendererIndicator     = mIndicatorGobj.GetComponent<SpriteRenderer>();
            GameObjGlow                  = mIndicatorGobj.transform.GetChild(0).gameObject;
            mGlowSpriteRendererIndicator = GameObjGlow.GetComponent<SpriteRenderer>();

            mTutorialScenes[TutorialScene.HOG] = true;
            mPlayStats.mPlrSaveData.mPlayerStats.mWinningHelpShownThisLevel = false;
        }

        else if (pNext.name == "MiniGames")
        {
            // This branch sets no indicator, so the indicator methods rely on earlier references
            // in this scene.
            FindCanvas();

            mHelpWinningCondPanel = GameObject.Find("WinningCondHelpPanel");

            var tutUIElements = mCanvas.transform.Find("TutorialUIElements");

            // Child order matters: child 1 is the tutorial panel and child 0 is the touch-blocking
            // background.
            mTutPanel = tutUIElements.transform.GetChild(1).gameObject;
            mHelpAnimPanel = tutUIElements.transform.GetChild(0).gameObject;
            // This is the only place mMiniGameHelp is assigned; EnqueueEvent forwards mini-game
            // help requests to it.
            mMiniGameHelp = tutUIElements.GetComponent<MiniGameHelp>();

            mTutorialScenes[TutorialScene.MiniGames] = true;
            mPlayStats.mPlrSaveData.mPlayerStats.mWinningHelpShownThisLevel = false;
        }
    }

    private void AddEventHandlers()
    {
        // All seven event names go to the same handler; EnqueueEvent decides per name whether to
        // act at once or queue the event.
        GameEventManagerIc.AddHandler("RuneAnimInFinished", EnqueueEvent);
        GameEventManagerIc.AddHandler("MatchMadeOnSwipe", EnqueueEvent);
        GameEventManagerIc.AddHandler("TridentFilled", EnqueueEvent);
        GameEventManagerIc.AddHandler("ShuffleFilled", EnqueueEvent);
        GameEventManagerIc.AddHandler("MatchFailedOnSwap", EnqueueEvent);
        GameEventManagerIc.AddHandler("ShowHOGTutorials", EnqueueEvent);
        GameEventManagerIc.AddHandler("ShowMiniGameHelpIfRequired", EnqueueEvent);
    }

    private void RemoveEventHandler()
    {
        // Mirrors AddEventHandlers name for name, so both lists must be kept in step.
        GameEventManagerIc.RemoveHandler("RuneAnimInFinished", EnqueueEvent);
        GameEventManagerIc.RemoveHandler("MatchMadeOnSwipe", EnqueueEvent);
        GameEventManagerIc.RemoveHandler("TridentFilled", EnqueueEvent);
        GameEventManagerIc.RemoveHandler("ShuffleFilled", EnqueueEvent);
        GameEventManagerIc.RemoveHandler("MatchFailedOnSwap", EnqueueEvent);
        GameEventManagerIc.RemoveHandler("ShowHOGTutorials", EnqueueEvent);
        GameEventManagerIc.RemoveHandler("ShowMiniGameHelpIfRequired", EnqueueEvent);
    }

    /// <summary>
    /// RuneAnimInFinished is consumed here and never queued. While the start help is unfinished it
    /// shows the touch-blocking panel and the make-a-match prompt. Otherwise it returns having done
    /// nothing, because only the final else queues events.
    /// </summary>
    private void EnqueueEvent(GameEventIc pEvent)
    {
        if (pEvent.mEventType == "RuneAnimInFinished")
        {
            if (mPlayStats.mPlrSaveData.mStartHelpFinished == false && mPlayStats.mPlrSaveData.mHelpIsSkipped == false)
            {
                // Show the panel that prevent touch, and the make-a-match prompt with its hint arrow
                mHelpAnimPanel.SetActive(true);
                StartShowingMakeMatchTut();
                return;
            }
        }

        else if (pEvent.mEventType == "ShowMiniGameHelpIfRequired")
        {
            // When mMiniGameHelp is null the request is dropped, not queued, because the queueing
            // branch is the final else.
            if (mMiniGameHelp != null)
            {
                // The event data must be a string, or this cast throws.
                mMiniGameHelp.ShowHelp((string)pEvent.mEventData);
                return;
            }
        }

        else
        {
            // A new event with the same type and data is queued, so the queue holds its own entry
            // rather than the caller's instance.
            var newEnqueuedEvent = new GameEventIc(pEvent.mEventType, pEvent.mEventData);
            mEventsToProcess.Add(newEnqueuedEvent);
        }
    }

    private void ProcessEvents()
    {
        // The loop body always ends in break, so only index 0, the oldest event, is handled per
        // call.
        for(int i=0; i<mEventsToProcess.Count; ++i)
        {
            // Only show helps if skip help is off.
            if (mPlayStats.mPlrSaveData.mHelpIsSkipped == false)
                TutorialEventHandler(mEventsToProcess[i]);

            // The event is removed even when help is skipped, so skipped helps still drain the
            // queue instead of piling up.
            mEventsToProcess.RemoveAt(i);
            break;
        }
    }

    private void TutorialEventHandler(GameEventIc pEvent)
    {
        if (pEvent.mEventType == "MatchMadeOnSwipe")
        {
            // The first match made ever closes the make-a-match prompt. In scenes without
            // mInGameHelpPanel the event is simply consumed.
            if (mPlayStats.mPlrSaveData.mFirstMatchMade == false)
            {
                if (mInGameHelpPanel != null)
                {
                    var msg = mInGameHelpPanel.GetComponent<TutorialInGamePanel>();
                    msg.Fade(false, 0.1f, 0f);
                    // This flag also stops StartShowingMakeMatchTut and the RuneAnimInFinished
                    // branch from showing the prompt again.
                    mPlayStats.mPlrSaveData.mFirstMatchMade = true;
                    // The first match ends the start help; the rune, winning and tile helps follow.
                    mHelpAnimPanel.SetActive(false);
                    // ShowRuneHelp, ShowWinningHelp and ShowTileTuts all return early until this
                    // is true.
                    mPlayStats.mPlrSaveData.mStartHelpFinished = true;
                    SaveGameManager.SetSaveData(mPlayStats.mPlrSaveData);
                    SaveGameManager.Save();
                }
            }
        }

        else if (pEvent.mEventType == "MatchFailedOnSwap")
        {
            // Shown once ever, on the same in-game panel used by the make-a-match prompt.
            if (mInGameHelpPanel != null && mPlayStats.mPlrSaveData.mMatchFailHelpCheck == false && mPlayStats.mPlrSaveData.mHelpIsSkipped == false)
            {
                var tut = mInGameHelpPanel.GetComponent<TutorialInGamePanel>();
                tut.Setup("TUT_InvalidMove", "TUT_InvalidMoveInfo");
                tut.Fade(true, 0.3f, 0f);
                mPlayStats.mPlrSaveData.mMatchFailHelpCheck = true;
                mTutPanelShowing = true;
                // Starts the standard countdown that GamePlayHelpUpdate uses to close the panel.
                mDelayTimer = mDelayTime;
            }
        }

        else if (pEvent.mEventType == "TridentFilled")
        {
            // Just to be safe, we'll search the game object gain.
            if (mTridentPower == null)
            {
                // Re-searched by name here, because the reference found at scene change may be
                // null if the object was not active then.
                mTridentPower = GameObject.Find("SpritePowerTridentBase");
            }

            if (mTridentPower != null && mPlayStats.mPlrSaveData.mTridentHelpCheck == false && mPlayStats.mPlrSaveData.mHelpIsSkipped == false)
            {
                // The panel goes left of the power's world position, with SetUIObjectPosition's
                // gap of 96 plus half the panel width.
                SetUIObjectPosition(mTridentPower.transform.position, mPowTutPanel, PositionMode.Left);

                var tut = mPowTutPanel.GetComponent<TutorialInGamePanel>();
                tut.Setup("TUT_Trident", "TUT_TridentInfo");
                tut.Fade(true, 0.3f, 0.5f);

                // The circle tweens from scale 3 down to 0.5 × 0.5 = 0.25 over 0.3 s.
                SetupIndicatorGameObject(mTridentPower.transform.position, 0.3f, IndicatorType.Circle, 0.5f);

                mTutPanelShowing = true;
                // Marked seen right away, so refilling the power never shows this help again.
                mPlayStats.mPlrSaveData.mTridentHelpCheck = true;
                mDelayTimer = mDelayTime;
            }
        }

        else if (pEvent.mEventType == "ShuffleFilled")
        {
            // Just to be safe, we'll search the game object gain.
            if(mShufflePower == null)
            {
                // Same re-lookup as for the trident power.
                mShufflePower = GameObject.Find("SpritePowerShuffleBase");
            }

            if (mShufflePower != null && mPlayStats.mPlrSaveData.mShuffleHelpCheck == false && mPlayStats.mPlrSaveData.mHelpIsSkipped == false)
            {
                SetUIObjectPosition(mShufflePower.transform.position, mPowTutPanel, PositionMode.Left);

                var tut = mPowTutPanel.GetComponent<TutorialInGamePanel>();
                tut.Setup("TUT_Shuffle", "TUT_ShuffleInfo");
                tut.Fade(true, 0.3f, 0.5f);

                SetupIndicatorGameObject(mShufflePower.transform.position, 0.3f, IndicatorType.Circle, 0.5f);

                mTutPanelShowing = true;
                mPlayStats.mPlrSaveData.mShuffleHelpCheck = true;
                mDelayTimer = mDelayTime;
            }
        }

        else if (pEvent.mEventType == "ShowHOGTutorials")
        {
            // With help skipped the coroutine is never started, so none of the three HOG steps is
            // marked seen.
            if (mPlayStats.mPlrSaveData.mHelpIsSkipped == true)
                return;

            // The event data must be an object array holding the list object first and the
            // hint-button object second.
            object[] args = (object[])pEvent.mEventData;
            StartCoroutine(HOGObjectTutorial((GameObject)args[0], (GameObject)args[1]));
        }
    }

    IEnumerator HOGObjectTutorial(GameObject pHOGListObj, GameObject pHOGObj)
    {
        // All target positions are captured before waiting, so they reflect the layout at the time
        // the event was handled.
        var hogListRect = pHOGListObj.GetComponent<RectTransform>();
        // The list's anchoredPosition is transformed as a local point through the list's own
        // transform.
        var HOGListWorldPos = pHOGListObj.transform.TransformPoint(hogListRect.anchoredPosition);
        var aHOGListWorldPos = new Vector3(HOGListWorldPos.x, HOGListWorldPos.y, HOGListWorldPos.z);

        var aHOGObjPos = mHOGObject.transform.position;

        var hintButtonRect = pHOGObj.GetComponent<RectTransform>();
        // The rect's pivot value is transformed as a local point of the hint button.
        var hintBtnPosVec2 = hintButtonRect.TransformPoint(hintButtonRect.pivot);
        var aHintBtnPosVec2 = new Vector3(hintBtnPosVec2.x, hintBtnPosVec2.y, hintBtnPosVec2.z);

        // Camera.main is cached once and reused for all three steps.
        var aCam = Camera.main;

        // Waits for any other prompt to close before the first step.
        yield return new WaitWhile(() =>
        {
            return (mTutPanelShowing == true);
        });

        // Each step checks its own flag in mHOGHelpCheck, so a sequence cut short resumes at the
        // first unseen step next time.
        if (mPlayStats.mPlrSaveData.mHelpIsSkipped == false && mPlayStats.mPlrSaveData.mHOGHelpCheck[0] == false)
        {
            // Marked before showing; it is written to disk only when RemoveTutPanel closes the
            // panel and saves.
            mPlayStats.mPlrSaveData.mHOGHelpCheck[0] = true;

            // With shift 2, a DownArrow moves up by a full sprite height above the list point. The
            // returned position is where the panel is placed above.
            var pos = SetupIndicatorGameObject2(aHOGListWorldPos, 0.3f, IndicatorType.DownArrow, 2f, 2f);
            SetUIObjectPosition2(pos, mTutPanel, PositionMode.Top, aCam);

            var tut = mTutPanel.GetComponent<TutorialInGamePanel>();
            tut.Setup("TUT_HOGList", "TUT_HOGListInfo");
            tut.Fade(true, 0.3f, 0f);

            mTutPanelShowing = true;
            mDelayTimer = mDelayTime;

            // Runs the close loop to completion, so the next step starts only after this panel has
            // gone.
            yield return StartCoroutine(RemoveTutPanel());
            // A 1 s gap between the first and second steps.
            yield return new WaitForSeconds(1f);
        }

        if (mPlayStats.mPlrSaveData.mHelpIsSkipped == false && mPlayStats.mPlrSaveData.mHOGHelpCheck[1] == false)
        {
            mPlayStats.mPlrSaveData.mHOGHelpCheck[1] = true;

            // With shift 2, a RightArrow sits a full sprite width left of the scene object, and
            // the panel goes further left.
            var pos = SetupIndicatorGameObject2(aHOGObjPos, 0.3f, IndicatorType.RightArrow, 2f, 2f);
            SetUIObjectPosition2(pos, mTutPanel, PositionMode.Left, aCam);

            var tut = mTutPanel.GetComponent<TutorialInGamePanel>();
            tut.Setup("TUT_HOGObject", "TUT_HOGObjectInfo");
            tut.Fade(true, 0.3f, 0f);

            mTutPanelShowing = true;
            mDelayTimer = mDelayTime;

            yield return StartCoroutine(RemoveTutPanel());
        }

        if (mPlayStats.mPlrSaveData.mHelpIsSkipped == false && mPlayStats.mPlrSaveData.mHOGHelpCheck[2] == false)
        {
            mPlayStats.mPlrSaveData.mHOGHelpCheck[2] = true;

            // The third step waits until the hint button reports mHintIsFilled, so pHOGObj must
            // carry a UIHintButton.
            var aBtn = pHOGObj.GetComponent<UIHintButton>();
            yield return new WaitUntil(() =>
            {
                return (aBtn.mHintIsFilled == true);
            });

            // Worked offsets: the pivot point moves 48 left, the UpArrow then moves down one full
            // sprite height (shift 2), and the panel anchor moves another 48 left before the panel
            // is placed below it.
            var pos = aHintBtnPosVec2 - new Vector3(48f, 0f, 0f);
            pos = SetupIndicatorGameObject2(pos, 0.3f, IndicatorType.UpArrow, 2f, 2f);
            var uiPos = pos - new Vector3(48f, 0f, 0f);
            SetUIObjectPosition2(uiPos, mTutPanel, PositionMode.Bottom, aCam);

            var tut = mTutPanel.GetComponent<TutorialInGamePanel>();
            tut.Setup("TUT_HOGHint", "TUT_HOGHintInfo");
            tut.Fade(true, 0.3f, 0f);

            mTutPanelShowing = true;
            mDelayTimer = mDelayTime;

            yield return StartCoroutine(RemoveTutPanel());
        }
    }

    IEnumerator RemoveTutPanel()
    {
        // Runs once per frame until the panel closes; it is the HOG counterpart of the countdown
        // in GamePlayHelpUpdate.
        while (mTutPanelShowing)
        {
            AnimateIndicator();
            mDelayTimer -= Time.deltaTime;

            bool pauseHelp = false;

            // Leaving the Playing state closes the panel at once.
            if (HOGPlayHandler.GetPlayState() != HOGPlayHandler.State.Playing) pauseHelp = true;

            // timer runs out, OR Fire1 is hit (game is already processing on first hit). Also, check for outisde influences.
            if ((mDelayTimer < 4f) || (pauseHelp == true))
            {
                // A Fire1 press counts only once the timer is below 4. With mDelayTime 6 that is
                // about 2 s after the panel appears; otherwise the panel closes at 0.
                if (mDelayTimer <= 0f || Input.GetButtonDown("Fire1") || (pauseHelp == true))
                {
                    HideGameplayIndicator(0.1f);

                    mTutPanel.GetComponent<TutorialInGamePanel>().Fade(false, 0.1f);

                    mTutPanelShowing = false;
                    SaveGameManager.SetSaveData(mPlayStats.mPlrSaveData);
                    SaveGameManager.Save();

                    // Leaves the timer at 4, but every step resets it to mDelayTime before this
                    // loop runs again.
                    mDelayTimer = 4f;
                }
            }

            // Yielding null waits one frame, so Time.deltaTime matches the real frame time.
            yield return null;
        }
    }

    public void StartShowingMakeMatchTut()
    {
        // Runs only in a scene with mInGameHelpPanel and only until the first match is made,
        // unless help is skipped.
        if (mInGameHelpPanel != null && mPlayStats.mPlrSaveData.mFirstMatchMade == false && mPlayStats.mPlrSaveData.mHelpIsSkipped == false)
        {
            var msg = mInGameHelpPanel.GetComponent<TutorialInGamePanel>();
            msg.Setup("TUT_MakeAMatch", "TUT_MakeAMatchInfo");
            msg.Fade(true, 0.3f, 0.5f);

            // When no match is found, the text panel still fades in but mTutPanelShowing stays
            // false, so no countdown will close it.
            SquareInfo[] matchSquares = RuneSwapAndMatch.FindMatchForPlayer();
            if (matchSquares != null)
            {
                // Resetting this delays GamePlayHelpUpdate's next check until at least 1 s after
                // the prompt.
                RuneSwapAndMatch.ResetTimeSinceLastSwapMatch();
                // The returned array must hold at least two squares; the first two are highlighted
                // as the hint.
                HintMatch.ShowMatch(matchSquares[0], matchSquares[1], 0.2f);

                var sqPos = matchSquares[0].mSquare.gameObject.transform.position;

                // The panel is anchored right of the first square of the match.
                SetUIObjectPosition(sqPos, mInGameHelpPanel, PositionMode.Right);
                mTutPanelShowing = true;
            }
            // The countdown restarts even when no match was found.
            mDelayTimer = mDelayTime;
        }
    }

    public void SetUIObjectPosition(Vector3 pWorldPos, GameObject pUIObj, PositionMode pPosMode, Camera pCam=null)
    {
        // Places a UI panel beside a point by treating the point's x and y as screen coordinates.
        var rect    = pUIObj.GetComponent<RectTransform>();
        // PixelAdjustRect gives the panel's rect as snapped by the canvas. Its width or height
        // sets how far the centre must move so the panel's edge clears the target.
        var aRect   = RectTransformUtility.PixelAdjustRect(rect, mCanvas);
        var wPos    = pWorldPos;
        var uiPos   = Vector2.zero;
        
        if (pPosMode == PositionMode.Right)
        {
            // Example: for a panel 200 wide, the centre goes to x + 96 + 100 = x + 196, level with
            // the target.
            uiPos = new Vector2(wPos.x + 96f + (aRect.width / 2f), wPos.y);
        }
        else if (pPosMode == PositionMode.Left)
        {
            uiPos = new Vector2(wPos.x - 96f - (aRect.width / 2f), wPos.y);
        }
        else if (pPosMode == PositionMode.Top)
        {
            uiPos = new Vector2(wPos.x, wPos.y + 96f + (aRect.height / 2f));
        }
        else if (pPosMode == PositionMode.Bottom)
        {
            uiPos = new Vector2(wPos.x, wPos.y - 96f - (aRect.height / 2f));
        }

        // The result is converted into the parent's local space because anchoredPosition is
        // relative to the parent.
        var parentRect = pUIObj.transform.parent.gameObject.GetComponent<RectTransform>();
        
        if( pCam == null)
        {
            // A null camera makes Unity treat uiPos as a point on an overlay canvas.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(parentRect, uiPos, null, out Vector2 localPos);
            rect.anchoredPosition = localPos;
        }
        else
        {
            RectTransformUtility.ScreenPointToLocalPointInRectangle(parentRect, uiPos, null, out Vector2 localPos);
            rect.anchoredPosition = localPos;
        }

    }

    public void SetUIObjectPosition2(Vector3 pWorldPos, GameObject pUIObj, PositionMode pPosMode, Camera pCam = null)
    {
        // Like SetUIObjectPosition, but the gap depends on the camera's aspect, and with a camera
        // the point is first projected from world to screen.
        var parentRect = pUIObj.transform.parent.gameObject.GetComponent<RectTransform>();
        var rect = pUIObj.GetComponent<RectTransform>();
        var aRect = RectTransformUtility.PixelAdjustRect(rect, mCanvas);

        // With no camera, or an aspect of 1.5 or less, the gap is 0 and the panel edge touches the
        // target.
        var eachSquareSize = new Vector3(0f, 0f, 0f);
        if (pCam != null)
        {
            // Example: at aspect 16/9 ≈ 1.78 the gap is 32 × 1.78 ≈ 56.9 on both axes.
            if (pCam.aspect > 1.5f)
            {
                eachSquareSize = Vector3.one * 32f * pCam.aspect;
            }
        }

        var wPos = pWorldPos;
        var uiPos = Vector2.zero;

        if (pPosMode == PositionMode.Right)
        {
            uiPos = new Vector2(wPos.x + (eachSquareSize.x) + (aRect.width / 2f), wPos.y);
        }
        else if (pPosMode == PositionMode.Left)
        {
            uiPos = new Vector2(wPos.x - (eachSquareSize.x) - (aRect.width / 2f), wPos.y);
        }
        else if (pPosMode == PositionMode.Top)
        {
            uiPos = new Vector2(wPos.x, wPos.y + (eachSquareSize.y) + (aRect.height / 2f));
        }
        else if (pPosMode == PositionMode.Bottom)
        {
            uiPos = new Vector2(wPos.x, wPos.y - (eachSquareSize.y) - (aRect.height / 2f));
        }

        if (pCam == null)
        {
            RectTransformUtility.ScreenPointToLocalPointInRectangle(parentRect, uiPos, null, out Vector2 localPos);
            rect.anchoredPosition = localPos;
        }
        else
        {
            // The offset point is projected to screen space with the same camera passed to the
            // local conversion, so world targets line up with the UI.
            Vector2 screenPos = pCam.WorldToScreenPoint(uiPos);
            RectTransformUtility.ScreenPointToLocalPointInRectangle(parentRect, screenPos, pCam, out Vector2 localPos);
            rect.anchoredPosition = localPos;
        }
    }

    private bool ShowRuneHelp()
    {
        // Check to see if user is not in gameplay, tutorial is done or user chose to skip help.
        if (PlayHandler.GetPlayState() != PlayHandler.PlayState.GamePlay || mPlayStats.mPlrSaveData.mStartHelpFinished == false)
        {
            return false;
        }

        if (mPlayStats.mPlrSaveData.mHelpIsSkipped == true)
        {
            return false;
        }

        // Getting Rune Data
        var runesInGame             = RuneSpawner.GetRuneGrid();
        // helpModifiers is a local copy of the seen-modifier mask and is written back to the save
        // data at the end.
        var helpModifiers           = mPlayStats.mPlrSaveData.mRuneModifiersHelp;
        var helpRuneTypes           = mPlayStats.mPlrSaveData.mRuneHelp;
        var currentLevel            = GameManagerIc.GetCurrentLevel();
        
        var tut = mTutPanel.GetComponent<TutorialInGamePanel>();
        // Remains null when the grid holds no runes; it is used only if a prompt started.
        Rune lastRune = null;

        // Loop through the rune grid and check for special runes
        for (int i = 0; i < runesInGame.GetLength(0); ++i)
        {
            for (int j = 0; j < runesInGame.GetLength(1); ++j)
            {
                // Empty cells are skipped, so holes in the grid never count as the help target.
                if (runesInGame[i, j] == null)
                    continue;

                // Set before the checks, so after any break it is the rune whose help is shown.
                lastRune = runesInGame[i, j];
                var runeData = lastRune.mRuneData;

                // Bomb modifier
                if ((helpModifiers & 16u) != 16u)
                {
                    // A set bit in helpModifiers means that modifier's help was seen; a rune shows
                    // it when the same bit is set in its mFlags. The checks run in the order 16,
                    // 4, 8, 1, 2, so a rune with several unseen modifiers shows the first of
                    // these.
                    if ((runeData.mFlags & 16u) == 16u)
                    {
                        tut.Setup("TUT_RuneBomb", "TUT_RuneBombInfo");
                        tut.Fade(true, 0.3f, 0.5f);
                        mTutPanelShowing = true;

                        helpModifiers |= 16u;

                        // This break leaves only the inner column loop; the mTutPanelShowing check
                        // after it ends the row loop.
                        break;
                    }
                }

                // Clear column modifier
                if ((helpModifiers & 4u) != 4u)
                {
                    if ((runeData.mFlags & 4u) == 4u)
                    {
                        tut.Setup("TUT_ClearColumn", "TUT_ClearColumnInfo");
                        tut.Fade(true, 0.3f, 0.5f);
                        mTutPanelShowing = true;

                        helpModifiers |= 4u;

                        break;
                    }
                }

                // Clear row modifier
                if ((helpModifiers & 8u) != 8u)
                {
                    if ((runeData.mFlags & 8u) == 8u)
                    {
                        tut.Setup("TUT_ClearRow", "TUT_ClearRowInfo");
                        tut.Fade(true, 0.3f, 0.5f);
                        mTutPanelShowing = true;

                        helpModifiers |= 8u;

                        break;
                    }
                }

                // Vertical match modifier
                if ((helpModifiers & 1u) != 1u)
                {
                    if ((runeData.mFlags & 1u) == 1u)
                    {
                        tut.Setup("TUT_Vertical_Match", "TUT_Vertical_MatchInfo");
                        tut.Fade(true, 0.3f, 0.5f);
                        mTutPanelShowing = true;

                        helpModifiers |= 1u;

                        break;
                    }
                }

                // Horizontal match modifier
                if ((helpModifiers & 2u) != 2u)
                {
                    if ((runeData.mFlags & 2u) == 2u)
                    {
                        tut.Setup("TUT_HorizontalMatch", "TUT_HorizontalMatchInfo");
                        tut.Fade(true, 0.3f, 0.5f);
                        mTutPanelShowing = true;

                        helpModifiers |= 2u;

                        break;
                    }
                }

                // helpRuneTypes is indexed by rune ID, so it needs at least 11 entries. IDs are
                // checked in the order 3, 4, 7, 8, 6, 1, 2, 10, and only after every modifier
                // check for the same rune.
                if(helpRuneTypes[3] == false && runeData.mRuneID == 3)
                {
                    tut.Setup("TUT_Bomb", "TUT_BombInfo");
                    tut.Fade(true, 0.3f, 0.5f);
                    mTutPanelShowing = true;

                    helpRuneTypes[3] = true;

                    break;
                }

                if (helpRuneTypes[4] == false && runeData.mRuneID == 4)
                {
                    tut.Setup("TUT_BigBomb", "TUT_BombInfo");
                    tut.Fade(true, 0.3f, 0.5f);
                    mTutPanelShowing = true;

                    helpRuneTypes[4] = true;

                    break;
                }

                if (helpRuneTypes[7] == false && runeData.mRuneID == 7)
                {
                    tut.Setup("TUT_LifeRune", "TUT_LifeRuneInfo");
                    tut.Fade(true, 0.3f, 0.5f);
                    mTutPanelShowing = true;

                    helpRuneTypes[7] = true;

                    break;
                }

                if (helpRuneTypes[8] == false && runeData.mRuneID == 8)
                {
                    tut.Setup("TUT_DarkRune", "TUT_DarkRuneInfo");
                    tut.Fade(true, 0.3f, 0.5f);
                    mTutPanelShowing = true;

                    helpRuneTypes[8] = true;

                    break;
                }

                if (helpRuneTypes[6] == false && runeData.mRuneID == 6)
                {
                    tut.Setup("TUT_HeavyWater", "TUT_HeavyWaterInfo");
                    tut.Fade(true, 0.3f, 0.5f);
                    mTutPanelShowing = true;

                    helpRuneTypes[6] = true;

                    break;
                }

                if (helpRuneTypes[1] == false && runeData.mRuneID == 1)
                {
                    tut.Setup("TUT_RainbowRune", "TUT_RainbowRuneInfo");
                    tut.Fade(true, 0.3f, 0.5f);
                    mTutPanelShowing = true;

                    helpRuneTypes[1] = true;

                    break;
                }

                if (helpRuneTypes[2] == false && runeData.mRuneID == 2)
                {
                    tut.Setup("TUT_DestructorRune", "TUT_DestructorRuneInfo");
                    tut.Fade(true, 0.3f, 0.5f);
                    mTutPanelShowing = true;

                    helpRuneTypes[2] = true;

                    break;
                }

                if (helpRuneTypes[10] == false && runeData.mRuneID == 10)
                {
                    tut.Setup("TUT_DoublerRune", "TUT_DoublerRuneInfo");
                    tut.Fade(true, 0.3f, 0.5f);
                    mTutPanelShowing = true;

                    helpRuneTypes[10] = true;

                    break;
                }
            }

            // Setup place for indicator
            if (mTutPanelShowing)
            {
                // Because the grid is scanned row by row, the first rune in row-major order with
                // any unseen help is the one highlighted.
                var runePos = lastRune.gameObject.transform.position;

                // The circle indicator goes on the rune, and the shared tutorial panel is placed
                // to its right.
                SetupHelpPositionsForSpecialRunes(runePos, 0.2f);
                mDelayTimer = mDelayTime;
                break;
            }
        }
        // Written back even when nothing was shown, so the save data always holds the current
        // masks.
        mPlayStats.mPlrSaveData.mRuneHelp = helpRuneTypes;
        mPlayStats.mPlrSaveData.mRuneModifiersHelp = helpModifiers;

        return mTutPanelShowing;
    }

    private bool ShowTileTuts()
    {
        // Check to see if user is not in gameplay, tutorial is done or user chose to skip help.
        if (PlayHandler.GetPlayState() != PlayHandler.PlayState.GamePlay ||
            mPlayStats.mPlrSaveData.mStartHelpFinished == false)
        {
            return false;
        }

        if (mPlayStats.mPlrSaveData.mHelpIsSkipped == true)
        {
            return false;
        }

        // Data from the game
        var squaresInGame = BoardManager.GetBoardGrid();
    
        // Copied from the save data and written back at the end; indices 0 to 10 are used, so
        // mTutorialSteps needs at least 11 entries.
        bool[] helpCheck                = new bool[mPlayStats.mPlrSaveData.mTutorialSteps.Count];

        for (int i = 0; i < helpCheck.Length; ++i)
        {
            helpCheck[i] = mPlayStats.mPlrSaveData.mTutorialSteps[i];
        }

        var tut     = mTutPanel.GetComponent<TutorialInGamePanel>();
        Square lastSquare    = null;

        // Scanned row by row. Every cell must hold a square, because mType is read with no null
        // check.
        for (int i = 0; i < squaresInGame.GetLength(0); ++i)
        {
            for (int j = 0; j < squaresInGame.GetLength(1); ++j)
            {
                // The first cell whose type has an unseen help wins. Within a cell, types are
                // checked in index order 0 to 10.
                if (false == helpCheck[0] && squaresInGame[i, j].mType == SquareType.COVERED_TWICE)
                {
                    tut.Setup("TUT_DoublyCoveredTile", "TUT_DoublyCoveredTileInfo");
                    tut.Fade(true, 0.3f, 0.5f);

                    lastSquare = squaresInGame[i, j];

                    mTutPanelShowing = true;
                    helpCheck[0] = true;
                    break;
                }

                if (false == helpCheck[1] && squaresInGame[i, j].mType == SquareType.OBSTRUCTED)
                {
                    tut.Setup("TUT_ObstructedTile", "TUT_ObstructedTileInfo");
                    tut.Fade(true, 0.3f, 0.5f);

                    lastSquare = squaresInGame[i, j];

                    mTutPanelShowing = true;
                    helpCheck[1] = true;
                    break;
                }

                if (false == helpCheck[2] && squaresInGame[i, j].mType == SquareType.STICKY)
                {
                    tut.Setup("TUT_ChainedTile", "TUT_ChainedTileInfo");
                    tut.Fade(true, 0.3f, 0.5f);

                    lastSquare = squaresInGame[i, j];

                    mTutPanelShowing = true;
                    helpCheck[2] = true;
                    break;
                }

                if (false == helpCheck[3] && squaresInGame[i, j].mType == SquareType.STICKY_TWICE)
                {
                    tut.Setup("TUT_DoublyChainedTile", "TUT_DoublyChainedTileInfo");
                    tut.Fade(true, 0.3f, 0.5f);

                    lastSquare = squaresInGame[i, j];

                    mTutPanelShowing = true;
                    helpCheck[3] = true;
                    break;
                }

                if (false == helpCheck[4] && squaresInGame[i, j].mType == SquareType.OBSTRUCTED_TWICE)
                {
                    tut.Setup("TUT_DoubleObstructedTile", "TUT_DoubleObstructedTileInfo");
                    tut.Fade(true, 0.3f, 0.5f);

                    lastSquare = squaresInGame[i, j];

                    mTutPanelShowing = true;
                    helpCheck[4] = true;
                    break;
                }

                if (false == helpCheck[5] && squaresInGame[i, j].mType == SquareType.STAR_ESSENCE)
                {
                    tut.Setup("TUT_StarEssence", "TUT_StarEssenceInfo");
                    tut.Fade(true, 0.3f, 0.5f);

                    lastSquare = squaresInGame[i, j];

                    mTutPanelShowing = true;
                    helpCheck[5] = true;
                    break;
                }

                if (false == helpCheck[6] && squaresInGame[i, j].mType == SquareType.STAR_ESSENCE_COVERED)
                {
                    tut.Setup("TUT_StarEssenceCovered", "TUT_StarEssenceCoveredInfo");
                    tut.Fade(true, 0.3f, 0.5f);

                    lastSquare = squaresInGame[i, j];

                    mTutPanelShowing = true;
                    helpCheck[6] = true;
                    break;
                }

                if (false == helpCheck[7] && squaresInGame[i, j].mType == SquareType.INVISIBLE)
                {
                    tut.Setup("TUT_CloudyTile", "TUT_CloudyTileInfo");
                    tut.Fade(true, 0.3f, 0.5f);

                    lastSquare = squaresInGame[i, j];

                    mTutPanelShowing = true;
                    helpCheck[7] = true;
                    break;
                }

                if (false == helpCheck[8] && squaresInGame[i, j].mType == SquareType.LOCK_HOLY_WATER)
                {
                    tut.Setup("TUT_HolyWaterLock", "TUT_HolyWaterLockInfo");
                    tut.Fade(true, 0.3f, 0.5f);

                    lastSquare = squaresInGame[i, j];

                    mTutPanelShowing = true;
                    helpCheck[8] = true;
                    break;
                }

                if (false == helpCheck[9] && squaresInGame[i, j].mType == SquareType.LOCK_RUNE_NORMAL)
                {
                    tut.Setup("TUT_RuneLock", "TUT_RuneLockInfo");
                    tut.Fade(true, 0.3f, 0.5f);

                    lastSquare = squaresInGame[i, j];

                    mTutPanelShowing = true;
                    helpCheck[9] = true;
                    break;
                }

                // All four variants share one flag, so the help shows once for whichever variant
                // is found first.
                if (false == helpCheck[10] && ((squaresInGame[i, j].mType == SquareType.ACHILLES_HEEL_UP)
                    || (squaresInGame[i, j].mType == SquareType.ACHILLES_HEEL_BOT)
                    || (squaresInGame[i, j].mType == SquareType.ACHILLES_HEEL_LEFT)
                    || (squaresInGame[i, j].mType == SquareType.ACHILLES_HEEL_RIGHT)))
                {
                    tut.Setup("TUT_AchillesHeel", "TUT_AchillesHeelInfo");
                    tut.Fade(true, 0.3f, 0.5f);

                    lastSquare = squaresInGame[i, j];

                    mTutPanelShowing = true;
                    helpCheck[10] = true;
                    break;
                }
            }

            // lastSquare is the matched cell; the prompt uses the same indicator and panel
            // placement as the rune helps.
            if (mTutPanelShowing)
            {
                var sqPos = lastSquare.gameObject.transform.position;
                SetupHelpPositionsForSpecialRunes(sqPos, 0.2f);

                mDelayTimer = mDelayTime;
                break;
            }
        }

        // Save data.
        for (int i = 0; i < helpCheck.Length; ++i)
        {
            // Always copied back, so a help shown here is persisted the next time
            // GamePlayHelpUpdate saves.
            mPlayStats.mPlrSaveData.mTutorialSteps[i] = helpCheck[i];
        }

        return mTutPanelShowing;
    }

    private void ShowWinningHelp()
    {
        // Check to see if user is not in gameplay or tutorial is done
        if (PlayHandler.GetPlayState() != PlayHandler.PlayState.GamePlay ||
            mPlayStats.mPlrSaveData.mPlayerStats.mWinningHelpShownThisLevel == true ||
            mPlayStats.mPlrSaveData.mStartHelpFinished == false)
        {
            // At most one winning-condition prompt per level; SceneChangeHandler clears the
            // per-level flag.
            return;
        }

        if (mPlayStats.mPlrSaveData.mHelpIsSkipped == true)
            return;

        // Only the first counter still below 2 is looked at. For example, if the clear-all-tiles
        // count is 1 and the level's condition is MATCH_RUNES, no prompt shows, because the
        // match-runes branch is never reached.
        if (mPlayStats.mPlrSaveData.mWinningCondFlipSquaresCount < 2)
        {
            if (PlayHandler.GetLevelData().mWinningCond == GameWinningCondition.CLEAR_ALL_TILES)
            {
                var winMsg = mHelpWinningCondPanel.GetComponent<TutorialInGamePanel>();
                // Fade is started before Setup fills in the text; both are needed for the message
                // to show.
                winMsg.Fade(true, 0.3f, 0f);
                winMsg.Setup("TUT_ClearAllTiles", "TUT_ClearAllTilesInfo");
                // Each condition's help is shown in at most two levels.
                mPlayStats.mPlrSaveData.mWinningCondFlipSquaresCount++;
                mPlayStats.mPlrSaveData.mPlayerStats.mWinningHelpShownThisLevel = true;
            }
        }
        else if (mPlayStats.mPlrSaveData.mWinningCondMatchRunesCount < 2)
        {
            if (PlayHandler.GetLevelData().mWinningCond == GameWinningCondition.MATCH_RUNES)
            {
                var winMsg = mHelpWinningCondPanel.GetComponent<TutorialInGamePanel>();
                winMsg.Fade(true, 0.3f, 0f);
                winMsg.Setup("TUT_MatchRunes", "TUT_MatchRunesInfo");
                mPlayStats.mPlrSaveData.mWinningCondMatchRunesCount++;
                mPlayStats.mPlrSaveData.mPlayerStats.mWinningHelpShownThisLevel = true;
            }
        }
        else if (mPlayStats.mPlrSaveData.mWinningCondDropRunesCount < 2)
        {
            if (PlayHandler.GetLevelData().mWinningCond == GameWinningCondition.MAKE_RUNE_FALL)
            {
                var winMsg = mHelpWinningCondPanel.GetComponent<TutorialInGamePanel>();
                winMsg.Fade(true, 0.3f, 0f);
                winMsg.Setup("TUT_DropToBottom", "TUT_DropToBottomInfo");
                mPlayStats.mPlrSaveData.mWinningCondDropRunesCount++;
                mPlayStats.mPlrSaveData.mPlayerStats.mWinningHelpShownThisLevel = true;
            }
        }

        // Winning help reuses the shared flag and countdown, so GamePlayHelpUpdate closes it like
        // any other prompt.
        if (mPlayStats.mPlrSaveData.mPlayerStats.mWinningHelpShownThisLevel == true)
        {
            mTutPanelShowing = true;
            mDelayTimer = mDelayTime;
        }
    }

    private void AnimateIndicator()
    {
        if (mShowingIndicator)
        {
            mShowingIndicatorTimer -= Time.deltaTime;

            // The indicator hides itself mDelayTime seconds after setup, even if the panel closes
            // first or stays up.
            if (mShowingIndicatorTimer <= 0f)
            {
                HideGameplayIndicator(0.1f);
                return;
            }

            mFadeInIndicatorTimer -= Time.deltaTime;

            // The pulse starts only after twice the tween time, so it does not fight the scale-in
            // tween.
            if(mFadeInIndicatorTimer <= 0f)
            {
                // The angle grows by π per second, so one pulse lasts 2 s. Example: with
                // mLocalScale 0.25, the scale swings between 0.22 and 0.28.
                mAngle += Time.deltaTime * Mathf.PI;

                float animScale = mLocalScale.x + 0.03f * Mathf.Cos(mAngle);

                mIndicatorGobj.transform.localScale = new Vector3(animScale, animScale, 1f);


                Color spriteColor       = mGlowSpriteRendererIndicator.color;
                // Glow alpha follows 0.1 + 0.5 × cos, ranging from −0.4 to 0.6 over a pulse.
                float animGlowScale     = 0.1f + 0.5f * Mathf.Cos(mAngle);

                mGlowSpriteRendererIndicator.color = new Color(spriteColor.r, spriteColor.g, spriteColor.b,
                                                                animGlowScale);
            }
        }
    }


    private void SetupHelpPositionsForSpecialRunes(Vector3 pRunePos, float pTimer)
    {
        var circleScale = 0.5f;
        // Must run before helpPos is computed, because it sets mLocalScale to 0.5 × 0.5 = 0.25.
        SetupIndicatorGameObject(pRunePos, pTimer, IndicatorType.Circle, circleScale);

        // Example: for a sprite 2 units wide, helpPos moves right by 2 × 0.25 / 16 ≈ 0.031, and
        // SetUIObjectPosition then adds 96 plus half the panel width.
        var helpPos = pRunePos + new Vector3(((mSpriteRendererIndicator.bounds.size.x * mLocalScale.x) / 16), 0f);

        SetUIObjectPosition(helpPos, mTutPanel, PositionMode.Right);
    }

    private void SetupIndicatorGameObject(Vector3 pWorldPos, float pTimer, IndicatorType pType, float pScale)
    {
        Sprite sprite = null;

        if (pType == IndicatorType.Circle)
        {
            sprite = CircleIndicator;
        }
        else if (pType == IndicatorType.LeftArrow)
        {
            sprite = LeftArrow;
        }
        else if (pType == IndicatorType.UpArrow)
        {
            sprite = UpArrow;
        }
        else if (pType == IndicatorType.RightArrow)
        {
            sprite = RightArrow;
        }
        else if (pType == IndicatorType.DownArrow)
        {
            sprite = DownArrow;
        }

        // A sprite field left unassigned in the inspector leaves both renderers with a null
        // sprite.
        mSpriteRendererIndicator.sprite     = sprite;
        mGlowSpriteRendererIndicator.sprite = sprite;

        var aPos = pWorldPos;

        if (pType == IndicatorType.LeftArrow)
        {
            // bounds is read after the sprite swap but before the scale reset below, so it uses
            // the renderer's current world size. Arrows move a quarter of that size times pScale
            // away from the target, opposite to where they point.
            aPos += new Vector3(((mSpriteRendererIndicator.bounds.size.x * pScale) / 4), 0f);
        }
        else if(pType == IndicatorType.RightArrow)
        {
            aPos -= new Vector3(((mSpriteRendererIndicator.bounds.size.x * pScale) / 4), 0f);
        }
        else if (pType == IndicatorType.UpArrow)
        {
            aPos -= new Vector3(0f, ((mSpriteRendererIndicator.bounds.size.y * pScale) / 4), 0f);
        }
        else if (pType == IndicatorType.DownArrow)
        {
            aPos += new Vector3(0f, ((mSpriteRendererIndicator.bounds.size.y * pScale) / 4), 0f);
        }

        mIndicatorGobj.transform.position = aPos;
        // Every setup starts the indicator at scale 3 and shrinks it to the target scale.
        mIndicatorGobj.transform.localScale = new Vector3(3f, 3f, 1f);

        // Example: pScale 0.5 gives a target scale of 0.25 that is reached after pTimer seconds.
        var targetScale = pScale * 0.5f;
        LeanTween.alpha(mIndicatorGobj, 1f, pTimer);
        LeanTween.scale(mIndicatorGobj, new Vector3(targetScale, targetScale, 1f), pTimer);


        // Only the glow's alpha is tweened; its size follows the parent indicator's scale.
        LeanTween.alpha(GameObjGlow, 1f, pTimer);

        mShowingIndicator = true;
        // Sets the auto-hide countdown that AnimateIndicator runs.
        mShowingIndicatorTimer = mDelayTime;
        // Doubling pTimer gives the tween room to finish before the pulse takes over.
        mFadeInIndicatorTimer = pTimer * 2;

        // The pulse in AnimateIndicator oscillates around this scale.
        mLocalScale = new Vector3(targetScale, targetScale, 1f);
    }

    private Vector3 SetupIndicatorGameObject2(Vector3 pWorldPos, float pTimer, IndicatorType pType, float pScale, float pShift)
    {
        float shift = pShift;
        Sprite sprite = null;

        if (pType == IndicatorType.Circle)
        {
            sprite = CircleIndicator;
            shift = 1f;
        }
        else if (pType == IndicatorType.LeftArrow)
        {
            sprite = LeftArrow;
        }
        else if (pType == IndicatorType.UpArrow)
        {
            sprite = UpArrow;
        }
        else if (pType == IndicatorType.RightArrow)
        {
            sprite = RightArrow;
        }
        else if (pType == IndicatorType.DownArrow)
        {
            sprite = DownArrow;
        }

        mSpriteRendererIndicator.sprite = sprite;
        mGlowSpriteRendererIndicator.sprite = sprite;

        var aPos = pWorldPos;

        if (pType == IndicatorType.LeftArrow)
        {
            // Arrows move half the sprite size times shift. With the shift of 2 used by the HOG
            // steps, that is a full sprite width or height.
            aPos += new Vector3(((mSpriteRendererIndicator.bounds.size.x * shift) / 2), 0f);
        }
        else if (pType == IndicatorType.RightArrow)
        {
            aPos -= new Vector3(((mSpriteRendererIndicator.bounds.size.x * shift) / 2), 0f);
        }
        else if (pType == IndicatorType.UpArrow)
        {
            aPos -= new Vector3(0f, ((mSpriteRendererIndicator.bounds.size.y * shift) / 2), 0f);
        }
        else if (pType == IndicatorType.DownArrow)
        {
            aPos += new Vector3(0f, ((mSpriteRendererIndicator.bounds.size.y * shift) / 2), 0f);
        }

        mIndicatorGobj.transform.position = aPos;
        mIndicatorGobj.transform.localScale = new Vector3(3f, 3f, 1f);

        var targetScale = pScale * 0.5f;
        LeanTween.alpha(mIndicatorGobj, 1f, pTimer);
        LeanTween.scale(mIndicatorGobj, new Vector3(targetScale, targetScale, 1f), pTimer);


        LeanTween.alpha(GameObjGlow, 1f, pTimer);

        mShowingIndicator = true;
        mShowingIndicatorTimer = mDelayTime;
        mFadeInIndicatorTimer = pTimer * 2;

        mLocalScale = new Vector3(targetScale, targetScale, 1f);

        // The shifted position is returned so callers can place the panel relative to where the
        // arrow sits.
        return aPos;
    }

    private void HideGameplayIndicator(float pTimer)
    {
        // Calling it when nothing is shown does nothing, so the several close paths can all call
        // it.
        if(mShowingIndicator)
        {
            mShowingIndicator = false;
            mShowingIndicatorTimer = 0f;

            // Running scale or alpha tweens are cancelled first, so a fade-in still in progress
            // cannot undo the fade-out.
            LeanTween.cancel(mIndicatorGobj);
            LeanTween.cancel(GameObjGlow);

            LeanTween.alpha(mIndicatorGobj, 0f, pTimer);
            LeanTween.alpha(GameObjGlow, 0f, pTimer);
        }
    }

    public static bool HelpIsShowing()
    {
        // Needs the surviving instance to exist, or this access throws.
        return _mInstance.mTutPanelShowing;
    }

    public static void RemoveHelp()
    {
        // Zeroing the timer makes GamePlayHelpUpdate close the panel on its next Playing frame,
        // and makes RemoveTutPanel close it on its next frame.
        _mInstance.mDelayTimer = 0f;
    }
}
