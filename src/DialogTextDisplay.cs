/*
 * Shows one dialog line at a time through a single scene instance that the static methods forward
 * to. DisplayText sets the speaker portrait and name, then a coroutine picks a text slot, fades
 * the panel in and types the translated line character by character. mDialogueEnd is shared with
 * callers: setting it true during typing makes the coroutine show the whole line, and the
 * coroutine sets it true when done.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class DialogTextDisplay :
	MonoBehaviour
{
	public Sprite TransparentSprite;
	public GameObject[] mUIObjects;
	public Vector3 TextPosSmall;
	public Vector3 TextPosBig;

	private bool mDialogueEnd;
	/// <summary>
	/// Index of the text slot in use (3 beside a speaker, 5 without one); -1 means no line has been
	/// shown yet, and fades then leave the text alone.
	/// </summary>
	private int mTextDisplayedIx = -1;
	private string mPlrName = "";

	private static DialogTextDisplay _mInstance;

	private void Awake()
	{
		_mInstance = this;
	}

	private void Start()
	{
		mPlrName = PlrProfileManager.GetCurrentProfile();
	}

	public void _FadeInfo(bool pFadeIn, float pTimer, float pDelay)
	{
		if( pFadeIn ){
			// With the 0.4 timer that Cutscenes passes, every tween here lasts 0.36 seconds.
			float lLocalTimer = pTimer * 0.9f;

			// fade background in
			GameObject lContainer = mUIObjects[0];
			CanvasGroup lCanvGrp = lContainer.GetComponent<CanvasGroup>();
			lCanvGrp.alpha = 0.5f;
			LeanTween.alphaCanvas(lCanvGrp, 1.0f, lLocalTimer).setDelay(pDelay);

			// scale it
			RectTransform lContainerTransform = lContainer.GetComponent<RectTransform>();
			lContainerTransform.localScale = new Vector3(0.95f, 0.9f, 1.0f);
			LeanTween.scale(lContainerTransform, new Vector3(1.0f, 1.0f, 1.0f), lLocalTimer).setDelay(pDelay).setEase(LeanTweenType.easeOutQuad);

			if( mTextDisplayedIx > 0 ){
				RectTransform lRectTransfText = mUIObjects[mTextDisplayedIx].GetComponent<RectTransform>();
				LeanTween.alphaText(lRectTransfText, 1.0f, lLocalTimer).setDelay(pDelay);
				if( mTextDisplayedIx == 3 ){
					// Fade-in puts the text back at its base position, undoing the 20-unit offset
					// from the fade-out.
					lRectTransfText.anchoredPosition = new Vector2(TextPosSmall.x, TextPosSmall.y);
				}else if( mTextDisplayedIx == 5 ){
					lRectTransfText.anchoredPosition = new Vector2(TextPosBig.x, TextPosBig.y);
				}
			}
		}else if( mTextDisplayedIx > 0 ){
			float lLocalTimer = pTimer * 0.9f;
			LeanTween.scale(mUIObjects[0].GetComponent<RectTransform>(), new Vector3(0.95f, 0.9f, 1.0f), lLocalTimer).setDelay(pDelay).setEase(LeanTweenType.easeInQuad);
			RectTransform lRectTransfText = mUIObjects[mTextDisplayedIx].GetComponent<RectTransform>();
			LeanTween.alphaText(lRectTransfText, 0.0f, lLocalTimer).setDelay(pDelay);
			// While fading out, the text slides to 20 units right of its base position.
			Vector3 lPos = new Vector3(20.0f, 0.0f, 0.0f);
			if( mTextDisplayedIx == 3 ){
				lPos += TextPosSmall;
			}else if( mTextDisplayedIx == 5 ){
				lPos += TextPosBig;
			}
			LeanTween.move(lRectTransfText, lPos, lLocalTimer).setDelay(pDelay);
		}
	}

	private IEnumerator TextTypingAnim(DlgDataAk pDlgData, float pTimer, float pDelay)
	{
		yield return new WaitForSeconds(pDelay);
		mUIObjects[3].GetComponent<Text>().text = "";
		mUIObjects[5].GetComponent<Text>().text = "";

		mTextDisplayedIx = 3;
		// A line with neither a portrait nor a speaker name uses the larger slot 5.
		if( pDlgData.mSpeakerImg == null && string.IsNullOrEmpty(pDlgData.mSpeakerName) ){
			mTextDisplayedIx = 5;
		}
		_FadeInfo(true, pTimer, 0.0f);
		Text lDialogText = mUIObjects[mTextDisplayedIx].GetComponent<Text>();

		// first get the translated text
		string lSpeechText = I2.Loc.LocalizationManager.GetTranslation(pDlgData.mSpeechText, true, 0, true);
		// then replace <PLAYERNAME> with the actual player name
		string lReplacedSpeechText = lSpeechText.Replace("<PLAYERNAME>", mPlrName);

		lDialogText.text = "";

		mDialogueEnd = false;
		foreach( char lC in lReplacedSpeechText.ToCharArray() ){
			if( mDialogueEnd == false ){
				// Each character waits at least 0.005 seconds, so typing speed also depends on the
				// frame rate.
				lDialogText.text += lC.ToString();
				yield return new WaitForSeconds(0.005f);
			}else{
				// A click set the flag, so the rest of the line appears at once.
				lDialogText.text = lReplacedSpeechText;
				break;
			}
		}
		mDialogueEnd = true;
	}

	private void _DisplayText(DlgDataAk pDlgData, float pTimer, float pDelay)
	{
		if( pDlgData.mSpeakerImg == null ){
			// Without a portrait the image gets the transparent sprite and its group is hidden.
			mUIObjects[1].GetComponent<Image>().sprite = TransparentSprite;
			mUIObjects[6].GetComponent<CanvasGroup>().alpha = 0.0f;
		}else{
			mUIObjects[1].GetComponent<Image>().sprite = pDlgData.mSpeakerImg;
			mUIObjects[6].GetComponent<CanvasGroup>().alpha = 1.0f;
		}

		mUIObjects[2].GetComponent<Text>().text = I2.Loc.LocalizationManager.GetTranslation(pDlgData.mSpeakerName, true, 0, true);

		StartCoroutine(TextTypingAnim(pDlgData, pTimer, pDelay));
	}

	public static void DisplayText(DlgDataAk pDlgData, float pTimer, float pDelay)
	{
		_mInstance._DisplayText(pDlgData, pTimer, pDelay);
	}

	public static void FadeText(bool pFadeIn, float pTimer, float pDelay)
	{
		_mInstance._FadeInfo(pFadeIn, pTimer, pDelay);
	}

	public static void SetDialogueEnd(bool pDlgEnd)
	{
		_mInstance.mDialogueEnd = pDlgEnd;
	}

	public static bool GetDialogueEnd()
	{
		return _mInstance.mDialogueEnd;
	}

}
