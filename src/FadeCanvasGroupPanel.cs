using UnityEngine;

/// <summary>
/// Element 0 is the background and needs a CanvasGroup. Element 1 is an optional text panel that
/// gets scaled.
/// </summary>
public class FadeCanvasGroupPanel :
	MonoBehaviour
{
	public GameObject[] mUIObjects;

	private bool mIsFadingOut;
	private bool mDieOnFadeout;
	private float mFadeTimer;
	private bool mFadedIn;

	// Update is called once per frame
	void Update()
	{
		if( mIsFadingOut ){
			mFadeTimer -= Time.deltaTime;
			if( mFadeTimer <= 0.0f ){
				mIsFadingOut = false;
				gameObject.SetActive(false);
				if( mDieOnFadeout ){
					Destroy(gameObject, 0.001f);
					return;
				}
			}
		}else if( mFadeTimer > 0.0f ){
			mFadeTimer -= Time.deltaTime;
			if( mFadeTimer <= 0.0f ){
				mFadedIn = true;
			}
		}
	}

	public void ToogleDieOnFadeout(bool pDieOnFadeOut)
	{
		mDieOnFadeout = pDieOnFadeOut;
	}

	public void Fade(bool pFadeIn, float pTimer = 0.2f, float pDelay = 0.0f)
	{
		if( pFadeIn ){
			// Ignores fade-in calls while the panel is already fully shown.
			if( mFadedIn == true ){
				return;
			}

			// fade in main background first
			if( mUIObjects.Length > 0 ){
				GameObject lMainObject = mUIObjects[0];
				if( lMainObject != null ){
					lMainObject.SetActive(true);
					CanvasGroup lCanvGrp = lMainObject.GetComponent<CanvasGroup>();
					lCanvGrp.alpha = 0.0f;
					LeanTween.alphaCanvas(lCanvGrp, 1.0f, pTimer).setDelay(pDelay);
				}
			}
			// then scale the text panel
			if( mUIObjects.Length > 1 ){
			GameObject lTextObject = mUIObjects[1];
				if( lTextObject != null ){
					RectTransform lMainDlgTransform = lTextObject.GetComponent<RectTransform>();
					lMainDlgTransform.localScale = new Vector3(0.5f, 0.5f, 1.0f);
					// Runs slightly shorter than the alpha fade, so the ease-out overshoot settles
					// before the fade-in counts as done.
					LeanTween.scale(lMainDlgTransform, new Vector3(1.0f, 1.0f, 1.0f), pTimer * 0.95f).setDelay(pDelay).setEase(LeanTweenType.easeOutBack);
				}
			}

			// set fade timer
			// this timer ensures that this panel will not fade in twice
			mIsFadingOut = false;
			mFadeTimer = pTimer + pDelay;
		}else{
			// Reads element 0 before the length and null checks below, so fade-out requires a
			// non-null first element.
			GameObject lObject = mUIObjects[0];
			if( lObject.activeSelf == false ){
				return;
			}

			// Cleared straight away, so a fade-in can start again while the fade-out is still
			// running.
			mFadedIn = false;
			// fade main background out first
			if( mUIObjects.Length > 0 && lObject != null ){
				// At 0.9 of the time the background is gone before the text panel finishes
				// shrinking.
				LeanTween.alphaCanvas(lObject.GetComponent<CanvasGroup>(), 0.0f, pTimer * 0.9f).setDelay(pDelay);
			}

			// shrink the text panel
			if( mUIObjects.Length > 1 ){
				GameObject lTextObject = mUIObjects[1];
				if( lTextObject != null ){
					LeanTween.scale(lTextObject.GetComponent<RectTransform>(), new Vector3(0.5f, 0.5f, 1.0f), pTimer).setDelay(pDelay).setEase(LeanTweenType.easeOutQuad);
				}
			}

			// set fade timer. when reaching zero, gameobject will be set to inactive
			mIsFadingOut = true;
			mFadeTimer = pTimer + pDelay;
		}
	}
}
