using UnityEngine;

//this script accounts for each slider object handling the user input and positioning (controlled by the Controller class)

public class SliderObject : MonoBehaviour
{
    //fields to be found from the GameObjects (mostly)

    //there is pulsating animation to be played on hover
    public SpriteRenderer mSelfRenderer;
    public GameObject mAdditiveRenderer;
    public BoxCollider2D mCollider;
    public int mSize;
    public bool mHorizontal;
    public bool mIsMain;

    //until pointer was released
    private bool mMouseDown;

    //when pointer was actually held and dragged
    private bool mMouseBeginDrag;
    private bool mSliderIsMoving;
    private bool mSliderMoveEnded;

    //preserved for insta-swipes
    private Vector3 mOldPosition = new Vector3(1500.0f, 1500.0f, 1500.0f);

    private SpriteRenderer mRendererAdditive;
    private Vector3 mSliderOldPos;

    /// <summary>
    /// sliders' natural pulsating effect
    /// </summary>
    private void Flash()
    {
        mAdditiveRenderer.SetActive(true);
        if (mRendererAdditive == null)
        {
            mRendererAdditive = mAdditiveRenderer.GetComponent<SpriteRenderer>();
        }
        mRendererAdditive.color = new Color(1, 1, 1, 0);
        // Cancelling before the pulse keeps an earlier fade from hiding the highlight halfway
        // through.
        LeanTween.cancel(mAdditiveRenderer);

        LeanTween.alpha(mAdditiveRenderer, 1.0f, 0.1f);
        LeanTween.alpha(mAdditiveRenderer, 0.0f, 0.1f).setDelay(0.1f).setOnComplete(() =>
        {
            mAdditiveRenderer.SetActive(false);
            // Colour reset to opaque white so the next hover shows at once.
            mRendererAdditive.color = Color.white;
        });
    }

    //called by Unity when mouse pointer is over this object

    private void OnMouseEnter()
    {
        //smoother experience

        if (mAdditiveRenderer.activeInHierarchy == false)
        {
            mAdditiveRenderer.SetActive(true);
        }

        if (mRendererAdditive == null)
        {
            mRendererAdditive = mAdditiveRenderer.GetComponent<SpriteRenderer>();
        }

        LeanTween.cancel(mAdditiveRenderer);

        LeanTween.alpha(mAdditiveRenderer, 1.0f, 0.1f);
    }

    //called by Unity when mouse pointer is no longer over this object

    private void OnMouseExit()
    {
        // The highlight stays on while the slider is held, even when the pointer leaves it.
        if (mAdditiveRenderer.activeInHierarchy && mMouseDown == false)
        {
            mAdditiveRenderer.SetActive(false);
        }
    }

    //called by Unity with a mouse click

    private void OnMouseDown()
    {
        //stop any old movement tweens

        if (LeanTween.isTweening(gameObject))
        {
            // Stops a running snap so the drag starts from where the slider now is.
            LeanTween.cancel(gameObject);
        }

        //remember the pointer and slider start positions

        mOldPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        // Z set to the sprite's depth so differences in OnMouseDrag stay in the XY plane.
        mOldPosition = new Vector3(mOldPosition.x, mOldPosition.y, mSelfRenderer.bounds.center.z);
        mSliderOldPos = transform.position;

        GameEventManagerIc.EnqueueEvent("SliderClicked", "");

        //MouseDown being true throughout the time a click is maintained, everything else to be resetted

        mMouseDown = true;
        // Cleared on the first collision, so a drag stops at an obstacle until the next click.
        mSliderIsMoving = true;
        mMouseBeginDrag = false;
        mSliderMoveEnded = false;
    }

    //called by Unity when a click ends (mouse released)

    private void OnMouseUp()
    {
        //some logic associated with the flow/mechanism of the entire game

        if (mMouseBeginDrag == true)
        {
            // Call without arguments, so this never ends the game; winning is detected by the
            // controller.
            SliderBoardManager.MoveMade();
        }

        // Always snaps on release, even after a click with no drag.
        SliderController.SnapToSquare(this);

        //reset indicator

        if (mAdditiveRenderer.activeInHierarchy)
        {
            mAdditiveRenderer.SetActive(false);
        }

        mMouseDown = false;
        mMouseBeginDrag = false;
    }

    //called by Unity during a mouse click- prime function

    private void OnMouseDrag()
    {
        //mouse conditions (down, still moving, slider controller active)

        if (mMouseDown == false || mSliderIsMoving == false || SliderController.IsSliderControllerActive() == false)
        {
            return;
        }

        Vector3 tMousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        float tMousePosX = tMousePosition.x;
        float tMousePosY = tMousePosition.y;

        Bounds tBounds = mSelfRenderer.bounds;

        //temp variable with set local positions

        tMousePosition = new Vector3(tMousePosX, tMousePosY, tBounds.center.z);
        Vector3 tNextMousePosition = tMousePosition;

        // Per-frame pointer delta; the old position moves on even when the step is rejected.
        tMousePosition -= mOldPosition;
        mOldPosition = tNextMousePosition;

        //sanity checks

        if (mHorizontal && Mathf.Abs(tMousePosition.x) < Mathf.Epsilon)
        {
            return;
        }

        if (mHorizontal == false && Mathf.Abs(tMousePosition.y) < Mathf.Epsilon)
        {
            return;
        }

        // Motion across the slider's axis is dropped.
        tMousePosition = mHorizontal ? new Vector3(tMousePosition.x, 0.0f, 0.0f) : new Vector3(0.0f, tMousePosition.y, 0.0f);

        GameObject tCollider = SliderController.TryMoveSlider(this, tMousePosition);
        
        //successful movement, return if moved

        if (tCollider == null)
        {
            //sliderMove first stage, followed by SliderMove in a bit

            if (mMouseBeginDrag == false)
            {
                GameEventManagerIc.EnqueueEvent("SliderMoveBegin", "");
            }

            mMouseBeginDrag = true;
        }

        //collision occurred

        else
        {
            //snap to nearest location

            SliderController.SnapToSquare(this);

            SliderObject tObj = tCollider.GetComponent<SliderObject>();
            // Walls and the win square have no SliderObject, so only blocking sliders flash.
            if (tObj != null)
            {
                //pulsate a bit (explanatory)

                tObj.Flash();
                GameEventManagerIc.EnqueueEvent("SlideMoveObstructed", "");
            }

            mSliderIsMoving = false;
        }
    }

    //called once the object's snapping is completed, final resting position is now known

    public void OnSliderSnapComplete()
    {
        //one action

        if (mSliderMoveEnded == false)
        {
            // One event per click; later snaps in the same press are ignored.
            mSliderMoveEnded = true;

            Vector3 tDifference = (mSliderOldPos - transform.position);

            //enough of a movement with magnitude tolerance to record

            if (tDifference.magnitude > 16.0f)
            {
                GameEventManagerIc.EnqueueEvent("SliderMoved", "");
            }
        }
    }
}
