/*
 * Adds visual effects to one jigsaw piece. PuzzleParent adds this component at runtime and fills
 * in both prefabs before Start runs. Start clones a shadow child and a glow child that reuse the
 * piece's sprite, and records the piece's sorting order. ToggleElevate raises the piece and its
 * shadow in draw order and offsets the shadow further while dragging. ToggleShadow fades the
 * shadow, and Flash pulses the glow and plays its particles.
 */
using UnityEngine;
using System.Collections;

public class JigsawPiece : MonoBehaviour
{
	public GameObject PrefabObjShadow;
	public GameObject PrefabObjGlow;

    private GameObject mObjShadow;
    private SpriteRenderer mShadowSpriteRenderer;
    private Color mShadowColor;

    private GameObject mObjGlow;
    private SpriteRenderer mGlowSpriteRenderer;
    private Color mGlowColor;

    private SpriteRenderer mSpriteRenderer;
    private int mLayerPosOld;

    private ParticleSystem mPsys;

    /**
     * reset state
     * */
    private void Start()
    {
        mSpriteRenderer = gameObject.GetComponent<SpriteRenderer>();
        var sprite = mSpriteRenderer.sprite;
        // This is the baseline order. Elevated pieces use base+2 with the shadow at base+1;
        // resting pieces use base with the shadow at base-1, so the shadow always draws just under
        // its piece.
        mLayerPosOld = mSpriteRenderer.sortingOrder;
        // create a shadow representation of the puzzle for elevation
        mObjShadow = Instantiate(PrefabObjShadow, transform);
        mObjShadow.transform.localPosition = new Vector3(4, -4, 0);
        mObjShadow.SetActive(true);
        mShadowSpriteRenderer = mObjShadow.GetComponent<SpriteRenderer>();
        mShadowColor = mShadowSpriteRenderer.color;
        mShadowSpriteRenderer.sprite = sprite;

        mObjGlow = Instantiate(PrefabObjGlow, transform);
        mObjGlow.SetActive(true);
        mObjGlow.GetComponent<SpriteRenderer>().sprite = sprite;
        mPsys = mObjGlow.GetComponent<ParticleSystem>();
    }

    public void ToggleShadow(bool pOn)
	{
        // Cancels any running fade so quick toggles don't fight over the alpha.
        LeanTween.cancel(mObjShadow);

        if (pOn)
		{
            LeanTween.alpha(mObjShadow, 1, 0.3f);
		}
        else
		{
            LeanTween.alpha(mObjShadow, 0, 0.1f);
        }
	}

	public void ToggleElevate(bool pElevate)
	{
		if (pElevate)
		{
            // toggle position 
            mSpriteRenderer.sortingOrder = mLayerPosOld + 2;
            mShadowSpriteRenderer.sortingOrder = mLayerPosOld + 1;
            // A wider offset, (6, -6) instead of (4, -4), makes the piece look lifted.
            mObjShadow.transform.localPosition = new Vector3(6, -6, 0);
        }
		else
		{
            mSpriteRenderer.sortingOrder = mLayerPosOld;
            mShadowSpriteRenderer.sortingOrder = mLayerPosOld - 1;
            mObjShadow.transform.localPosition = new Vector3(4, -4, 0);
        }
    }

    public void Flash(int pHalfCycles, float pHalfCycleTime)
	{
        StartCoroutine(FlashJigsaw(pHalfCycles, pHalfCycleTime));
        mPsys.Play();
    }

    private IEnumerator FlashJigsaw(int pHalfCycles, float pHalfCycleTime)
	{
        WaitForSeconds aWaitHalf = new WaitForSeconds(pHalfCycleTime);
        int aCounter = 0;

		// Each loop counts two half cycles, a fade-in and a fade-out. Flash(2, 0.2f) gives one
		// pulse lasting 0.4 s; an odd count such as 3 still runs two loops.
		while (aCounter < pHalfCycles)
		{
            LeanTween.alpha(mObjGlow, 0.7f, pHalfCycleTime);
            yield return aWaitHalf;
            aCounter++;
            LeanTween.alpha(mObjGlow, 0f, pHalfCycleTime);
            yield return aWaitHalf;
            aCounter++;
        }
	}
}
