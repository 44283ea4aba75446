/*
 * Plays a victory dialog that fades and scales the panel in, spins in the earned stars one at a
 * time, then counts the score and then the gold up on screen. While a value counts, its icon
 * pulses and a looped scrolling sound plays. Update runs a state machine: WaitStateChange holds
 * for mStateChangeTimer, then enters mNextState with the timer loaded from mStateChangeTimer2.
 * Each Begin method sets a target, a per-second rate and that phase length, and the matching
 * Update method advances the shown value. A first click replaces the counting with a door panel
 * coroutine; a later click, or the end of that coroutine, fades the dialog out and enqueues a game
 * event.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
 
public class UIWinDialog : MonoBehaviour, Fadeable
{
	/// <summary>
	/// Elements are used by fixed index: 0 is the panel scaled on fade-in, 1 to 5 are the counter
	/// texts, 7 to 11 are pulsed while counting, 12 is the title, 13 and 17 are the rotating
	/// background stars, 14 to 16 are the earned stars, 18 holds particles, 19 is the trophy panel
	/// and 20 is the door panel.
	/// </summary>
	public GameObject[] mUIObjects;
 
	private bool mIsFadingOut;
	private bool mDieOnFadeout;
	private float mFadeTimer;
	private float mStarAnimTimer;
	private bool mStarAnimActive;
	private float mStateChangeTimer;
	private float mStateChangeTimer2;
	private float mShownScore;
	private float mShownWood;
	private float mShownIron;
	private float mShownStone;
	private float mShownGold;
	private int mCurScore;
	private int mCurWood;
	private int mCurIron;
	private int mCurStone;
	private int mCurGold;
	private int mDiffScore;
	private int mDiffWood;
	private int mDiffIron;
	private int mDiffStone;
	private int mDiffGold;
	private float mIconAnimTime;
	private float mIconAnimTimeAccu;
	private Transform mIconTform;
	private int mScoreNum;
	private int mWoodNum;
	private int mIronNum;
	private int mStoneNum;
	private int mGoldNum;
 
	private int mAnimatingStar = 99;
	private Transform mBgStar1Tform;
	private Transform mBgStar2Tform;
	private Transform mStarTform;
	private Transform mTitleTform;
	private float mTitleTime;
 
	private State mState = State.FadingIn;
	private State mNextState = State.FadingIn;
	private int mStarsTotal;
	/// <summary>
	/// Length in seconds of each counting phase and of the icon pulse; every per-second rate is
	/// derived from it.
	/// </summary>
	private float mCounterTime = 0.8f;
	/// <summary>
	/// Degrees per second that Update applies to the star being animated; AnimateStar sets it.
	/// </summary>
	private float mRotateScale = 1f;
	private AudioSource mScrollingSfx;
 
	/// <summary>
	/// Order matters: OnClick treats any state below DisplayDoor as not yet showing the door.
	/// </summary>
	enum State
	{
		WaitStateChange,
		FadingIn,
		StarAnim,
		ScoreAnim,
		WoodAnim,
		IronAnim,
		StoneAnim,
		GoldAnim,
		Idle,
		DisplayDoor,
	}
 
	/// <summary>
	/// Runs each time the object becomes active. It loads the score and the current level's
	/// resource counts from the saved stats, then starts the fade-in.
	/// </summary>
	void OnEnable()
	{
		PlayStatsIc lSStats = GameManagerIc.GetPlayStats();
		int lLevelId = GameManagerIc.GetCurrentLevel();
 
		// With no stats entry for the current level it returns before loading any field or
		// starting the fade.
		if ( lSStats.mPlrSaveData.mPlayerStats.mLevelStats.Count <= lLevelId )
		{
			return;
		}
 
		PlayerStatsPerLevel lSLevelStats = lSStats.mPlrSaveData.mPlayerStats.mLevelStats[lLevelId];
 
		mScoreNum = lSStats.mScore;
		mWoodNum = lSLevelStats.mCountWoodCollected;
		mIronNum = lSLevelStats.mCountIronCollected;
		mStoneNum = lSLevelStats.mCountStoneCollected;
		mGoldNum = 100;
		Fade( true, 0.5f, 0 );
		// The extra 0.1 s keeps FadingIn waiting a little past the end of the fade tweens before
		// the first star appears.
		mFadeTimer += 0.1f;
 
		// Cached here because Update rotates and scales these every frame.
		mBgStar1Tform = mUIObjects[13].GetComponent<Transform>();
		mBgStar2Tform = mUIObjects[17].GetComponent<Transform>();
		mTitleTform = mUIObjects[12].GetComponent<Transform>();
 
		mStarsTotal = (int)lSStats.mStars;
 
		AudioManager.PlayMusic( "VictoryMusic" );
		AudioManager.Fade( "VictoryMusic", 0.5f );
	}
 
	/// <summary>
	/// Entry point for callers that supply the values; unlike OnEnable it leaves the wood, iron and
	/// stone counts as they are. A dialog shown again starts over from the fade-in with its counters
	/// at 0.
	/// </summary>
	public void Show( int pStarsTotal, int pScoreTotal, float pFadeTime )
	{
		mState = State.FadingIn;
		mShownScore = mShownWood = mShownIron = mShownStone = mShownGold = 0;
		// Fade activates the object, so a dialog that was inactive runs OnEnable inside this call;
		// the star and score assignments below come after it and take precedence.
		Fade( true, pFadeTime, 0.0f );
		mFadeTimer += 0.1f;
 
		mBgStar1Tform = mUIObjects[13].GetComponent<Transform>();
		mBgStar2Tform = mUIObjects[17].GetComponent<Transform>();
		mTitleTform = mUIObjects[12].GetComponent<Transform>();
 
		mStarsTotal = pStarsTotal;
		mScoreNum = pScoreTotal;
		mGoldNum = 100;
 
		AudioManager.PlayMusic( "VictoryMusic" );
		AudioManager.Fade( "VictoryMusic", 0.5f );
	}
 
	/// <summary>
	/// Stops the looped counter sound if the dialog is destroyed mid-count.
	/// </summary>
	private void OnDestroy()
	{
		AudioManager.StopMusicSfx( "sfx_score_scroll" );
	}
 
	void Update()
	{
		// The fade-out runs alongside the state machine; once the object is deactivated, Unity
		// stops calling Update.
		if ( mIsFadingOut )
		{
			mFadeTimer -= Time.deltaTime;
 
			if ( mFadeTimer <= 0.0f )
			{
				mIsFadingOut = false;
				gameObject.SetActive( false );
 
				if ( mDieOnFadeout )
				{
					Destroy( gameObject, 0.001f );
				}
			}
		}
 
		// mStateChangeTimer2 was set by the preceding Begin method to the next phase's length, so
		// that phase's timer starts full.
		if ( mState == State.WaitStateChange )
		{
			mStateChangeTimer -= Time.deltaTime;
 
			if ( mStateChangeTimer <= 0 )
			{
				mState = mNextState;
				mStateChangeTimer = mStateChangeTimer2;
			}
		}
		else if ( mState == State.FadingIn )
		{
			mFadeTimer -= Time.deltaTime;
 
			if ( mFadeTimer <= 0.0f )
			{
				// With no stars the star phase is skipped, and the score count starts after a 0.1
				// s pause.
				if ( mStarsTotal > 0 )
				{
					mState = State.StarAnim;
					mAnimatingStar = 0;
					mStarAnimActive = true;
					AnimateStar( mAnimatingStar, 0.35f );
				}
				else
				{
					BeginUpdateScore();
					mStateChangeTimer = 0.1f;
					mState = State.WaitStateChange;
					mNextState = State.ScoreAnim;
				}
			}
		}
		else if ( mState == State.StarAnim )
		{
			// Each star spins until its timer ends, then the next one starts. With 2 stars, star 0
			// spins, mAnimatingStar becomes 1 and star 1 spins, then it becomes 2 and the score
			// count begins.
			if ( mAnimatingStar < mStarsTotal )
			{
				if ( mStarAnimActive )
				{
					mStarTform.Rotate( new Vector3( 0, 0, Time.deltaTime * mRotateScale ), Space.World );
					mStarAnimTimer -= Time.deltaTime;
 
					if ( mStarAnimTimer <= 0 )
					{
						mStarAnimActive = false;
						// The summed frame steps can overshoot by up to one frame, so the rotation
						// is reset to leave the star upright.
						mStarTform.localRotation = Quaternion.identity;
					}
				}
				else
				{
					mAnimatingStar++;
 
					if ( mAnimatingStar == mStarsTotal )
					{
						BeginUpdateScore();
						mStateChangeTimer = 0.1f;
						mState = State.WaitStateChange;
						mNextState = State.ScoreAnim;
					}
					else
					{
						mStarAnimActive = true;
						AnimateStar( mAnimatingStar, 0.35f );
					}
				}
			}
		}
		else if ( mState == State.ScoreAnim )
		{
			mStateChangeTimer -= Time.deltaTime;
 
			// UpdateScore runs before the timer is reset, so on the frame the timer expires it
			// writes the exact final value.
			UpdateScore( Time.deltaTime );
 
			if ( mStateChangeTimer <= 0 )
			{
				// The 0.105 s wait separates the score count from the gold count. BeginUpdateGold
				// runs now so the gold phase length is loaded when the wait ends.
				mStateChangeTimer = 0.105f;
				mState = State.WaitStateChange;
				BeginUpdateGold();
				mNextState = State.GoldAnim;
			}
		}
		else if ( mState == State.WoodAnim )
		{
			mStateChangeTimer -= Time.deltaTime;
 
			if ( mStateChangeTimer <= 0 )
			{
				mStateChangeTimer = 0.105f;
				mState = State.WaitStateChange;
				BeginUpdateIron();
				mNextState = State.IronAnim;
			}
 
			UpdateWood( Time.deltaTime );
		}
		else if ( mState == State.IronAnim )
		{
			mStateChangeTimer -= Time.deltaTime;
 
			if ( mStateChangeTimer <= 0 )
			{
				mStateChangeTimer = 0.105f;
				mState = State.WaitStateChange;
				BeginUpdateStone();
				mNextState = State.StoneAnim;
			}
 
			UpdateIron( Time.deltaTime );
		}
		else if ( mState == State.StoneAnim )
		{
			mStateChangeTimer -= Time.deltaTime;
 
			if ( mStateChangeTimer <= 0 )
			{
				mStateChangeTimer = 0.105f;
				mState = State.WaitStateChange;
				BeginUpdateGold();
				mNextState = State.GoldAnim;
			}
 
			UpdateStone( Time.deltaTime );
		}
		else if ( mState == State.GoldAnim )
		{
			mStateChangeTimer -= Time.deltaTime;
			mStateChangeTimer2 = mCounterTime;
 
			if ( mStateChangeTimer <= 0 )
			{
				// UpdateGold still runs on this frame with the timer at or below zero, so it
				// writes the final gold value.
				mState = State.Idle;
			}
 
			UpdateGold( Time.deltaTime );
		}
		else if ( mState == State.Idle )
		{
		}
 
		// In every state, the background stars turn at 4 and -2 degrees per second, and the title
		// pulses between 0.9 and 1.1 scale over about 6.3 s.
		float lRotateBg = Time.deltaTime * 4;
		mBgStar1Tform.Rotate( new Vector3( 0, 0, lRotateBg ), Space.World );
		mBgStar2Tform.Rotate( new Vector3( 0, 0, -lRotateBg / 2 ), Space.World );
 
		mTitleTime += Time.deltaTime;
		float lTitleScale = 1 + 0.1f * Mathf.Sin( mTitleTime );
		mTitleTform.localScale = new Vector3( lTitleScale, lTitleScale, 1 );
 
		// The counted value's icon pulses between 0.8 and 1.0 scale for mCounterTime. Then it is
		// restored and the looped counter sound stops.
		if ( mIconAnimTime > 0 )
		{
			mIconAnimTime -= Time.deltaTime;
 
			if ( mIconAnimTime <= 0 )
			{
				mIconTform.localScale = Vector3.one;
				mIconAnimTimeAccu = 0;
 
				if ( mScrollingSfx != null )
				{
					AudioManager.StopMusicSfx( "sfx_score_scroll" );
					mScrollingSfx = null;
				}
			}
			else
			{
				mIconAnimTimeAccu += Time.deltaTime * 16;
				float lIconScale = 0.9f + 0.1f * Mathf.Sin( mIconAnimTimeAccu );
				mIconTform.localScale = new Vector3( lIconScale, lIconScale, 1 );
			}
		}
	}
 
	/// <summary>
	/// Fading in activates the object, fades the canvas group to opaque and grows the panel from
	/// half size with an overshoot ease. mFadeTimer is set to the fade length plus the delay, for
	/// FadingIn to count down.
	/// </summary>
	public void Fade( bool pFadeIn, float pTimer, float pDelay )
	{
		if ( pFadeIn )
		{
			AudioManager.PlaySfx( "sfx_dialog_appears_whoosh" );
			gameObject.SetActive( true );
			LeanTween.alphaCanvas( gameObject.GetComponent<CanvasGroup>(), 1.0f, pTimer ).setDelay( pDelay );
			RectTransform lRectTransform = mUIObjects[0].GetComponent<RectTransform>();
			lRectTransform.localScale = new Vector3( 0.5f, 0.5f, 1.0f );
			LeanTween.scale( lRectTransform, new Vector3( 1.0f, 1.0f, 1.0f ), pTimer * 0.95f ).setDelay( pDelay ).setEase( LeanTweenType.easeOutBack );
 
			mFadeTimer = pTimer + pDelay;
		}
		else
		{
			// Fading out first stops the counter loop so it does not outlive the dialog.
			if ( mScrollingSfx != null )
			{
				AudioManager.StopMusicSfx( "sfx_score_scroll" );
				mScrollingSfx.Stop();
				mScrollingSfx = null;
			}
 
			AudioManager.PlaySfx( "sfx_dialog_disappears_whoosh" );
			// The alpha tween uses 90% of the time, so it ends before Update deactivates the
			// object when mFadeTimer runs out. Its completion hides the stars.
			LeanTween.alphaCanvas( gameObject.GetComponent<CanvasGroup>(), 0.0f, pTimer * 0.9f ).setDelay( pDelay ).setOnComplete( RemoveStars );
			mUIObjects[18].GetComponent<ParticleSystem>().Stop( true, ParticleSystemStopBehavior.StopEmittingAndClear );
 
			mIsFadingOut = true;
			mFadeTimer = pTimer + pDelay;
		}
	}
 
	/// <summary>
	/// Returns the three earned stars to transparent and small, so a later showing fades them in
	/// again.
	/// </summary>
	private void RemoveStars()
	{
		CanvasGroup lStarCGroup1 = mUIObjects[14].GetComponent<CanvasGroup>();
		LeanTween.alphaCanvas( lStarCGroup1, 0, 0.2f ).setDelay( 0.1f );
		lStarCGroup1.transform.localScale = new Vector3( 0.1f, 0.1f, 1.0f );
 
		CanvasGroup lStarCGroup2 = mUIObjects[15].GetComponent<CanvasGroup>();
		LeanTween.alphaCanvas( lStarCGroup2, 0, 0.2f ).setDelay( 0.1f );
		lStarCGroup2.transform.localScale = new Vector3( 0.1f, 0.1f, 1.0f );
 
		CanvasGroup lStarCGroup3 = mUIObjects[16].GetComponent<CanvasGroup>();
		LeanTween.alphaCanvas( lStarCGroup3, 0, 0.2f ).setDelay( 0.1f );
		lStarCGroup3.transform.localScale = new Vector3( 0.1f, 0.1f, 1.0f );
	}
 
	public void ToogleDieOnFadeout( bool pDieOnFadeOut )
	{
		mDieOnFadeout = pDieOnFadeOut;
	}
 
	/// <summary>
	/// Star n is mUIObjects[14 + n].
	/// </summary>
	public void AnimateStar( int aStarNum, float pFadeTime )
	{
		mStarAnimTimer = pFadeTime;
 
		GameObject lStarImg = mUIObjects[14 + aStarNum];
		mStarTform = lStarImg.GetComponent<Transform>();
		mStarTform.localScale = new Vector3( 0.1f, 0.1f, 1.0f );
 
		// Turns the star 240 degrees at once, and mRotateScale turns it back over pFadeTime. For
		// example, 0.35 s gives about -685.7 degrees per second, which Update applies each frame.
		float lRotAngles = 360.0f - 120.0f;
		mStarTform.Rotate( new Vector3( 0, 0, lRotAngles ), Space.World );
		mRotateScale = -lRotAngles / pFadeTime;
 
		LeanTween.alphaCanvas( lStarImg.GetComponent<CanvasGroup>(), 1.0f, pFadeTime * 0.8f );
 
		RectTransform lRectTf = lStarImg.GetComponent<RectTransform>();
		// The star grows to 1.2 over almost the full time. After pFadeTime it settles back to 1
		// over a fifth of pFadeTime / 1.1, about 0.064 s for 0.35 s.
		LeanTween.scale( lRectTf, new Vector3( 1.2f, 1.2f, 1.0f ), pFadeTime * 0.96f ).setEase( LeanTweenType.easeInQuad );
 
		float lTarget = pFadeTime / 1.1f;
		float lDelay = lTarget * 0.2f;
 
		LeanTween.scale( lRectTf, new Vector3( 1.0f, 1.0f, 1.0f ), lDelay ).setEase( LeanTweenType.easeOutQuad ).setDelay( pFadeTime );
 
		AudioManager.PlaySfx( "sfx_star_appears" );
	}
 
	/// <summary>
	/// The rate is in units per second, so the count reaches its target in mCounterTime: a score of
	/// 1000 from 0 with 0.8 s gives 1250 per second. Casting to int drops any fraction of the rate.
	/// </summary>
	public void BeginUpdateScore()
	{
		Text lScoreText = mUIObjects[11].GetComponent<Text>();
		mCurScore = mScoreNum;
		mDiffScore = (int)( 1.0f * ( mCurScore - mShownScore ) / mCounterTime );
		mIconAnimTime = mCounterTime;
		mIconTform = lScoreText.GetComponent<Transform>();
		mStateChangeTimer2 = mCounterTime;
 
		mScrollingSfx = AudioManager.PlaySfxLooped( "sfx_score_scroll" );
	}
 
	/// <summary>
	/// While the phase timer runs, it adds rate times frame time and shows the truncated value;
	/// once the timer runs out, it shows the target exactly.
	/// </summary>
	public void UpdateScore( float pDt )
	{
		Text lScoreText = mUIObjects[1].GetComponent<Text>();
 
		if ( mStateChangeTimer > 0 )
		{
			mShownScore += mDiffScore * pDt;
			lScoreText.text = ( (int)mShownScore ).ToString();
		}
		else
		{
			lScoreText.text = ( mCurScore ).ToString();
		}
	}
 
	private void BeginUpdateWood()
	{
		mCurWood = mWoodNum;
		mDiffWood = (int)( 1.0f * ( mCurWood - mShownWood ) / mCounterTime );
		mIconAnimTime = mCounterTime;
		mIconTform = mUIObjects[7].GetComponent<Transform>();
		mStateChangeTimer2 = mCounterTime;
 
		mScrollingSfx = AudioManager.PlaySfxLooped( "sfx_score_scroll" );
	}
 
	public void UpdateWood( float pDt )
	{
		Text lWoodText = mUIObjects[2].GetComponent<Text>();
 
		if ( mStateChangeTimer > 0 )
		{
			mShownWood += mDiffWood * pDt;
			lWoodText.text = ( (int)mShownWood ).ToString();
		}
		else
		{
			lWoodText.text = ( mCurWood ).ToString();
		}
	}
 
	private void BeginUpdateIron()
	{
		mCurIron = mIronNum;
		mDiffIron = (int)( 1.0f * ( mCurIron - mShownIron ) / mCounterTime );
		mIconAnimTime = mCounterTime;
		mIconTform = mUIObjects[8].GetComponent<Transform>();
		mStateChangeTimer2 = mCounterTime;
 
		mScrollingSfx = AudioManager.PlaySfxLooped( "sfx_score_scroll" );
	}
 
	public void UpdateIron( float pDt )
	{
		Text lIronText = mUIObjects[3].GetComponent<Text>();
 
		if ( mStateChangeTimer > 0 )
		{
			mShownIron += mDiffIron * pDt;
			lIronText.text = ( (int)mShownIron ).ToString();
		}
		else
		{
			lIronText.text = ( mCurIron ).ToString();
		}
	}
 
	private void BeginUpdateStone()
	{
		mCurStone = mStoneNum;
		mDiffStone = (int)( 1.0f * ( mCurStone - mShownStone ) / mCounterTime );
		mIconAnimTime = mCounterTime;
		mIconTform = mUIObjects[9].GetComponent<Transform>();
		mStateChangeTimer2 = mCounterTime;
 
		mScrollingSfx = AudioManager.PlaySfxLooped( "sfx_score_scroll" );
	}
 
	public void UpdateStone( float pDt )
	{
		Text lStoneText = mUIObjects[4].GetComponent<Text>();
 
		if ( mStateChangeTimer > 0 )
		{
			mShownStone += mDiffStone * Time.deltaTime;
			lStoneText.text = ( (int)mShownStone ).ToString();
		}
		else
		{
			lStoneText.text = ( mCurStone ).ToString();
		}
	}
 
	/// <summary>
	/// Counts from the gold already shown, so after a fresh Show it runs from 0 up to mGoldNum.
	/// </summary>
	private void BeginUpdateGold()
	{
		mCurGold = mGoldNum;
		mDiffGold = (int)( 1.0f * ( mCurGold - mShownGold ) / mCounterTime );
		mIconAnimTime = mCounterTime;
		mIconTform = mUIObjects[10].GetComponent<Transform>();
		mStateChangeTimer2 = mCounterTime;
 
		mScrollingSfx = AudioManager.PlaySfxLooped( "sfx_score_scroll" );
	}
 
	public void UpdateGold( float pDt )
	{
		Text lGoldText = mUIObjects[5].GetComponent<Text>();
 
		if ( mStateChangeTimer > 0 )
		{
			mShownGold += mDiffGold * Time.deltaTime;
			lGoldText.text = ( (int)mShownGold ).ToString();
		}
		else
		{
			lGoldText.text = ( mCurGold ).ToString();
		}
	}
 
	/// <summary>
	/// DisplayDoor is the last state, so the first click at any point, even mid-count, starts the
	/// door sequence. Counting halts because Update has no branch for DisplayDoor. The next click
	/// closes the dialog.
	/// </summary>
	public void OnClick( int pId )
	{
		AudioManager.PlaySfx( "ui_button_click_big" );
 
		if ( mState < State.DisplayDoor )
		{
			mState = State.DisplayDoor;
			TowerScrollData.TowerScrollDataBase lSData = TowerScrollData.GetTowerScrollData( GameManagerIc.GetCurrentLevel() );
			StartCoroutine( DisplayStarEssenceCollection( lSData.mFillStart, lSData.mFillEnd ) );
		}
		else
		{
			CloseDialog( pId );
		}
	}
 
	/// <summary>
	/// Button 1 enqueues StartFadeOutGame. Any other id, including the 0 passed at the end of the
	/// door sequence, enqueues WinDialogContinueGame.
	/// </summary>
	public void CloseDialog( int pButtonID )
	{
		Fade( false, 0.5f, 0.0f );
 
		if ( pButtonID == 1 )
		{
			GameEventManagerIc.EnqueueEvent( "StartFadeOutGame", 0f );
		}
		else
		{
			GameEventManagerIc.EnqueueEvent( "WinDialogContinueGame", 0 );
		}
	}
 
	/// <summary>
	/// The trophy panel fades out and the door panel fades in. Two seconds later, 15 essences fly
	/// to the bar while the gold counts down. The bar then fills to aEndFill, and the lock either
	/// shakes or opens before the dialog closes.
	/// </summary>
	private IEnumerator DisplayStarEssenceCollection( float aStartFill, float aEndFill )
	{
		UIWinDialogPanelTrophy aScriptTrophy = mUIObjects[19].GetComponent<UIWinDialogPanelTrophy>();
		aScriptTrophy.StopParticles();
		aScriptTrophy.gameObject.GetComponent<FadeCanvasGroupPanel>().Fade( false );
 
		AudioManager.PlaySfx( "sfx_dialog_disappears_whoosh" );
 
		GameObject lObjPanelDoor = mUIObjects[20];
		lObjPanelDoor.GetComponent<FadeCanvasGroupPanel>().Fade( true, 0.2f, 1f );
 
		AudioManager.PlaySfx( "sfx_dialog_appears_whoosh", delay: 1f );
 
		// Set Fill
		UIWindialogPanelDoor aScriptDoorPanel = lObjPanelDoor.GetComponent<UIWindialogPanelDoor>();
		aScriptDoorPanel.SetFill( aStartFill );
 
		yield return new WaitForSeconds( 2f );
 
		// Animate Fill
		float aDelay = aScriptDoorPanel.SpawnStarEssence( 15, 0f );
 
		StartCoroutine( CountDownGold( 0.2f, 0f ) );
 
		// SpawnStarEssence(15, 0) returns 2.3 s, so the bar starts filling 2.5 s after the
		// essences launch.
		yield return new WaitForSeconds( 0.2f + aDelay );
 
		aScriptDoorPanel.SetFillAnimate( aEndFill, 0.7f, 0f );
		AudioManager.PlaySfx( "sfx_fill_bar" );
 
		yield return new WaitForSeconds( 0.7f );
		AudioManager.PlaySfx( "sfx_magical_hit" );
 
		yield return new WaitForSeconds( 0.5f );
 
		// Check for Lock unlock
		if ( aEndFill < 1 - Mathf.Epsilon )
		{
			// A bar short of full shakes the lock for two rounds of eight 0.01 s jitters, each
			// followed by a 1 s pause. The 2.2 s wait covers about 2.16 s of shaking.
			aScriptDoorPanel.ShakeLock( 2, 4.0f, 8, 0.01f, 1 );
			yield return new WaitForSeconds( 2.2f );
		}
		else
		{
			aScriptDoorPanel.Unlock( 1, 1, 0 );
			yield return new WaitForSeconds( 3 );
		}
 
		// Close
		CloseDialog( 0 );
	}
 
	/// <summary>
	/// Shows every value from mCurGold down to 0, one per wait. A WaitForSeconds lasts at least one
	/// frame, so 100 gold takes no fewer than 101 frames. The single waiter is reused to avoid an
	/// allocation per step.
	/// </summary>
	private IEnumerator CountDownGold( float pTime, float pDelay )
	{
		yield return new WaitForSeconds( pDelay );
 
		int aCurGold = mCurGold;
		Text aGoldText = mUIObjects[5].GetComponent<Text>();
		WaitForSeconds aWaiter = new WaitForSeconds( 0.01f );
 
		while ( aCurGold >= 0 )
		{
			aGoldText.text = aCurGold.ToString();
			yield return aWaiter;
			aCurGold--;
		}
	}
}
