using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using I2.Loc;

/// <summary>
/// Controls the profile panel.
/// </summary>
public class ProfilePanel : MonoBehaviour {

	//=============================================================================
	// Flags & Properties
	//=============================================================================
	/// <summary>
	/// The UI objects. Make sure they're arranged the same way as our button ID enum!!
	/// </summary>
	public GameObject[] mUIObjects;
	/// <summary>
	/// this buttons
	/// </summary>
	private Button mAddPlrButton;
	/// <summary>
	/// The fading out flag
	/// </summary>
	private bool mIsFadingOut = false;
	/// <summary>
	/// The passed timer on fading
	/// </summary>
	private float mFadeTimer = 0f;
	/// <summary>
	/// The player data prefab
	/// </summary>
	public GameObject PlayerDataPrefab;
	/// <summary>
	/// The player data objects
	/// </summary>
	private System.Collections.Generic.List<GameObject> mPlayerObjs = new System.Collections.Generic.List<GameObject>();
	/// <summary>
	/// player names
	/// </summary>
	private string[] mPlrNames;
	/// <summary>
	/// The selected player index
	/// </summary>
	private int mSelectedPlayer = 0;
	/// <summary>
	/// The Prefab Text Entry
	/// </summary>
	public GameObject PrefabTextEntry;
	/// <summary>
	/// The dialog enter player name
	/// </summary>
	private GameObject mDlgPlayerName = null;

	/// <summary>
	/// The prefab to show info
	/// </summary>
	public GameObject PrefabDlgInfo;

	/// <summary>
	/// The informtoion panel
	/// </summary>
	private GameObject mDlgInfo = null;

	/// <summary>
	/// The prefab to show message
	/// </summary>
	public GameObject PrefabDlgYesNo;

	/// <summary>
	/// The confirmation panel
	/// </summary>
	private GameObject mDlgConfirm = null;

	/// <summary>
	/// The current player name
	/// </summary>
	private string aCurrentPlayerName = "";

	/// <summary>
	/// Indicates if we have pressed done
	/// </summary>
	private bool mAvoidDoubleClickFlag = false;

    /// <summary>
    /// UI objects
    /// </summary>
    private enum UIIDs
    {
        /// <summary>
        /// Values double as indices into mUIObjects and as the button IDs passed to
        /// OnButtonPressed, so the order must match both. PlrList and MainDialog are only used as
        /// indices.
        /// </summary>
        AddPlayer,
        RemovePlayer,
        Done,
        PlrList,
        MainDialog
    }

    //=============================================================================
    // Unity Functions
    //=============================================================================
    /// <summary>
    /// Start this instance.
    /// </summary>
    void Start() {
		// Cached once here; Update reads mAddPlrButton every frame and assumes it is set.
		GameObject xAdd = mUIObjects [(int)UIIDs.AddPlayer]; // Manage a button so we can disable it if we reach 6
		mAddPlrButton = xAdd.GetComponent <Button> ();
    }

    /// <summary>
    /// MonoBehaviour Update function
    /// </summary>
    void Update()
    {
		// Fade the popup Title bar
		if (mIsFadingOut) {
			// Counts down the fade-out duration plus delay set in Fade, then hides the whole
			// panel.
			mFadeTimer -= Time.deltaTime;
			if(mFadeTimer <= 0) {
				mIsFadingOut = false;
				gameObject.SetActive(false);
			}
		}
		// The list is polled every frame, so mPlrNames reflects the stored profiles before any
		// removal callback runs.
		mPlrNames = PlrProfileManager.GetPlayers ();

        // Disable Add Button when reaching max of 6 accounts
        if (mPlrNames.Length >= 6)
        {
            // The Image is only touched when the state changes, so the alpha is written once per
            // transition rather than every frame.
            if (mAddPlrButton.interactable == true)
            {
                mAddPlrButton.interactable = false;
                Image xAdd = mAddPlrButton.gameObject.GetComponent<Image>();
                Color xColor = xAdd.color;
                // Dims the disabled button to 40% opacity; the else branch restores full opacity.
                xColor.a = 0.4f;
                xAdd.color = xColor;
            }
        } else if (mAddPlrButton.interactable == false)
        {
            mAddPlrButton.interactable = true;
            Image xAdd = mAddPlrButton.gameObject.GetComponent<Image>();
            Color xColor = xAdd.color;
            xColor.a = 1f;
            xAdd.color = xColor;
        }
    }

