using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using System.Collections;

/// <summary>
/// mUIElements is read by fixed index: 3 is the black fade panel, 4 the menu bar, 5 the play
/// button, 6 to 15 the ten world icons, 17 achievements and 18 the level info panel.
/// </summary>
public class MapMenu : MonoBehaviour
{

	#region PUBLIC_MEMBERS
	public GameObject[]				mUIElements;
	public Vector2					mPosStart;
	public Vector2					mPosEnd;
	#endregion

	private float 					mPlayingCounter = 0.0f;

	/// <summary>
	/// Fill up and initialize game.
	/// </summary>
	private void Start ()
	{
		float			lFadeInTimer = 0.5f;

		// The black panel is shown and faded out first, so the map comes in from black.
		mUIElements [3].SetActive (true);
		mUIElements [3].GetComponent<PanelFadeToBlack> ().Fade (false, lFadeInTimer, 0.001f);

		PlayStatsIc		lPlayStats = GameManagerIc.GetPlayStats();
		// lPlayStats is checked here but read without a check in the world-icon loop below, so
		// Start needs play stats to exist.
		if (lPlayStats != null)
			AudioManager.Fade(lPlayStats.mPlrSaveData.mPlayerStats.mLastGameMusicStr, 0.5f, true, 0f);

		// Fades out music from the other scenes; the map theme is started in Update.
		AudioManager.Fade("menu", 0.5f, true, 0f);
		AudioManager.Fade("VictoryMusic", 0.5f, true, 0f);
		AudioManager.Fade("village", 0.5f, true, 0f);

		Fade (true, 0.3f, lFadeInTimer + 0.1f);



		int 		i = 0;
		// Iterating through all the level-icons which are 6 to 15 in the uielements array.
		for (int j = 6; j <= 15; j++)
		{
			// Set scale so animation of all levels starts with same scale.
			if (j == 15)
				mUIElements[j].GetComponent<Transform> ().localScale = new Vector3 (0.97f, 0.97f, 1f);
			else
				mUIElements[j].GetComponent<Transform> ().localScale = new Vector3 (0.95f, 0.95f, 1f);

			var lImage = mUIElements[j].GetComponent<Image> ();
			var lColor = lImage.color;
			lImage.color = new Color(lColor.r, lColor.g, lColor.b, 0f);

			var	lRectTransform = mUIElements[j].GetComponent<RectTransform> ();
			// Fadeanimation for levels in the map
			LeanTween.alpha (lRectTransform, 1f, 0.2f).setDelay(lFadeInTimer / 2 + i * 0.1f).setEase(LeanTweenType.easeOutBack);
			// Zoomanimation for levels in the map
			LeanTween.scale(lRectTransform, new Vector3(1f, 1f, 1f), 0.3f).setDelay(lFadeInTimer / 2 + i * 0.1f).setEase(LeanTweenType.easeOutBack);

			UIParticleGroup lUIParticleGroup = mUIElements[j].GetComponent<UIParticleGroup>();
			if (lUIParticleGroup != null)
				lUIParticleGroup.Play ();

			// Check if there is a flag for completed worlds.
			int				lLevelCode = j - 6;
			int				lNumCompleted = lPlayStats.mPlrSaveData.mPlayerStats.mCountLevelsCompleted;
			// Only the world that holds the next level gets the flag. Example: 23 completed shows
			// the flag on world 2, which covers 20 to 29.
			if (lNumCompleted >= lLevelCode * 10 && lNumCompleted < (lLevelCode + 1) * 10)
			{
				Transform 		lFlag = mUIElements[j].transform.Find ("ImageFlag");
				CanvasGroup		lGroupRend = lFlag.gameObject.GetComponent<CanvasGroup> ();
				LeanTween.alphaCanvas (lGroupRend, 1f, 0.3f).setDelay(lFadeInTimer / 2 + i * 0.1f);

				SimpleAnimImage		lFlagAnim = lFlag.gameObject.GetComponent<SimpleAnimImage> ();
				lFlagAnim.StartAnimating (SimpleAnimImage.AnimModeImage.Loop, 0.1f, false);
			}

			i += 1;
		}

		// Little nice play button animation when we go to the map view.
		mUIElements[5].GetComponent<Transform> ().localScale = new Vector3 (1.1f, 1.1f, 1f);
		LeanTween.scale (mUIElements[5].GetComponent<RectTransform> (), new Vector3 (1f, 1f, 1f), 0.5f).setDelay (lFadeInTimer / 2);
	}
	
