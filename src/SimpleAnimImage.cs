/*
 * Plays a sprite array as a frame animation on the UI Image of the same object. StartAnimating
 * chooses the mode, the frame time and the first frame. Update then advances a frame each time the
 * display timer runs out, and UpdateSprite decides at either end of the array whether to wrap,
 * turn around or stop. With auto-alpha on, a stop by StopAnimating or at the end of a one-shot
 * mode sets the image's alpha to zero.
 */
using UnityEngine;
using UnityEngine.UI;

//--------------------------------------------------
//
// Simple.
// No state. 
// Make sure the first image is setup!
//
//--------------------------------------------------
public class SimpleAnimImage : MonoBehaviour{
    public enum AnimModeImage{
        Loop, PingPong, Once,
        ReverseOnce, ReverseLoop, ReversePingPong
    }

    public Sprite[] mSprArray;
    public float SpriteDisplayTime = 0.1f;

    Image mImage;
    float mSpriteChangeTimer;
    /// <summary>
    /// Index step per frame change: 1 forward, -1 backward; the ping-pong modes flip it at each
    /// end.
    /// </summary>
    int mCurIxIncr = 1;
    int mCurIx;
    bool mIsAnimating;

    AnimModeImage mAnimMode;

    bool mAutoSetAlphaToZero;

    void Awake(){
        mImage = gameObject.GetComponent<Image>();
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
                if (mAnimMode == AnimModeImage.Loop)
                {
                    // Loop wraps straight back to the first frame.
                    mCurIx = 0;
                }
                else if (mAnimMode == AnimModeImage.PingPong || mAnimMode == AnimModeImage.ReversePingPong)
                {
                    // The turn steps back to the second-to-last frame, so the end frame is not
                    // shown twice: with 4 frames the order is 0,1,2,3,2,1,0,1...
                    mCurIx = mSprArray.Length - 2;
                    mCurIxIncr = -1;
                }
                else if (mAnimMode == AnimModeImage.Once)
                {
                    // Once stays on the last frame and stops there.
                    mCurIx = mSprArray.Length - 1;
                    mIsAnimating = false;

                    if(mAutoSetAlphaToZero){
                        SetAlpha(0);
                    }
                }
  
            }
            else if (mCurIx < 0){ // hit the begining, reverse mode.
  
                if(mAnimMode == AnimModeImage.PingPong || mAnimMode == AnimModeImage.ReversePingPong){
                    // Turning at the start resumes forward from frame 1, for the same reason frame
                    // 0 is not repeated.
                    mCurIx = 1;
                    mCurIxIncr = 1;
                }else if(mAnimMode == AnimModeImage.ReverseLoop){
                    // ReverseLoop wraps to the last frame.
                    mCurIx = mSprArray.Length - 1;
                }else if(mAnimMode == AnimModeImage.ReverseOnce){
                        mCurIx = 0;
                        mIsAnimating = false;

                        if(mAutoSetAlphaToZero){
                            SetAlpha(0);
                        }
                    }
            }

            // Clamps the index into the array for cases the branches above leave open, such as a
            // ping-pong turn on a one-frame array, where Length - 2 is -1.
            if(mCurIx < 0) mCurIx = 0;
            if(mCurIx > mSprArray.Length-1) mCurIx = (mSprArray.Length-1);

            // The timer restarts at the full frame time, so any overshoot past zero is dropped.
            mSpriteChangeTimer = SpriteDisplayTime;
            mImage.sprite = mSprArray[mCurIx];
        }
    }


    public void SetupSprites(Sprite[] pSprites){
        mSprArray = pSprites;
        // Shows the first frame at once; this needs a non-empty array and the Image that Awake
        // fetched.
        mImage.sprite = mSprArray[0];
    }

    public float StartAnimating(AnimModeImage pMode, float pTimeBetweenFrames, bool pRandomize){
        // A one-frame array is not animated, and the result is just one frame time.
        if(mSprArray.Length==1) return pTimeBetweenFrames;
        mAnimMode = pMode;

        SpriteDisplayTime = pTimeBetweenFrames;

        // Forward modes start at frame 0 and step up; the reverse modes start at the last frame
        // and step down.
        switch(pMode){
            case AnimModeImage.Loop:
            case AnimModeImage.Once:
            case AnimModeImage.PingPong:
                mCurIx = 0;
                mCurIxIncr = 1;
                break;
            default:
                mCurIx = mSprArray.Length-1;
                mCurIxIncr = -1;
                break;
        }

        if(pRandomize){
            // Replaces only the start frame, with an index in [0, Length - 1]; the direction set
            // above stays.
            mCurIx = Random.Range(0, mSprArray.Length);
        }

        mImage.sprite = mSprArray[mCurIx];
        mIsAnimating = true;

        // One pass through the array, e.g. 8 frames at 0.1 gives 0.8; a ping-pong round trip takes
        // longer.
        return mSprArray.Length * pTimeBetweenFrames;
    }

    public void StopAnimating(){
        mIsAnimating = false;
        if(mAutoSetAlphaToZero){
            SetAlpha(0);
        }
    }

    public void SetAlpha(float pAlpha){
        if(mImage==null){
            mImage = gameObject.GetComponent<Image>();
        }

        Color tColor = mImage.color;
        // Only alpha changes; the colour's RGB is kept.
        mImage.color = new Color(tColor.r, tColor.g, tColor.b, pAlpha);
    }

    public void AutoSetAlphaToZero(bool pSet){
        mAutoSetAlphaToZero = pSet;
    }
}