    /// <summary>
    /// Loads the player profiles.
    /// </summary>
    private void LoadPlrProfiles()
    {
		GameObject xObj = mUIObjects [(int)UIIDs.PlrList];
		// Destroy is deferred to the end of the frame, so childCount stays fixed and indexing
		// forward still reaches every old row.
		for (int i = 0; i < xObj.transform.childCount; i++) {
			Destroy (xObj.transform.GetChild(i).gameObject);
		}
		mPlayerObjs.Clear ();

		mPlrNames = PlrProfileManager.GetPlayers ();
		string xCurrentPlrName = PlrProfileManager.GetCurrentProfile ();
		for (int i = 0; i < mPlrNames.Length; i ++) {
			// Instantiate
			GameObject xPlrData = Instantiate (PlayerDataPrefab, new Vector3 (0, 0, 0), Quaternion.identity, xObj.transform);
			// Passing false keeps the prefab's local layout under the list instead of its world
			// position.
			xPlrData.transform.SetParent (xObj.transform, false);
			mPlayerObjs.Add (xPlrData);
			ProfilePanelPlrNamePrefab xPrefab = xPlrData.GetComponent<ProfilePanelPlrNamePrefab> ();
			// A for loop shares one variable across iterations, so each listener needs its own
			// copy or every button would report the final index.
			int xIx = i; // Otherwise only set to last button!?
			xPrefab.Button.onClick.AddListener (() => OnPlayerSelected (xIx));
			xPrefab.ButtonText.text = mPlrNames [i];
			// mSelectedPlayer is only updated when the current profile is found; otherwise it
			// keeps its earlier value.
			if (xCurrentPlrName == mPlrNames [i]) {
				xPrefab.Highlight (true);
				mSelectedPlayer = i;
			}
		}
	}

