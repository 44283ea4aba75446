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
			// The weights are (1 + cos) / 2 and its complement, which range from 1/0 to 0/1, so at
			// t = CycleTime the result is [1] and at 2·CycleTime [0] again.
			float lCosinus = (1.0f + Mathf.Cos(mTimer / CycleTime * Mathf.PI)) * 0.5f;
			float lComplementer = 1.0f - lCosinus;
			ImageToFade.color = FadeColors[0] * lCosinus + FadeColors[1] * lComplementer;
		}
	}
}
