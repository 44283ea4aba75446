/*
 * Builds the main menu scene in code: a camera, a canvas and a MainMenuAK whose mUIElements array
 * is filled slot by slot with buttons, a label, logo images, particle objects, panels and a fader.
 * Each panel builder adds a controller component, creates its child objects and fills the
 * controller's mUIObjects array; in every builder here a button's click id equals its index in
 * that array. The profile, options and achievements panels are active but at alpha 0, and the two
 * difficulty panels start inactive. The dialog builders make a new set of prefab objects on each
 * call and store them in controller fields.
 */
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	/// <summary>
	/// The main menu: MainMenuAK with its buttons and the profile, options, achievements and
	/// difficulty panels (mUIElements indexes as MainMenuAK reads them).
	/// </summary>
	static void BuildMainMenu()
	{
		Add<Camera>("Main Camera");
		GameObject lCanvas = Add<Canvas>("Canvas").gameObject;
		MainMenuAK lMenu = Add<MainMenuAK>("MainMenu", lCanvas);
		GameObject lRoot = lMenu.gameObject;
		// Twenty-four slots; the code fills 0-8, 10-16 and 18-23, so slots 9 and 17 stay null.
		GameObject[] lUI = new GameObject[24];
		// lTerms runs parallel to lNames, and the null at index 3 makes Btn add no label to
		// LeaveButton.
		string[] lTerms = { "MENU_Profile", "MENU_Play", "MENU_Endless", null, "MENU_Options", "MENU_Achievements", "MENU_Credits", "MENU_Quit" };
		string[] lNames = { "ProfileButton", "PlayButton", "EndlessButton", "LeaveButton", "OptionsButton", "AchievementsButton", "CreditsButton", "QuitButton" };
		for (int i = 0; i < 8; i++)
		{
			// A per-iteration copy for the lambda: a for loop shares one variable across all
			// iterations, so capturing i directly would make every button report 8.
			int lId = i;
			lUI[i] = Btn(lNames[i], lRoot, lTerms[i], () => lMenu.OnButtonPress(lId)).gameObject;
		}
		// Slot 1 is PlayButton, which gets a MainButton with a Shine image child and an empty,
		// non-null particle array.
		MainButton lPlay = lUI[1].AddComponent<MainButton>();
		lPlay.ShineThrough = Add<Image>("Shine", lUI[1]);
		lPlay.ObjParticleSystems = new GameObject[0];
		// WelcomeText has no term, so Label adds no LocalizationHelper to it.
		lUI[8] = Label("WelcomeText", lRoot).gameObject;
		lUI[10] = ProfilePanelObj(lRoot);
		lUI[11] = OptionsPanelObj(lRoot);
		lUI[12] = AchievementsPanelObj(lRoot);
		lUI[14] = Add<Image>("Logo", lRoot).gameObject;
		lUI[15] = Add<Image>("LogoStar1", lRoot).gameObject;
		lUI[16] = Add<Image>("LogoStar2", lRoot).gameObject;
		// These objects are named Particles18, Particles19, Particles20 and Particles23, each
		// stored in the slot matching its number.
		foreach (int i in new int[] { 18, 19, 20, 23 })
			lUI[i] = Add<ParticleSystem>("Particles" + i, lRoot).gameObject;
		// The null third term gives this panel only two toggles, but its mUIObjects still has four
		// slots, with [3] null.
		lUI[21] = DifficultyPanel("DifficultySelect", lRoot, "DIFF_Casual", "DIFF_Expert", null);
		lUI[22] = DifficultyPanel("EndModeSelect", lRoot, "OPT_Moves", "OPT_Time", "OPT_Endless");
		// It is created after every other child of the menu, so as the last sibling it renders
		// over all of them.
		lUI[13] = Panel("FadeToBlack", lRoot);
		lUI[13].AddComponent<PanelFadeToBlack>().StartWithBlack = true;
		lMenu.mUIElements = lUI;
		lMenu.mAddPlayerDialog = TextEntryDialog();
	}

	// a DifficultySelect: [0] the confirm button, then its toggles (their order is the chosen index)
	static GameObject DifficultyPanel(string pName, GameObject pParent, params string[] pTerms)
	{
		// The panel starts inactive, and its FadeCanvasGroupPanel gets the panel itself plus a
		// null second entry.
		GameObject lPanel = Panel(pName, pParent, false);
		DifficultySelect lSelect = lPanel.AddComponent<DifficultySelect>();
		lPanel.AddComponent<FadeCanvasGroupPanel>().mUIObjects = new GameObject[] { lPanel, null };
		// One ToggleGroup on the panel joins all its toggles, and none starts on, because Tgl is
		// given pOn false.
		ToggleGroup lGroup = lPanel.AddComponent<ToggleGroup>();
		Label("Title", lPanel, "DIFF_Title");
		// One slot for OK plus one per term. For example, (Moves, Time, Endless) gives 4 slots:
		// [0] OK, [1] moves, [2] time, [3] endless, so a toggle's slot minus one is its term's
		// position.
		lSelect.mUIObjects = new GameObject[pTerms.Length + 1];
		lSelect.mUIObjects[0] = Btn("OkButton", lPanel, "DIFF_Ok", () => lSelect.OnButtonClicked(0)).gameObject;
		for (int i = 0; i < pTerms.Length; i++)
			if (pTerms[i] != null)
				lSelect.mUIObjects[i + 1] = Tgl(pTerms[i], lPanel, pTerms[i], null, lGroup).gameObject;
		return lPanel;
	}

	static GameObject ProfilePanelObj(GameObject pParent)
	{
		// The panel is active but at alpha 0, and lDialog is its Dialog body child, which holds
		// every control below.
		ProfilePanel lProfiles = ClearDialog<ProfilePanel>("ProfilePanel", pParent, out GameObject lDialog, true);
		Label("Title", lDialog, "PROF_Title");
		// The slots are [0] Add, [1] Remove, [2] Done, [3] the Players container and [4] the body;
		// the three button ids equal their slots.
		lProfiles.mUIObjects = new GameObject[] {
			Btn("AddButton", lDialog, "PROF_Add", () => lProfiles.OnButtonPressed(0)).gameObject,
			Btn("RemoveButton", lDialog, "PROF_Remove", () => lProfiles.OnButtonPressed(1)).gameObject,
			Btn("DoneButton", lDialog, "PROF_Done", () => lProfiles.OnButtonPressed(2)).gameObject,
			Panel("Players", lDialog), lDialog };
		// This builds the player row prefab: ButtonPrefab returns its Button and Text through out
		// parameters, which are then put into the row's own fields.
		ProfilePanelPlrNamePrefab lRow = ButtonPrefab<ProfilePanelPlrNamePrefab>("PlayerName", out Button lRowButton, out Text lRowText);
		lRow.Button = lRowButton;
		lRow.ButtonText = lRowText;
		lProfiles.PlayerDataPrefab = lRow.gameObject;
		// Each call builds a new dialog prefab, so this text entry dialog is a different object
		// from the one stored in the menu's mAddPlayerDialog.
		lProfiles.PrefabTextEntry = TextEntryDialog();
		lProfiles.PrefabDlgYesNo = YesNoDialog();
		lProfiles.PrefabDlgInfo = InfoDialog();
		return lProfiles.gameObject;
	}

	static GameObject OptionsPanelObj(GameObject pParent)
	{
		OptionsPanel lOptions = ClearDialog<OptionsPanel>("OptionsPanel", pParent, out GameObject lDialog, true);
		Label("Title", lDialog, "OPT_Title");
		Slider lMusic = Add<Slider>("MusicSlider", lDialog);
		// Slider.onValueChanged passes the slider's new float value straight to the handler.
		lMusic.onValueChanged.AddListener(lOptions.OnChangeGameVolumeSlider);
		Slider lSfx = Add<Slider>("SfxSlider", lDialog);
		lSfx.onValueChanged.AddListener(lOptions.OnChangeSoundFXSlider);
		// The three ToggleGroups are separate child objects, and each toggle below is both
		// parented to and grouped by its own group.
		ToggleGroup lChallenge = Add<ToggleGroup>("Difficulty", lDialog);
		ToggleGroup lEnding = Add<ToggleGroup>("EndingMode", lDialog);
		ToggleGroup lGraphics = Add<ToggleGroup>("Graphics", lDialog);
		Dropdown lLanguage = Add<Dropdown>("LanguageDropdown", lDialog);
		// Dropdown.onValueChanged passes the chosen option's index, so OnLanguageChanged receives
		// 0 for English and 1 for Russian.
		lLanguage.AddOptions(new System.Collections.Generic.List<string> { "English", "Russian" });
		lLanguage.onValueChanged.AddListener(lOptions.OnLanguageChanged);
		// The slots are [0] music, [1] sfx, [2] fullscreen, [3] difficulty group, [4] Done (id 4),
		// [5] body, [6] ending group, [7]-[8] casual and expert, [9]-[11] endless, moves and time,
		// [12]-[13] fast and high, and [14] language. The toggle ids are mode values, not
		// positions: Endless comes first but passes 2. Casual, Moves and Fast start on.
		lOptions.mUIObjects = new GameObject[] {
			lMusic.gameObject, lSfx.gameObject,
			Tgl("FullscreenToggle", lDialog, "OPT_Fullscreen", lOptions.OnToggleFullScreen).gameObject,
			lChallenge.gameObject,
			Btn("DoneButton", lDialog, "OPT_Done", () => lOptions.OnButtonPressed(4)).gameObject,
			lDialog, lEnding.gameObject,
			Tgl("CasualToggle", lChallenge.gameObject, "OPT_Casual", pOn => lOptions.OnToggleDifficulty(0), lChallenge, true).gameObject,
			Tgl("ExpertToggle", lChallenge.gameObject, "OPT_Expert", pOn => lOptions.OnToggleDifficulty(1), lChallenge).gameObject,
			Tgl("EndlessToggle", lEnding.gameObject, "OPT_Endless", pOn => lOptions.OnToggleGameEndingMode(2), lEnding).gameObject,
			Tgl("MovesToggle", lEnding.gameObject, "OPT_Moves", pOn => lOptions.OnToggleGameEndingMode(0), lEnding, true).gameObject,
			Tgl("TimeToggle", lEnding.gameObject, "OPT_Time", pOn => lOptions.OnToggleGameEndingMode(1), lEnding).gameObject,
			Tgl("FastToggle", lGraphics.gameObject, "OPT_Fast", pOn => lOptions.OnToggleGraphics(0), lGraphics, true).gameObject,
			Tgl("HighToggle", lGraphics.gameObject, "OPT_High", pOn => lOptions.OnToggleGraphics(1), lGraphics).gameObject,
			lLanguage.gameObject };
		return lOptions.gameObject;
	}

	static GameObject AchievementsPanelObj(GameObject pParent)
	{
		PanelAchievements lAchievements = ClearDialog<PanelAchievements>("AchievementsPanel", pParent, out GameObject lDialog, true);
		Label("Title", lDialog, "ACHP_Title");
		// The single-achievement view is parented to the panel object itself rather than its body,
		// and gets an Image of its own.
		PanelIndividualAchievements lOne = ClearDialog<PanelIndividualAchievements>("Achievement", lAchievements.gameObject, out GameObject lOneDialog, true);
		lOne.gameObject.AddComponent<Image>();
		// The slots are [0] Back, [1] body, [2] star, [3] rainbow, [4] image, [5] glow, [6] name
		// and [7] description.
		lOne.mUIObjects = new GameObject[] {
			Btn("BackButton", lOneDialog, "ACHP_Back", () => lOne.OnButtonPressed(0)).gameObject, lOneDialog,
			Add<Image>("Star", lOneDialog).gameObject, Add<Image>("Rainbow", lOneDialog).gameObject,
			Add<Image>("Image", lOneDialog).gameObject, Add<Image>("Glow", lOneDialog).gameObject,
			Label("Name", lOneDialog).gameObject, Label("Description", lOneDialog).gameObject };
		// The slots are [0] Back, [1] body and [2] the single-achievement view built above.
		lAchievements.mUIObjects = new GameObject[] { Btn("BackButton", lDialog, "ACHP_Back", () => lAchievements.OnButtonPressed(0)).gameObject, lDialog, lOne.gameObject };
		// The numeric value of the AchievementCount member sets the length of all three arrays,
		// and index i in each array is the achievement's enum value.
		int lCount = (int)PlrAchievementsManager.AchievementIDs.AchievementCount;
		lAchievements.mAchievements = new GameObject[lCount];
		lAchievements.mAchievementSprites = new Sprite[lCount];
		lAchievements.mUnlockedAchievementSprites = new Sprite[lCount];
		for (int i = 0; i < lCount; i++)
		{
			// Enum.ToString gives the name of the member valued i, or just the digits if no member
			// has that value. For example, i = 0 names the button and both sprite paths after the
			// member valued 0.
			string lName = ((PlrAchievementsManager.AchievementIDs)i).ToString();
			// With no term and no click handler, these buttons get no label and no listener here.
			lAchievements.mAchievements[i] = Btn(lName, lDialog, null, null).gameObject;
			// Resources.Load returns null when no sprite exists at the path, which leaves that
			// array slot null.
			lAchievements.mAchievementSprites[i] = Art("ach_locked_" + lName);
			lAchievements.mUnlockedAchievementSprites[i] = Art("ach_" + lName);
		}
		return lAchievements.gameObject;
	}

	// a dialog made as a prefab: a fading panel with its controller T and its body, "Dialog" (pBody)
	static T DialogPrefab<T>(string pName, out GameObject pBody) where T : Component
	{
		GameObject lDialog = Headless.Prefab(pName);
		// A GameObject created with new has a plain Transform; adding RectTransform replaces it so
		// the dialog can take part in UI layout.
		lDialog.AddComponent<RectTransform>();
		lDialog.AddComponent<CanvasGroup>();
		// The controller sits on the root next to the CanvasGroup, and the body is a child Panel
		// returned through pBody.
		T lCtrl = lDialog.AddComponent<T>();
		pBody = Panel("Dialog", lDialog);
		return lCtrl;
	}

	// DialogTextEntry: [0] input, [1] OK, [2] Cancel, [3] body, [4] instruction, [5] OK+Cancel panel,
	// [6] OK-only panel, [7] OK (alone), [8..10] the button texts
	static GameObject TextEntryDialog()
	{
		DialogTextEntry lEntry = DialogPrefab<DialogTextEntry>("DialogTextEntry", out GameObject lBody);
		// There are two alternative button rows: OkCancel holds OK (id 1) and Cancel (id 2), and
		// OkOnly holds a second OK (id 7).
		GameObject lBoth = Panel("OkCancel", lBody);
		GameObject lOne = Panel("OkOnly", lBody);
		Button lOk1 = Btn("OkButton", lBoth, null, () => lEntry.OnButtonPressed(1));
		Button lCancel = Btn("CancelButton", lBoth, null, () => lEntry.OnButtonPressed(2));
		Button lOk2 = Btn("OkButton", lOne, null, () => lEntry.OnButtonPressed(7));
		// The button texts come last, in the order paired OK [8], lone OK [9], Cancel [10]. The
		// buttons were made without terms, so these Text children have no LocalizationHelper.
		lEntry.mUIObjects = new GameObject[] { Add<InputField>("NameInput", lBody).gameObject, lOk1.gameObject, lCancel.gameObject, lBody,
			Label("Instruction", lBody).gameObject, lBoth, lOne, lOk2.gameObject,
			Label("Text", lOk1.gameObject).gameObject, Label("Text", lOk2.gameObject).gameObject, Label("Text", lCancel.gameObject).gameObject };
		return lEntry.gameObject;
	}

	// DialogYesNo: [0] OK, [1] Cancel, [2] body, [3] instruction, [4] OK text, [5] Cancel text
	static GameObject YesNoDialog()
	{
		DialogYesNo lYesNo = DialogPrefab<DialogYesNo>("DialogYesNo", out GameObject lBody);
		// The ids 0 and 1 equal these buttons' slots in mUIObjects.
		Button lOk = Btn("YesButton", lBody, null, () => lYesNo.OnButtonPressed(0));
		Button lCancel = Btn("NoButton", lBody, null, () => lYesNo.OnButtonPressed(1));
		lYesNo.mUIObjects = new GameObject[] { lOk.gameObject, lCancel.gameObject, lBody, Label("Instruction", lBody).gameObject,
			Label("Text", lOk.gameObject).gameObject, Label("Text", lCancel.gameObject).gameObject };
		return lYesNo.gameObject;
	}

	// DialogInfo: [0] OK, [1] body, [2] instruction, [3] OK text
	static GameObject InfoDialog()
	{
		DialogInfo lInfo = DialogPrefab<DialogInfo>("DialogInfo", out GameObject lBody);
		Button lOk = Btn("OkButton", lBody, null, () => lInfo.OnButtonPressed(0));
		lInfo.mUIObjects = new GameObject[] { lOk.gameObject, lBody, Label("Instruction", lBody).gameObject, Label("Text", lOk.gameObject).gameObject };
		return lInfo.gameObject;
	}
}