	/// <summary>
	/// Fade the selected popup in or out.
	/// </summary>
	/// <param name="pFadeIn">If set to <c>true</c> fade in.</param>
	/// <param name="pTimer">duration of tweens</param>
	/// <param name="pDelay">delay of tweens</param>
	public void Fade (bool pFadeIn, float pTimer, float pDelay) {
		if (pFadeIn) {
			AudioManager.PlaySfx ("sfx_dialog_appears_whoosh");
			gameObject.SetActive(true);
			mIsFadingOut = false;
			LeanTween.alphaCanvas(gameObject.GetComponent<CanvasGroup>(),1, pTimer).setDelay (pDelay);

			RectTransform xMainDialog = mUIObjects[(int)UIIDs.MainDialog].GetComponent < RectTransform > ();
			// Starts at half size so the easeOutBack tween grows past full size and settles back.
			xMainDialog.localScale = new Vector3(0.5f, 0.5f, 1);
			LeanTween.scale (xMainDialog, new Vector3 (1f, 1f, 1f), pTimer).setDelay (pDelay).setEase (LeanTweenType.easeOutBack);
            // The list is rebuilt on every open to pick up changes made elsewhere.
            LoadPlrProfiles();
        } else {
			AudioManager.PlaySfx ("sfx_dialog_disappears_whoosh");
			LeanTween.alphaCanvas(gameObject.GetComponent<CanvasGroup>(),0, pTimer).setDelay(pDelay);
			LeanTween.scale (mUIObjects [(int)UIIDs.MainDialog].GetComponent<RectTransform> (), new Vector3 (0.5f, 0.5f, 1f), pTimer).setDelay (pDelay);
			mIsFadingOut = true;
			// Example: 0.2 s duration plus 0.1 s delay deactivates the panel after 0.3 s, once
			// both tweens have finished.
			mFadeTimer = pTimer + pDelay;
		}
	}
	/// <summary>
	/// Generic message to all the button presses
	/// </summary>
	/// <param name="pButtonID">button ID</param>
	public void OnButtonPressed(int pButtonID) {
		AudioManager.PlaySfx("ui_button_click_small");
		// Any ID outside AddPlayer, RemovePlayer and Done falls through the switch and only plays
		// the click sound.
		UIIDs xBtnType = (UIIDs)pButtonID;
		switch (xBtnType) {
		case UIIDs.AddPlayer:
			bool xInstantiated = false;
            // The dialog is created once and reused on later presses.
            if (mDlgPlayerName == null)
            {
                mDlgPlayerName = Instantiate(PrefabTextEntry, new Vector3(0, 0, 0), Quaternion.identity, transform);
                mDlgPlayerName.transform.SetParent(transform, false);
                RectTransform xRect = mDlgPlayerName.GetComponent<RectTransform>();
                // A zero offset and size delta make the dialog match its anchor rectangle inside
                // this panel.
                xRect.anchoredPosition = Vector2.zero;
                xRect.sizeDelta = Vector2.zero;
                xInstantiated = true;
            }
            DialogTextEntry xDlg = mDlgPlayerName.GetComponent<DialogTextEntry>();
            xDlg.ToggleCancelButton(true);
            xDlg.SetInstructionText(LocalizationManager.GetTranslation("UI_EnterPlayerName")); // Enter your player name
            xDlg.SetMaxCharsInInput(20);

            string xBtnText1 = LocalizationManager.GetTranslation("UI_DONE"); // UI_DONE     OK
            string xBtnText2 = LocalizationManager.GetTranslation("UI_CANCEL"); // UI_CANCEL     Cancel
            xDlg.SetButtonText(xBtnText1, xBtnText2); // UI_DONE     OK

            xDlg.Fade(true, 0.3f, 0.2f);
			// Re-arms the guard so one name can be accepted per opening of the dialog.
			mAvoidDoubleClickFlag = false;
			// The callback is registered only on creation, so reopening never adds it twice.
			if (xInstantiated) {
				xDlg.AddDelegate (OnPlayerNameEntered);
			}
			break;

		case UIIDs.RemovePlayer:
			xInstantiated = false;
			if (mDlgConfirm == null) {
				mDlgConfirm = Instantiate (PrefabDlgYesNo, new Vector3 (0, 0, 0), Quaternion.identity, transform);
				mDlgConfirm.transform.SetParent (transform, false);
				RectTransform xRect = mDlgConfirm.GetComponent<RectTransform> ();
				xRect.anchoredPosition = Vector2.zero;
				xRect.sizeDelta = Vector2.zero;
				xInstantiated = true;
			}
			DialogYesNo xDlgYs = mDlgConfirm.GetComponent<DialogYesNo> ();
			xDlgYs.SetInstructionText (LocalizationManager.GetTranslation ("UI_ConfirmRemovePlayer")); // UI_ConfirmRemovePlayer
			string xYesText = LocalizationManager.GetTranslation ("UI_DONE"); // UI_Done
			string xNoText = LocalizationManager.GetTranslation ("UI_CANCEL"); // UI_CANCEL
			xDlgYs.SetButtonText (xYesText, xNoText);
			xDlgYs.Fade (true, 0.3f, 0.2f);
			if (xInstantiated) {
				xDlgYs.AddDelegate (OnPlayerConfirmRemove);
			}
			break;

		case UIIDs.Done:
			// Saving starts at once and does not wait for the fade-out to finish.
			Fade (false, 0.2f, 0.1f);
			PlrProfileManager.SavePlrProfiles ();
			break;
		}
	}

