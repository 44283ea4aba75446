using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//this script acts as the map for all objects, including their current positions and available colliders for movement, etc - one per game

public class SliderController : MonoBehaviour
{
    private static SliderController mInstance;

    //name suggests it
    public Transform mSliderParent;
    public SpriteRenderer mSelfBackground;
    public List<SliderObject> mAllSliders;

    //colliders for boundary checks
    public BoxCollider2D mLeftCollider;
    public BoxCollider2D mRightCollider1;
    public BoxCollider2D mRightCollider2;
    private BoxCollider2D mWinCollider;
    public BoxCollider2D mUpCollider;
    public BoxCollider2D mDownCollider;
    public SliderWinningSquare mWinningSquare;

    //other fields
    public bool mIsActive;
    public float mMoveSpeed;
    public int mDifficulty;

    private void Awake()
    {
        mInstance = this;
    }

    /// <summary>
    /// initial stage - entry stage with animation
    /// </summary>
    public void StartGame()
    {
        float tScaleDelay = 0.0f;

        //scale in all the sliders

        foreach (var tSliders in mAllSliders)
        {
            //haven't figured out a way to avoid this forEach variable with this scaling :P

            SliderObject tSlider = tSliders;

            LeanTween.scale(tSlider.gameObject, Vector3.one, 0.5f).setDelay(tScaleDelay).setEase(LeanTweenType.easeOutQuart).setOnComplete(() =>
            {
                tSlider.mCollider.enabled = true;
            });

            tScaleDelay += 0.05f;
        }

        // Fetched here rather than in Awake, so CollidesOnRightMovement needs StartGame to have
        // run first.
        mWinCollider = mWinningSquare.GetComponent<BoxCollider2D>();

        // 0.5 s tween plus the accumulated stagger; e.g. 10 sliders give 0.5 + 0.5 = 1.0 s, past
        // the last scale-in.
        StartCoroutine(StartG(0.5f + tScaleDelay));
    }

    private IEnumerator StartG(float aDelay)
    {
        yield return new WaitForSeconds(aDelay);

        //slider pause

        PauseUnPause(true);

        SliderBoardManager.AnimFinished();
    }

    //static accessor method for general use

    public static bool IsSliderControllerActive()
    {
        // Reads the latest controller to run Awake.
        return mInstance.mIsActive;
    }

    //slider pause

    public void PauseUnPause(bool pUnPause)
    {
        mIsActive = pUnPause;
    }

    private void Update()
    {
        // Stays true after a win, so without the mIsActive guard Won would fire every frame; Won
        // clears activity through Update.
        if (mWinningSquare.mIsWon && mIsActive)
        {
            Debug.Log("Slider Puzzle Complete!");
            SliderBoardManager.MoveMade(true);
        }
    }

    /// <summary>
    /// making sure if the colliders are working fine
    /// </summary>
    /// <param name="pBound1">first bound</param>
    /// <param name="pBound2">second bound</param>
    /// <returns></returns>
    private bool CheckForIntersection(Bounds pBound1, Bounds pBound2)
    {
        // Inclusive on all edges, so boxes that only touch count as intersecting.
        return (pBound1.min.x <= pBound2.max.x &&
                pBound1.max.x >= pBound2.min.x &&
                pBound1.min.y <= pBound2.max.y &&
                pBound1.max.y >= pBound2.min.y);
    }

