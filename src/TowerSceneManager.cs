using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using I2.Loc;

//
// Main flow of Tower Selection Screen
//
//  - Init
//  - Enter loading state
//  - Check and set initial positioning of tower segments
//  - Add event handlers
//
//  - LOADING STATE
//  - Wait a short moment to start menu
//
//  - ANIMATING IN
//  - Bring the buttons back onto the screen
//  - Stay in this for sec
//
//  - NORMAL STATE
//  - This is where we normally sit around
//  - Check for input
//
public class TowerSceneManager : MonoBehaviour
{
    public TowerButtons[] mButtons;
    public GameObject[] mUIObjs;
    public PanelFadeToBlack mLevelFader;
    float mPlayButtonShineTimer = 1.1f;
    float mPlayingCounter;
    
    public enum MenuState
    {
        None,
        Loading,
        AnimatingIn,
        Normal,
        Ending,
        Ended
    }
    
    private MenuState mState;
    private float mStateTimer;
    
    private TextMeshProUGUI mText;
    
    // for full version unlock
    public bool mDemoVersion = false;
    public float mDemoFinalLevel = 24.0f;
    public DialogUnlockFullVersion mUnlockFullVersion;
	
	private void Awake() 
    {
        GameObject title = mUIObjs[0];
        
        title.GetComponent<CanvasGroup>().alpha = 0.0f;
        mText = title.GetComponent<TextMeshProUGUI>();
        // The text starts empty and hidden until SetTowerLevelText fills it and fades its
        // CanvasGroup in.
        mText.text = "";              // must be="" or we'll get flashing of " "
        
        // set the black curtain for level fade in
        int isFromInGame = PlayerPrefs.GetInt("FadeInFromBlack", 0);
        if (1 == isFromInGame)
        {
            mLevelFader.gameObject.SetActive(true);
            // Must follow SetActive, since activating the fader resets its alpha to 0 and the
            // curtain would flash the tower.
            mLevelFader.SetAlpha(1.0f);     // setting active changes the alpha to 0
        }
    }

    private void Start() 
    {
        AddEventHandlers();
        
        // fade out the curtain to start the scene if we are returning from a level
        int isFromInGame = PlayerPrefs.GetInt("FadeInFromBlack", 0);
        if (1 == isFromInGame)
        {
            mLevelFader.Fade(false, 0.5f, 0.001f);
            PlayerPrefs.SetInt("FadeInFromBlack", 0);
        }
        
        PlayStatsIc stats;
        stats = GameManagerIc.GetPlayStats();
        AudioManager.Fade(stats.mPlrSaveData.mPlayerStats.mLastGameMusicStr, 0.5f, true);
        AudioManager.Fade("VictoryMusic", 0.5f, true);
        AudioManager.Fade("credits", 0.5f, true);
        
        // if this is the first time we're coming into the tower screen, init stuff
        if (false == TowerGenerator.IsInitialized())
        {
            TowerGenerator.Init();
        }
        
        // if the player completed the game, do the special outro with tower going to bottom
        // and if it is not the case, we will have just scrolled down one segment to the player's
        // earned level segment.
        // Always got to the player's current level so tower is fresh at tower screen
        if (false == stats.mPlrSaveData.mPlayerStats.mWholeTowerScroll)
        {
            TowerGenerator.ToggleDisplayTowerParts(true);
            
            // Set to current position, which should be somewhat near the player's current level.
            TowerGenerator.SetToCurrentPosition();
            
            // make sure we are in the proper view mode for the tower, which should
            // be normal, since you can't be in the game to do this
            TowerGenerator.ToggleObjectsForOptimizedDrawing(true);
            
            mStateTimer = 0.1f;
            SetTowerLevelText(true);
            
            mState = MenuState.Loading;
        }
        else
        {
            // we are going down to the bottom of the tower to show story events
            PlayerSaveDataIc pSaveData = stats.mPlrSaveData;
            pSaveData.mPlayerStats.mWholeTowerScroll = false;
            
            // if the player reached the end of the whole game we are going to start the
            // game over at the lowest level.  So set the current level for the player
            // back to 0 and press on!
            pSaveData.mCurLevel = 0;
            SaveGameManager.SetSaveData(pSaveData);
            SaveGameManager.Save();
            stats.mPlrSaveData = pSaveData.Clone();
            
            TowerGenerator.ToggleDisplayTowerParts(true);
            float scrollTime = TowerGenerator.UpdateAndScrollTower(false);
            float delay = scrollTime + 0.4f;
            // Loading begins only after the scroll finishes plus 0.4s; until then mState stays
            // None and Update runs no state branch, so buttons stay hidden.
            LeanTween.delayedCall(delay, ()=>
            {
                mStateTimer = 0.1f;
                SetTowerLevelText(true);
                
                mState = MenuState.Loading;
            });
        }
    }

