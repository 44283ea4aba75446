/*
 * Shows a translated message at the top of the screen whenever a "DisplayInfoTextTop" game event
 * arrives, fading it in and out with LeanTween. The handler is registered in Start and removed in
 * OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class InfoDisplayTop:
	MonoBehaviour
{
	public GameObject InfoBG;
	public Text mText;
	public float mFadeInTime = 0.3f;
	public float mDisplayTime = 3.0f;

	private void Start()
	{
		AddEventHandlers();
	}

	private void OnDestroy()
	{
		RemoveEventHandlers();
	}

	public void DisplayText(string pText)
	{
		if( string.IsNullOrEmpty(pText) ){
			return;
		}

		// A new message cancels pending tweens, so the hide timing restarts: with the defaults the
		// message fades in over 0.3 s and starts fading out at 3.3 s.
		LeanTween.cancel(gameObject);
		mText.text = pText;
		CanvasGroup lCanvGrp = gameObject.GetComponent<CanvasGroup>();
		LeanTween.alphaCanvas(lCanvGrp, 1.0f, mFadeInTime);
		LeanTween.alphaCanvas(lCanvGrp, 0.0f, 0.1f).setDelay(mFadeInTime + mDisplayTime);
	}

	private void AddEventHandlers()
	{
		GameEventManagerIc.AddHandler("DisplayInfoTextTop", GameEventHandler);
	}

	private void RemoveEventHandlers()
	{
		GameEventManagerIc.RemoveHandler("DisplayInfoTextTop", GameEventHandler);
	}

	private void GameEventHandler(GameEventIc pEvent)
	{
		if( pEvent.mEventType == "DisplayInfoTextTop" ){
			string lTextKey = (string)pEvent.mEventData;
			string lText = I2.Loc.LocalizationManager.GetTranslation(lTextKey, true, 0, true);
			// if no translation was found, use the original text
			if( string.IsNullOrEmpty(lText) ){
				lText = lTextKey;
			}
			DisplayText(lText);
		}
	}
}
