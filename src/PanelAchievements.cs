/*
 * Shows the achievements grid: Fade(true) activates the panel, runs Init and tweens it in, while
 * Fade(false) tweens it out and lets Update deactivate it once pTimer + pDelay has passed. Init
 * unlocks each achievement button whose trophy flag is set in the play stats and wires its click
 * to open the detail panel with that achievement's name, description and sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class PanelAchievements : MonoBehaviour
{
	/// <summary>
	/// Indexed by the UIIDs values.
	/// </summary>
	public GameObject[] mUIObjects;
	/// <summary>
	/// Init indexes this array and both sprite arrays by position in the achievements list, so each
	/// needs at least as many entries as that list.
	/// </summary>
	public GameObject[] mAchievements;
	public Sprite[] mAchievementSprites;
	public Sprite[] mUnlockedAchievementSprites;

	private bool mIsFadingOut;
	private float mFadeTimer;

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
	}

	public void Init()
	{
		PlayStatsIc playStats = GameManagerIc.GetPlayStats();
		List<PlrAchievementsManager.PlayerAchievementsData> plrAchievements = PlrAchievementsManager.GetPlrAchievements();

		for (int i = 0; i < plrAchievements.Count; ++i)
		{
			PlrAchievementsManager.PlayerAchievementsData achievement = plrAchievements[i];
			Button button = mAchievements[i].GetComponent<Button>();
			Image image = mAchievements[i].GetComponent<Image>();
			Sprite unlockedSprite = mUnlockedAchievementSprites[i];

			string text = achievement.mDescriptionText;
			Sprite img = mAchievementSprites[i];
			string name = achievement.mAchievementName;

			// Unlocked only when the trophy list exists, has an entry at i and that entry is true;
			// a null or shorter list leaves the achievement locked, non-interactable and showing
			// its default sprite.
			if (playStats.mPlrSaveData.mPlayerStats.mTrophies != null && playStats.mPlrSaveData.mPlayerStats.mTrophies.Count > i && playStats.mPlrSaveData.mPlayerStats.mTrophies[i])
			{
				button.interactable = true;
				img = mUnlockedAchievementSprites[i];
				image.overrideSprite = unlockedSprite;
			}
			else
			{
				button.interactable = false;
				image.overrideSprite = null;
			}

			// Init runs on every fade-in, so old listeners are removed to keep one per button; the
			// locals are declared inside the loop, so each delegate keeps its own name, text and
			// sprite.
			button.onClick.RemoveAllListeners();
			button.onClick.AddListener(delegate { OnClickAchievementButton(name, text, img); });
		}
	}

	public void Fade(bool pFadeIn, float pTimer, float pDelay)
	{
		if (pFadeIn)
		{
			AudioManager.PlaySfx("sfx_dialog_appears_whoosh");
			gameObject.SetActive(true);
			Init();
			LeanTween.alphaCanvas(gameObject.GetComponent<CanvasGroup>(), 1.0f, pTimer).setDelay(pDelay);
			RectTransform rt = mUIObjects[(int)UIIDs.MainDialog].GetComponent<RectTransform>();
			rt.localScale = new Vector3(0.5f, 0.5f, 1.0f);
			LeanTween.scale(rt, new Vector3(1f, 1f, 1.0f), pTimer).setDelay(pDelay).setEase(LeanTweenType.easeOutBack);
		}
		else
		{
			AudioManager.PlaySfx("sfx_dialog_disappears_whoosh");
			LeanTween.alphaCanvas(gameObject.GetComponent<CanvasGroup>(), 0.0f, pTimer).setDelay(pDelay);
			LeanTween.scale(mUIObjects[(int)UIIDs.MainDialog].GetComponent<RectTransform>(), new Vector3(0.5f, 0.5f, 1.0f), pTimer).setDelay(pDelay);
			mIsFadingOut = true;
			mFadeTimer = pTimer + pDelay;
		}
	}

	public void OnButtonPressed(int pButtonID)
	{
		AudioManager.PlaySfx("ui_button_click_small");

		// Back is 0, so button id 0 closes the panel.
		switch ((UIIDs)(((int)UIIDs.Back) + pButtonID))
		{
			case UIIDs.Back:
				Fade(false, 0.2f, 0.1f);
				break;
		}
	}

	/// <summary>
	/// The detail panel is shown over this one, which stays active.
	/// </summary>
	private void OnClickAchievementButton(string pTextName, string pTextDesc, Sprite pImage)
	{
		AudioManager.PlaySfx("ui_button_click_big");

		PanelIndividualAchievements panel = mUIObjects[(int)UIIDs.PanelIndividual].GetComponent<PanelIndividualAchievements>();
		panel.Setup(pTextName, pTextDesc, pImage);
		panel.Fade(true, 0.3f, 0.2f);
	}

	private enum UIIDs
	{
		Back = 0,
		MainDialog,
		PanelIndividual
	}
}
