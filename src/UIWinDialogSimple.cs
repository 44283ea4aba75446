/*
 * Runs the victory dialog: Show fades it in through Fade, then Update drives a small state machine
 * that pops each earned star in turn with AnimateStar. It then counts the score label up over
 * mCounterTime with BeginUpdateScore and UpdateScore, and finally idles. Every frame, Update also
 * spins the background stars and pulses the title, and it deactivates the object once a fade-out
 * started by Fade(false) ends. mUIObjects is read by fixed index: 0 is the window, 1 the score
 * text, 3 the pulsing icon, 4 the title, 5 and 9 the background stars, and star effects from 6.
 * OnClick closes the dialog and queues an exit or continue event.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIWinDialogSimple : MonoBehaviour, Fadeable
{
    /// <summary>
    /// WaitStateChange counts mStateChangeTimer down, then switches to mNextState and reloads the
    /// timer from mNextStateTimer. Idle has no branch in Update, so the machine stops there.
    /// </summary>
    private enum State {
        WaitStateChange,
        FadingIn,
        StarAnim,
        ScoreAnim,
        Idle,
    }
    public GameObject[] mUIObjects;

    // Animation with a star
    private int mAnimatingStar = 99;
    /// <summary>
    /// Starts in FadingIn, which waits out the mFadeTimer that Show sets through Fade.
    /// </summary>
    private State mState = State.FadingIn;
    private State mNextState = State.FadingIn;
    private bool mIsFadingOut;
    private bool mDieOnFadeout;
    private float mFadeTimer;
    private float mStarAnimTimer;
    private bool mStarAnimActive;
    private int mStarsTotal;

    // StateChg
    private float mStateChangeTimer;
    /// <summary>
    /// Loaded into mStateChangeTimer when WaitStateChange ends; BeginUpdateScore sets it to
    /// mCounterTime so ScoreAnim lasts that long.
    /// </summary>
    private float mNextStateTimer;

    // Animation when showing the score/rainbow star icon
    private float mShownScore;
    private int mCurScore;
    /// <summary>
    /// A rate in points per second, not a total; for example, a score of 800 from a shown 0 over
    /// 0.8s gives 1000.
    /// </summary>
    private int mDiffScore;
    private float mIconAnimTime;
	/// <summary>
	/// Sine phase for the icon pulse; it is reset when the pulse ends.
	/// </summary>
	private float mIconAnimTimeAccu;
    private Transform mIconTform;
    private float mCounterTime = 0.8f; // time it takes to animate the score
    private int mScoreTotal;

    // Animation in the background
    private Transform mBgStar1Tform;
    private Transform mBgStar2Tform;
    private Transform mStarTform;
    private Transform mTitleTform;
    private float mRotateScale = 1f;
    private float mTitleTime;

    private AudioSource mScrollingSfx;

    public void Show(int pStarsTotal, 
                     int pScoreTotal,
                     float pFadeTime)
    {
        Fade(true, pFadeTime, 0f);
        // Keeps FadingIn 0.1s past the tween's end; with pFadeTime 0.5, stars start after 0.6s.
        mFadeTimer += 0.1f;
        mBgStar1Tform = mUIObjects[5].GetComponent<Transform>();
        mBgStar2Tform = mUIObjects[9].GetComponent<Transform>();
        mTitleTform = mUIObjects[4].GetComponent<Transform>();
        mStarsTotal = pStarsTotal;
        mScoreTotal = pScoreTotal;

        AudioManager.PlayMusic("VictoryMusic", false, 0.0f);
        AudioManager.Fade("VictoryMusic", 0.5f, false, 0.0f);
    }

    void OnDestroy()
    {
        // Any exception from stopping the sound is swallowed so destruction proceeds.
        try
        {
            AudioManager.StopMusicSfx("sfx_score_scroll");
        }
        catch (System.Exception)
        {
            // Do nothing
        }
    }

    void Update()
    {
        // Fade out before deactivating
        if (mIsFadingOut == true)
        {
            // The fade-out countdown runs alongside the state machine, not instead of it.
            mFadeTimer -= Time.deltaTime;
            if (mFadeTimer <= 0.0f)
            {
                mIsFadingOut = false;
                gameObject.SetActive(false);
                if (mDieOnFadeout == true)
                {
                    // The object is already inactive here, so destruction only follows when
                    // ToogleDieOnFadeout(true) was called beforehand.
                    Destroy(gameObject, 0.001f);
                }
            }
        }

        // Handle the state machine
        if (mState == State.WaitStateChange)
        {
            mStateChangeTimer -= Time.deltaTime;
            if (mStateChangeTimer <= 0.0f)
            {
                // For example, after BeginUpdateScore this waits 0.1s, then enters ScoreAnim with
                // a 0.8s timer.
                mState = mNextState;
                mStateChangeTimer = mNextStateTimer;
            }
        }
        else if (mState == State.FadingIn)
        {
            mFadeTimer -= Time.deltaTime;
            if (mFadeTimer <= 0.0f)
            {
                // With no stars the star phase is skipped and the score count starts directly.
                if (mStarsTotal >= 1)
                {
                    mState = State.StarAnim;
                    mAnimatingStar = 0;
                    mStarAnimActive = true;
                    AnimateStar(mAnimatingStar, 0.35f);
                }
                else
                {
                    // Start the coin animation
                    BeginUpdateScore();
                    mStateChangeTimer = 0.1f;
                    mState = State.WaitStateChange;
                    mNextState = State.ScoreAnim;
                }
            }
        }
        else if (mState == State.StarAnim)
        {
            if (mAnimatingStar < mStarsTotal)
            {
                if (mStarAnimActive == true)
                {
                    // mRotateScale is negative, so over the star timer this undoes the 240 degrees
                    // that AnimateStar applied.
                    mStarTform.Rotate(new Vector3(0f, 0f, Time.deltaTime * mRotateScale), Space.Self);
                    mStarAnimTimer -= Time.deltaTime;
                    if (mStarAnimTimer <= 0.0f)
                    {
                        mStarAnimActive = false;
                        // Frame steps overshoot the timer, so the rotation is snapped back to
                        // exact zero.
                        mStarTform.localRotation = Quaternion.identity;
                    }
                }
                else
                {
                    // Increase the star counter
                    mAnimatingStar++;
                    // The counter is raised before this check, so the score starts right after the
                    // last star finishes.
                    if (mAnimatingStar == mStarsTotal)
                    {
                        // Start the coin animation
                        BeginUpdateScore();
                        mStateChangeTimer = 0.1f;
                        mState = State.WaitStateChange;
                        mNextState = State.ScoreAnim;
                    }
                    else
                    {
                        // Keep animating
                        mStarAnimActive = true;
                        AnimateStar(mAnimatingStar, 0.35f);
                    }
                }
            }
        }
        else if (mState == State.ScoreAnim)
        {
            mStateChangeTimer -= Time.deltaTime;
            // Runs before the timer is reset, so on the frame the timer expires the label shows
            // the exact final score.
            UpdateScore(Time.deltaTime);
            if (mStateChangeTimer <= 0.0f)
            {
                // The timer reloaded on entering Idle is the stale mNextStateTimer, which Idle
                // ignores.
                mStateChangeTimer = 0.105f;
                mState = State.WaitStateChange;
                mNextState = State.Idle;
            }
        }
        
        // Background animation
        float lRotateAmount = Time.deltaTime * 4f;
        mBgStar1Tform.Rotate(new Vector3(0f, 0f, lRotateAmount), Space.Self);
        mBgStar2Tform.Rotate(new Vector3(0f, 0f, -lRotateAmount * 0.5f), Space.Self);

        mTitleTime += Time.deltaTime;
        // The title scale oscillates between 0.9 and 1.1, with a period of about 6.28s.
        float lScale = 1f + 0.1f * Mathf.Sin(mTitleTime);
        mTitleTform.localScale = new Vector3(lScale, lScale, 1f);

        // Icon animation
        if (mIconAnimTime > 0f)
        {
            mIconAnimTime -= Time.deltaTime;
            
            if (mIconAnimTime <= 0.0f)
            {
                mIconTform.localScale = Vector3.one;
				mIconAnimTimeAccu = 0f;

                // The looping scroll sound ends together with the icon pulse.
                if (mScrollingSfx != null)
                {
                    if (AudioManager.IsInitialized())
                    {
                        AudioManager.StopMusicSfx("sfx_score_scroll");
                    }
                    mScrollingSfx = null;
                }
            }
            else
            {
				// A rate of 16 radians per second gives a scale between 0.8 and 1.0, cycling about
				// every 0.39s.
				mIconAnimTimeAccu += Time.deltaTime * 16;
				float s = 0.9f + 0.1f * Mathf.Sin(mIconAnimTimeAccu);
				mIconTform.localScale = new Vector3(s, s, 1f);
            }
        }
    }

    /// <summary>
    /// Both directions set mFadeTimer to pTimer + pDelay; only fade-out sets mIsFadingOut, while
    /// fade-in relies on the FadingIn state to consume the timer.
    /// </summary>
    public void Fade(bool pFadeIn, float pTimer, float pDelay)
    {
        if (pFadeIn == true)
        {
            try
            {
                if (AudioManager.IsInitialized())
                {
                    AudioManager.PlaySfx("sfx_level_stats_fadein", -1, 0f);
                }
            }
            catch (System.Exception)
            {
                // Do nothing
            }

            gameObject.SetActive(true);

            LeanTween.alphaCanvas(gameObject.GetComponent<CanvasGroup>(), 1f, pTimer).setDelay(pDelay);
            RectTransform lWindowRectTform = mUIObjects[0].GetComponent<RectTransform>();
            // The window starts at half size and grows with easeOutBack over 95% of the fade, so
            // it settles just before the alpha does.
            lWindowRectTform.localScale = new Vector3(0.5f, 0.5f, 1f);
            LeanTween.scale(lWindowRectTform, new Vector3(1f, 1f, 1f), pTimer * 0.95f).setDelay(pDelay).setEase(LeanTweenType.easeOutBack);
            mFadeTimer = pTimer + pDelay;
        }
        else
        {
            if (mScrollingSfx != null)
            {
                if (AudioManager.IsInitialized())
                {
                    AudioManager.StopMusicSfx("sfx_score_scroll");
                }
                // Both the manager's copy and the returned source are stopped.
                mScrollingSfx.Stop();
                mScrollingSfx = null;
            }

            if (AudioManager.IsInitialized())
            {
                AudioManager.PlaySfx("sfx_level_stats_fadeout", -1, 0f);
            }

            // Alpha reaches zero at 90% of pTimer, while the shrink uses the full pTimer; Update
            // deactivates only after pTimer + pDelay.
            LeanTween.alphaCanvas(gameObject.GetComponent<CanvasGroup>(), 0f, pTimer * 0.9f).setDelay(pDelay);
            LeanTween.scale(mUIObjects[0].GetComponent<RectTransform>(), new Vector3(0.5f, 0.5f, 1f), pTimer).setDelay(pDelay).setEase(LeanTweenType.easeInBack);
            mIsFadingOut = true;
            mFadeTimer = pTimer + pDelay;
        }
    }

    /// <summary>
    /// Must be called before the fade-out ends to have any effect.
    /// </summary>
    public void ToogleDieOnFadeout(bool pDieOnFadeOut)
    {
        mDieOnFadeout = pDieOnFadeOut;
    }

    public void AnimateStar(int aStarNum, float pFadeTime)
    {
        mStarAnimTimer = pFadeTime;

        // Star effects sit consecutively from index 6, one per star number.
        GameObject lStarEffect = mUIObjects[6 + aStarNum];
        mStarTform = lStarEffect.GetComponent<Transform>();
        mStarTform.localScale = new Vector3(0.1f, 0.1f, 1f);

        float lInitRotation = 240f;
        mStarTform.Rotate(new Vector3(0f, 0f, lInitRotation), Space.Self);

        // For 0.35s this gives about -685.7 degrees per second, exactly cancelling the initial
        // turn.
        mRotateScale = -lInitRotation / pFadeTime;

        // Animate the star with a "LeanTween" library
        LeanTween.alphaCanvas(lStarEffect.GetComponent<CanvasGroup>(), 1f, pFadeTime * 0.8f);
        RectTransform lStarTform = lStarEffect.GetComponent<RectTransform>();
        LeanTween.scale(lStarTform, new Vector3(1.2f, 1.2f, 1f), pFadeTime * 0.96f).setEase(LeanTweenType.easeInQuad);
        
        // The star grows to 1.2 over 96% of pFadeTime, then settles to 1 in this shorter tween
        // (about 0.064s for 0.35), which starts once pFadeTime has elapsed.
        float lTime = pFadeTime / 1.1f * 0.2f;
        LeanTween.scale(lStarTform, new Vector3(1f, 1f, 1f), lTime).setEase(LeanTweenType.easeOutQuad).setDelay(pFadeTime);

        if (AudioManager.IsInitialized())
        {
            AudioManager.PlaySfx("sfx_star_appears", -1, 0f);
        }
    }

    public void BeginUpdateScore()
    {
        Text lScoreLabel = mUIObjects[3].GetComponent<Text>();
        mCurScore = mScoreTotal;
        // The cast truncates, so the rate can fall slightly short; UpdateScore shows mCurScore
        // exactly once the timer expires.
        mDiffScore = (int)((mCurScore - mShownScore) / mCounterTime);
        // The icon pulse and the looping sound are both tied to the count duration.
        mIconAnimTime = mCounterTime;
        mIconTform = lScoreLabel.GetComponent<Transform>();
        mNextStateTimer = mCounterTime;

        if (AudioManager.IsInitialized())
        {
            mScrollingSfx = AudioManager.PlaySfxLooped("sfx_score_scroll", 0f);
        }
    }

    public void UpdateScore(float pDt)
    {
        Text lScoreLabel = mUIObjects[1].GetComponent<Text>();
        if (mStateChangeTimer > 0.0f)
        {
            // mShownScore persists between counts, so a later BeginUpdateScore counts from the
            // last shown value.
            mShownScore += mDiffScore * pDt;
            lScoreLabel.text = ((int)mShownScore).ToString();
        }
        else
        {
            lScoreLabel.text = mCurScore.ToString();
        }
    }

    /// <summary>
    /// Both branches start the 0.3s fade-out; pId 1 exits the game and any other value continues to
    /// the next level.
    /// </summary>
    public void OnClick(int pId)
    {
        if (AudioManager.IsInitialized())
        {
            AudioManager.PlaySfx("ui_button_click_big", -1, 0f);
        }
        Fade(false, 0.3f, 0f);

        // Exit game
        if (pId == 1)
        {
            GameEventManagerIc.EnqueueEvent("WinDialogExitGame", "windialog");
            return;
        }

        // The tower scroll duration is returned and passed along as the event payload.
        var lScrollTime = TowerGenerator.UpdateAndScrollTower(true);
        // Proceed to next level, it initializes the puzzle
        GameEventManagerIc.EnqueueEvent("WinDialogContinueGame", lScrollTime);
    }
}
