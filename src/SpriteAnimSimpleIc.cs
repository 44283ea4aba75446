/*
 * Plays a sprite array as a frame animation on the object's SpriteRenderer, in loop, ping-pong or
 * one-shot modes running forward or in reverse. StartAnimating sets the mode, frame time and start
 * frame, and leaves an animation that is already running alone. Update then advances a frame each
 * time the display timer runs out, and UpdateSprite wraps, turns or stops at the ends of the
 * array. FinishAnimating ends a repeating animation by switching it to a one-shot mode. With
 * auto-alpha on, a stop by hand or at a one-shot's end sets the renderer's alpha to zero.
 */
using UnityEngine;

//--------------------------------------------------
//
// Simple animation using a sprite renderer on the gameObject.
// No state. 
// Make sure the first image is setup!
//
//--------------------------------------------------
public class SpriteAnimSimpleIc : MonoBehaviour{
    public enum SpriteAnimModeIc{
        Loop, PingPong, Once,
        ReverseOnce, ReverseLoop, ReversePingPong
    }

    public Sprite[] mSprArray;

    public float SpriteDisplayTime = 0.1f;
    /// <summary>
    /// Read by the parameterless StartAnimating along with SpriteDisplayTime; the other
    /// StartAnimating and FinishAnimating overwrite it.
    /// </summary>
    public SpriteAnimModeIc AnimMode;

    SpriteRenderer mSpriteRenderer;
    float mSpriteChangeTimer;
    /// <summary>
    /// 1 steps forward through the array and -1 backward; ping-pong turns flip it.
    /// </summary>
    int mCurIxIncr = 1;
    int mCurIx;
    bool mIsAnimating;

    bool mAutoSetAlphaToZero;

    void Awake(){
        mSpriteRenderer = gameObject.GetComponent<SpriteRenderer>();
        mSpriteChangeTimer = SpriteDisplayTime;
    }

    void Update(){
        if(mSprArray != null && mIsAnimating){
            UpdateSprite(Time.deltaTime);
        }
    }

    void UpdateSprite(float pDt){
        mSpriteChangeTimer -= pDt;
        if (mSpriteChangeTimer <= 0)
        {
            mCurIx += mCurIxIncr;

            if (mCurIx > mSprArray.Length - 1) // reached end.
            {
                if (AnimMode == SpriteAnimModeIc.Loop)
                {
                    // Loop wraps back to frame 0.
                    mCurIx = 0;
                }
                else if (AnimMode == SpriteAnimModeIc.PingPong || AnimMode == SpriteAnimModeIc.ReversePingPong ||
                         AnimMode == SpriteAnimModeIc.ReverseOnce)
                {
                    // PingPong turns at the end by stepping back to the second last frame so the
                    // last one is not shown twice; with 4 frames the order is 0,1,2,3,2,1,0,1. A
                    // ReversePingPong finished while stepping forward turns here too.
                    mCurIx = mSprArray.Length - 2;
                    mCurIxIncr = -1;
                }
                else if (AnimMode == SpriteAnimModeIc.Once)
                {
                    // Once holds the last frame and stops.
                    mCurIx = mSprArray.Length - 1;
                    mIsAnimating = false;

                    if(mAutoSetAlphaToZero){
                        SetAlpha(0);
                    }
                }
  
            }
            else if (mCurIx < 0){ // hit the begining, reverse mode.
  
                // A PingPong finished while stepping backward turns here too.
                if(AnimMode == SpriteAnimModeIc.PingPong || AnimMode == SpriteAnimModeIc.ReversePingPong || AnimMode == SpriteAnimModeIc.Once){
                    mCurIx = 1;
                    mCurIxIncr = 1;
                }else if(AnimMode == SpriteAnimModeIc.ReverseLoop){
                    // ReverseLoop wraps from before frame 0 to the last frame.
                    mCurIx = mSprArray.Length - 1;
                }else if(AnimMode == SpriteAnimModeIc.ReverseOnce){
                        mCurIx = 0;
                        mIsAnimating = false;

                        if(mAutoSetAlphaToZero){
                            SetAlpha(0);
                        }
                    }
            }

            // Keeps the index inside the array in any case the branches above do not settle, e.g.
            // a turn on a one-frame array where Length - 2 gives -1.
            if(mCurIx < 0) mCurIx = 0;
            if(mCurIx > mSprArray.Length-1) mCurIx = (mSprArray.Length-1);

            // The full frame time is restored; any time overshot past zero is not carried into the
            // next frame.
            mSpriteChangeTimer = SpriteDisplayTime;
            mSpriteRenderer.sprite = mSprArray[mCurIx];
        }
    }

