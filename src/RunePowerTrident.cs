/*
 * Drives a power button like a charging meter. Each unpaused Update raises mManaFill toward 1 and
 * scales the image mask. On reaching 1 it announces TridentFilled and swaps the gray icon for the
 * animated colored one. Hovering grows a charged button, and a Fire1 click inside its sprite
 * bounds activates it, announcing TridentButtonClicked and holding the Click state. A TridentUsed
 * or TridentNotUsed event then empties the charge or restores the button. Fade shows or hides the
 * parts, picking the gray or colored icon by charge, and deactivates the object after hiding.
 */
using UnityEngine;

public class RunePowerTrident : MonoBehaviour
{
    /// <summary>
    /// Indexed by UIIDs; Fade loops over every enum entry, so each one needs an element.
    /// </summary>
    public GameObject[] mUIObjects;

    public ParticleSystem mPsysHover;

    /// <summary>
    /// Set by Fade(false); Update counts mFadeTimer down and deactivates the object once it reaches
    /// 0 or less.
    /// </summary>
    private bool mIsFadingOut = false;
    private float mFadeTimer = 0.0f;
    /// <summary>
    /// Alpha the last Fade takes the base to: 1 once faded in, 0 before and after.
    /// </summary>
    private float mBaseAlpha = 0.0f;
    private SpriteRenderer mSpriteRenderer;
    enum MouseState : int
    {
        None = 0,
        MouseOver,
        Click,
        UnClick,
    }
    /// <summary>
    /// Click holds from activation until TridentUsed or TridentNotUsed resets it, blocking
    /// re-activation and hover changes in between.
    /// </summary>
    private MouseState mMouseState = MouseState.None;

    //properties
    public float mManaFillRate = 0.1f;
    /// <summary>
    /// Starts at 0.75, so at the default rate of 0.1 per second it fills after 2.5 seconds of
    /// unpaused play.
    /// </summary>
    private float mManaFill = 0.75f;
    public float mBaseScale = 0.75f;

    // Use this for initialization
    void Start()
    {
        mSpriteRenderer = GetComponent<SpriteRenderer>();

        // Removed again in OnDestroy, so no handler outlives the object.
        AddEventHandlers();
    }

    void OnDestroy()
    {
        RemoveEventHandlers();
    }

    // Update is called once per frame
    void Update()
    {
        //wait for fading out
        if (mIsFadingOut)
        {
            // Checked before the pause test, so a fade-out completes even while paused; the
            // remainder of Update still runs in the frame of deactivation.
            mFadeTimer -= Time.deltaTime;
            if (mFadeTimer <= 0.0f)
            {
                mIsFadingOut = false;

                gameObject.SetActive(false);
            }
        }

        Vector3 mousePos = InputHandlerIc.GetMousePos();
        // Depth is dropped so that the mouse can fall inside the sprite's bounds.
        mousePos.z = 0.0f;

        if (!GameManagerIc.IsGamePaused())
        {
            if (mSpriteRenderer.bounds.Contains(mousePos))
            {
                if (Input.GetButtonDown("Fire1"))
                {
                    ActivateTrident();                    
                }
                else if (mMouseState == MouseState.None)
                {
                    // Reached only from None, so hover registers once per entry and not while
                    // Click holds; growth and hover particles need a full charge.
                    mMouseState = MouseState.MouseOver;
                    if (mManaFill >= 1.0f)
                    {
                        DoScale(0.8f, 0.3f, 0.0f);

                        mPsysHover.Play();
                    }
                }
            }
            else if (mMouseState == MouseState.MouseOver)
            {
                // Only MouseOver is undone on leaving; a held Click waits for the result events.
                DoScale(mBaseScale, 0.1f, 0.0f);

                mPsysHover.Stop(true);

                mMouseState = MouseState.None;
            }
            if (mManaFill < 1.0f)
            {
                // Example: at 30 frames per second each frame adds about 0.0033; the final step
                // may leave the value a little above 1.
                mManaFill += Time.deltaTime * mManaFillRate;
                
                // A one-frame tween to the fill times 0.95, so a fill of 0.8 gives a mask Y scale
                // of 0.76.
                LeanTween.scaleY(mUIObjects[(int)UIIDs.ImageMask], mManaFill * 0.95f, Time.deltaTime);


                // Fires once per charge, in the crossing frame, since the enclosing branch stops
                // running after that.
                if (mManaFill >= 1.0f)
                {
                    GameEventManagerIc.EnqueueEvent("TridentFilled");

                    LeanTween.alpha(mUIObjects[(int)UIIDs.TridentColored], 1.0f, 0.2f);
                    // The animation script is looked up on each fill, so the colored entry must
                    // carry SpriteAnimSimpleIc.
                    mUIObjects[(int)UIIDs.TridentColored].GetComponent<SpriteAnimSimpleIc>().StartAnimating();
                    LeanTween.alpha(mUIObjects[(int)UIIDs.TridentGray], 0.0f, 0.2f);

                    // The undelayed pop cancels the base's tweens; the 0.2 s delayed call is
                    // queued behind it without cancelling and returns the scale to mBaseScale.
                    DoScale(0.9f, 0.2f, 0.0f);
                    DoScale(mBaseScale, 0.1f, 0.2f);
                    // Resetting to None lets the next hovered frame replay the full-charge hover
                    // effects.
                    if (mMouseState == MouseState.MouseOver)
                    {
                        mMouseState = MouseState.None;
                    }
                }
            }
        }
        
    }

