/*
 * Detail popup for one achievement: Setup fills its image, glow, name and description, Fade(true)
 * shows it, and the Back button or a click on the panel calls Fade(false). mFadeTimer serves both
 * phases: after a fade-in it holds the idle animation until the tween ends, and after a fade-out
 * it counts down to deactivation. The idle animation in Update spins two background images in
 * opposite directions and pulses the image scales and the glow alpha.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PanelIndividualAchievements : MonoBehaviour, IPointerClickHandler
{
	public GameObject[] mUIObjects;

	private bool mIsShowing;
	private bool mIsFadingOut;
	private float mFadeTimer;

	private Transform BgImgStarTform;
	private Transform BgImgRainbowTform;
	private Transform ImgAchTform;

	private Image ImgAchGlow;
	/// <summary>
	/// Base glow colour cached in Start; each frame's pulse is added to this copy, so the alpha
	/// swings around it instead of drifting.
	/// </summary>
	private Color ImgAchGlowColor = Color.white;

	/// <summary>
	/// Phase angle in radians for the pulse; it keeps growing and is not reset between showings.
	/// </summary>
	private float mSizeAngleAccu;


	private void Start()
	{
		BgImgStarTform      = mUIObjects[(int)UIIDs.ImgAchBgStar].GetComponent<Transform>();
		BgImgRainbowTform   = mUIObjects[(int)UIIDs.ImgAchBgSpinningRainbow].GetComponent<Transform>();
		ImgAchTform         = mUIObjects[(int)UIIDs.ImgAchievementMain].GetComponent<Transform>();

		ImgAchGlow = mUIObjects[(int)UIIDs.ImgAchievementMainGlow].GetComponent<Image>();
		ImgAchGlowColor = ImgAchGlow.color;
	}

	private void Update()
	{
		if (mIsFadingOut)
		{
			mFadeTimer -= Time.deltaTime;
			if (mFadeTimer <= 0.0f)
			{
				mIsFadingOut = false;
				gameObject.SetActive(false);
			}
		}
		else if (mIsShowing == true)
		{
			mFadeTimer -= Time.deltaTime;
			if (mFadeTimer <= 0.0f)
			{
				// Three degrees per second, the star turning one way and the rainbow the other.
				float rotation = Time.deltaTime * 3.0f;

				BgImgStarTform.Rotate(new Vector3(0.0f, 0.0f, rotation), Space.Self);
				BgImgRainbowTform.Rotate(new Vector3(0.0f, 0.0f, -rotation), Space.Self);

				// Grows 0.5 rad per second, so one full pulse takes about 2π / 0.5 ≈ 12.6 s.
				mSizeAngleAccu += Time.deltaTime * 0.5f;

				// Scale swings between 0.8 and 1.0; the main image uses cosine and the rainbow
				// sine, so at angle 0 they are 1.0 and 0.9, a quarter cycle apart.
				float scale = (0.9f + 0.1f * Mathf.Cos(mSizeAngleAccu));

				ImgAchTform.localScale              = new Vector3(scale, scale, 1.0f);

				scale                               = 0.9f + 0.1f * Mathf.Sin(mSizeAngleAccu);
				BgImgRainbowTform.localScale        = new Vector3(scale, scale, 1.0f);

				Color color = ImgAchGlowColor;
				// Alpha moves 0.1 either side of the cached value, e.g. a base of 0.5 pulses
				// between 0.4 and 0.6.
				color.a += 0.1f * Mathf.Sin(mSizeAngleAccu);
				ImgAchGlow.color = color;
			}
		}
	}

	public void Setup(string pTextName, string pTextDesc, Sprite pImage)
	{
		mUIObjects[(int)UIIDs.ImgAchievementMain].GetComponent<Image>().overrideSprite = pImage;
		mUIObjects[(int)UIIDs.ImgAchievementMainGlow].GetComponent<Image>().overrideSprite = pImage;
		mUIObjects[(int)UIIDs.TextAchievementName].GetComponent<Text>().text = pTextName;
		mUIObjects[(int)UIIDs.TextAchievementDesc].GetComponent<Text>().text = pTextDesc;
	}

	public void Fade(bool pFadeIn, float pTimer, float pDelay)
	{
		if (pFadeIn)
		{
			AudioManager.PlaySfx("sfx_dialog_appears_whoosh");
			gameObject.SetActive(true);
			LeanTween.alphaCanvas(gameObject.GetComponent<CanvasGroup>(), 1.0f, pTimer).setDelay(pDelay);
			RectTransform rt = mUIObjects[(int)UIIDs.MainDialog].GetComponent<RectTransform>();
			rt.localScale = new Vector3(0.5f, 0.5f, 1.0f);
			LeanTween.scale(rt, new Vector3(1f, 1f, 1.0f), pTimer).setDelay(pDelay).setEase(LeanTweenType.easeOutQuad);

			mIsShowing = true;
			mIsFadingOut = false;
			// Here the timer is the wait before Update starts the idle animation, equal to the
			// fade-in's length.
			mFadeTimer = pTimer + pDelay;
		}
		else
		{
			AudioManager.PlaySfx("sfx_dialog_disappears_whoosh");
			LeanTween.alphaCanvas(gameObject.GetComponent<CanvasGroup>(), 0.0f, pTimer).setDelay(pDelay);
			LeanTween.scale(mUIObjects[(int)UIIDs.MainDialog].GetComponent<RectTransform>(), new Vector3(0.5f, 0.5f, 1.0f), pTimer).setDelay(pDelay).setEase(LeanTweenType.easeInQuad);
			mIsFadingOut = true;
			mFadeTimer = pTimer + pDelay;
		}
	}

	public void OnButtonPressed(int pButtonID)
	{
		AudioManager.PlaySfx("ui_button_click_small");

		switch ((UIIDs)(((int)UIIDs.Back) + pButtonID))
		{
			case UIIDs.Back:
				Fade(false, 0.2f, 0.1f);
				break;
		}
	}

	/// <summary>
	/// A pointer click on the panel closes it the same way as the Back button.
	/// </summary>
	public void OnPointerClick(PointerEventData eventData)
	{
		AudioManager.PlaySfx("ui_button_click_small");
		Fade(false, 0.2f, 0.1f);
	}

	private enum UIIDs
	{
		Back = 0,
		MainDialog,
		ImgAchBgStar,
		ImgAchBgSpinningRainbow,
		ImgAchievementMain,
		ImgAchievementMainGlow,
		TextAchievementName,
		TextAchievementDesc
	}
}
