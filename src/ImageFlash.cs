/*
 * Fades ImageToFlash's alpha up and down. ToggleFlash(true) zeroes alpha and sets a rate of
 * MaxAlpha per FlashTime seconds. Each Update adds rate times frame time, and every FlashTime
 * seconds it flips the rate's sign and counts one flip. After MaxFlashCount flips it calls
 * ToggleFlash(false), which zeroes alpha again.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImageFlash : MonoBehaviour
{
    public Image ImageToFlash;
    public float MaxAlpha;
    public float FlashTime;
    public int MaxFlashCount;

    //Timer
    private bool mFlashing;
    private Color mColorImg;
    private float mTimer, mDAlpha;
    private bool mIncreasing;
    private int mFlashCounts;

    void Update()
    {
        
        if(mFlashing)
        {
            mTimer += Time.deltaTime;
            // Example: MaxAlpha 0.8 and FlashTime 0.5 give 1.6 per second, so each half-cycle
            // moves alpha by about 0.8, and MaxFlashCount 4 makes two up-and-down flashes.
            mColorImg.a += mDAlpha * Time.deltaTime;

            ImageToFlash.color = mColorImg;

            //Reset timer and toggle the direction of the lerp
            if (mTimer >= FlashTime)
            {
                mTimer = 0;
                mDAlpha = -mDAlpha;
                mIncreasing = !mIncreasing;
                mFlashCounts++;

                //Check if the flash is over when the max count is reached.
                if(mFlashCounts >= MaxFlashCount)
                {
                    ToggleFlash(false);
                }
            }
        }
    }

    public void ToggleFlash(bool pStart)
    {
        mFlashing = pStart;

        if (mFlashing)
        {
            mColorImg = ImageToFlash.color;
            mColorImg.a = 0.0f;

            ImageToFlash.color = mColorImg;

            mTimer = 0;
            mDAlpha = MaxAlpha / FlashTime;
            mIncreasing = false;
            mFlashCounts = 0;
        }
        else
        {
            mFlashing = false;
            mColorImg.a = 0.0f;

            ImageToFlash.color = mColorImg;
        }
    }
}
