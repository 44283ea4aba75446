/*
 * A memory-game card that flips face up when clicked. The flip is a two-stage tween: it tilts and
 * turns to 90°, where the front image is shown, then settles at 180°. The card then hands itself
 * to MemoryBoardManager.SetSelectedCards and flips back if that call reports no match. Hovering
 * shows or hides a highlight object. A "Fireworks" event flips any card still face down and plays
 * its celebration particles.
 */
using UnityEngine;

public class FlipCards : MonoBehaviour
{
    public int mCardIndex;
    public SpriteRenderer mSprtRndrrBackImg;
    public Vector2 mBackImgSize;
    public SpriteRenderer mSprtRndrrFrontImg;
    public Vector2 mFrontImgSize;
    public BoxCollider2D mCollider;
    public GameObject mAdditiveRenderer;
    public RectTransform mSelf;
    public ParticleSystem mCelebrateParticle;
    public bool mIsFlipped;

    private void OnMouseDown()
	{
        // Clicks do nothing while the board manager reports that selection is not allowed.
        if (!MemoryBoardManager.CanSelect()) return;
        GameEventManagerIc.EnqueueEvent("MemoryCardClicked");
        mIsFlipped = true;
        FlipTheCard(true);
    }

    private void OnMouseEnter()
	{
        if (!mAdditiveRenderer.activeInHierarchy) mAdditiveRenderer.SetActive(true);
	}

    private void OnMouseExit()
	{
        if (mAdditiveRenderer.activeInHierarchy) mAdditiveRenderer.SetActive(false);
	}

    private void FlipTheCard(bool pCheckForMatch = false)
    {
        mIsFlipped = true;
        // Turning off the collider stops the card from being clicked again during the flip;
        // ResetTheCard turns it back on.
        mCollider.enabled = false;
        LeanTween.rotateZ(gameObject, -15, 0.1f);
        // The front image becomes visible at the 90° midpoint, when the card is edge-on. The
        // second stage waits 0.11 s, so it starts just after this 0.1 s stage ends.
        LeanTween.rotateY(gameObject, 90, 0.1f).setOnComplete(delegate ()
		{
            mSprtRndrrFrontImg.color = Color.white;
        });
        LeanTween.rotateZ(gameObject, 0, 0.1f).setDelay(0.11f);
        LeanTween.rotateY(gameObject, 180, 0.1f).setDelay(0.11f).setOnComplete(delegate ()
        {
            // Only clicks pass true. Flips from the Fireworks event never enter match selection.
            if (pCheckForMatch)
            {
                var lDidMatch = MemoryBoardManager.SetSelectedCards(this);
                if (!lDidMatch)
                {
                    ResetTheCard();
                }                
            }
        });
    }

    private void ResetTheCard()
    {
        mIsFlipped = false;
        LeanTween.rotateZ(gameObject, -15, 0.075f);
        LeanTween.rotateY(gameObject, 90, 0.075f).setOnComplete(delegate ()
        {
            var lCol = Color.white;
            // Setting alpha to 0 hides the front image while the card is edge-on at 90°.
            lCol.a = 0;
            mSprtRndrrFrontImg.color = lCol;
        });
        LeanTween.rotateZ(gameObject, 0, 0.075f).setDelay(0.076f);
        LeanTween.rotateY(gameObject, 0, 0.075f).setDelay(0.076f);
        mCollider.enabled = true;
    }

    public void ResetC()
    {
        StartCoroutine(WaitAndReset());
    }

    private System.Collections.IEnumerator WaitAndReset()
    {
        // Waits 0.41 s, then runs the same flip-back as a failed match.
        yield return new WaitForSeconds(0.41f);
        ResetTheCard();
    }

    private void Start()
    {
        AddHandler();
    }

    private void OnDestroy()
    {
        RemoveHandler();
    }

    private void AddHandler()
    {
        GameEventManagerIc.AddHandler("Fireworks", LastEffect);
    }

    private void RemoveHandler()
    {
        GameEventManagerIc.RemoveHandler("Fireworks", LastEffect);
    }

    private void LastEffect(GameEventIc pEvent)
    {
        if (pEvent.mEventType == "Fireworks")
        {
            // Cards already face up are not flipped again; they only play particles.
            if (!mIsFlipped) FlipTheCard();
            mCelebrateParticle.Play();
        }
    }
}
