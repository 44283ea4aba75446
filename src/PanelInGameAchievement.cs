/*
 * Pops up an achievement banner. Setup sets its icon, its name and whether it is destroyed once
 * gone. Fade(true) slides the banner in, then scales the name and spins the icon. A positive life
 * passed to Fade counts down in Update and triggers the fade-out, after which the object is
 * deactivated.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelInGameAchievement :
	MonoBehaviour
{
	public GameObject[] mUIObjects;
	public Vector2 pStart;
	public Vector2 pStop;

	private bool mIsFadingOut;
	private bool mDieOnFadeout;
	private float mFadeTimer;
	private float mLife;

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
				}
			}
		}

		if( 0.0f < mLife ){
			mLife -= Time.deltaTime;
			if( mLife <= 0.0f ){
				// When life reaches zero, the same fade-out a caller could request starts, with a
				// 0.2 s duration.
				Fade(false, 0.2f, 0.0f, 0.0f);
			}
		}
	}

	public void Fade(bool pFadeIn, float pTimer, float pDelay, float aLife)
	{
		if( pFadeIn ){
			gameObject.SetActive(true);
			mLife = aLife;
			// Example: Fade(true, 1, 0, 3) fades alpha over 0.5 s, slides over 1 s, scales and
			// spins from 0.5 s to 1.5 s, and after 3 s begins a 0.2 s fade-out.
			LeanTween.alphaCanvas(gameObject.GetComponent<CanvasGroup>(), 1.0f, pTimer/2.0f).setDelay(pDelay);

			RectTransform lTrans = mUIObjects[0].GetComponent<RectTransform>();
			lTrans.anchoredPosition = new Vector2(0.0f, pStart.y);
			LeanTween.move(lTrans, new Vector3(lTrans.anchoredPosition.x,pStop.y,0.0f), pTimer).setEase(LeanTweenType.easeOutQuad).setDelay(pDelay);

			RectTransform lMainDlgTransform = mUIObjects[3].GetComponent<RectTransform>();
			lMainDlgTransform.localScale = new Vector3(0.5f, 0.5f, 1.0f);
			LeanTween.scale(lMainDlgTransform, new Vector3(1.0f, 1.0f, 1.0f), pTimer).setDelay(pDelay+ pTimer/2.0f).setEase(LeanTweenType.easeOutBack);

			LeanTween.rotate(mUIObjects[1].GetComponent<RectTransform>(),361.0f,pTimer).setDelay(pDelay+pTimer/2.0f);
		}else{
			LeanTween.alphaCanvas(gameObject.GetComponent<CanvasGroup>(), 0.0f, pTimer).setDelay(pDelay);

			RectTransform lTrans = mUIObjects[0].GetComponent<RectTransform>();
			// The banner slides back to pStart.y, where the fade-in began.
			LeanTween.move(lTrans, new Vector3(lTrans.anchoredPosition.x,pStart.y,0.0f), pTimer).setEase(LeanTweenType.easeInQuad).setDelay(pDelay);

			mIsFadingOut = true;
			mFadeTimer = pTimer + pDelay;
		}
	}

	public void ToggleDieOnFadeout(bool pDieOnFadeOut)
	{
		mDieOnFadeout = pDieOnFadeOut;
	}

	public void Setup(Sprite pAchievementSprite, string pAchieveName, bool pDieOnFadeOut)
	{
		mUIObjects[1].GetComponent<Image>().sprite = pAchievementSprite;
		mUIObjects[3].GetComponent<Text>().text = pAchieveName;
		ToggleDieOnFadeout(pDieOnFadeOut);
	}
}
