/*
 * Drives the door panel's fill bar and lock. SetFill and SetFillAnimate give the fill and
 * highlight images the same fill amount, instantly or by tween. SpawnStarEssence launches
 * staggered copies of a start image that fly into the bar; each flashes the bar and leaves a
 * short-lived collision effect, and the method reports when the last one is done. The lock is
 * shaken by a coroutine that offsets its position, and Unlock spins a glow, shakes once and
 * cross-fades the locked image to the unlocked one. Awake must run first, because it caches the
 * images the fill methods use.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
 
public class UIWindialogPanelDoor : MonoBehaviour
{
	public GameObject ObjPanelBase;
	public GameObject ObjLock;
	public GameObject ObjLockUnlocked;
	public GameObject ObjLockGlow;
	public GameObject ObjFiller;
	public GameObject ObjFillerHiLight;
	public GameObject ObjFillerCollide;
	public GameObject ObjAnimStart;
	public GameObject PrefabStarEssenceCollision;
 
    private Image mFill;
    private Image mFillHighlight;
    private Image mLock;
    private Image mLockGlow;
    private Image mFillCollide;    
 
    private void Awake()
    {
        mFill = ObjFiller.GetComponent<Image>();
        mFillHighlight = ObjFillerHiLight.GetComponent<Image>();
        mFillCollide = ObjFillerCollide.GetComponent<Image>();
 
        mLock = ObjLock.GetComponent<Image>();
        mLockGlow = ObjLockGlow.GetComponent<Image>();
	}
 
    public void SetFill( float pFillValue )
    {
        mFill.fillAmount = pFillValue;
        mFillHighlight.fillAmount = pFillValue;
    }
 
    public void SetFillAnimate( float pNewFillValue, float pTimer, float pDelay = 0.0f )
    {
        LeanTween.value( mFill.fillAmount, pNewFillValue, pTimer ).setOnUpdate( ( pVal ) => 
        { 
            mFill.fillAmount = pVal;
            mFillHighlight.fillAmount = pVal;
        } ).setDelay( pDelay );
    }
 
	/// <summary>
	/// Skips while the highlight is still tweening, so essences landing close together do not stack
	/// flashes. Each flash fades up over 90% of pTimer and fades down after pTimer, about twice
	/// pTimer in all.
	/// </summary>
	public void FlashFillBar( float pTimer )
	{
		if ( LeanTween.isTweening( ObjFillerHiLight ) )
		{
			return;
		}
		LeanTween.alpha( mFillHighlight.rectTransform, 0.5f, pTimer * 0.9f );
		LeanTween.alpha( mFillHighlight.rectTransform, 0, pTimer * 0.9f ).setDelay( pTimer );
 
		LeanTween.alpha( mFillCollide.rectTransform, 1f, pTimer * 0.9f );
		LeanTween.alpha( mFillCollide.rectTransform, 0, pTimer * 0.9f ).setDelay( pTimer );
	}
 
	public float SpawnStarEssence( int pNum, float pDelay )
    {
        float lDelayReturn = 0f;
        float lAnimTime = 0.7f;
 
        for ( int lI = 0; lI < pNum; ++lI )
        {
			// Each copy is created at the start marker, then reparented to the filler with its
			// world position kept, so it travels in the bar's space.
			GameObject lObjImg = Instantiate( ObjAnimStart, ObjAnimStart.transform.position, Quaternion.identity, ObjAnimStart.transform );
		    RectTransform lRectTf = lObjImg.GetComponent<RectTransform>();
		    lRectTf.anchoredPosition = Vector2.zero;
			lObjImg.transform.SetParent( ObjFiller.transform, true );
			// Launches are staggered 0.1 s apart.
			float lDelayTemp = pDelay + lI * 0.1f;
 
            LeanTween.move( lRectTf, new Vector3( 0, -10, 0 ), lAnimTime ).setDelay( lDelayTemp ).setEase( LeanTweenType.easeOutQuad )
	            .setOnComplete
	            (
					() =>
					{
						Destroy( lObjImg, 0.1f );
						FlashFillBar( 0.1f );
					}
		        )
	            .setOnStart(() =>
		            {
			            AudioManager.PlaySfx("sfx_whoosh_small");
		            });
 
            // Each copy fades out over 0.1 s from 0.53 s into its 0.7 s flight. As the fade
            // begins, a collision effect is spawned at the bar and removed after 0.7 s.
            LeanTween.alpha( lRectTf, 0, 0.1f ).setDelay( lDelayTemp + ( lAnimTime * 0.9f ) - 0.1f )
                .setOnStart( () =>
                    {
                        GameObject lObjCol = Instantiate( PrefabStarEssenceCollision, ObjFillerCollide.transform.position, Quaternion.identity, ObjFillerCollide.transform );
                        RectTransform lRectTfCol = lObjCol.GetComponent<RectTransform>();
                        lRectTfCol.anchoredPosition = Vector2.zero;
                        Destroy( lObjCol, 0.7f );
                    } );
 
            // Overwritten on each pass, so it returns the last essence's end plus 0.2 s, which is
            // pDelay + (pNum - 1) * 0.1 + 0.9. That gives 2.3 for 15 and 0, and 0 when pNum is 0.
            lDelayReturn = lDelayTemp + lAnimTime + 0.2f;
        }
 
        return lDelayReturn;
    }
 
    /// <summary>
    /// Each round plays a sound, moves the lock to pNumShakes random offsets pTime apart, restores
    /// it and waits aBigPause. For example, 8 shakes at 0.01 s plus a 1 s pause is about 1.08 s a
    /// round.
    /// </summary>
    IEnumerator LockShaker( int pFullShakes, float aMagnitude, int pNumShakes, float pTime, float aBigPause )
    {
        WaitForSeconds aShakePause = new WaitForSeconds( pTime );
        WaitForSeconds aBigWait = new WaitForSeconds( aBigPause );
 
        RectTransform aRect = ObjLock.GetComponent<RectTransform>();
        Vector2 aOldPos = aRect.anchoredPosition;
 
        int aShakes = pFullShakes;
        while ( true ) 
        {
			AudioManager.PlaySfx("sfx_slider_move_failed");
 
            for ( int aI = 0; aI < pNumShakes; ++aI ) 
            {
                // Offsets are only positive on both axes; the lock goes back to its place when the
                // loop ends.
                Vector2 vibrato = new Vector2( Random.Range( 0, aMagnitude ), Random.Range( 0, aMagnitude ) );
                aRect.anchoredPosition = aOldPos + vibrato;
                yield return aShakePause;
            }
            aRect.anchoredPosition = aOldPos;
            
            yield return aBigWait;
            
            // A pFullShakes of zero or less never counts down, so the shaking continues until the
            // coroutine is stopped.
            if ( pFullShakes > 0 )
            {
                if ( --aShakes <= 0 )
                {
                    break;
                }
            }
        }
    }
 
    public void ShakeLock( int pFullShakes, float aMagnitude, int pNumShakes, float pTime, float aBigPause )
    {
        StartCoroutine( LockShaker( pFullShakes, aMagnitude, pNumShakes, pTime, aBigPause ) );
    }
 
    /// <summary>
    /// The glow fades in and makes one 361 degree turn starting 0.05 s after pDelay, playing the
    /// door sound at its end. At pDelay + pRotTime the lock and glow fade out as the unlocked image
    /// fades in, 0.05 s before the turn ends.
    /// </summary>
    public void Unlock( float pRotTime = 1, float pSize = 1, float pDelay = 0 )
    {
        RectTransform aRectLockGlow = ObjLockGlow.GetComponent<RectTransform>();
        RectTransform aRectLock = ObjLock.GetComponent<RectTransform>();
        RectTransform aRectLockUnlocked = ObjLockUnlocked.GetComponent<RectTransform>();
 
        LeanTween.alpha( aRectLockGlow, 0.54f, 0.1f ).setDelay( pDelay );
        LeanTween.rotate( aRectLockGlow, 361, pRotTime ).setDelay( pDelay + 0.05f ).setOnComplete(() =>
        {
            AudioManager.PlaySfx("sfx_door_opens");
        });
 
        // One shake round runs alongside the spin.
        ShakeLock( 1, 4.0f, 8, 0.01f, 1 );
 
        float lDur = pDelay + pRotTime;
        LeanTween.alpha( aRectLock, 0, 0.1f ).setDelay( lDur );
        LeanTween.alpha( aRectLockGlow, 0, 0.1f ).setDelay( lDur );
        LeanTween.alpha( aRectLockUnlocked, 1.0f, 0.1f ).setDelay( lDur );
 
        GameObject lObjCol = Instantiate( PrefabStarEssenceCollision, ObjLockGlow.transform.position, Quaternion.identity, ObjLockGlow.transform );
        RectTransform lRectTfCol = lObjCol.GetComponent<RectTransform>();
        lRectTfCol.anchoredPosition = Vector2.zero;
        Destroy( lObjCol, 0.7f );
    }
}
