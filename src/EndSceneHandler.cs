/*
 * Runs the closing scene as a timed state machine driven from Update. After a short load delay it
 * brightens the glow, then shows three localized headings one after another, each held for six
 * seconds unless the player presses Escape or the left or middle mouse button. After the last
 * heading the choice buttons fade in, and the machine idles in None until ChoiceTaken is called
 * with a choice index. ChoiceTaken starts a coroutine that shows the matching outcome text and
 * voice-over, then returns control to Update in FinalDialog, which waits for input or two minutes
 * before fading out and switching to the Credits scene. The GodRoom music is restarted whenever it
 * stops, until a choice is made.
 */
using UnityEngine; 
using UnityEngine.UI; 
using System.Collections; 

public class EndSceneHandler : MonoBehaviour
{
    //=======================================================
    public enum EndSceneState
    {
        None,
        Loading,
        Heading,
        ShowingHeading,
        Choices,
        FinalDialog,
        End
    }

    //=========================================================
    private string                mVoiceOver              = "";

    public Image                  mGodGlow;
    public FadeTmProText          mHeadingText;
    public CanvasGroup            mChoiceButtons;
    public FadeTmProText[]        mChoicesText;
    public CanvasGroup            mFinalDialogBox;
    public FadeTmProText          mOutcomeText;
    public FadeTmProText          mAnywhereContinue;
    public PanelFadeToBlack       mMainFader; 
    /// <summary>
    /// Localization keys for the headings, read through mHeaderIx, so at least three entries are
    /// needed.
    /// </summary>
    public string[]               mHeadingTextLoc;
    public string[]               mChoicesTextLoc;
    public string[]               mOutcomeTextLoc;
    public string                 mAnywhereContTextLoc;
    public ParticleSystem         mWinPsys; 
    /// <summary>
    /// Voice-over clip names, indexed by the same choice index as mOutcomeTextLoc.
    /// </summary>
    public string[]               mOutcomeStrs;

    private EndSceneState         mState              = EndSceneState.None;
    private float                 mStateTimer         = 0.0f;
    /// <summary>
    /// Index of the next heading to show; reaching 3 ends the heading sequence.
    /// </summary>
    private int                   mHeaderIx           = 0;
    /// <summary>
    /// Seconds the music must stay silent before it is restarted. It starts at 1, so the first
    /// start comes after one second, and it is reset to 20 after each restart.
    /// </summary>
    private float                 mPlayingCounterMusic = 1f;

    /// <summary>
    /// Set by ChoiceTaken; once true, the room music is never restarted again.
    /// </summary>
    private bool                  mMusicStopped       = false;

    //-------------------------------------
    void Start() 
    {
        mMainFader.Fade(false, 0.3f, 0.20f);
        // Half a second passes in Loading before the glow begins to fade in.
        mStateTimer = 0.5f;
        mState      = EndSceneState.Loading;
        TowerGenerator.ToggleDisplayTowerParts(false);
        TowerGenerator.ToggleClouds(false);
    }