	/// <summary>
	/// Removes the player.
	/// </summary>
	private void RemovePlayer() {
		string xMsg = LocalizationManager.GetTranslation ("UI_Player_Removed");
		string xRmPlayer = PlrProfileManager.GetCurrentProfile ();
		// The translated text is expected to hold a {0} slot for the profile name.
		string xInfoText = string.Format (xMsg, xRmPlayer);
		// The last remaining profile is never removed; the info dialog reports this instead.
		if (mPlrNames.Length > 1) {
			if (PlrProfileManager.RemovePlrProfile (xRmPlayer)) {
				// Moves the selection to a neighbour in the pre-removal list. With [A,B,C],
				// removing C (index 2) selects B, and removing A (index 0) also selects B.
				if (mSelectedPlayer == mPlrNames.Length - 1)
					mSelectedPlayer--;
				else
					mSelectedPlayer++;
				PlrProfileManager.SetCurrentProfile (mPlrNames [mSelectedPlayer]);
				// Rebuilding the list recomputes mSelectedPlayer against the shortened list.
				LoadPlrProfiles ();
				PlrProfileManager.SavePlrProfiles ();
			} else {
				xInfoText = string.Format (LocalizationManager.GetTranslation ("UI_Player_Remove_Failed"), xRmPlayer);
			}
		} else {
			xInfoText = string.Format (LocalizationManager.GetTranslation ("UI_PlayerIsLast"), xRmPlayer);
		}

        if (mDlgInfo == null)
        {
            mDlgInfo = Instantiate(PrefabDlgInfo, new Vector3(0, 0, 0), Quaternion.identity, transform);
            mDlgInfo.transform.SetParent(transform, false);
            RectTransform xRect = mDlgInfo.GetComponent<RectTransform>();
            xRect.anchoredPosition = Vector2.zero;
            xRect.sizeDelta = Vector2.zero;
        }
        DialogInfo xDlg = mDlgInfo.GetComponent<DialogInfo>();
        xDlg.SetInstructionText(xInfoText);
        xDlg.SetButtonText("Ok");
        xDlg.Fade(true, 0.3f, 0.2f);
    }

	/// <summary>
	/// Select a player
	/// </summary>
	/// <param name="pButtonIx">selected button</param>
	public void OnPlayerSelected(int pButtonIx) {
		// Clicking the already selected row does nothing.
		if (pButtonIx == mSelectedPlayer)
			return;
		mPlayerObjs [mSelectedPlayer].GetComponent<ProfilePanelPlrNamePrefab> ().Highlight (false);
		mPlayerObjs [pButtonIx].GetComponent<ProfilePanelPlrNamePrefab> ().Highlight (true);
		mSelectedPlayer = pButtonIx;
		aCurrentPlayerName = mPlrNames [mSelectedPlayer];

		PlrProfileManager.SetCurrentProfile (aCurrentPlayerName);
	}

	/// <summary>
	/// Called when [player name entered].
	/// </summary>
	/// <param name="pPlayerName">Player name.</param>
	public void OnPlayerNameEntered(string pPlayerName) {
		// Ignores empty names and any further callback until the add dialog is opened again.
		if (mAvoidDoubleClickFlag ||
			string.IsNullOrEmpty (pPlayerName))
			return;
		mAvoidDoubleClickFlag = true;

		aCurrentPlayerName = pPlayerName;
		PlrProfileManager.AddPlrProfile (pPlayerName);
		PlrProfileManager.SetCurrentProfile (pPlayerName);
		LoadPlrProfiles ();

		PlrProfileManager.SavePlrProfiles ();
	}

	/// <summary>
	/// Called when the remove confirmation is answered.
	/// </summary>
	/// <param name="pYes">If set to <c>true</c> the removal was confirmed.</param>
	public void OnPlayerConfirmRemove(bool pYes) {
		if (!pYes)
			return;
		RemovePlayer ();
	}
}
