using UnityEngine;

/// <summary>
/// The story dialog panel of a level; Cutscenes fades it in and out through the static
/// FadeDialog, which needs Awake to have run first. Fading out hides the panel at the end.
/// </summary>
public class VillageStoryPanel : MonoBehaviour
{
	private static VillageStoryPanel _mInstance;

	private void Awake()
	{
		_mInstance = this;
	}

	public static void FadeDialog(bool pFadeIn, float pTimer, float pDelay)
	{
		_mInstance._FadeDialog(pFadeIn, pTimer, pDelay);
	}

	private void _FadeDialog(bool pFadeIn, float pTimer, float pDelay)
	{
		CanvasGroup lCanvGrp = GetComponent<CanvasGroup>();
		if (pFadeIn)
		{
			gameObject.SetActive(true);
			lCanvGrp.alpha = 0.0f;
			LeanTween.alphaCanvas(lCanvGrp, 1.0f, pTimer).setDelay(pDelay);
		}
		else
		{
			LeanTween.alphaCanvas(lCanvGrp, 0.0f, pTimer).setDelay(pDelay).setOnComplete(delegate ()
			{
				gameObject.SetActive(false);
			});
		}
	}
}
