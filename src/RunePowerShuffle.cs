/*
 * Drives a power button that charges over time and is spent by a click. Each unpaused Update
 * raises mManaFill toward 1 and scales the image mask to match. On reaching 1 it announces
 * ShuffleFilled and lights the icon. Hovering inside the sprite bounds grows a charged button, and
 * a Fire1 click there activates it, announcing ShuffleButtonClicked and holding the Click state. A
 * ShuffleUsed or ShuffleNotUsed event from elsewhere then empties the charge or restores the
 * button. Fade shows or hides every part and, when hiding, deactivates the object once the tweens
 * end.
 */
using UnityEngine;

public class RunePowerShuffle : MonoBehaviour
{
    /// <summary>
    /// Indexed by UIIDs; every enum entry needs an element here, because both branches of Fade loop
    /// over all of them.
    /// </summary>
    public GameObject[] mUIObjects;

    public ParticleSystem mPsysHover;

    /// <summary>
    /// Set by Fade(false); Update counts mFadeTimer down by frame time and deactivates the object
    /// once it reaches 0 or less.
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
    /// Click holds from activation until a ShuffleUsed or ShuffleNotUsed event resets it, which
    /// blocks repeat activation and hover changes meanwhile.
    /// </summary>
    private MouseState mMouseState = MouseState.None;

    //properties
    public float mManaFillRate = 0.1f;
    /// <summary>
    /// Charge in the range 0 to 1; starting at 0.5 with the default rate of 0.1 per second, it is
    /// full after 5 seconds of unpaused play.
    /// </summary>
    private float mManaFill = 0.5f;
    public float mBaseScale = 0.75f;

    //components
    private SpriteAnimSimpleIc mAnimScript;

    // Use this for initialization
    void Start()
    {
        mSpriteRenderer = GetComponent<SpriteRenderer>();
        // mUIObjects must be filled before Start, and its Shuffle entry must carry the animation
        // script that is started when full and stopped on click.
        mAnimScript = mUIObjects[(int)UIIDs.Shuffle].GetComponent<SpriteAnimSimpleIc>();

        // Paired with the removal in OnDestroy so the event manager keeps no handler of a
        // destroyed object.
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
            // Runs before the pause check, so a fade-out still finishes while the game is paused;
            // the rest of Update still runs in the frame the object is deactivated.
            mFadeTimer -= Time.deltaTime;
            if (mFadeTimer <= 0.0f)
            {
                mIsFadingOut = false;

                gameObject.SetActive(false);
            }
        }

        Vector3 mousePos = InputHandlerIc.GetMousePos();
        // Zeroed so that the depth of the mouse position does not keep it outside the sprite's
        // bounds.
        mousePos.z = 0.0f;

        if (!GameManagerIc.IsGamePaused())
        {
            if (mSpriteRenderer.bounds.Contains(mousePos))
            {
                // A click inside the bounds activates in the same frame, even without an earlier
                // hover frame.
                if (Input.GetButtonDown("Fire1"))
                {
                    ActivateShuffle();
                }
                else if (mMouseState == MouseState.None)
                {
                    // Reached only from None, so hover is noticed once per entry and never while
                    // Click holds; the grow and the hover particles happen only at full charge.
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
                // Leaving the bounds undoes hover only from MouseOver; a held Click is left for
                // the events to clear.
                DoScale(mBaseScale, 0.1f, 0.0f);

                mPsysHover.Stop(true);

                mMouseState = MouseState.None;
            }
            if (mManaFill < 1.0f)
            {
                // Example: at 60 frames per second and rate 0.1, each frame adds about 0.0017; the
                // last step can push the value slightly past 1.
                mManaFill += Time.deltaTime * mManaFillRate;

                // The mask's Y scale is the fill times 0.95, so a fill of 0.5 shows as 0.475 and a
                // full charge as 0.95. Each tween lasts one frame, so it keeps pace with the next
                // step.
                LeanTween.scaleY(mUIObjects[(int)UIIDs.ImageMask], mManaFill * 0.95f, Time.deltaTime);


                // Runs once per charge, in the frame the fill crosses 1, because the enclosing
                // branch is skipped from then on.
                if (mManaFill >= 1.0f)
                {
                    GameEventManagerIc.EnqueueEvent("ShuffleFilled");

                    LeanTween.alpha(mUIObjects[(int)UIIDs.Shuffle], 1.0f, 0.2f);

                    // The first call has no delay and cancels the base's tweens. The second is
                    // delayed 0.2 s, so it is queued without cancelling and brings the 0.9 pop
                    // back to mBaseScale.
                    DoScale(0.9f, 0.2f, 0.0f);
                    DoScale(mBaseScale, 0.1f, 0.2f);
                    // Clearing MouseOver lets the next hovered frame pass through the None branch
                    // again and play the full-charge hover effects.
                    if (mMouseState == MouseState.MouseOver)
                    {
                        mMouseState = MouseState.None;
                    }

                    mAnimScript.StartAnimating();
                }
            }
        }


    }

