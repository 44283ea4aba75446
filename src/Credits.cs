using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Credits : MonoBehaviour
{
    #region PUBLIC_MEMBERS
    public float Speed = 5.0f;
    public GameObject FadeToBlackPanel;
    public GameObject CreditsPanel;
    public CanvasScaler CanvasSclr;
    #endregion

    /// <summary>
    /// Need speed for the animation (starts at slow, speeds up nicely, slows down)
    /// </summary>
    private float aStartTime = 0.0f;

    /// <summary>
    /// Where the scroll begins, and where it stops.
    /// </summary>
    private Vector2 aStartingPosition = new Vector2(0.0f, -1100.0f);
    private Vector2 aFinishingPosition = new Vector2(0.0f, 1400.0f);

    /// <summary>
    /// How long is it? Need this information to put things in their right places.
    /// </summary>
    private float aTotalLength = 300.0f;

    private RectTransform mCreditsRectTransform;

    // Set on the first exit, so the fade and the scene switch start once.
    private bool mIsExiting;

    /// <summary>
    /// Start the animation and the background music for it.
    /// </summary>
    void Start ()
    {
        /// Fade canvas
        FadeToBlackPanel.GetComponent<PanelFadeToBlack>().Fade(false, 0.5f, 0.0f);

		/// Setup anim
		mCreditsRectTransform = CreditsPanel.GetComponent<RectTransform> ();
        mCreditsRectTransform.anchoredPosition = aStartingPosition;

        aTotalLength = mCreditsRectTransform.sizeDelta.y;
        // Finishes once the panel's bottom edge has passed the top of the reference screen by 160
        // units: half the panel height plus half the reference height plus 160.
        aFinishingPosition = new Vector2(0.0f, (aTotalLength / 2.0f) + (CanvasSclr.referenceResolution.y / 2.0f) + 160.0f);

        // The scroll is measured from this time, so the progress is elapsed time times Speed
        // divided by the panel height.
        aStartTime = Time.time;

		AudioManager.Fade("menu", 0.5f, true);
		AudioManager.PlayMusic("credits", true, 0.1f);
		AudioManager.Fade("credits", 0.5f, false);
        AudioManager.Fade("GodRoom", 2.0f, true);
    }

	/// <summary>
	/// Animate the text going up and stuff.
	/// </summary>
	void Update ()
    {
        // Check quit
        if (Input.GetMouseButton(0) || Input.GetKeyDown(KeyCode.Escape))
        {
            // Holding the mouse button calls this every frame; only the first call exits.
            ExitTheCreditsScene();
        }

        // Move the credits
        float lRelativeTimeSpent = ((Time.time - aStartTime) * Speed) / aTotalLength;        
		// Lerp clamps progress to 1, so the position ends exactly on the finish point and the
		// check below becomes true.
		mCreditsRectTransform.anchoredPosition = Vector2.Lerp (aStartingPosition, aFinishingPosition, lRelativeTimeSpent);

        // Check if the credits are finished.
        if (mCreditsRectTransform.anchoredPosition.y >= aFinishingPosition.y)
        {
            ExitTheCreditsScene();
        }
	}

    private void ExitTheCreditsScene()
    {
		if (mIsExiting)
			return;
		mIsExiting = true;
		FadeToBlackPanel.GetComponent<PanelFadeToBlack>().Fade(true, 0.3f, 0.2f);
		bool	lGoToTower = false;
		// The tower flag is read only when the game manager exists; otherwise the scene goes to
		// MainMenu.
		if (GameManagerIc.IsInstantiated())
			lGoToTower = GameManagerIc.GetPlayStats().mPlrSaveData.mPlayerStats.mWholeTowerScroll;

		if (lGoToTower == false)
		{
			// Note to self: If you don't delay this, the map will below to these events.
			// If this script will do anything else, delay it.
			StartCoroutine(SwitchToSceneDelayed("MainMenu", 0.5f));
		}
		else
		{
			StartCoroutine(SwitchToSceneDelayed("Tower", 0.5f));
		}
	}

	/// <summary>
	/// Enqueue's a scene switch event after a delay.
	/// </summary>
	/// <returns>The scene switch delayed.</returns>
	/// <param name="pSceneToSwitchTo">P scene to switch to.</param>
	/// <param name="pDelay">P delay.</param>
	private System.Collections.IEnumerator SwitchToSceneDelayed (string pSceneToSwitchTo, float pDelay)
	{
		yield return new WaitForSeconds (pDelay);
		SceneManager.LoadScene(pSceneToSwitchTo);
	}
}
