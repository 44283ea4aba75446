/// <summary>
/// This script spawns all of the levels from which you can choose to play.
/// </summary>

using UnityEngine;
using UnityEngine.UI;

using I2.Loc;

/// <summary>
/// Builds ten main-level panels of ten level buttons each, so level numbers run from 0 to 99 and
/// panel n holds levels n*10 to n*10+9.
/// </summary>
public class LevelButtonSpawner : MonoBehaviour
{
	/// <summary>
	/// MainLevelPanel is the prefab for a secondary level panel.  It contains each secondary
	/// level as its child.
	/// </summary>
	public GameObject 					MainLevelPanel;
	/// <summary>
	/// EachLevelGameObject is the prefab for secondary levels.
	/// </summary>
	public GameObject 					EachLevelGameObject;
	/// <summary>
	/// AllLevelPanel is the 'canvas group' that has all these things as children.
	/// </summary>
	public CanvasGroup 					AllLevelsPanel;
	/// <summary>
	/// The dialog box that appears in front of the level buttons, when the player is selecting a level to play.
	/// </summary>
	public GameObject					DialogBase;
	/// <summary>
	/// Map Scripty Thingy that allows us to move to the level when we've picked it.
	/// </summary>
	public MapMenu						MapMenuObj;

	/// <summary>
	/// The names of the main levels.
	/// </summary>
	public string[]						MainLevelNames;
	/// <summary>
	/// Text that appears when the dialog is shown, indicating which main level we're in.
	/// </summary>
	public Text 						MainLevelText;

	/// <summary>
	/// Disabled for a short time after each scroll so a second click cannot start a new tween from
	/// a position that is still moving.
	/// </summary>
	public UnityEngine.UI.Button[] 	mScrollButtons;

	/// <summary>
	/// Just to know during the scroll-animation, which main level is shown.
	/// </summary>
	private int							aCurrentMainLevel = 0;
	/// <summary>
	/// What an awesome animation browsing through the levels.
	/// </summary>
	public LeanTweenType				AnimationType = LeanTweenType.easeInBack;
	/// <summary>
	/// How much do we scroll, when we move to the next level.
	/// </summary>
	int									aScrollLength = 752;

	// Fadeout stuff
	bool 								mIsFadingOut = false;
	private float 						mFadeTimer = 0;

	private void Start ()
	{
		// Destroy all previous levels.
		if (this.transform.childCount > 0)
		{
			// Destroy is deferred to the end of the frame, so the child count stays the same while
			// this loop runs and every old child is reached.
			for (int i = 0; i < this.transform.childCount; i++)
			{
				GameObject lOldLevel = this.transform.GetChild(i).gameObject;
				Destroy(lOldLevel);
			}
		}

		// Make 10 main levels
		for (int i = 0; i < 10; i++)
			SpawnLevels (i);

		// Translate the level names.
		for (int i = 0; i < MainLevelNames.Length; i++)
		{
			// Overwrites the keys with their translations, so this runs once per Start; a second
			// pass would look up translated text as if it were a key.
			MainLevelNames[i] = LocalizationManager.GetTranslation(MainLevelNames[i]);
		}

		// Update the text.
		string lTheText = string.Format(LocalizationManager.GetTranslation("LvlDlg_Heading"), aCurrentMainLevel);
		// Index 0 has to exist, so MainLevelNames needs at least ten entries to cover every panel
		// the scroll can reach.
		MainLevelText.text = string.Format("{0} ({1})", MainLevelNames[aCurrentMainLevel], lTheText);
	}

