/*
 * Drives the options dialog: Fade(true) activates it, fills its sliders, toggles and language
 * dropdown from the player settings data, then tweens it in. The handlers the UI calls edit that
 * same settings object and apply volume, fullscreen and language at once. The Done button saves
 * the settings and, when no game is running, also writes difficulty and lose condition into the
 * save game and applies the quality level, then fades the panel out. Update finishes a fade-out by
 * deactivating the panel when its timer runs out, and plays a volume test sound shortly after SFX
 * slider changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OptionsPanel : MonoBehaviour
{
	/// <summary>
	/// Indexed by the UIIDs values, so the inspector order of this array must follow the enum
	/// order.
	/// </summary>
	public GameObject[] mUIObjects;

	/// <summary>
	/// A toggle's position in each list is the index stored in the settings data: difficulty casual
	/// 0 and expert 1, lose mode moves 0, time 1 and endless 2, graphics fast 0 and high 1.
	/// </summary>
	private List<Toggle> mTogglesDifficulty = new List<Toggle>();
	private List<Toggle> mTogglesLevelLoseMode = new List<Toggle>();
	private List<Toggle> mTogglesGraphics = new List<Toggle>();

	/// <summary>
	/// Each name's index matches the language dropdown's option index, and the name itself is what
	/// the localization manager and the settings data receive.
	/// </summary>
	private string[] mLangs = new string[2]
	{
		"English",
		"Russian"
	};

	/// <summary>
	/// Besides indexing mUIObjects, OnButtonPressed adds its button id to SliderMusic (0), so the
	/// Done button must send 4.
	/// </summary>
	private enum UIIDs
	{
		SliderMusic = 0,
		SliderSfx,
		ToggleFullscreen,
		ToggleGroupChallenge,
		Done,
		MainDialog,
		ToggleGroupEndLimit,
		ToggleDifficultyCasual,
		ToggleDiffcultyExpert,
		ToggleEndingEndless,
		ToggleEndingMoves,
		ToggleEndingTime,
		ToggleGraphicsFast,
		ToggleGraphicsHigh,
		DropDownLanguage
	}

	private bool mIsFadingOut;
	private float mFadeTimer;
	/// <summary>
	/// Stays false while InitSliders sets toggles in code, so toggle handlers fired by those
	/// changes play no click sound.
	/// </summary>
	private bool mPlayCheckBoxSfx;
	/// <summary>
	/// Shared by all handlers, which write into it; only the Done button saves it.
	/// </summary>
	private PlrGameSettingsManager.PlayerGameSettingsData mPlrGameSettingsData;
	/// <summary>
	/// Seconds left before the SFX test sound; each SFX slider change restarts it.
	/// </summary>
	private float mSfxChangeTimer;
	/// <summary>
	/// Set by InitSliders from the caller; decides whether Done also writes the save game.
	/// </summary>
	private bool mGameIsPlaying;

	// Use this for initialization; Awake runs before the first InitSliders, even when the panel
	// is first shown while a game is running.
	private void Awake()
	{
		mGameIsPlaying = false;
		mPlrGameSettingsData = PlrGameSettingsManager.GetPlrSettingsData();
	}

	private void InitSliders(bool pGameIsPlaying)
	{
		mGameIsPlaying = pGameIsPlaying;
		mPlayCheckBoxSfx = false;

		// Loaded again here if Awake's load left it null, since the handlers below write into it.
		if (mPlrGameSettingsData == null)
		{
			mPlrGameSettingsData = PlrGameSettingsManager.GetPlrSettingsData();
		}

		mTogglesDifficulty.Add(mUIObjects[(int) UIIDs.ToggleDifficultyCasual].GetComponent<Toggle>());
		mTogglesDifficulty.Add(mUIObjects[(int) UIIDs.ToggleDiffcultyExpert].GetComponent<Toggle>());

		mTogglesLevelLoseMode.Add(mUIObjects[(int) UIIDs.ToggleEndingMoves].GetComponent<Toggle>());
		mTogglesLevelLoseMode.Add(mUIObjects[(int) UIIDs.ToggleEndingTime].GetComponent<Toggle>());
		mTogglesLevelLoseMode.Add(mUIObjects[(int) UIIDs.ToggleEndingEndless].GetComponent<Toggle>());

		mTogglesGraphics.Add(mUIObjects[(int) UIIDs.ToggleGraphicsFast].GetComponent<Toggle>());
		mTogglesGraphics.Add(mUIObjects[(int) UIIDs.ToggleGraphicsHigh].GetComponent<Toggle>());

		mUIObjects[(int) UIIDs.SliderMusic].GetComponent<Slider>().value = mPlrGameSettingsData.mMasterVolume;
		mUIObjects[(int) UIIDs.SliderSfx].GetComponent<Slider>().value = mPlrGameSettingsData.mSoundFXVolume;
		mUIObjects[(int) UIIDs.ToggleFullscreen].GetComponent<Toggle>().isOn = mPlrGameSettingsData.mIsFullScreen;

		// Settings values are used directly as list indexes, so a stored value outside a list's
		// range throws here.
		mTogglesDifficulty[mPlrGameSettingsData.mDifficultyLevel].isOn = true;
		mTogglesLevelLoseMode[mPlrGameSettingsData.mEndingMode].isOn = true;
		mTogglesGraphics[mPlrGameSettingsData.mGraphicsQuality].isOn = true;

		// While a game is running, the live difficulty and lose condition are shown and locked, so
		// a change can't touch the current game; otherwise they are unlocked.
		if (pGameIsPlaying)
		{
			int ix = GameManagerIc.GetCurDifficulty();
			mTogglesDifficulty[ix].isOn = true;

			ix = (int) GameManagerIc.GetLoseCondition();
			mTogglesLevelLoseMode[ix].isOn = true;

			for (int i = 0; i < mTogglesDifficulty.Count; ++i)
				mTogglesDifficulty[i].interactable = false;
			for (int i = 0; i < mTogglesLevelLoseMode.Count; ++i)
				mTogglesLevelLoseMode[i].interactable = false;
		}
		else
		{
			for (int i = 0; i < mTogglesDifficulty.Count; ++i)
				mTogglesDifficulty[i].interactable = true;
			for (int i = 0; i < mTogglesLevelLoseMode.Count; ++i)
				mTogglesLevelLoseMode[i].interactable = true;
			// With no game running, the save game's difficulty and loss condition replace the
			// settings values; if loading or reading it throws, the error is logged and the
			// settings values are selected again.
			try
			{
				GameManagerIc.LoadSaveGame();
				PlayerSaveDataIc saveData = SaveGameManager.GetSaveData();
				mTogglesDifficulty[saveData.mCurDifficulty].isOn = true;
				mTogglesLevelLoseMode[saveData.mCurLossCondition].isOn = true;
			}
			catch (Exception e)
			{
				GenLog.LogError("{0}.InitSliders(): {1}", GetType().FullName, e.Message);
				mTogglesDifficulty[mPlrGameSettingsData.mDifficultyLevel].isOn = true;
				mTogglesLevelLoseMode[mPlrGameSettingsData.mEndingMode].isOn = true;
			}
		}

		// From here on, toggle changes come from the player and play the click sound.
		mPlayCheckBoxSfx = true;

		// If the stored language matches no entry, the dropdown keeps its current value.
		for (int i = 0; i < mLangs.Length; ++i)
		{
			if (mPlrGameSettingsData.mLanguage == mLangs[i])
			{
				mUIObjects[(int)UIIDs.DropDownLanguage].GetComponent<Dropdown>().value = i;
			}
		}
	}

	// Update is called once per frame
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

		// Dragging the SFX slider restarts the 0.2 s delay on every change, so the test sound
		// plays once, about 0.2 s after the last change, instead of every frame.
		if (mSfxChangeTimer > 0.0f)
		{
			mSfxChangeTimer -= Time.deltaTime;
			if (mSfxChangeTimer <= 0.0f)
				AudioManager.PlaySfx("ui_sfx_vol_test");
		}
	}

	/// <summary>
	/// Does nothing when the screen already has the requested mode, so the settings value is only
	/// written when a switch happens; windowed mode uses a fixed 1366x768 size.
	/// </summary>
	private void SwitchFullscreenMode(bool pIsFullScreen)
	{
		if (pIsFullScreen != Screen.fullScreen)
		{
			Screen.fullScreen = pIsFullScreen;
			if (pIsFullScreen)
			{
				Screen.SetResolution(Screen.width, Screen.height, FullScreenMode.FullScreenWindow);
			}
			else
			{
				Screen.SetResolution(1366, 768, FullScreenMode.Windowed);
			}

			mPlrGameSettingsData.mIsFullScreen = pIsFullScreen;
		}
	}

	/// <summary>
	/// Fade-in activates the object before InitSliders and the tweens, and scales the dialog from
	/// half size to full with an overshoot; fade-out leaves deactivation to Update after pTimer +
	/// pDelay, e.g. 0.2 + 0.1 = 0.3 s for the Done button.
	/// </summary>
	public void Fade(bool pFadeIn, float pTimer, float pDelay, bool pGameIsPlaying = false)
	{
		if (pFadeIn)
		{
			AudioManager.PlaySfx("sfx_dialog_appears_whoosh");
			gameObject.SetActive(true);
			InitSliders(pGameIsPlaying);
			LeanTween.alphaCanvas(gameObject.GetComponent<CanvasGroup>(), 1.0f, pTimer).setDelay(pDelay);
			RectTransform rt = mUIObjects[(int) UIIDs.MainDialog].GetComponent<RectTransform>();
			rt.localScale = new Vector3(0.5f, 0.5f, 1.0f);
			LeanTween.scale(rt, new Vector3(1f, 1f, 1.0f), pTimer).setDelay(pDelay).setEase(LeanTweenType.easeOutBack);
		}
		else
		{
			AudioManager.PlaySfx("sfx_dialog_disappears_whoosh");
			LeanTween.alphaCanvas(gameObject.GetComponent<CanvasGroup>(), 0.0f, pTimer).setDelay(pDelay);
			LeanTween.scale(mUIObjects[(int) UIIDs.MainDialog].GetComponent<RectTransform>(), new Vector3(0.5f, 0.5f, 1.0f), pTimer).setDelay(pDelay);
			mIsFadingOut = true;
			mFadeTimer = pTimer + pDelay;
		}
	}

	public void OnToggleFullScreen(bool pIsFullScreen)
	{
		SwitchFullscreenMode(pIsFullScreen);

		if (mPlayCheckBoxSfx)
			AudioManager.PlaySfx("ui_check_box_click");
	}

	/// <summary>
	/// The mixer volume changes immediately, but the value is only persisted when Done saves the
	/// settings.
	/// </summary>
	public void OnChangeGameVolumeSlider(float pVolume)
	{
		mPlrGameSettingsData.mMasterVolume = pVolume;
		AudioManager.SetMixerGroupVolume("Music", mPlrGameSettingsData.mMasterVolume);
	}

	public void OnChangeSoundFXSlider(float pVolume)
	{
		mPlrGameSettingsData.mSoundFXVolume = pVolume;
		AudioManager.SetMixerGroupVolume("Sfx", mPlrGameSettingsData.mSoundFXVolume);
		mSfxChangeTimer = 0.2f;
	}

	/// <summary>
	/// pId is the index in mTogglesDifficulty's order, the same index InitSliders reads back.
	/// </summary>
	public void OnToggleDifficulty(int pId)
	{
		if (mPlayCheckBoxSfx)
			AudioManager.PlaySfx("ui_check_box_click");

		mPlrGameSettingsData.mDifficultyLevel = pId;
	}

	public void OnToggleGameEndingMode(int pId)
	{
		mPlrGameSettingsData.mEndingMode = pId;
		if (mPlayCheckBoxSfx)
			AudioManager.PlaySfx("ui_check_box_click");
	}

	public void OnToggleGraphics(int pId)
	{
		mPlrGameSettingsData.mGraphicsQuality = pId;
		if (mPlayCheckBoxSfx)
			AudioManager.PlaySfx("ui_check_box_click");
	}

	public void OnButtonPressed(int pButtonID)
	{
		// On desktop, re-applies the fullscreen state stored in settings whenever the actual
		// screen mode differs, before handling any button.
		if (!Application.isMobilePlatform && Screen.fullScreen != mPlrGameSettingsData.mIsFullScreen)
			SwitchFullscreenMode(mPlrGameSettingsData.mIsFullScreen);
		AudioManager.PlaySfx("ui_button_click_big");

		// The id is offset from SliderMusic (0), so id 4 maps to Done; any other id only plays the
		// click sound.
		switch ((UIIDs) (((int) UIIDs.SliderMusic) + pButtonID))
		{
			case UIIDs.Done:
				try
				{
					PlrGameSettingsManager.SavePlrSettings(mPlrGameSettingsData);
					// During a running game only the settings are saved, leaving the live game's
					// difficulty and lose condition untouched.
					if (!mGameIsPlaying)
					{
						GameManagerIc.LoadSaveGame();
						PlayerSaveDataIc saveData = SaveGameManager.GetSaveData();
						saveData.mCurDifficulty = mPlrGameSettingsData.mDifficultyLevel;
						saveData.mCurLossCondition = mPlrGameSettingsData.mEndingMode;
						SaveGameManager.SetSaveData(saveData);
						SaveGameManager.Save();

						GameManagerIc.SetLoseCondition((GameLoseCondition) saveData.mCurLossCondition);
						GameManagerIc.SetCurDifficulty(saveData.mCurDifficulty);
					}

					// Graphics index 0 selects quality level 1 and any index of 1 or more selects
					// level 2; a negative index leaves the quality level unchanged.
					if (mPlrGameSettingsData.mGraphicsQuality == 0)
						QualitySettings.SetQualityLevel(1);
					else if (mPlrGameSettingsData.mGraphicsQuality >= 1)
						QualitySettings.SetQualityLevel(2);
				} 
				catch (Exception e)
				{
					// A throw in any step is logged and skips the rest of the try block, but the
					// panel still fades out.
					GenLog.LogError("{0}.OnButtonPressed(): {1}", GetType().FullName, e.Message);
				}
				Fade(false, 0.2f, 0.1f);
				break;
		}
	}

	public void OnLanguageChanged(int pIx)
	{
		// Out-of-range indexes are ignored; a valid one sets the localization language, queues a
		// LanguageChanged event carrying the name and stores it in the settings.
		if (pIx >= 0 && pIx < mLangs.Length)
		{
            I2.Loc.LocalizationManager.CurrentLanguage = mLangs[pIx];
            GameEventManagerIc.EnqueueEvent("LanguageChanged", mLangs[pIx]);
            mPlrGameSettingsData.mLanguage = mLangs[pIx];
		}
	}
}