    public void ActivateShuffle()
    {
        // Does nothing until the button is fully charged, or while an earlier activation still
        // waits for its result event.
        if (mManaFill >= 1.0f)
        {
            if (mMouseState != MouseState.Click)
            {
                mMouseState = MouseState.Click;

                // A delay of 0.01 is above DoScale's threshold, so this shrink does not cancel
                // tweens already running on the base.
                DoScale(0.5f, 0.25f, 0.01f);

                GameEventManagerIc.EnqueueEvent("ShuffleButtonClicked");
                ParticleSystem ps = mUIObjects[(int)UIIDs.ParticleSystem].GetComponent<ParticleSystem>();
                if (ps != null)
                {
                    ps.Play(true);
                }

                LeanTween.alpha(mUIObjects[(int)UIIDs.Shuffle], 0.0f, 0.2f);

                MouseCursorManager.SetMouseCursor(MouseCursorManager.MouseCursorId.Shuffle);

                mAnimScript.StopAnimating();
            }
        }


    }

    private void DoScale(float pScale, float pTimer, float pDelay)
    {
        GameObject uiobj = mUIObjects[(int)UIIDs.Base];

        // Only an undelayed call cancels the base's tweens: an immediate scale replaces a running
        // one, while a delayed scale can follow one.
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
        // Set first, so that DoScale restarting the alpha tween aims at the right value during and
        // after this fade.
        mBaseAlpha = pFadeIn ? 1.0f : 0.0f;
        if (pFadeIn)
        {
            gameObject.SetActive(true);
            mIsFadingOut = false;

            GameObject uiobj = mUIObjects[(int)UIIDs.Base];
            // Each fade-in starts the base at 0.25 and grows it to mBaseScale with an overshooting
            // ease.
            uiobj.GetComponent<Transform>().localScale = new Vector3(0.25f, 0.25f, 1.0f);
            LeanTween.scale(uiobj, new Vector3(mBaseScale, mBaseScale, 1.0f), pTimer).setDelay(pDelay).setEase(LeanTweenType.easeOutBack);


            // Particle objects are replayed. Every other part is made transparent and tweened to
            // opaque, including the Shuffle icon whatever the charge.
            foreach (UIIDs id in (UIIDs[])System.Enum.GetValues(typeof(UIIDs)))
            {
                GameObject currUIObj = mUIObjects[(int)id];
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
            // Example: Fade(false, 0.4, 0.001) deactivates the object about 0.401 s later, after
            // every alpha tween has ended.
            mFadeTimer = pTimer + pDelay;
        }
    }

    private void AddEventHandlers()
    {
        GameEventManagerIc.AddHandler("ShuffleUsed", this.GameEventHandler);
        GameEventManagerIc.AddHandler("ShuffleNotUsed", this.GameEventHandler);
        GameEventManagerIc.AddHandler("ShuffleFillImmediate", this.GameEventHandler);
    }

    private void RemoveEventHandlers()
    {
        GameEventManagerIc.RemoveHandler("ShuffleUsed", this.GameEventHandler);
        GameEventManagerIc.RemoveHandler("ShuffleNotUsed", this.GameEventHandler);
        GameEventManagerIc.RemoveHandler("ShuffleFillImmediate", this.GameEventHandler);
    }

    void GameEventHandler(GameEventIc pEvent)
    {
        if (pEvent.mEventType == "ShuffleUsed")
        {
            // ShuffleUsed spends the charge: the fill drops to 0, the mask shrinks over 0.2 s, the
            // icon returns to opaque and the button leaves Click.
            mManaFill = 0.0f;
            GameObject imageMask = mUIObjects[(int)UIIDs.ImageMask];
            // Clears any tween still on the mask so that it cannot pull the scale away from the
            // drop to 0.
            LeanTween.cancel(imageMask);
            LeanTween.scaleY(imageMask, mManaFill * 0.95f, 0.2f);
            LeanTween.alpha(mUIObjects[(int)UIIDs.Shuffle], 1.0f, 0.2f);
            mPsysHover.Stop(true);

            mMouseState = MouseState.None;
            DoScale(mBaseScale, 0.1f, 0.0f);

            MouseCursorManager.SetMouseCursor(MouseCursorManager.MouseCursorId.Pointer);
        }
        else if (pEvent.mEventType == "ShuffleNotUsed")
        {
            // ShuffleNotUsed keeps the charge and only undoes the activation visuals, restarting
            // the icon animation.
            mPsysHover.Stop(true);

            mMouseState = MouseState.None;
            DoScale(mBaseScale, 0.1f, 0.0f);

            LeanTween.alpha(mUIObjects[(int)UIIDs.Shuffle], 1.0f, 0.2f);

            MouseCursorManager.SetMouseCursor(MouseCursorManager.MouseCursorId.Pointer);

            mAnimScript.StartAnimating();
        }
        else if (pEvent.mEventType == "ShuffleFillImmediate")
        {
            if (mManaFill < 1.0f)
            {
                // Set just below 1 rather than to 1, so the next unpaused Update's increment
                // crosses 1 there and runs the filled announcement and effects. A charge already
                // full is left alone.
                mManaFill = 1.0f - Time.deltaTime * mManaFillRate;
            }
        }
    }

    /// <summary>
    /// Values index mUIObjects, and Fade iterates over all of them; ManaFill is reached only
    /// through those loops.
    /// </summary>
    private enum UIIDs : int
    {
        Base = 0,
        ManaFill,        
        Shuffle,
        ImageMask,
        ParticleSystem,
    };
}
