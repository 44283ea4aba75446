/*
 * Builds and runs one sliding-block puzzle. LoadSliderData parses a JSON level file into mSliders.
 * Init then picks an easy or medium layout, instantiates the board prefab, and adds one slider
 * prefab per entry at positions taken from the snap tables, hidden at zero scale. SlideInBoard
 * tweens the board in and hands off to the board's StartGame, which later calls the static
 * AnimFinished to set mInit, so Update starts forwarding the pause state. Won and Lost set
 * mGameEnded, report to MiniGameManager and run RemoveBoard, which animates the board away and
 * destroys it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SliderBoardManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake; every static method here dereferences it, so they rely on this manager
    /// having woken and still being the latest one.
    /// </summary>
    private static SliderBoardManager mInstance;

    //public variables to be linked from the board itself

    public SpriteRenderer mBackground;
    public GameObject mMainHorizontalSlider;
    public GameObject m2HSlider;
    public GameObject m2VSlider;
    public GameObject m3HSlider;
    public GameObject m3VSlider;
    public GameObject mSliderGameBoard;
    public ParticleSystem mPsys;

    /// <summary>
    /// Once true, Update keeps the board paused and SkipMinigame events are ignored.
    /// </summary>
    private bool mGameEnded;
    /// <summary>
    /// Stays false until AnimFinished, so Update does nothing while the board is still animating
    /// in.
    /// </summary>
    private bool mInit;

    //locator arrays to map the potential snapping locations for sliders

    private float[] mTwoBlockHorizontalX = new float[] { -354.5f, -236.5f, -118.5f, -0.5f, 117.5f, 235.5f };
    /// <summary>
    /// The three-block values lie halfway between neighbouring two-block values (e.g. -295.5 is
    /// halfway between -354.5 and -236.5), so a size 3 slider centres one cell further on.
    /// </summary>
    private float[] mThreeBlockHorizontalX = new float[] { -295.5f, -177.5f, -59.5f, 58.5f, 176.5f };
    /// <summary>
    /// Vertical counterparts of the horizontal tables, used as Y for vertical sliders of size 2 and
    /// 3.
    /// </summary>
    private float[] mTwoBlockVerticalY = new float[] { -290.5f, -172.5f, -54.5f, 63.5f, 181.5f, 299.5f };
    private float[] mThreeBlockVerticalY = new float[] { -232.5f, -114.5f, 3.5f, 121.5f, 239.5f };

    /// <summary>
    /// One Y per row, top to bottom, 118 apart; used as the Y of every horizontal slider via mYIx.
    /// </summary>
    private float[] mHorizontalY = new float[] { 359.0f, 241.0f, 123.0f, 5.0f, -113.0f, -231.0f, -349.0f };
    /// <summary>
    /// One X per column, left to right, 118 apart; used as the X of every vertical slider via mXIx.
    /// </summary>
    private float[] mVerticalX = new float[] { -414.0f, -296.0f, -178.0f, -60.0f, 58.0f, 176.0f, 294.0f };

    private void Awake()
    {
        mInstance = this;
    }

    private AllSliderGameData mSliders;
    private SliderController mActiveSliderBoard;

    private void Start()
    {
        AddEventHandlers();
    }

    private void OnDestroy()
    {
        RemoveEventHandlers();
    }

    /// <summary>
    /// how many slider boards designed
    /// </summary>
    /// <param name="pDifficulty"></param>
    /// <returns></returns>
    public int GetSliderLevelNum(bool pDifficulty)
    {
        // True counts the medium list, false the easy list; a list absent from the JSON counts as
        // 0.
        if (pDifficulty)
        {
            if (mSliders.mMediumSliderGames == null)
            {
                return 0;
            }
            return mSliders.mMediumSliderGames.Count;
        }
        if (mSliders.mEasySliderGames == null)
        {
            return 0;
        }
        return mSliders.mEasySliderGames.Count;
    }

    /// <summary>
    /// load specific level
    /// </summary>
    /// <param name="pAssetFileName">slider level file</param>

    public void LoadSliderData(string pAssetFileName)
    {
        // Resources.Load takes a path relative to a Resources folder, without file extension.
        var tAsset = Resources.Load(pAssetFileName) as TextAsset;

        // A missing or empty asset leaves mSliders unchanged and returns to the level map.
        if (tAsset == null || string.IsNullOrEmpty(tAsset.text))
        {
            MiniGameManager.BackToLevelMap();
            return;
        }

        try
        {
            mSliders = JsonUtility.FromJson<AllSliderGameData>(tAsset.text);
        }
        catch (Exception tExp)
        {
            // Only the stack trace is logged, not the exception message.
            GenLog.LogError("Couldn't convert to Object, Stack Trace = {0}", tExp.StackTrace);
            MiniGameManager.BackToLevelMap();
        }
    }

    /// <summary>
    /// generate one slider game
    /// </summary>
    /// <param name="pDifficult">hard or easy level</param>
    /// <param name="pIx">desired level of that hardness (-1 for random)</param>

    public void Init(bool pDifficult, int pIx)
    {
        // This instance is replaced by the chosen list entry below.
        SliderGameData tData = new SliderGameData();

        if (pDifficult)
        {
            // Any out-of-range index, including -1, picks at random; the int Random.Range excludes
            // its max, so a count of 5 gives 0 to 4.
            if ((pIx < 0) || (pIx >= mSliders.mMediumSliderGames.Count))
            {
                pIx = UnityEngine.Random.Range(0, mSliders.mMediumSliderGames.Count);
            }
            tData = mSliders.mMediumSliderGames[pIx];
        }
        else
        {
            if ((pIx < 0) || (pIx >= mSliders.mEasySliderGames.Count))
            {
                pIx = UnityEngine.Random.Range(0, mSliders.mEasySliderGames.Count);
            }
            tData = mSliders.mEasySliderGames[pIx];
        }

        // worldPositionStays false keeps the prefab's local transform under this manager.
        GameObject tBoard = Instantiate(mSliderGameBoard, transform, false);
        mActiveSliderBoard = tBoard.GetComponent<SliderController>();
        mActiveSliderBoard.mDifficulty = pDifficult ? 1 : 0;

        //delegator for slider position: simulating a jigsaw puzzle by having just one slider for every slider size

        foreach (var tObj in tData.mSliderObjects)
        {
            // Size picks the X or Y table and the indices come from the level data, e.g. a
            // horizontal size 2 slider with mXIx 0 and mYIx 3 lands at (-354.5, 5).
            if (tObj.mHoriz == true)
            {
                if (tObj.mSize == 3)
                {
                    tBoard = Instantiate(m3HSlider, mActiveSliderBoard.mSliderParent, false);
                    tBoard.transform.localPosition = new Vector2(mThreeBlockHorizontalX[tObj.mXIx], mHorizontalY[tObj.mYIx]);
                }
                else
                {
                    // The main prefab is chosen only in the size-2 branch; a size-3 entry flagged
                    // main gets the ordinary 3H prefab.
                    if (tObj.mMain)
                    {
                        tBoard = Instantiate(mMainHorizontalSlider, mActiveSliderBoard.mSliderParent, false);
                    }
                    else
                    {
                        tBoard = Instantiate(m2HSlider, mActiveSliderBoard.mSliderParent, false);
                    }
                    tBoard.transform.localPosition = new Vector2(mTwoBlockHorizontalX[tObj.mXIx], mHorizontalY[tObj.mYIx]);
                }
            }
            else
            {
                if (tObj.mSize == 3)
                {
                    tBoard = Instantiate(m3VSlider, mActiveSliderBoard.mSliderParent, false);
                    tBoard.transform.localPosition = new Vector2(mVerticalX[tObj.mXIx], mThreeBlockVerticalY[tObj.mYIx]);
                }
                else
                {
                    tBoard = Instantiate(m2VSlider, mActiveSliderBoard.mSliderParent, false);
                    tBoard.transform.localPosition = new Vector2(mVerticalX[tObj.mXIx], mTwoBlockVerticalY[tObj.mYIx]);
                }
            }

            var tSlider = tBoard.GetComponent<SliderObject>();
            tSlider.mSize = tObj.mSize;
            tSlider.mHorizontal = tObj.mHoriz;
            tSlider.mIsMain = tObj.mMain;
            // Disabled so hidden sliders cannot block moves; StartGame re-enables each collider
            // when its scale-in tween completes.
            tSlider.mCollider.enabled = false;
            mActiveSliderBoard.mAllSliders.Add(tSlider);
            // Zero scale hides the slider until StartGame scales it to one.
            tBoard.transform.localScale = Vector3.zero;
        }

        SlideInBoard();
        GameEventManagerIc.EnqueueEvent("BoardSlidingIn", 0.1f);
    }

    void SlideInBoard()
    {
        // Start pose is upside down, at 0.2 scale and off to the lower right; after 0.5 s all
        // three tweens run for 0.8 s back to upright, full scale and local (0, -30).
        transform.Rotate(0f, 0f, 180f);
        transform.localScale = new Vector3(0.2f, 0.2f, 1f);
        transform.position = new Vector3(1280f, -900f, 0f);

        //scale the slider board and its children

        LeanTween.scale(gameObject, Vector3.one, 0.8f).setEase(LeanTweenType.easeOutQuad).setDelay(0.5f);
        LeanTween.rotateZ(gameObject, 0f, 0.8f).setEase(LeanTweenType.easeOutQuad).setDelay(0.5f);
        // StartGame is chained to the move tween only, which ends together with the other two.
        LeanTween.moveLocal(gameObject, new Vector3(0f, -30f, 0f), 0.8f).setEase(LeanTweenType.easeOutQuad).setDelay(0.5f).setOnComplete(mActiveSliderBoard.StartGame);
    }

    private void Update()
    {
        //pause/unpause a game - in case a puzzle/reward is earned

        if (mInit)
        {
            // Runs every frame after AnimFinished, so it overrides any other PauseUnPause call:
            // the board is active only while the mini game is unpaused and not ended.
            mActiveSliderBoard.PauseUnPause(mInit && !MiniGameManager.IsPaused() && !mGameEnded);
        }
    }

    /// <summary>
    /// Reached from MoveMade(true) or a SkipMinigame event; setting mGameEnded makes Update pause
    /// the board from the next frame.
    /// </summary>
    private void Won()
    {
        mGameEnded = true;
        GameEventManagerIc.EnqueueEvent("SliderGameCleared", "");
        MiniGameManager.GameEnded(true);
        // The particles play during the 3 s wait at the start of RemoveBoard.
        mPsys.Play();
        StartCoroutine(RemoveBoard());
    }

    public void Lost()
    {
        mActiveSliderBoard.PauseUnPause(false);
        mGameEnded = true;
        MiniGameManager.GameEnded(false);
        StartCoroutine(RemoveBoard());
    }

    /// <summary>
    /// remove board with a small delay (to let the particle effect play for a while) and an animation
    /// </summary>
    /// <returns></returns>

    private IEnumerator RemoveBoard()
    {
        // Timeline: wait 3 s, then a 1.8 s shrink to 0.2 and move back off-screen, with a -720
        // degree spin set over 2.7 s.
        yield return new WaitForSeconds(3.0f);
        float tDur = 1.8f;
        float tDelay = 0.9f;
        float tTinyScale = 0.2f;

        GameEventManagerIc.EnqueueEvent("SfxRemoveBoard", "");
        LeanTween.scale(gameObject, new Vector3(tTinyScale, tTinyScale, 1), tDur).setEase(LeanTweenType.easeInQuad);
        LeanTween.rotateAroundLocal(gameObject, Vector3.forward, -720.0f, tDur + tDelay).setEase(LeanTweenType.easeInQuad);
        LeanTween.moveLocal(gameObject, new Vector3(1280f, -900f, 0f), tDur).setEase(LeanTweenType.easeInCubic);
        yield return new WaitForSeconds(tDur);
        GameEventManagerIc.EnqueueEvent("FinishedRemoveBoard", "");
        // Destroying the object runs OnDestroy, which unregisters the SkipMinigame handler.
        Destroy(gameObject);
    }

    private void AddEventHandlers()
    {
        // Registered in Start and removed in OnDestroy, so the handler lives exactly as long as
        // this object.
        GameEventManagerIc.AddHandler("SkipMinigame", SliderEventHandler);
    }

    private void RemoveEventHandlers()
    {
        GameEventManagerIc.RemoveHandler("SkipMinigame", SliderEventHandler);
    }

    private void SliderEventHandler(GameEventIc pEvent)
    {
        // A skip after the game has ended is ignored, so Won runs at most once from this path.
        if ((pEvent.mEventType == "SkipMinigame") && (!mGameEnded))
        {
            Won();
        }
    }

    //called from the slider board, after the entry animation

    public static void AnimFinished()
    {
        GameEventManagerIc.EnqueueEvent("PlaySfxLevelStart", "Slider");
        GameEventManagerIc.EnqueueEvent("ShowMiniGameHelpIfRequired", "Slider");
        GameEventManagerIc.EnqueueEvent("PopUpText", 0);
        // From here Update starts driving the board's pause state.
        mInstance.mInit = true;
    }

    //called from the slider objects

    public static void MoveMade(bool pFinal = false)
    {
        // Without pFinal nothing happens; OnMouseUp calls this after every drag.
        if (pFinal)
        {
            mInstance.Won();
            return;
        }
    }

    /// <summary>
    /// array of all in-game locations used by slider objects
    /// </summary>
    /// <param name="pType"></param>
    /// <returns></returns>
    public static float[] GetLocationArray(string pType)
    {
        // Matches exact, case-sensitive names and returns the manager's own arrays, so a caller
        // changing an element changes snapping for everyone; unknown names give null.
        if (pType.Equals("TwoBlockHorizontalX"))
        {
            return mInstance.mTwoBlockHorizontalX;
        }
        else if (pType.Equals("ThreeBlockHorizontalX"))
        {
            return mInstance.mThreeBlockHorizontalX;
        }
        else if (pType.Equals("TwoBlockVerticalY"))
        {
            return mInstance.mTwoBlockVerticalY;
        }
        else if (pType.Equals("ThreeBlockVerticalY"))
        {
            return mInstance.mThreeBlockVerticalY;
        }
        else if (pType.Equals("HorizontalY"))
        {
            return mInstance.mHorizontalY;
        }
        else if (pType.Equals("VerticalX"))
        {
            return mInstance.mVerticalX;
        }

        return null;
    }
}