    public void ActivateTrident()
    {
        // Ignored until fully charged, and while a previous activation still awaits its result
        // event.
        if (mManaFill >= 1.0f)
        {
            if (mMouseState != MouseState.Click)
            {
                mMouseState = MouseState.Click;

                // The 0.01 delay is above DoScale's threshold, so tweens already running on the
                // base are not cancelled.
                DoScale(0.5f, 0.25f, 0.01f);

                GameEventManagerIc.EnqueueEvent("TridentButtonClicked");
                ParticleSystem ps = mUIObjects[(int)UIIDs.ParticleSystem].GetComponent<ParticleSystem>();
                if (ps != null)
                {
                    ps.Play(true);
                }

                

                // Only the colored icon fades out here. The gray one stays transparent until
                // TridentUsed fades it in, or TridentNotUsed brings the colored one back.
                LeanTween.alpha(mUIObjects[(int)UIIDs.TridentColored], 0.0f, 0.2f);

                MouseCursorManager.SetMouseCursor(MouseCursorManager.MouseCursorId.Trident);
            }
        }
    }

    private void DoScale(float pScale, float pTimer, float pDelay)
    {
        GameObject uiobj = mUIObjects[(int)UIIDs.Base];

        // An immediate scale cancels the base's tweens first; a delayed one is only queued.
        if (pDelay <= 0.0001f)
        {
            LeanTween.cancel(uiobj);
            // The cancel also stops a fade of the base still running, which goes on from here.
            LeanTween.alpha(uiobj, mBaseAlpha, 0.1f);
        }
        
        LeanTween.scale(uiobj, new Vector3(pScale, pScale, 1.0f), pTimer).setDelay(pDelay).setEase(LeanTweenType.easeOutBack);
    }

