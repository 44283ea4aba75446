/*
 * Runs the main menu. Start fades in from black, caches the logo transforms, starts the particle
 * effects and enters Loading. Update refreshes the welcome text and restarts the menu music, then
 * steps a state machine from Loading to AnimatingIn to Normal. In Normal the logo pulses and the
 * play button shines. Play and Endless load the save and either start at once or first run a
 * coroutine that asks for difficulty and loss condition through two DifficultySelect panels, then
 * saves. Every UI piece is reached by a fixed index into mUIElements, and a name dialog appears
 * when no profile is current.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class MainMenuAK : MonoBehaviour {

    public enum MenuState
    {
        None,
        Loading,
        AnimatingIn,
        Normal,
        Ending,
        Ended
    }

    public GameObject mAddPlayerDialog;
    /// <summary>
    /// Index layout used here: 0 to 7 are menu buttons, 8 the welcome text, 10 profile, 11 options,
    /// 12 achievements, 13 the fade-to-black panel, 14 the logo, 15 and 16 the logo stars, 18 to 20
    /// and 23 particle effects, 21 and 22 the two DifficultySelect panels.
    /// </summary>
    public GameObject[] mUIElements;

    private Text mWelcomeText;
    
    /// <summary>
    /// It starts at 0, so the first frame without menu music starts it at once; after that, 20
    /// seconds of silence must pass before the next retry.
    /// </summary>
    private float mPlayingCounter;


    /// <summary>
    /// The first shine comes 1.1 s into the Normal state, then Update resets this to 10 s.
    /// </summary>
    private float mPlayButtonShineTimer = 1.1f;
    
    // Intro, menu hover in, etc.
    
    private MenuState mState;   
    /// <summary>
    /// A countdown shared by the states: 0.5 s while Loading, then 1.2 s while AnimatingIn.
    /// </summary>
    private float mStateTimer;

    private Transform mGameLogoTform;
    private Transform mGameLogoBgStar1Tform;
    private Transform mGameLogoBgStar2Tform;
    /// <summary>
    /// The scale the logo grows to during the intro and the centre of its pulse afterwards.
    /// </summary>
    private float mLogoScaleBase = 1f;
    private float mLogoTime;

    private bool mMoveDown = false;
	

	// Use this for initialization
	void Start () {    

        // wait a couple frames for localization to kick in.
        mStateTimer = 0.5f;
        
        // The black panel fades out over the same 0.5 s as the Loading timer, so the intro
        // animations begin as the screen clears.
        mUIElements[13].SetActive(true);
        mUIElements[13].GetComponent<PanelFadeToBlack>().Fade(false, mStateTimer, 0.001f);

        mWelcomeText = mUIElements[8].GetComponent<Text>();

        AudioManager.Fade("credits", 0.5f, true);
        AudioManager.Fade("Loading", 0.5f, true);

        mGameLogoTform = mUIElements[14].GetComponent<Transform>();
        mGameLogoBgStar1Tform = mUIElements[15].GetComponent<Transform>();
        mGameLogoBgStar2Tform = mUIElements[16].GetComponent<Transform>();

        // Initialisation runs only if not already done, e.g. when returning to the menu; tower
        // parts are hidden while the menu shows.
        if (!TowerGenerator.IsInitialized())
        {
            TowerGenerator.Init();
        }

        TowerGenerator.ToggleDisplayTowerParts(false);

        StartCoroutine(ToggleParticleSystem(true, mUIElements[18]));
        StartCoroutine(ToggleParticleSystem(true, mUIElements[19]));
        StartCoroutine(ToggleParticleSystem(true, mUIElements[20]));
        // The fourth effect starts 2 s later; the other three start at once.
        StartCoroutine(ToggleParticleSystem(true, mUIElements[23], 2f));

        mState = MenuState.Loading;        

        // With no current profile the player is asked for a name before anything else.
        if (string.IsNullOrEmpty(PlrProfileManager.GetCurrentProfile()))
        {
            StartCoroutine(AddFirstPlayer());
        }	
        
	}

	// Update is called once per frame
	void Update () {

        // Fetched every frame so the text updates once localisation data arrives; the translation
        // is used as a format string with the player name as argument 0.
        string aWelcome = I2.Loc.LocalizationManager.GetTranslation("UI_Welcome_Text");
        
        string aPlrName = PlrProfileManager.GetCurrentProfile();
        if (string.IsNullOrEmpty(aPlrName))
        {
            aPlrName = "Unnamed Player";
        }
        mWelcomeText.text = string.Format(aWelcome, aPlrName);

        // play a (menu) sound
        if (!AudioManager.IsPlaying("menu"))
        {
            // The counter only runs down while the menu track is not playing.
            mPlayingCounter -= Time.deltaTime;
            if (mPlayingCounter <= 0f)
            {
                AudioManager.PlayMusic("menu", false);
                AudioManager.Fade("menu", 0.5f);
                mPlayingCounter = 20f;
            }
        }

        // state machine for moving sprites in
        if (mState == MenuState.Loading)
        {
            mStateTimer -= Time.deltaTime;
            if (mStateTimer <= 0f)
            {
                // Leaving Loading starts the whole intro in one frame; everything after is timed
                // by tween delays.
                mState = MenuState.AnimatingIn;                
                
                RectTransform aTForm = mUIElements[14].GetComponent<RectTransform>();
                AudioManager.PlaySfx("sfx_dialog_appears_whoosh");
                float aTimer = 0.7f;
                // The logo scales to its base and fades in over 0.7 s.
                LeanTween.scale(aTForm, new Vector3(mLogoScaleBase, mLogoScaleBase, 1f), aTimer).setEase(LeanTweenType.easeInQuad);
                LeanTween.alpha(aTForm, 1f, aTimer);

                float aTimer2 = 0.4f;
                RectTransform a2TForm = mUIElements[15].GetComponent<RectTransform>();
                // Star 1 scales in from 0.7 s to 1.1 s and star 2 from 1.1 s to 1.5 s; both fade
                // over 0.35 s, starting at 0.4 s.
                LeanTween.scale(a2TForm, new Vector3(1f, 1f, 1f), aTimer2).setEase(LeanTweenType.easeOutQuad).setDelay(aTimer);
                LeanTween.alpha(a2TForm, 0.8f, aTimer / 2f).setDelay(aTimer2);

                RectTransform a3Tform = mUIElements[16].GetComponent<RectTransform>();
                LeanTween.scale(a3Tform, new Vector3(1f, 1f, 1f), aTimer2).setEase(LeanTweenType.easeOutQuad).setDelay(aTimer + aTimer2);
                LeanTween.alpha(a3Tform, 1f, aTimer / 2f).setDelay(aTimer2);
                // The buttons start sliding in from 0.7 s, in step with the logo finishing.
                ButtonShowToggle(true);
                // 0.7 + 0.4 + 0.1 = 1.2 s in AnimatingIn before the pulse takes over.
                mStateTimer = aTimer + aTimer2 + 0.1f;               
            }
            // Returning here keeps the Normal-state pulse and shine from running during the intro.
            return;
        }
        if (mState == MenuState.AnimatingIn)
        {
            mStateTimer -= Time.deltaTime;
            if (mStateTimer <= 0f)
            {
                mState = MenuState.Normal;               
            }
            return;
        }

        if (mState == MenuState.Normal)
        {
            mLogoTime += (Time.deltaTime / 4f);
            // mLogoTime grows at a quarter of real time, so one pulse takes 8π, about 25 s, and
            // the scale swings between base minus and plus 0.07.
            float aTmpScale = mLogoScaleBase + 0.07f*Mathf.Sin(mLogoTime);
            mGameLogoTform.localScale = new Vector3(aTmpScale, aTmpScale, 1f);
            // Rotate takes degrees, so star 1 turns about one degree per second; star 2 stays
            // still.
            mGameLogoBgStar1Tform.Rotate(new Vector3(0f,0f,Time.deltaTime), Space.Self);
            mPlayButtonShineTimer -= Time.deltaTime;
            if (mPlayButtonShineTimer <= 0f)
            {
                mPlayButtonShineTimer = 10f;
                MainButton aMainButton = mUIElements[1].GetComponent<MainButton>();
                // The shine moves across in 0.7 s, and MainButton ignores the call if a shine is
                // still running.
                aMainButton.ShowShine(0.7f);
            }
        }
	}

    /// <summary>
    /// Waits only for a delay above epsilon, then prefers a UIParticleSystem over a ParticleSystem;
    /// objects with neither are left alone. Stopping a ParticleSystem also clears its live
    /// particles.
    /// </summary>
    private IEnumerator ToggleParticleSystem(bool pTurnOn, GameObject pGobj, float pDelay = 0f)
    {
        if (pDelay > Mathf.Epsilon)
        {
            yield return new WaitForSeconds(pDelay);
        }

        UIParticleSystem aParticleSystem = pGobj.GetComponent<UIParticleSystem>();
		if (aParticleSystem != null)
		{
            if (pTurnOn)
            {
                aParticleSystem.Play();
            }
            else
            {
                aParticleSystem.Stop();
            }
		}
		else
		{
            ParticleSystem aParticles = pGobj.GetComponent<ParticleSystem>();
            if (aParticles != null)
            {
                if (pTurnOn)
                {
                    aParticles.Play();
                }
                else
                {
                    aParticles.Stop(false, ParticleSystemStopBehavior.StopEmittingAndClear);
                }
            }
		}
    }

    #region UI EVENTS
    //- - - - - - - - 
    // OnButtonPress - handler to one of our main menu buttons.
    //pButtonID - the ID in UI element array    
    public void OnButtonPress(int pButtonID)
    {
        AudioManager.PlaySfx("ui_button_click_big");
        if (pButtonID == 0)	// show player name prompt
        {
            // Each panel that opens also stops the effect at index 19.
            mUIElements[10].GetComponent<ProfilePanel>().Fade(true, 0.3f, 0.2f);
            StartCoroutine(ToggleParticleSystem(false, mUIElements[19]));
            return;
        }

        // Play Pressed
        if (pButtonID == 1)
        {
            // The fade to black waits 0.7 s and then takes 0.3 s, while HandlePlayButtonClick
            // picks the route.
            mUIElements[13].GetComponent<PanelFadeToBlack>().Fade(true, 0.3f, 0.7f);
            StartCoroutine(ToggleParticleSystem(false, mUIElements[19]));
            HandlePlayButtonClick(pButtonID);
            return;            
        }

        // Endless mode
        if (pButtonID == 2)
        {
            mUIElements[13].GetComponent<PanelFadeToBlack>().Fade(true, 0.3f, 0.7f);
            StartCoroutine(ToggleParticleSystem(false, mUIElements[19]));
            HandlePlayButtonClick(pButtonID);
            return;
        }


        if (pButtonID == 4)	// Options Dialog
        {
            mUIElements[11].GetComponent<OptionsPanel>().Fade(true, 0.3f, 0.2f);
            StartCoroutine(ToggleParticleSystem(false, mUIElements[19]));
            return;
        }

        if (pButtonID == 5)	// Achievements Dialog
        {
            // Loads the save so the gallery shows the current profile's trophies.
            GameManagerIc.LoadSaveGame();
            mUIElements[12].GetComponent<PanelAchievements>().Fade(true, 0.3f, 0.2f);
            StartCoroutine(ToggleParticleSystem(false, mUIElements[19]));
            return;
        }

        if (pButtonID == 6)
        {
            mUIElements[13].GetComponent<PanelFadeToBlack>().Fade(true, 0.3f, 0.2f);
            // The 0.5 s wait matches the 0.2 s delay plus 0.3 s fade, so the switch happens on a
            // black screen.
            StartCoroutine(EnqueueSceneSwitchDelayed("Credits", 0.5f));
            return;
        }

        // wanna leave?
        if (pButtonID == 3)
        {
            // Button 3 does nothing beyond the click sound.
            return;
        }

        if (pButtonID == 7)	// actual exit (quit)
        {
            mUIElements[13].GetComponent<PanelFadeToBlack>().Fade(true, 0.3f, 0.2f);
            // The same 0.5 s timing as the credits switch lets the screen go black before the app
            // quits.
            StartCoroutine(ExitDelayed(0.5f));
            return;
        }

    }

    private void ButtonShowToggle(bool pShow)
    {
        // aIx counts only the buttons actually animated, so skipping element 2 leaves a gapless
        // stagger order 0 to 6, e.g. element 3 gets 2.
        int aIx = 0;
        const int aMaxIx = 7;

        for (int i = 0; i <= aMaxIx; ++i)
        {
            if (i == 2)
            {
                continue;
            }

            if (pShow) 
            {
                BringButtonOnScreen(mUIElements[i], 0f, aIx);
            }
            else
            {
                // Passing 7 as the maximum makes hide delays run backwards: aIx 0 waits 0.5 s and
                // aIx 6 waits 0.2 s, so the last button leaves first.
                ButtonHide(mUIElements[i], aMaxIx, 0.2f, aIx);
            }

            ++aIx;
        }
    }

    private void BringButtonOnScreen(GameObject pButton, float pDelay, int pIx)
    {
        // For example, aIx 3 starts at 0.7 + 0.15 = 0.85 s.
        float aDelay = pDelay + 0.7f + (0.05f * pIx);
        RectTransform aTmpTform = pButton.GetComponent<RectTransform>();
        LeanTween.alphaCanvas(pButton.GetComponent<CanvasGroup>(), 1f, 0.2f).setDelay(aDelay);
        Vector2 aPosAnchor = aTmpTform.anchoredPosition;
        float aDestVal = aPosAnchor.y;
        // The current y is taken as the resting spot; the button rises from 100 below it with an
        // overshooting ease while fading in.
        LeanTween.value(aDestVal - 100f, aDestVal, 0.3f).setEase(LeanTweenType.easeOutBack).setDelay(aDelay).setOnUpdate(
            (float pVal) =>
            {
                aPosAnchor.y = pVal;
                aTmpTform.anchoredPosition = aPosAnchor;
            }
        );
    }

    private void ButtonHide(GameObject pButton, int pMax, float pDelay, int pIx)
    {
        // For example, pIx 2 with pMax 7 gives 0.2 + 0.05 × 4 = 0.4 s.
        float aDelay = pDelay + (0.05f*(pMax - pIx - 1));        
        RectTransform aTmpTform = pButton.GetComponent<RectTransform>();
        // The alpha fade starts 0.1 s after the drop, so the button is still visible as it begins
        // to fall.
        LeanTween.alphaCanvas(pButton.GetComponent<CanvasGroup>(), 0f, 0.3f).setDelay(aDelay + 0.1f);
        
        Vector2 aPosAnchor = aTmpTform.anchoredPosition;
        float aDestVal = aPosAnchor.y - 120f;
        // The button drops 120 units below where it currently sits; the lambda writes back into
        // the captured copy of its position.
        LeanTween.value(aPosAnchor.y, aDestVal, 0.3f).setEase(LeanTweenType.easeInQuad).setDelay(aDelay).setOnUpdate(
            (float pVal) =>
        {
            aPosAnchor.y = pVal;
            aTmpTform.anchoredPosition = aPosAnchor;
        }
        );
    }

    private IEnumerator EnqueueSceneSwitchDelayed(string pSceneToSwitchTo, float pDelay)
    {
        // wait for animation to finish.
        yield return new WaitForSeconds(pDelay);
        // The switch is queued as an event instead of loading the scene here.
        GameEventManagerIc.EnqueueEvent("EnqueueSceneSwitch", pSceneToSwitchTo);
    }

    private IEnumerator ExitDelayed(float pDelay)
    {
        yield return new WaitForSeconds(pDelay);
        Application.Quit();
    }

    void HandlePlayButtonClick(int pButtonID)
    {
        // The save is loaded first because DifficultyChosen reads it.
        GameManagerIc.LoadSaveGame();
        
        if (DifficultyChosen())        
        {            
            ButtonShowToggle(false);
            // Endless starts the game at once with its own conditions; the tower would set the saved ones.
            if (pButtonID == 2)
            {
                BeginGame(pButtonID);
                return;
            }
            // The Tower scene is queued 1.3 s later, while the flag is written at once for that
            // scene to read.
            StartCoroutine(EnqueueSceneSwitchDelayed("Tower", 1.3f));
            // shows panel fade to black instantly, then fades it back in.
            PlayerPrefs.SetInt("FadeInFromBlack", 1);
            return;
        }

        // Without saved choices the buttons stay up and the player is asked first; the game begins
        // when that coroutine ends.
        StartCoroutine(RequestPlayerSelectDifficulty(pButtonID));
    }

    bool DifficultyChosen()
    {
        // False when no save is loaded, so an unloaded save counts as not chosen.
        return (SaveGameManager.IsSaveLoaded() && SaveGameManager.GetSaveData().mPlayerHasChosenLossCond);
    }

    IEnumerator RequestPlayerSelectDifficulty(int pButtonID)
    {
        // 1st, the difficulty.
        DifficultySelect aDifficultySelect = mUIElements[21].GetComponent<DifficultySelect>();
        aDifficultySelect.Fade(true, 0.3f, 0.2f);

        // Polls once per frame until the panel's button latches its done flag.
        while(!aDifficultySelect.DifficultySelected())
        {
            yield return null;
        }        

        // save difficulty
        PlrGameSettingsManager.PlayerGameSettingsData aSettingsData = PlrGameSettingsManager.GetPlrSettingsData();
        PlayerSaveDataIc aData = SaveGameManager.GetSaveData();
        // 0 to 2 from the toggles, or -1 if none is on; the same value goes to save data and
        // settings.
        aData.mCurDifficulty = aDifficultySelect.GetToggleSelectedIx();
        aSettingsData.mDifficultyLevel = aData.mCurDifficulty;

        // 2nd, the ending mode
        DifficultySelect aEndModeSelect = mUIElements[22].GetComponent<DifficultySelect>();
        aEndModeSelect.Fade(true, 0.3f, 0.2f);

        while (!aEndModeSelect.DifficultySelected())
        {
            yield return null;
        }

        // The second panel's toggle index becomes the loss condition, later cast to
        // GameLoseCondition in BeginGame.
        aData.mCurLossCondition = aEndModeSelect.GetToggleSelectedIx();
        aData.mPlayerHasChosenLossCond = true;    // don't ask next time.

        // final settings
        aSettingsData.mEndingMode = aData.mCurLossCondition;
        
        // save
        SaveGameManager.SetSaveData(aData);
        // Settings and save data are both written before the game begins, so the choice holds for
        // later sessions.
        PlrGameSettingsManager.SavePlrSettings();
        SaveGameManager.Save();

        // begin
        BeginGame(pButtonID);
    }

    void BeginGame(int pButtonID)
    {
        // play the game normally
        if (pButtonID == 1)
        {
            GameManagerIc.LoadSaveGame();
            
            // Normal play clears all tiles to win and takes difficulty and loss condition from the
            // save.
            GameManagerIc.SetWinCondition(GameWinningCondition.CLEAR_ALL_TILES);

            GameManagerIc.SetLevelFilePath("ToG1");	// baked in.

            // Set difficulty b4 player data sync...               
            PlayerSaveDataIc aData = SaveGameManager.GetSaveData();
            GameManagerIc.SetCurDifficulty(aData.mCurDifficulty);

            GameManagerIc.SetLoseCondition((GameLoseCondition)aData.mCurLossCondition);
            
            // The game starts through the queued event rather than a direct call.
            GameEventManagerIc.EnqueueEvent("BeginGame", 0f);
                        
            return;
        }

        // play the game in endless mode
        if (pButtonID == 2)
        {
            GameManagerIc.LoadSaveGame();   // fresh copy.

            // Endless mode sets no win or lose condition but keeps the saved difficulty.
            GameManagerIc.SetLoseCondition(GameLoseCondition.NONE);
            GameManagerIc.SetWinCondition(GameWinningCondition.NONE);
            GameManagerIc.SetLevelFilePath("ToG1");	// baked in.

            GameManagerIc.SetCurDifficulty(SaveGameManager.GetSaveData().mCurDifficulty);
                        
            GameEventManagerIc.EnqueueEvent("BeginGame", 0f);
            
            return;
        }
    }

    IEnumerator AddFirstPlayer()
    {
        // The 1 s wait gives the menu and localisation time to come up before the dialog shows.
        yield return new WaitForSeconds(1.0f);

        // The prefab reference is replaced by the new instance, which is what
        // DestroyFirstPlayerDialog later destroys.
        mAddPlayerDialog = Instantiate(mAddPlayerDialog, transform, false);

        // Position and size offsets are zeroed relative to the dialog's anchors inside this
        // object.
        RectTransform aRectTForm = mAddPlayerDialog.GetComponent<RectTransform>();

        // get that dialog hoistin', then into position
        aRectTForm.anchoredPosition = Vector2.zero; ;
        aRectTForm.sizeDelta = Vector2.zero; ;

        // Remove cancel button
        DialogTextEntry aDg = mAddPlayerDialog.GetComponent<DialogTextEntry>();
        // With cancel hidden, the dialog can only close through a name.
        aDg.ToggleCancelButton(false);

        // menu shows up b4 localization data initializes...
        
        aDg.SetInstructionText(I2.Loc.LocalizationManager.GetTranslation("UI_EnterPlayerName"));
        aDg.SetMaxCharsInInput(20);
        string aConfirmText = I2.Loc.LocalizationManager.GetTranslation("UI_DONE");
        aDg.SetButtonText(aConfirmText, "");// no need to localize, a-cancel will be hidden.

        aDg.Fade(true, 0.3f, 0.2f);

        // AddFrstPlr receives the entered text when the dialog confirms.
        aDg.AddDelegate(AddFrstPlr);
    }

    void AddFrstPlr(string pPlayerName)
    {
        // An empty name is ignored and the dialog stays open.
        if (string.IsNullOrEmpty(pPlayerName))
        {
            return;
        }

        // The profile is added, made current and persisted before the dialog goes, so the welcome
        // text shows the name on the next frame.
        PlrProfileManager.AddPlrProfile(pPlayerName);
        PlrProfileManager.SetCurrentProfile(pPlayerName);
        PlrProfileManager.SavePlrProfiles();
        StartCoroutine(DestroyFirstPlayerDialog());
    }

    IEnumerator DestroyFirstPlayerDialog()
    {
        // Waits 0.3 s before destroying the dialog instance.
        yield return new WaitForSeconds(0.3f);
        Destroy(mAddPlayerDialog);
    }
    #endregion     
    
    
}