    private void OnDestroy() 
    {
        RemoveEventHandlers();
    }

    private void Update() 
    {
        // start main menu music if the lobby music isn't playing
        // and make sure we are not currently transitioning the music from lobby to game
        bool isPlaying;
        isPlaying = AudioManager.IsPlaying("menu");
        if (isPlaying == false)
        {
            // Counts down only while menu music is silent, so the music restart is retried at most
            // every 2 seconds.
            mPlayingCounter -= Time.deltaTime;
            if (mPlayingCounter <= 0.0f)
            {
                AudioManager.PlayMusic("menu", false);
                AudioManager.Fade("menu", 0.5f, false);
                
                mPlayingCounter = 2.0f;
                
                // Refreshes the level text without a fade, keeping it current whenever the music
                // restarts.
                SetTowerLevelText(false);
            }
        }
        
        // 
        // LOADING
        // Just wait a little bit to show the tower segment
        // 
        if(mState == MenuState.Loading)
        {
            mStateTimer -= Time.deltaTime;
            if(mStateTimer <= 0)
            {
                mState = MenuState.AnimatingIn;
                for(int i = 0; i < mButtons.Length; i++)
                {
                    BringButtonOnScreen(mButtons[i], i);
                }
                
                mStateTimer = 0.2f;
            }
        }
        
        // 
        // ANIMATING IN
        // Just sits until the scene is all set.
        // 
        else if(mState == MenuState.AnimatingIn)
        {
            mStateTimer -= Time.deltaTime;
            if(mStateTimer <= 0)
            {
                mState = MenuState.Normal;
            }
        }
        
        // 
        // NORMAL
        // Sit around and wait for input, really.
        // 
        else if(mState == MenuState.Normal)
        {
            mPlayButtonShineTimer -= Time.deltaTime;
            if (mPlayButtonShineTimer <= 0)
            {
                mPlayButtonShineTimer = 10.0f;
                
                // Index 5 is the play button (OnButtonPress id 5); it shines first after 1.1s in
                // Normal, then every 10s.
                mButtons[5].mMainButton.ShowShine(0.7f);
            }
        }
    }
    
    //
    // Set the level text with the level that is currently on the button
    //
    private void SetTowerLevelText(bool pFadeIn)
    {
		int pLevel = GameManagerIc.GetPlayStats().mPlrSaveData.mCurLevel;
        mText.text = string.Format(LocalizationManager.GetTranslation("UI_Level_Caps_A"), pLevel);
        
        if (pFadeIn)
        {
            LeanTween.alphaCanvas(mText.gameObject.GetComponent<CanvasGroup>(), 1.0f, 0.3f);
        }
    }
    