    //-------------------------------------
    void Update()
    {
        if( mMusicStopped == false )
        {
            // The counter only runs down while the track is silent: if it stops right after a
            // restart, 20 seconds of silence pass before the next PlayMusic.
            if( AudioManager.IsPlaying("GodRoom") == false )
            {
                mPlayingCounterMusic -= Time.deltaTime;
                if( mPlayingCounterMusic <= 0.0f )
                {
                    AudioManager.PlayMusic("GodRoom");
                    AudioManager.Fade("GodRoom", 0.5f);
                    mPlayingCounterMusic = 20.0f;
                }
            }
        }

        switch( mState )
        {
            case EndSceneState.Loading:
                mStateTimer -= Time.deltaTime;
                if( mStateTimer > 0.0f )
                {
                    return;
                }

                LeanTween.alpha(mGodGlow.rectTransform, 1.0f, 0.8f).setDelay(0.2f);
                mStateTimer = 0.6f;
                mState      = EndSceneState.Heading;
                break;

            case EndSceneState.Heading:
                mStateTimer -= Time.deltaTime;
                if( mStateTimer > 0.0f )
                {
                    return;
                }
                // Trace: the first pass shows key 0 and leaves mHeaderIx at 1; after the third
                // pass it is 3.
                mHeadingText.SetText( I2.Loc.LocalizationManager.GetTranslation(mHeadingTextLoc[mHeaderIx]) );
                mHeadingText.Fade(true, 0.6f);
                AudioManager.PlaySfx("sfx_magic_dust");
                mState           = EndSceneState.ShowingHeading;
                mStateTimer = 6.0f;
                mHeaderIx++;
                break;

            case EndSceneState.ShowingHeading:
                mStateTimer -= Time.deltaTime;
                // This is checked before the timer or input, so once the third heading is shown
                // the machine moves on the next frame without fading it. That heading stays
                // visible until ChoiceTaken fades it.
                if( mHeaderIx == 3 )
                {
                    mState = EndSceneState.Choices;
                    mStateTimer = 0.7f;
                    return;
                }
                // Escape or a left or middle click cuts the six-second hold short. The heading
                // then fades over 0.4 s, and the 0.4 s timer in Heading lets the fade finish
                // before the next text is set.
                if( mStateTimer > 0.0f && Input.GetKeyDown(KeyCode.Escape) == false && 
                                          Input.GetMouseButtonDown(0) == false     && 
                                          Input.GetMouseButtonDown(2) == false )
                {
                    return;
                }
                mHeadingText.Fade(false, 0.4f);
                mStateTimer      = 0.4f;
                mState           = EndSceneState.Heading;
                break;

            case EndSceneState.Choices:
                mStateTimer -= Time.deltaTime;
                if( mStateTimer > 0.0f )
                {
                    return;
                }
                mChoiceButtons.gameObject.SetActive(true);
                LeanTween.alphaCanvas(mChoiceButtons, 1.0f, 0.6f);
                // Each text is paired with mChoicesTextLoc by index, so that array needs at least
                // as many keys as mChoicesText has entries.
                for( int cIx = 0; cIx < mChoicesText.Length; cIx++ )
                {
                    mChoicesText[cIx].SetText( I2.Loc.LocalizationManager.GetTranslation(mChoicesTextLoc[cIx]) );
                    mChoicesText[cIx].Fade(true, 0.3f);
                }
                // Parks the machine; nothing further happens until a button calls ChoiceTaken.
                mState = EndSceneState.None;
                break;


            case EndSceneState.FinalDialog:
                mStateTimer -= Time.deltaTime;
                // Same skip rule as the headings, but the wait is the 120 seconds set by
                // ShowOutcomeText.
                if( mStateTimer > 0.0f && 
                    Input.GetKeyDown(KeyCode.Escape) == false && 
                    Input.GetMouseButtonDown(0) == false      && 
                    Input.GetMouseButtonDown(2) == false )
                {
                    return;
                }
                // Fades the voice-over by the name stored in ShowOutcomeText. The dialog canvas is
                // only deactivated once its alpha tween completes.
                AudioManager.Fade(mVoiceOver, 0.20f, true);
                LeanTween.alphaCanvas(mFinalDialogBox, 0.0f, 0.5f).setOnComplete( () => {
                    this.mFinalDialogBox.gameObject.SetActive(false);
                });
                mMainFader.Fade(true, 0.2f, 0.4f);
                mState = EndSceneState.End;
                break;

            case EndSceneState.End:
                // Switching to None right away means the coroutine is started once, not every
                // frame.
                StartCoroutine ( ExitWithDelay(0.5f));
                mState = EndSceneState.None;
                break;
        }
    }

    private IEnumerator ExitWithDelay(float pDelay)
    {
        yield return new WaitForSeconds(pDelay);
        // Hands the scene change to the event queue rather than loading Credits directly.
        GameEventManagerIc.EnqueueEvent("EnqueueSceneSwitch", "Credits");
    }

    /// <summary>
    /// Entry point once the choices are visible; pCIx selects the entry in mOutcomeTextLoc and
    /// mOutcomeStrs. It fades out the buttons and heading, shows the dialog box and leaves the rest
    /// to ShowOutcomeText.
    /// </summary>
    public void ChoiceTaken( int pCIx )
    {
        AudioManager.PlaySfx("ui_button_click_big");
        mMusicStopped = true;
        LeanTween.alphaCanvas(mChoiceButtons, 0.0f, 0.3f).setOnComplete( () => {
            this.mChoiceButtons.gameObject.SetActive(false);
        });
        mHeadingText.Fade(false, 0.3f);
        mFinalDialogBox.gameObject.SetActive(true);
        LeanTween.alphaCanvas(mFinalDialogBox, 1.0f, 0.6f);
        StartCoroutine( ShowOutcomeText(pCIx));
    }

    private IEnumerator ShowOutcomeText(int pCIx)
    {
        mVoiceOver = mOutcomeStrs[pCIx];
        // The two 0.35 s waits stagger the outcome text and the continue prompt behind the dialog
        // box fade-in.
        yield return new WaitForSeconds(0.35f);
        mOutcomeText.SetText( I2.Loc.LocalizationManager.GetTranslation(mOutcomeTextLoc[pCIx]) );
        mOutcomeText.Fade(true, 0.5f);
        mWinPsys.Play();
        AudioManager.PlayMusic(mVoiceOver, false, 0.4f);
        AudioManager.PlaySfx("sfx_magic_01");
        yield return new WaitForSeconds(0.35f);
        mAnywhereContinue.SetText( I2.Loc.LocalizationManager.GetTranslation(mAnywhereContTextLoc) );
        mAnywhereContinue.Fade(true, 0.5f);
        // The state is set last, so Update only starts counting the 120 s and accepting skip input
        // once the prompt has begun to appear.
        mStateTimer = 120f;
        mState = EndSceneState.FinalDialog;
    }
}
