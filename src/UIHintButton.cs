/*
 * Drives a refilling hint button. Update starts a fill coroutine when the hint is empty and the
 * refill countdown has run out. The coroutine marks the hint ready and plays particles, and
 * OnClick spends a ready hint and drains the fill image.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class UIHintButton :
	MonoBehaviour
{
	public Sprite[] ButtonSprites;
	public float HintRefillTime = 120.0f;
	public GameObject ObjParticleSystem;
	public Image FillImage;
	public Button HintButton;

	[HideInInspector]
	public bool mHintIsFilled;

	bool mHintIsFilling;
	float mRefillTimer;
	private WaitForSeconds mWait01 = new WaitForSeconds(0.1f);


	// Use this for initialization
	void Start()
	{
		Vector3 lPivotPos = transform.TransformPoint(0, 0, 0);
		ObjParticleSystem.transform.position = lPivotPos;

	}

	// Update is called once per frame
	void Update()
	{
		// mRefillTimer starts at 0, so the first refill begins on the first frame.
		if( !mHintIsFilling ){
			mRefillTimer -= Time.deltaTime;
			if( (mRefillTimer < 0) && (!mHintIsFilled) ){
				mHintIsFilling = true;
				StartCoroutine(FillHint(HintRefillTime));
				mRefillTimer = HintRefillTime + 1.0f;
			}
		}
	}

	IEnumerator FillHint(float pTimeToFill)
	{
		float lstartTimer = 0.0f;
		Image BtnImage = HintButton.gameObject.GetComponent<Image>();

		// The fill steps every 0.1 s, so the default 120 s refill takes about 1200 steps.
		while( lstartTimer < pTimeToFill ){
			yield return mWait01;
			lstartTimer += 0.1f;
			FillImage.fillAmount = lstartTimer / pTimeToFill;
			if( lstartTimer >= pTimeToFill ){
				break;
			}

		}
		mHintIsFilled = true;
		mHintIsFilling = false;
		BtnImage.sprite = ButtonSprites[0];
		// A ready hint shows ButtonSprites[0] with the fill overlay cleared.
		FillImage.fillAmount = 0;

		ParticleSystem lPS = ObjParticleSystem.GetComponent<ParticleSystem>();
		lPS.Play();
		lPS.Emit(10);
	}

	IEnumerator EmptyHint(float pTimeToFill)
	{
		float lstartTimer = 0.0f;
		Image BtnImage = HintButton.gameObject.GetComponent<Image>();

		while( lstartTimer < pTimeToFill ){
			yield return mWait01;
			lstartTimer += 0.1f;
			FillImage.fillAmount = 1.0f - (lstartTimer / pTimeToFill);
			if( lstartTimer >= pTimeToFill ){
				break;
			}

		}

		FillImage.fillAmount = 0;
	}

	public void OnClick()
	{
		if( !mHintIsFilled ){
			AudioManager.PlaySfx("sfx_cannot_do");
			GameEventManagerIc.EnqueueEvent("HintButtonNotFilled", 0);
			return;
		}
		AudioManager.PlaySfx("ui_button_click_big");
		GameEventManagerIc.EnqueueEvent("HintButtonActivated", 0);
		mHintIsFilled = false;

		ParticleSystem lPS = ObjParticleSystem.GetComponent<ParticleSystem>();
		lPS.Stop();

		Image BtnImage = HintButton.gameObject.GetComponent<Image>();
		BtnImage.sprite = ButtonSprites[1];
		// Refill begins once Update drives this 0.6 below zero; the 0.54 s drain finishes just
		// before that.
		mRefillTimer = 0.6f;
		FillImage.fillAmount = 1;
		StartCoroutine(EmptyHint(mRefillTimer*0.9f));

	}
}