	/// <summary>
    /// Start the music loop, if it isn't playing.
	/// </summary>
   	private void Update ()
	{
		// Audio on repeat
		if (AudioManager.IsPlaying("map") == false)
		{
			mPlayingCounter = mPlayingCounter - Time.deltaTime;
			if (mPlayingCounter <= 0.0f)
			{
				AudioManager.PlayMusic ("map", false);
				AudioManager.Fade("map", 0.5f, false, 0f);
				// Waits 20 s before it tries to start the map music again while it is not playing.
				mPlayingCounter = 20.0f;
			}
		}

		if (Input.GetKeyDown(KeyCode.F1))
		{
			GenMiscHelpers.TakeScreenshot("AngkorRunefall");
		}
    }

	/// <summary>
	/// button ID: 0 = world select, 1 = village, 2 = levelselect
	/// </summary>
	/// <param name="pButtonID">P button I.</param>
	public void OnButtonClick (int pButtonID)
	{
		// Play click sound
		AudioManager.PlaySfx ("ui_button_click_big");

		// IDs 0, 1, 2, 16, 19 and 20 are handled; any other ID only plays the click sound.
		if (pButtonID == 0)
		{
			mUIElements [3].GetComponent<PanelFadeToBlack> ().Fade (true, 0.3f, 0.2f);
			// The 0.5 s wait lets the 0.2 s delay and the 0.3 s black fade finish before the scene
			// switch is queued.
			StartCoroutine(EnqueueSceneSwitchDelayed ("MainMenu", 0.5f));
		}
		else if (pButtonID == 1)
		{
			mUIElements [3].GetComponent<PanelFadeToBlack> ().Fade (true, 0.3f, 0.2f);
			StartCoroutine(EnqueueSceneSwitchDelayed ("Village", 0.5f));
		}
		else if (pButtonID == 2)
		{
			mUIElements[18].SetActive(true);
		}
		else if (pButtonID == 16)
		{
			mUIElements [17].GetComponent<PanelAchievements>().Fade (true, 0.3f, 0.2f);
		}
		else if (pButtonID == 19) // Gameplay Option 1: Timer
		{
			// Set Game to be played with timer
			GameManagerIc.SetLoseCondition (GameLoseCondition.TIMED);
			mUIElements[3].GetComponent<PanelFadeToBlack>().Fade (true, 0.3f, 0.2f);
			StartCoroutine(EnqueueSceneSwitchDelayed("Game", 0.5f));
			mUIElements[18].GetComponent<LevelInfoPanel> ().Fade (false, 0.2f, 0f);
		}
		else if (pButtonID == 20) // Gameplay Option 2: No Timer
		{
			// Set Game to be played without timer
			GameManagerIc.SetLoseCondition (GameLoseCondition.NONE);
			mUIElements[3].GetComponent<PanelFadeToBlack>().Fade (true, 0.3f, 0.2f);
			StartCoroutine(EnqueueSceneSwitchDelayed("Game", 0.5f));
			mUIElements[18].GetComponent<LevelInfoPanel> ().Fade (false, 0.2f, 0f);
		}
	}

	/// <summary>
	/// Enqueue's a scene switch event after a delay.
	/// </summary>
	/// <returns>The scene switch delayed.</returns>
	/// <param name="pSceneToSwitchTo">P scene to switch to.</param>
	/// <param name="pDelay">P delay.</param>
	private IEnumerator EnqueueSceneSwitchDelayed (string pSceneToSwitchTo, float pDelay)
	{
		yield return new WaitForSeconds (pDelay);

		// "Game" starts play through a BeginGame event; any other name is treated as a scene name.
		if (pSceneToSwitchTo == "Game")
		{
			GameEventManagerIc.EnqueueEvent("BeginGame", 0.2f);
		}
		else
		{
			GameEventManagerIc.EnqueueEvent ("EnqueueSceneSwitch", pSceneToSwitchTo);
		}
	}

	/// <summary>
	/// Menu fade in and out
	/// </summary>
	public void Fade (bool pFadeIn, float pTimer, float pDelay)
	{
		if (pFadeIn == true) 
		{
			gameObject.SetActive (true);
			// Fade-in moves mUIElements[4], but fade-out moves this object's own RectTransform.
			RectTransform lRect = mUIElements [4].GetComponent<RectTransform> ();
			Vector2 lPos = lRect.anchoredPosition;
			LeanTween.move (lRect, new Vector3(mPosEnd.x, lPos.y, 0f), pTimer).setEase(LeanTweenType.easeOutQuad).setDelay(pDelay);
			AudioManager.PlaySfx ("sfx_menu_bar_slides_in");
		}
		else 
		{
			RectTransform lRect = gameObject.GetComponent<RectTransform> ();
			Vector2 lPos = lRect.anchoredPosition;
			LeanTween.move (lRect, new Vector3(mPosStart.x, lPos.y, 0f), pTimer).setEase(LeanTweenType.easeInQuad).setDelay(pDelay);
			AudioManager.PlaySfx ("sfx_menu_bar_slides_in");
		}
	}
}