    /// <summary>
    /// general method to check whether the slider can move in the rightward direction
    /// </summary>
    /// <param name="pSlider">which slider?</param>
    /// <returns></returns>
    private bool CanMoveRight(SliderObject pSlider)
    {
        foreach (var tObj in mInstance.mAllSliders)
        {
            if (tObj.Equals(pSlider) == false)
            {
                if (CheckForIntersection(tObj.mCollider.bounds, (pSlider.mCollider.bounds)))
                {
                    // Only a slider whose right edge is at or past this one blocks rightward
                    // movement; one overlapping behind it does not.
                    if (tObj.mCollider.bounds.max.x >= pSlider.mCollider.bounds.max.x)
                    {
                        return false;
                    }
                }
            }
        }

        // Two right-side walls, so the exit gap stays open; reaching the exit is not blocked here.
        if (CheckForIntersection(mInstance.mRightCollider1.bounds, pSlider.mCollider.bounds))
        {
            return false;
        }
        else if (CheckForIntersection(mInstance.mRightCollider2.bounds, pSlider.mCollider.bounds))
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    //used in the slider divided movement logic

    private GameObject CollidesOnRightMovement(SliderObject pSlider)
    {
        foreach (var tObj in mInstance.mAllSliders)
        {
            if (tObj.Equals(pSlider) == false)
            {
                if (tObj.mCollider.bounds.Intersects(pSlider.mCollider.bounds))
                {
                    if (tObj.mCollider.bounds.max.x >= pSlider.mCollider.bounds.max.x)
                    {
                        return tObj.gameObject;
                    }
                }
            }
        }

        if (pSlider.mCollider.bounds.Intersects(mInstance.mRightCollider1.bounds))
        {
            return mInstance.mRightCollider1.gameObject;
        }
        else if (pSlider.mCollider.bounds.Intersects(mInstance.mRightCollider2.bounds))
        {
            return mInstance.mRightCollider2.gameObject;
        }
        else if (pSlider.mCollider.bounds.Intersects(mInstance.mWinCollider.bounds))
        {
            return mInstance.mWinCollider.gameObject;
        }

        return null;
    }

    /// <summary>
    /// similar as the last one, but for left movement
    /// </summary>
    /// <param name="pSlider">which slider?</param>
    /// <returns></returns>
    private bool CanMoveLeft(SliderObject pSlider)
    {
        foreach (var tObj in mInstance.mAllSliders)
        {
            if (tObj.Equals(pSlider) == false)
            {
                if (CheckForIntersection(tObj.mCollider.bounds, (pSlider.mCollider.bounds)))
                {
                    // Uses max.x as the reference edge, as the right-side check does.
                    if (tObj.mCollider.bounds.max.x <= pSlider.mCollider.bounds.max.x)
                    {
                        return false;
                    }
                }
            }
        }

        if (CheckForIntersection(mInstance.mLeftCollider.bounds, pSlider.mCollider.bounds))
        {
            return false;
        }

        return true;
    }

    //used in the slider divided movement logic

    private GameObject CollidesOnLeftMovement(SliderObject pSlider)
    {
        foreach (var tObj in mInstance.mAllSliders)
        {
            if (tObj.Equals(pSlider) == false)
            {
                if (tObj.mCollider.bounds.Intersects(pSlider.mCollider.bounds))
                {
                    if (tObj.mCollider.bounds.max.x <= pSlider.mCollider.bounds.max.x)
                    {
                        return tObj.gameObject;
                    }
                }
            }
        }

        if (pSlider.mCollider.bounds.Intersects(mInstance.mLeftCollider.bounds))
        {
            return mInstance.mLeftCollider.gameObject;
        }

        return null;
    }

    /// <summary>
    /// similar as the last one, but for the upward movement
    /// </summary>
    /// <param name="pSlider">which slider?</param>
    /// <returns></returns>
    private bool CanMoveUp(SliderObject pSlider)
    {
        foreach (var tObj in mAllSliders)
        {
            if (tObj.Equals(pSlider) == false)
            {
                if (CheckForIntersection(tObj.mCollider.bounds, (pSlider.mCollider.bounds)))
                {
                    if (tObj.mCollider.bounds.max.y >= pSlider.mCollider.bounds.max.y)
                    {
                        return false;
                    }
                }
            }
        }

        if (mInstance.CheckForIntersection(mInstance.mUpCollider.bounds, pSlider.mCollider.bounds))
        {
            return false;
        }
        return true;
    }

    //used in the slider divided movement logic

    private GameObject CollidesOnUpMovement(SliderObject pSlider)
    {
        foreach (var tObj in mInstance.mAllSliders)
        {
            if (tObj.Equals(pSlider) == false)
            {
                if (tObj.mCollider.bounds.Intersects(pSlider.mCollider.bounds))
                {
                    if (tObj.mCollider.bounds.max.y >= pSlider.mCollider.bounds.max.y)
                    {
                        return tObj.gameObject;
                    }
                }
            }
        }

        if (pSlider.mCollider.bounds.Intersects(mInstance.mUpCollider.bounds))
        {
            return mInstance.mUpCollider.gameObject;
        }

        return null;
    }

    /// <summary>
    /// similar as all others but for the downward movement
    /// </summary>
    /// <param name="pSlider">which slider?</param>
    /// <returns></returns>
    private bool CanMoveDown(SliderObject pSlider)
    {
        foreach (var tObj in mInstance.mAllSliders)
        {
            if (tObj.Equals(pSlider) == false)
            {
                if (CheckForIntersection(tObj.mCollider.bounds, (pSlider.mCollider.bounds)))
                {
                    if (tObj.mCollider.bounds.max.y <= (pSlider.mCollider.bounds.max.y))
                    {
                        return false;
                    }
                }
            }

        }

        if (mInstance.CheckForIntersection(mInstance.mDownCollider.bounds, (pSlider.mCollider.bounds)))
        {
            return false;
        }
        return true;
    }

    //used in the slider divided movement logic

    private GameObject CollidesOnDownMovement(SliderObject pSlider)
    {
        foreach (var tObj in mInstance.mAllSliders)
        {
            if (tObj.Equals(pSlider) == false)
            {
                if (tObj.mCollider.bounds.Intersects(pSlider.mCollider.bounds))
                {
                    if (tObj.mCollider.bounds.max.y <= pSlider.mCollider.bounds.max.y)
                    {
                        return tObj.gameObject;
                    }
                }
            }
        }

        if (pSlider.mCollider.bounds.Intersects(mInstance.mDownCollider.bounds))
        {
            return mInstance.mDownCollider.gameObject;
        }

        return null;
    }

    /// <summary>
    /// accessor method 1 - basic collision based move - if impossible, back to last position
    /// </summary>
    /// <param name="pSlider">which slider?</param>
    /// <param name="pDirection">which direction?</param>
    /// <returns></returns>
    public static bool MoveSlider(SliderObject pSlider, Vector3 pDirection)
    {
        bool tCanMove = false;
        // Kept so any blocked step is undone in full; the return value tells the caller whether
        // the slider moved.
        Vector3 tPreviousPosition = pSlider.transform.position;

        //check move-able direction and move the slider object with Transform Transitions

        if (pSlider.mHorizontal)
        {
            if (pDirection.x > 0)
            {
                pSlider.transform.position += pSlider.transform.right * Time.deltaTime * mInstance.mMoveSpeed;
                if (mInstance.CanMoveRight(pSlider))
                {
                    tCanMove = true;
                }
            }
            else if (pDirection.x < 0)
            {
                pSlider.transform.position -= pSlider.transform.right * Time.deltaTime * mInstance.mMoveSpeed;
                if (mInstance.CanMoveLeft(pSlider))
                {
                    tCanMove = true;
                }
            }
        }
        else
        {
            if (pDirection.y > 0)
            {
                pSlider.transform.position += pSlider.transform.up * Time.deltaTime * mInstance.mMoveSpeed;
                if (mInstance.CanMoveUp(pSlider))
                {
                    tCanMove = true;
                }
            }
            else if (pDirection.y < 0)
            {
                pSlider.transform.position -= pSlider.transform.up * Time.deltaTime * mInstance.mMoveSpeed;
                if (mInstance.CanMoveDown(pSlider))
                {
                    tCanMove = true;
                }
            }
        }

        //final check, otherwise reset to the previous position

        if (tCanMove == false)
        {
            pSlider.transform.position = tPreviousPosition;
        }

        return tCanMove;
    }

    /// <summary>
    /// accessor method - part 2 for division
    /// </summary>
    /// <param name="pSlider">which slider?</param>
    /// <param name="pDirection">which direction?</param>
    /// <returns></returns>
    public static GameObject TryMoveSlider(SliderObject pSlider, Vector3 pDirection)
    {
        bool tCanMove = false;

        GameObject tBlocker = null;
        Vector3 tPreviousPosition = pSlider.transform.position;

        //starting with a high value

        float tCheck = 999999f;

        float[] tPositionArray = SliderBoardManager.GetLocationArray("TwoBlockHorizontalX");
        // Caps one drag step at just under half a cell: (-236.5 - -354.5) / 2 - 1 = 58, so a
        // slider cannot jump past a neighbour in one frame.
        float tMaxDisp = ((tPositionArray[1] - tPositionArray[0]) / 2.0f - 1.0f);

        // Floor of 1 keeps a step size if the grid spacing is ever tiny.
        if (tMaxDisp < 1.0f)
        {
            tMaxDisp = 1.0f;
        }

        //gradually decreased if move not possible via mouse pos - division of N times

        if (pSlider.mHorizontal)
        {
            tCheck = Mathf.Abs(pDirection.x);
        }
        else
        {
            tCheck = Mathf.Abs(pDirection.y);
        }

        if (tCheck > tMaxDisp)
        {
            tCheck = tMaxDisp;
        }

        //loop N times

        for (int i = 3; i > 0 && tCanMove == false; i--)
        {
            pSlider.transform.position = tPreviousPosition;

            //increased moving slider object value and looping through

            if (pSlider.mHorizontal)
            {
                if (pDirection.x > 0)
                {
                    pSlider.transform.position += pSlider.transform.right * tCheck;
                    tBlocker = mInstance.CollidesOnRightMovement(pSlider);
                    if (tBlocker == null)
                    {
                        tCanMove = true;
                    }
                }
                else if (pDirection.x < 0)
                {
                    pSlider.transform.position -= pSlider.transform.right * tCheck;
                    tBlocker = mInstance.CollidesOnLeftMovement(pSlider);
                    if (tBlocker == null)
                    {
                        tCanMove = true;
                    }
                }
            }
            else
            {
                if (pDirection.y > 0)
                {
                    pSlider.transform.position += pSlider.transform.up * tCheck;
                    tBlocker = mInstance.CollidesOnUpMovement(pSlider);
                    if (tBlocker == null)
                    {
                        tCanMove = true;
                    }
                }
                else if (pDirection.y < 0)
                {
                    pSlider.transform.position -= pSlider.transform.up * tCheck;
                    tBlocker = mInstance.CollidesOnDownMovement(pSlider);
                    if (tBlocker == null)
                    {
                        tCanMove = true;
                    }
                }
            }

            //smaller initial distance every time it fails

            tCheck /= 2;
        }

        //final check, otherwise reset to the previous position

        if (tCanMove == false)
        {
            pSlider.transform.position = tPreviousPosition;
        }

        // Null means the slider moved; otherwise the last blocker found, which may be a wall or
        // the win square and not a slider.
        return tBlocker;
    }

    //accessor method - sliders are snapped according to the location arrays

    public static void SnapToSquare(SliderObject pSlider)
    {
        float[] tPosition;
        float tSliderPosition;

        if (pSlider.mHorizontal)
        {
            tSliderPosition = pSlider.gameObject.transform.localPosition.x;
            tPosition = SliderBoardManager.GetLocationArray(pSlider.mSize == 3 ? "ThreeBlockHorizontalX" : "TwoBlockHorizontalX");
        }
        else
        {
            tSliderPosition = pSlider.gameObject.transform.localPosition.y;
            tPosition = SliderBoardManager.GetLocationArray(pSlider.mSize == 3 ? "ThreeBlockVerticalY" : "TwoBlockVerticalY");
        }

        float tClosestDistance = 999999f;
        float tTarget = 0f;

        //iterate and gather the nearest snap point

        foreach (float tP in tPosition)
        {
            float tDist = Mathf.Abs(tP - tSliderPosition);
            if (tDist < tClosestDistance)
            {
                tClosestDistance = tDist;
                tTarget = tP;
            }
        }

        //the main slider may also snap to the exit position

        if (pSlider.mIsMain)
        {
            // Exit position for the main slider, one cell right of the last two-block column
            // (235.5 + 118).
            float tUltimatum = 353.5f;

            // Strictly closer wins, so a tie keeps the grid point.
            if (Mathf.Abs(tUltimatum - tSliderPosition) < tClosestDistance)
            {
                tTarget = tUltimatum;
            }
        }

        if (pSlider.mHorizontal)
        {
            // Short tween; OnSliderSnapComplete runs only once it finishes, when the resting
            // position is final.
            LeanTween.moveLocalX(pSlider.gameObject, tTarget, 0.05f).setEase(LeanTweenType.easeInOutQuad).setOnComplete(() =>
            {
                //verification methods for maintaining the actual in-game position of the slider object

                pSlider.OnSliderSnapComplete();
            });
        }
        else
        {
            LeanTween.moveLocalY(pSlider.gameObject, tTarget, 0.05f).setEase(LeanTweenType.easeInOutQuad).setOnComplete(() =>
            {
                pSlider.OnSliderSnapComplete();
            });
        }
    }
}