    public void Fade(bool pFadeIn, float pTimer, float pDelay)
    {
        // Stored before anything else so that DoScale restores the base's alpha to the value this
        // fade targets.
        mBaseAlpha = pFadeIn ? 1.0f : 0.0f;
        if (pFadeIn)
        {
            gameObject.SetActive(true);
            mIsFadingOut = false;

            GameObject uiobj = mUIObjects[(int)UIIDs.Base];
            // Every fade-in restarts the base at 0.25 and eases it out to mBaseScale.
            uiobj.GetComponent<Transform>().localScale = new Vector3(0.25f, 0.25f, 1.0f);
            LeanTween.scale(uiobj, new Vector3(mBaseScale, mBaseScale, 1.0f), pTimer).setDelay(pDelay).setEase(LeanTweenType.easeOutBack);


            foreach (UIIDs id in (UIIDs[])System.Enum.GetValues(typeof(UIIDs)))
            {
                // The colored icon fades in only when charged and the gray one only when not, so
                // just one of the two appears. The skipped icon keeps its current alpha.
                if (id == UIIDs.TridentColored && mManaFill < 1.0f)
                {
                    continue;
                }
                else if (id == UIIDs.TridentGray && mManaFill >= 1.0f)
                {
                    continue;
                }

                GameObject currUIObj = mUIObjects[(int)id];
                // Particle parts are replayed; sprite parts are made transparent and then tweened
                // to opaque.
                ParticleSystem ps = currUIObj.GetComponent<ParticleSystem>();
                if (ps != null)
                {
                    ps.Play(true);
                }
                else
                {
                    SpriteRenderer renderer = currUIObj.GetComponent<SpriteRenderer>();
                    if (null != renderer)
                    {
                        renderer.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);                        
                    }

                    LeanTween.alpha(currUIObj, 1.0f, pTimer).setDelay(pDelay);
                }
            }
        }
        else
        {
            foreach (UIIDs id in (UIIDs[])System.Enum.GetValues(typeof(UIIDs)))
            {
                LeanTween.alpha(mUIObjects[(int)id], 0.0f, pTimer).setDelay(pDelay);
            }

            mIsFadingOut = true;
            // Example: Fade(false, 0.4, 0.001) leaves 0.401 s on the timer, matching the end of
            // the delayed alpha tweens.
            mFadeTimer = pTimer + pDelay;
        }
    }

    private void AddEventHandlers()
    {
        GameEventManagerIc.AddHandler("TridentUsed", this.GameEventHandler);
        GameEventManagerIc.AddHandler("TridentNotUsed", this.GameEventHandler);
        GameEventManagerIc.AddHandler("TridentFillImmediate", this.GameEventHandler);        
    }

    private void RemoveEventHandlers()
    {
        GameEventManagerIc.RemoveHandler("TridentUsed", this.GameEventHandler);
        GameEventManagerIc.RemoveHandler("TridentNotUsed", this.GameEventHandler);
        GameEventManagerIc.RemoveHandler("TridentFillImmediate", this.GameEventHandler);        
    }

    void GameEventHandler(GameEventIc pEvent)
    {
        if (pEvent.mEventType == "TridentUsed")
        {
            // TridentUsed spends the charge: the mask drops to 0 over 0.2 s and the gray icon
            // returns, while the colored one stays transparent from activation.
            mManaFill = 0.0f;
            GameObject imageMask = mUIObjects[(int)UIIDs.ImageMask];
            LeanTween.scaleY(imageMask, mManaFill * 0.95f, 0.2f);
            LeanTween.alpha(mUIObjects[(int)UIIDs.TridentGray], 1.0f, 0.2f);
            mPsysHover.Stop(true);

            mMouseState = MouseState.None;
            DoScale(mBaseScale, 0.1f, 0.0f);

            MouseCursorManager.SetMouseCursor(MouseCursorManager.MouseCursorId.Pointer);
        }
        else if (pEvent.mEventType == "TridentNotUsed")
        {
            // TridentNotUsed keeps the charge and undoes the activation, bringing the colored icon
            // back.
            mPsysHover.Stop(true);

            mMouseState = MouseState.None;
            DoScale(mBaseScale, 0.1f, 0.0f);

            LeanTween.alpha(mUIObjects[(int)UIIDs.TridentColored], 1.0f, 0.2f);

            MouseCursorManager.SetMouseCursor(MouseCursorManager.MouseCursorId.Pointer);
        }
        else if(pEvent.mEventType == "TridentFillImmediate")
        {
            if(mManaFill < 1.0f)
            {
                // Left just under 1 so that the next unpaused Update crosses 1 itself and runs the
                // filled announcement and icon swap; a full charge is untouched.
                mManaFill = 1.0f - Time.deltaTime * mManaFillRate;
            }
        }
    }

    /// <summary>
    /// Each value indexes mUIObjects, and Fade walks all of them; ManaFill is used only through
    /// those loops.
    /// </summary>
    private enum UIIDs : int
    {
        Base = 0,
        ManaFill,
        TridentGray,
        TridentColored,
        ImageMask,
        ParticleSystem,
    };
}