    //
    // Helper functions
    //
    private void BringButtonOnScreen(TowerButtons pButton, int pIx)
    {
        // Buttons enter staggered by 0.05s each after a 0.3s base, so button 3 starts at 0.45s.
        float del = 0.3f + (0.05f * pIx);
        GameObject buttonObj = pButton.mRectTransform.gameObject;
        // Cancels any running hide or show tween on this object so two position tweens never fight
        // over anchoredPosition.
        LeanTween.cancel(buttonObj);
            
        // By default, the scale animation will tween from 0-1, so just
        // let it be.  
        LeanTween.alphaCanvas(pButton.mCanvasGroup, 1.0f, 0.2f).setDelay(del);
            
        Vector2 aPosAnchor = pButton.mRectTransform.anchoredPosition;
        float posY = aPosAnchor.y;
            
        // Stays non-interactable until it lands, so a click can't fire while the button is still
        // sliding in.
        pButton.mButton.interactable = false;
        // Slides up 100 units into the position it already holds; the hide leaves it 100 below, so
        // the stored position is assumed to be the resting one when this runs.
        LeanTween.value(buttonObj, posY - 100.0f, posY, 0.3f).
            setEase(LeanTweenType.easeOutBack).setDelay(del).
            setOnUpdate((float pVal)=>
            {
                aPosAnchor.y = pVal;
                pButton.mRectTransform.anchoredPosition = aPosAnchor;
            }).setOnComplete(()=>
            {
                pButton.mButton.interactable = true;
            });
            
        if(pButton.mMainButton != null)
        {
            pButton.mMainButton.ToggleParticleSystems(true);
        }
    }
    
    private float ButtonHide(TowerButtons pButton, float pDelay, int pIx)
    {
        pButton.mButton.interactable = false;
        
        // Hiding runs in reverse order of showing: the last button leaves first, each earlier one
        // 0.05s later. With six buttons and pDelay 0.2, button 0 starts at 0.45s.
        float del = pDelay + (0.05f * (mButtons.Length - pIx - 1));
        float time = 0.3f;
        GameObject buttonObj = pButton.mRectTransform.gameObject;
		LeanTween.cancel(buttonObj);
		
        // By default, the scale animation will tween from 0-1, so just
        // let it be.  
        LeanTween.alphaCanvas(pButton.mCanvasGroup, 0.0f, time).setDelay(del);
        
        Vector2 aPosAnchor = pButton.mRectTransform.anchoredPosition;
        float posY = aPosAnchor.y - 100.0f;
        // No completion handler re-enables the button; it stays non-interactable after hiding.
        LeanTween.value(buttonObj, aPosAnchor.y, posY, time).
            setEase(LeanTweenType.easeInQuad).setDelay(del).
            setOnUpdate((float pVal)=>
            {
                aPosAnchor.y = pVal;
                pButton.mRectTransform.anchoredPosition = aPosAnchor;
            });
            
        if(pButton.mMainButton != null)
        {
            pButton.mMainButton.ToggleParticleSystems(false);
        }
        
        // Returns when this button finishes, start delay plus tween length, so FadeOutScene can
        // find the longest.
        return (del + time);
    }
    
    private IEnumerator ExitDelayed(float pDelay)
    {
        yield return new WaitForSeconds(pDelay);
        
        Application.Quit();
    }
    
    private float FadeOutScene(bool pHideButtons, bool pFade)
    {
        // Find the LONGEST delay of time to wait out the scene until it's ended.
        float maxDelay = 0.0f;
        
        if(pHideButtons)
        {
            for(int i = 0; i < mButtons.Length; i++)
            {
                float del = ButtonHide(mButtons[i], 0.2f, i);
                if(maxDelay < del)
                {
                    maxDelay = del;
                }
            }
        }
        
        if (pFade)
        {
            float blackFadeTime = 0.2f;
            
            //
            // Fade to black to change level.
            // Set where we will be fading in from once the game loads.
            //
            PlayerPrefs.SetInt("FadeInFromBlack", 1);
            
            // The black fade starts 0.1s before the last button finishes hiding, so the two
            // overlap slightly. With six buttons hidden at base delay 0.2, the first button ends
            // last at 0.2 + 0.25 + 0.3 = 0.75s, so the fade starts at 0.65s.
            mLevelFader.Fade(true, blackFadeTime, maxDelay - 0.1f);

            // The returned total covers both the button hide and the fade, so callers can wait it
            // out before switching scene.
            maxDelay += blackFadeTime;
        }
        return maxDelay;
    }
    