	/// <summary>
	/// Fadin' stuff
	/// </summary>
	private void Update()
	{
		// Fadeout
		if (mIsFadingOut)
		{
			mFadeTimer = mFadeTimer - Time.deltaTime;
			if (mFadeTimer <= 0.0f)
			{
				mIsFadingOut = false;
				AllLevelsPanel.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Spawns the levels, that can be seen in the play-level panel.
	/// </summary>
	private void SpawnLevels (int pMainLevel)
	{
		// Holder where all the levels are located.
		GameObject levelHolder = Instantiate(MainLevelPanel, transform).transform.GetChild(0).GetChild(0).gameObject;

		// Destroy everything that is a child if levelHolder.
		if (levelHolder.transform.childCount > 0)
		{
			for (int i = 0; i < levelHolder.transform.childCount; i++)
			{
				GameObject lOldLevel = levelHolder.transform.GetChild(i).gameObject;
				Destroy(lOldLevel);
			}
		}
		// Spawn 'Levels' levels, starting at a certain level.
		PlayStatsIc		lPlayStats = GameManagerIc.GetPlayStats();
		for (int i = 0; i < 10; i++)
		{
			// Example: main level 3, slot 4 gives level 34.
			int 		lLevelNumber = pMainLevel * 10 + i;
			int			lStars = 0;

			// Check if the player has access to this level or not.
			bool				lCanPlayLevel = true;
			// Levels up to the completed count plus one stay open. With 5 completed, levels 0 to 6
			// can be played and level 7 and above are locked.
			if (lPlayStats.mPlrSaveData.mPlayerStats.mCountLevelsCompleted + 1 < lLevelNumber)
				lCanPlayLevel = false;

			// Stars
			if (lPlayStats.mPlrSaveData.mPlayerStats.mLevelStats.Count > lLevelNumber
				&& lPlayStats.mPlrSaveData.mPlayerStats.mCountLevelsCompleted >= lLevelNumber)
					lStars = lPlayStats.mPlrSaveData.mPlayerStats.mLevelStats[lLevelNumber].mStars;

			GameObject	lLevelGO = Instantiate (EachLevelGameObject, levelHolder.transform);
			lLevelGO.GetComponent<LevelButton> ().SetupLevel (lLevelNumber, lStars, lCanPlayLevel);

			// Set up button action when button is pressed.
			Button			lLevelButton = lLevelGO.GetComponent<Button>();
			// lLevelNumber is declared inside the loop, so each lambda captures its own value and
			// not the final loop value.
			lLevelButton.onClick.AddListener (()=>
			{
				// The chosen level is saved before the info panel opens, so the game scene reads
				// the current level from the save data.
				lPlayStats.mPlrSaveData.mCurLevel = lLevelNumber;
				SaveGameManager.SetSaveData (lPlayStats.mPlrSaveData);
				SaveGameManager.Save();
				GameManagerIc.UpdateCurrentLevel(lLevelNumber);
				Fade(false, 0.3f, 0.2f);
				MapMenuObj.OnButtonClick(2);
			});

			if (!lCanPlayLevel)
			{
				lLevelButton.interactable = false;
			}
		}
	}

	/// <summary>
	/// When the user selects on of the main levels, the levels spawner will swap
	/// to spawn that level.
	/// </summary>
	public void OnClickMainLevelButton (int pLevelNumber)
	{
		AudioManager.PlaySfx ("ui_button_click_big");
		Fade(true, 0.3f, 0.2f);
		// Undoes the offset of the old main level and then applies the offset of the new one, with
		// no tween, so the jump happens at once.
		transform.localPosition = transform.localPosition + new Vector3 (aScrollLength * aCurrentMainLevel, 0f, 0f);
		aCurrentMainLevel = pLevelNumber;
		transform.localPosition = transform.localPosition - new Vector3 (aScrollLength * aCurrentMainLevel, 0f, 0f);

		string lTheText = string.Format(LocalizationManager.GetTranslation("LvlDlg_Heading"), aCurrentMainLevel);
		MainLevelText.text = string.Format("{0} ({1})", MainLevelNames[aCurrentMainLevel], lTheText);

	}

	/// <summary>
	/// User has chosen to close the level selection panel.
	/// </summary>
	public void OnClickClosePanel ()
	{
		AudioManager.PlaySfx ("ui_button_click_small");
		Fade(false, 0.3f, 0.2f);
	}

	public void OnScrollLeft ()
	{
		// The target is worked out before the bounds check. It is used only when the move is
		// allowed, so the first panel never scrolls further.
		Vector3	lNewPos = new Vector3(transform.localPosition.x + aScrollLength,
									transform.localPosition.y, 
									transform.localPosition.z);
		if (aCurrentMainLevel - 1 >= 0)
		{
			AudioManager.PlaySfx ("ui_button_click_big");
			aCurrentMainLevel = aCurrentMainLevel - 1;
			LeanTween.moveLocal (gameObject, lNewPos, 0.3f).setEase(AnimationType);
			// Update the text.
			string lTheText = string.Format(LocalizationManager.GetTranslation("LvlDlg_Heading"), aCurrentMainLevel);
			MainLevelText.text = string.Format("{0} ({1})", MainLevelNames[aCurrentMainLevel], lTheText);

			// 0.32 s is a little longer than the 0.3 s tween, so the buttons come back only after
			// the move has finished.
			DisableScrollButtonTimed(0.32f);
		}
	}

	public void OnScrollRight ()
	{
		Vector3 lNewPos = new Vector3(transform.localPosition.x - aScrollLength,
									transform.localPosition.y,
									transform.localPosition.z);

		// Ten is the upper bound, matching the number of panels built in Start.
		if (aCurrentMainLevel + 1 < 10)
		{
			AudioManager.PlaySfx ("ui_button_click_big");
			aCurrentMainLevel = aCurrentMainLevel + 1;

			LeanTween.moveLocal (gameObject, lNewPos, 0.3f).setEase(AnimationType);
			// Update the text.
			string lTheText = string.Format(LocalizationManager.GetTranslation("LvlDlg_Heading"), aCurrentMainLevel);
			MainLevelText.text = string.Format("{0} ({1})", MainLevelNames[aCurrentMainLevel], lTheText);

			DisableScrollButtonTimed(0.32f);
		}		
	}

	/// <summary>
	/// Fade-in turns the panel on at once; fade-out turns it off in Update only after pTimer +
	/// pDelay, so the tween can be seen first.
	/// </summary>
	public void Fade (bool pFadeIn, float pTimer, float pDelay)
	{
		if (pFadeIn)
		{
			AudioManager.PlaySfx ("sfx_dialog_appears_whoosh");
			// A fade-out still counting down must not turn the panel off again.
			mIsFadingOut = false;
			AllLevelsPanel.gameObject.SetActive (true);
			LeanTween.alphaCanvas (AllLevelsPanel, 1.0f, pTimer).setDelay(pDelay);

			RectTransform lDialog = DialogBase.gameObject.GetComponent<RectTransform>();
			// The dialog starts at half size so the easeOutBack scale overshoots a little and
			// settles at 1.
			lDialog.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
			LeanTween.scale(lDialog, new Vector3(1f, 1f, 1f), pTimer).setDelay(pDelay).setEase(LeanTweenType.easeOutBack);
		}
		else
		{
			AudioManager.PlaySfx ("sfx_dialog_disappears_whoosh");
			LeanTween.alphaCanvas (AllLevelsPanel, 0.0f, pTimer).setDelay(pDelay);
			LeanTween.scale (DialogBase.gameObject.GetComponent<RectTransform>(), new Vector3(0.5f, 0.5f, 1f), pTimer).setDelay (pDelay).setEase (LeanTweenType.easeInBack);
			mIsFadingOut = true;
			mFadeTimer = pTimer + pDelay;
		}
	}
	
	/// <summary>
	/// If a maplevel is selected, the scrollbuttons should be disabled, while the panel-fadeout lasts.
	/// </summary>
	/// <param name="pTimer">PTimer.</param>
	public void DisableScrollButtonTimed(float pTimer)
	{
		// Returns early with a non-positive time, so a coroutine is never started with nothing to
		// wait for.
		if (mScrollButtons == null || mScrollButtons.Length == 0 || pTimer <= 0f)
			return;

		// Deactivate buttons.
		foreach (Button lButton in mScrollButtons)
			lButton.interactable = false;

		// Activate is pTimer seconds.
		StartCoroutine(EnableButtonAfterTime(pTimer));
	}

	System.Collections.IEnumerator EnableButtonAfterTime(float pTime)
	{
		// Wait for some time to let the animation finish.
		yield return new WaitForSeconds(pTime);

		// Reactivate scroll buttons.
		foreach (Button lButton in mScrollButtons)
		{
			lButton.interactable = true;
		}
	}
}
