using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Blinks between FadeColors[0] and [1]. It needs at least two colours and an image, otherwise it
/// never starts.
/// </summary>
public class UIImageBlink :
	MonoBehaviour
{
	public Color[] FadeColors;
	public UnityEngine.UI.Image ImageToFade;
	public float CycleTime = 1.0f;
	public bool  AutoStartFading;

	private bool mIsFading;
	private float mTimer;

	void Start()
	{
		if( AutoStartFading && FadeColors.Length >= 2 && ImageToFade != null ){
			mIsFading = true;
		}
	}

	void Update()
	{
		if( mIsFading ){
			mTimer += Time.deltaTime;
			// The weights are cos and 1 − cos, which range from 1/0 to −1/2, so the mix overshoots
			// the second colour. For example, at t = CycleTime the result is 2·[1] − [0].
			float lCosinus = Mathf.Cos(mTimer / CycleTime * Mathf.PI);
			float lComplementer = 1.0f - lCosinus;
			ImageToFade.color = FadeColors[0] * lCosinus + FadeColors[1] * lComplementer;
		}
	}
}