    // 
    // Transition to the Gameplay Scene
    // 
    // Set all of our variables in GameManagerIc that the Gameplay Scene uses
    // 
    private void PlayLevel(int pLevelIx, bool pFadeLevel)
    {
        PlayerSaveDataIc pSaveData = SaveGameManager.GetSaveData();
        
		LevelData pLevelData = LevelDataMananger.GetLevelData(GameManagerIc.GetLevelFilePath(), GameManagerIc.GetCurDifficulty(), pLevelIx);
		bool fadeLevel = pFadeLevel;

		// always fade for hog puzzles
		if (pLevelData.mGamePlayMode == GameTypes.HOG)
			fadeLevel = true;
        
        // Destroy all UI elements, fades, and ze goggles.
        float delay = FadeOutScene(true, fadeLevel);
        
        // Set our main play mode for the level we are entering
        GameManagerIc.SetWinCondition(GameWinningCondition.CLEAR_ALL_TILES);
		// The level set path is fixed to "ToG1" after level data was already read from the current
		// path; both must name the same set for the index to match.
		GameManagerIc.SetLevelFilePath("ToG1");
        GameManagerIc.SetCurDifficulty(pSaveData.mCurDifficulty);

		GameManagerIc.SetLoseCondition((GameLoseCondition) pSaveData.mCurLossCondition);
        
        GameManagerIc.UpdateCurrentLevel(pLevelIx);
        
        // start the game after we have transitioned
        // Queue the start event for after the transition animation is finished
        // Transition will set up the gameplay scene afterwards and start the level.
        GameEventManagerIc.EnqueueEvent("BeginGame", delay + 0.4f);
    }
    
    public void OnButtonPress(int pId)
    {
        // SFX for button presses
        if(0 == pId)
        {
            // Tower page up
            AudioManager.PlaySfx("ui_button_click_small");
            
            // Both index 0 and 1 are the page up and down buttons; the returned flags set whether
            // each can still move the tower.
            bool[] aButtonEnabled = TowerGenerator.MoveUpTower();
            mButtons[0].mButton.interactable = aButtonEnabled[0];
            mButtons[1].mButton.interactable = aButtonEnabled[1];
            
            SetTowerLevelText(false);
        }
        else if(1 == pId)
        {
            // Tower page down
            AudioManager.PlaySfx("ui_button_click_small");
            
            bool[] aButtonEnabled = TowerGenerator.MoveDownTower();
            mButtons[0].mButton.interactable = aButtonEnabled[0];
            mButtons[1].mButton.interactable = aButtonEnabled[1];
            
            SetTowerLevelText(false);
        }
        else if(2 == pId)
        {
            AudioManager.PlaySfx("ui_button_click_big");
            
            float delay = FadeOutScene(true, true);
            StartCoroutine(EnqueueSceneSwitchDelayed("MainMenu", delay + 0.4f));
        }
        else if(3 == pId)
        {
            AudioManager.PlaySfx("ui_button_click_big");
            
            mUIObjs[2].GetComponent<PanelAchievements>().Fade(true, 0.3f, 0.2f);
        }
        else if(4 == pId)
        {
            AudioManager.PlaySfx("ui_button_click_big");
            
            mUIObjs[1].GetComponent<OptionsPanel>().Fade(true, 0.3f, 0.2f, false);
        }
        else if(5 == pId)
        {
            AudioManager.PlaySfx("ui_button_click_big");
            
            // play the map
            PlayerSaveDataIc pSaveData = SaveGameManager.GetSaveData();

            // check demo full unlock, return if we show the dialog
            if (RequestDemoUnlock(pSaveData.mCurLevel))
            {
                return;
            }

            int numLevels = LevelDataMananger.GetLevelSetNumLevels(GameManagerIc.GetLevelFilePath());
            // A saved level at or past the level count wraps to 0 and is saved before play, so the
            // index passed on stays in range.
            if (pSaveData.mCurLevel >= numLevels)
            {
                pSaveData.mCurLevel = 0;
                SaveGameManager.SetSaveData(pSaveData);
                SaveGameManager.Save();
            }
            
            PlayLevel(pSaveData.mCurLevel, false);
        }
        else if(6 == pId)
        {
            AudioManager.PlaySfx("ui_button_click_small");
            
            GameObject aDialog = mUIObjs[4];
            aDialog.GetComponent<FadeCanvasGroupPanel>().Fade(true, 0.2f, 0.2f);
            // The stats keep the index of the highest level won: the chooser lists that level too.
            int aHighestCompletedLevel = SaveGameManager.GetSaveData().mPlayerStats.mCountLevelsCompleted + 1;

			// hack for trial version
			string profile = PlrProfileManager.GetCurrentProfile();
			if (!string.IsNullOrEmpty(profile))
			{
				profile = profile.ToLower();
				if (profile.Contains("btest1"))
				{
					// A profile whose lowercase name contains "btest1" gets every level of the set
					// opened in the chooser.
					aHighestCompletedLevel = LevelDataMananger.GetLevelSetNumLevels(GameManagerIc.GetLevelFilePath());
				}
			}
			
            aDialog.GetComponent<UILevelChooseDialog>().Init(aHighestCompletedLevel);
        }
    }