    public void SetupSprites(Sprite[] pSprites){
        mSprArray = pSprites;

        // Fetches the renderer if Awake has not cached it yet, then shows frame 0 at once, so the
        // array must not be empty.
        if(mSpriteRenderer==null){
            mSpriteRenderer = gameObject.GetComponent<SpriteRenderer>();
        }

        mSpriteRenderer.sprite = mSprArray[0];
    }

    public float StartAnimating(SpriteAnimModeIc pMode, float pTimeBetweenFrames, bool pRandomize){
        // A running animation keeps its mode, frame time and position; the returned duration still
        // uses the frame time passed in.
        if(mIsAnimating) return mSprArray.Length * pTimeBetweenFrames; // don't if it's already running!

        if(mSprArray.Length==1) return pTimeBetweenFrames; // single frame is useless.

        AnimMode = pMode;

        SpriteDisplayTime = pTimeBetweenFrames;

        // Forward modes begin at frame 0 going up; every reverse mode begins at the last frame
        // going down.
        switch(pMode){
            case SpriteAnimModeIc.Loop:
            case SpriteAnimModeIc.Once:
            case SpriteAnimModeIc.PingPong:
                mCurIx = 0;
                mCurIxIncr = 1;
                break;
            default:
                mCurIx = mSprArray.Length-1;
                mCurIxIncr = -1;
                break;
        }

        if(pRandomize){
            // Only the start frame is randomised, within [0, Length - 1]; the step direction
            // chosen above stays.
            mCurIx = Random.Range(0, mSprArray.Length);
        }

        mSpriteRenderer.sprite = mSprArray[mCurIx];
        mIsAnimating = true;
        // Duration of one pass, e.g. 6 frames at 0.1 give 0.6, not a full ping-pong cycle or the
        // length of a loop.
        return mSprArray.Length * pTimeBetweenFrames;
    }
    
    public float StartAnimating(){
        // Replays with the current AnimMode and SpriteDisplayTime, starting from the mode's usual
        // first frame.
        return StartAnimating(AnimMode, SpriteDisplayTime, false);
    }

    public void FinishAnimating(){
        if(!IsAnimating()) return; // no point

        // A repeating mode becomes its one-shot form in the same direction. The animation then
        // stops at the last frame (forward) or at frame 0 (reverse), and turns around first if it
        // is moving the other way. Once and ReverseOnce are left as they are.
        if(AnimMode == SpriteAnimModeIc.Loop || AnimMode == SpriteAnimModeIc.PingPong){
            AnimMode = SpriteAnimModeIc.Once;
        }else if(AnimMode == SpriteAnimModeIc.ReverseLoop || AnimMode == SpriteAnimModeIc.ReversePingPong){
            AnimMode = SpriteAnimModeIc.ReverseOnce;
        }
    }

    public void StopAnimating(){
        mIsAnimating = false;
        if(mAutoSetAlphaToZero){
            SetAlpha(0);
        }
    }

    public void SetAlpha(float pAlpha){
        if(mSpriteRenderer==null){
            mSpriteRenderer = gameObject.GetComponent<SpriteRenderer>();
        }

        Color tColor = mSpriteRenderer.color;
        // Only alpha changes; the colour's RGB is kept.
        mSpriteRenderer.color = new Color(tColor.r, tColor.g, tColor.b, pAlpha);
    }

    public void AutoSetAlphaToZero(bool pSet){
        mAutoSetAlphaToZero = pSet;
    }

    public bool IsAnimating(){
        return mIsAnimating;
    }
}