    //
    // DELAYING SCENE SWITCHING
    // 
    // If we just used an event handler, it would happen right away.  So we need to delay using
    // coroutines and use the GameEventManager to switch the scene.  The point of all this is to
    // give the scene delay for animations (like fadeouts and stuff) to happen and finish while leaving.
    // 
    IEnumerator EnqueueSceneSwitchDelayed(string pSceneToSwitchTo, float pDelay)
    {
        yield return new WaitForSeconds(pDelay);
        GameEventManagerIc.EnqueueEvent("EnqueueSceneSwitch", new object[] { pSceneToSwitchTo });
    }
    
    // is this a demo and we have to ask the player to unlock
    private bool RequestDemoUnlock(int pLevel)
    {
        // The cap applies only in demo builds without the purchase; with mDemoFinalLevel 24,
        // levels 24 and up ask to unlock and level 23 plays.
        if ((true == mDemoVersion) && 
            (false == IAPHelper.IsBoughtIAP("BuyFullVersion")) &&
            (pLevel >= (int)mDemoFinalLevel))
        {
            mUnlockFullVersion.Fade(true, 0.3f, 0.2f);
            mUnlockFullVersion.SetLevel(pLevel);
            return true;
        }
        return false;
    }
    
    //
    // EVENT HANDLING STUFF
    // 
    private void AddEventHandlers()
    {
        GameEventManagerIc.AddHandler("StartPlayingLevel", EventHandler);
        GameEventManagerIc.AddHandler("LanguageChanged", EventHandler);
    }
    
    private void RemoveEventHandlers()
    {
        GameEventManagerIc.RemoveHandler("StartPlayingLevel", EventHandler);
        GameEventManagerIc.RemoveHandler("LanguageChanged", EventHandler);
    }
    
    private void EventHandler(GameEventIc pEvent)
    {
        if(pEvent.mEventType == "StartPlayingLevel")
        {
            // The event data must be a boxed int level index; any other type throws here.
            int pLevelIx = (int)pEvent.mEventData;

            // check to see if we need to unlock the game
            if (false == RequestDemoUnlock(pLevelIx))
            {
                // start playing this level
                PlayLevel(pLevelIx, true);
            }
        }
        else if (pEvent.mEventType == "LanguageChanged")
        {
            // Rebuilds the text with the new language's format string.
            SetTowerLevelText(true);
        }
    }
}
