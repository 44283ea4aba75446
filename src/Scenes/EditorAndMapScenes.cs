/*
 * Builds the level editor and world map scenes from code. The editor wires LevelLoader's fields,
 * thirteen buttons from two parallel tables, the rune and square palettes whose click handlers get
 * the index of their button, and a cell prefab for the level grid. Several controls are shared by
 * LevelLoader and LevelDataSpawner as the same objects. The map fills RuneSpawner's sprite loader,
 * the level page and level button prefabs, and MapMenu's element table at fixed indices.
 * LevelInfoObj builds the level info panel with its slot table, and the village scene uses it too.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public static partial class Scenes
{
	/// <summary>
	/// The level editor: LevelLoader with its fields and buttons, the level set handler, the rune and
	/// square palettes (GameEditorUIHandler, button index = rune id / SquareType) and the 15x10 grid of
	/// ReplaceRune cells (LevelDataSpawner). DestroyDontDestroyOnLoad drops the tower and the game
	/// manager, so the test play's "Logo" builds them afresh.
	/// </summary>
	static void BuildGameEditor()
	{
		// The editor saves into Assets/Resources of the project folder, here the current folder,
		// which Resources.Load reads before the shipped resources.
		Directory.CreateDirectory(Path.Combine("Assets", "Resources"));
		Add<Camera>("Main Camera");
		Add<DestroyDontDestroyOnLoad>("DestroyDontDestroyOnLoad");
		Add<GameEditorLevelDataHandler>("LevelDataHandler");
		Add<DialogSpawner>("DialogSpawner").PrefabDialogInfo = InfoDialog();
		GameObject lCanvas = Add<Canvas>("Canvas").gameObject;

		LevelLoader lLoader = Add<LevelLoader>("LevelLoader", lCanvas);
		GameObject lRoot = lLoader.gameObject;
		lLoader.LevelDataFileName = Add<InputField>("FileNameInput", lRoot);
		lLoader.CurrentDataFileText = Label("CurrentFileText", lRoot);
		lLoader.CurrentLevel = Label("CurrentLevelText", lRoot);
		lLoader.CampaignName = Add<InputField>("CampaignNameInput", lRoot);
		// lNames[i] gets lActions[i]. Both tables hold 13 entries in the same order, so an entry
		// added to one must go into the other at the same place.
		string[] lNames = { "NewButton", "LoadButton", "SaveButton", "PlayButton", "AddLevelButton", "RemoveLevelButton", "FirstLevelButton",
			"PreviousLevelButton", "NextLevelButton", "LastLevelButton", "CopyButton", "PasteButton", "ClearButton" };
		UnityAction[] lActions = { lLoader.OnClickCreateNewData, lLoader.OnClickLoadLevelButton, lLoader.OnClickSaveLevelButton, lLoader.OnClickButtonPlay,
			lLoader.AddNewLevel, lLoader.RemoveLevel, lLoader.GoToFirstLevel, lLoader.GoToPreviousLevel, lLoader.GoToNextLevel, lLoader.GoToLastLevel,
			lLoader.CopyTheCurrentLevel, lLoader.PasteTheCurrentLevel, lLoader.ClearTheLevel };
		for (int i = 0; i < lNames.Length; i++)
			Btn(lNames[i], lRoot, null, lActions[i]);
		// These two buttons step LoadNextLevel five levels back or forward.
		Btn("Back5Button", lRoot, null, () => lLoader.LoadNextLevel(-5));
		Btn("Forward5Button", lRoot, null, () => lLoader.LoadNextLevel(5));
		ToggleGroup lDifficulty = Add<ToggleGroup>("Difficulty", lRoot);
		// Both toggles belong to one group, so only one difficulty can be on at a time.
		lLoader.TogglesDifficulty = new Toggle[] { Tgl("NormalToggle", lDifficulty.gameObject, null, null, lDifficulty), Tgl("HardToggle", lDifficulty.gameObject, null, null, lDifficulty) };
		// normal is on from the start; the group would switch it on, and the editor is not ready for a change yet
		lLoader.TogglesDifficulty[0].isOn = true;
		// The listeners are added only after the first isOn, so turning normal on does not reach
		// OnDifficultyToggleSelect.
		foreach (Toggle lToggle in lLoader.TogglesDifficulty)
			lToggle.onValueChanged.AddListener(lLoader.OnDifficultyToggleSelect);
		// Each option's index is its position in the list given, with MATCH3 at 0 and MEMORY at 4.
		lLoader.GameModeDropdown = Choices("GameModeDropdown", lRoot, "MATCH3", "HOG", "JIGSAW", "SLIDER", "MEMORY");
		lLoader.WinningConditionsDropdown = Choices("WinConditionDropdown", lRoot, "CLEAR_ALL_TILES", "MATCH_RUNES", "REACH_SCORE", "MAKE_RUNE_FALL", "NONE");
		lLoader.LosingConditionsDropdown = Choices("LoseConditionDropdown", lRoot, "MOVES", "TIMED", "NONE");
		lLoader.BorderDropdown = Choices("BorderDropdown", lRoot, "Bamboo");
		lLoader.LevelBGDropdown = Choices("BackgroundDropdown", lRoot, "bg_village", "bg_tower", "bg_forest", "bg_temple");
		lLoader.LoseValueTextMoves = Add<InputField>("MovesInput", lRoot);
		lLoader.LoseValueTextTime = Add<InputField>("TimeInput", lRoot);
		lLoader.ModifiersPercentText = Add<InputField>("ModifierPercentInput", lRoot);
		lLoader.ModifiersMaxCountText = Add<InputField>("ModifierMaxInput", lRoot);

		GameEditorUIHandler lUI = Add<GameEditorUIHandler>("UIHandler", lCanvas);
		GameObject lRunes = Panel("RunePalette", lCanvas);
		GameObject lSquares = Panel("SquarePalette", lCanvas);
		// The square palette starts hidden. The UIObjects order matches the 0 and 1 passed by the
		// two palette buttons.
		lSquares.GetComponent<CanvasGroup>().alpha = 0;
		lUI.UIObjects = new GameObject[] { lRunes, lSquares };
		Btn("RunePaletteButton", lCanvas, null, () => lUI.OnRuneOrSquarePaletteSelect(0));
		Btn("SquarePaletteButton", lCanvas, null, () => lUI.OnRuneOrSquarePaletteSelect(1));
		// There are 26 rune buttons for ids 0 to 25, the same count as the map's rune sprite
		// tables.
		lUI.RuneButtons = new ButtonSelectable[26];
		for (int i = 0; i < lUI.RuneButtons.Length; i++)
		{
			// This copies i for the lambda, because a for loop shares one variable; without the
			// copy, every button would pass 26.
			int lId = i;
			lUI.RuneButtons[i] = PaletteButton("Rune" + i, lRunes, () => lUI.OnRuneButtonClick(lId));
		}
		lUI.RuneModifierButtons = new ButtonSelectable[5];
		for (int i = 0; i < lUI.RuneModifierButtons.Length; i++)
		{
			int lId = i;
			lUI.RuneModifierButtons[i] = PaletteButton("RuneModifier" + i, lRunes, () => lUI.OnRuneModifierButtonClick(lId));
		}
		// end of edit only: setting the text from code must not store it under the rune selected before
		lUI.RuneSpawnPercent = Add<InputField>("RunePercentInput", lRunes);
		lUI.RuneSpawnPercent.onEndEdit.AddListener(lUI.OnRunePercentChanged);
		lUI.RuneSpawnMax = Add<InputField>("RuneMaxInput", lRunes);
		lUI.RuneSpawnMax.onEndEdit.AddListener(lUI.OnRuneMaxChanged);
		lUI.RuneSpawnID = Label("RuneIdText", lRunes);
		// There is one button per index from 0 up to the value of SquareType.NONE, so the count
		// follows that enum; button i shows square_i.
		lUI.SquareButtons = new ButtonSelectable[(int)SquareType.NONE + 1];
		for (int i = 0; i < lUI.SquareButtons.Length; i++)
		{
			int lId = i;
			lUI.SquareButtons[i] = PaletteButton("Square" + i, lSquares, () => lUI.OnSquareButtonClick(lId));
			lUI.SquareButtons[i].GetComponent<Image>().sprite = Art("square_" + i);
		}
		string[] lModifiers = { "B", "D", "H" };
		lUI.SquareModifiers = new ButtonSelectable[3];
		for (int i = 0; i < 3; i++)
		{
			int lId = i;
			lUI.SquareModifiers[i] = PaletteButton("SquareModifier" + lModifiers[i], lSquares, () => lUI.OnSquareModifierButtonClick(lId));
			// The bit values go by position: B is 1, D is 2 and H is 4.
			lUI.SquareModifiers[i].IntValue = 1 << i;
		}

		LevelDataSpawner lGrid = Add<LevelDataSpawner>("LevelDataSpawner", lCanvas);
		lGrid.SquareSpawnPanel = Panel("Grid", lCanvas);
		// The grid cell prefab is a RectTransform with ReplaceRune, plus an Image child and a Text
		// child.
		lGrid.SquareObj = Headless.Prefab("Square");
		lGrid.SquareObj.AddComponent<RectTransform>();
		lGrid.SquareObj.AddComponent<ReplaceRune>();
		Add<Image>("Image", lGrid.SquareObj);
		Label("Text", lGrid.SquareObj);
		lGrid.DefaultSquareSprite = Art("square_0");
		// The grid shares the loader's dropdowns as the same objects, so both read one selection.
		lGrid.WinningConditionsDropdown = lLoader.WinningConditionsDropdown;
		lGrid.WinningRunesNumPanel = Add<Image>("WinningRunesPanel", lRoot).gameObject;
		lGrid.WinningRunesNumPanel.GetComponent<Image>().sprite = Art("winning_runes");
		// the count to win of each rune, index = rune id as on the rune palette
		lLoader.WinningRunesNum = new InputField[lUI.RuneButtons.Length];
		for (int i = 0; i < lLoader.WinningRunesNum.Length; i++)
			lLoader.WinningRunesNum[i] = Add<InputField>("WinningRune" + i, lGrid.WinningRunesNumPanel);
		lGrid.LevelBGDropdown = lLoader.LevelBGDropdown;
		lGrid.BorderDropdown = lLoader.BorderDropdown;
		lGrid.SquareUnlockCount = Add<InputField>("UnlockCountInput", lSquares);
		// Unlike the rune inputs, these listen to onValueChanged and run on every change of the
		// text.
		lGrid.SquareUnlockCount.onValueChanged.AddListener(lGrid.OnSquareLockDataChange);
		lGrid.SquareUnlockRuneID = Add<InputField>("UnlockRuneInput", lSquares);
		lGrid.SquareUnlockRuneID.onValueChanged.AddListener(lGrid.OnSquareLockRuneIDDataChange);
	}

	static Dropdown Choices(string pName, GameObject pParent, params string[] pOptions)
	{
		Dropdown lDropdown = Add<Dropdown>(pName, pParent);
		// The options are appended to whatever the dropdown already holds, in the order given.
		lDropdown.AddOptions(new List<string>(pOptions));
		return lDropdown;
	}

	// a palette button: its highlight shows while it is selected
	static ButtonSelectable PaletteButton(string pName, GameObject pParent, UnityAction pOnClick)
	{
		// ButtonSelectable is added to the plain button's object, so the click handler and the
		// highlight belong to one object.
		ButtonSelectable lButton = Btn(pName, pParent, null, pOnClick).gameObject.AddComponent<ButtonSelectable>();
		lButton.mHighlighter = Panel("Highlight", lButton.gameObject).GetComponent<CanvasGroup>();
		lButton.mHighlighter.alpha = 0;
		lButton.mHighlighter.gameObject.AddComponent<Image>().sprite = Art("highlight");
		return lButton;
	}

	/// <summary>
	/// The world map: MapMenu (mUIElements: [3] fader, [4] menu bar, [5] play, [6..15] world icons,
	/// [17] achievements, [18] level info), the level grid of a world (LevelButtonSpawner) and the
	/// level info panel with its start buttons. A RuneSpawner lends the info panel its rune icons.
	/// </summary>
	static void BuildMap()
	{
		Add<Camera>("Main Camera");
		SpritesLoaderHelper lRuneSprites = Add<SpritesLoaderHelper>("RuneSprites");
		// There are 26 entries, each with the single sprite rune_i.
		lRuneSprites.mArrays = new SpritesLoaderHelper.SpriteArray[26];
		for (int i = 0; i < lRuneSprites.mArrays.Length; i++)
			lRuneSprites.mArrays[i] = new SpritesLoaderHelper.SpriteArray { mSprites = new Sprite[] { Art("rune_" + i) } };
		Add<RuneSpawner>("RuneSpawner").mSpriteLoader = lRuneSprites;
		GameObject lCanvas = Add<Canvas>("Canvas").gameObject;
		MapMenu lMap = Add<MapMenu>("Map", lCanvas);
		GameObject lRoot = lMap.gameObject;
		LevelButtonSpawner lLevels = MapLevelsPanel(lCanvas, lMap);
		// Slots 0, 1, 2 and 16 are never set and stay null; slots 3 to 15, 17 and 18 are filled
		// below.
		GameObject[] lUI = new GameObject[19];
		lUI[4] = Panel("MenuBar", lRoot);
		// MapMenu.OnButtonClick receives 0, 1, 2 and 16 from the menu bar, and 19 and 20 from the
		// info panel's start buttons.
		Btn("BackButton", lUI[4], "MAP_Back", () => lMap.OnButtonClick(0));
		Btn("VillageButton", lUI[4], "MAP_Village", () => lMap.OnButtonClick(1));
		lUI[5] = Btn("PlayButton", lUI[4], "MENU_Play", () => lMap.OnButtonClick(2)).gameObject;
		Btn("AchievementsButton", lUI[4], "MENU_Achievements", () => lMap.OnButtonClick(16));
		for (int i = 0; i < 10; i++)
		{
			// This copies i for the lambda. World1 goes into slot 6 and opens world 0; World10
			// goes into slot 15 and opens world 9.
			int lWorld = i;
			GameObject lIcon = Btn("World" + (i + 1), lRoot, "MAP_World" + (i + 1), () => lLevels.OnClickMainLevelButton(lWorld)).gameObject;
			lIcon.AddComponent<MapAnimations>();
			lIcon.AddComponent<UIParticleGroup>().mUIParticles = new UIParticleSystem[] { Add<ParticleSystem>("Particles", lIcon).gameObject.AddComponent<UIParticleSystem>() };
			GameObject lFlag = Panel("ImageFlag", lIcon);
			// The flag starts hidden at alpha 0, with flag_0 and flag_1 in its SimpleAnimImage.
			lFlag.GetComponent<CanvasGroup>().alpha = 0;
			lFlag.AddComponent<Image>();
			lFlag.AddComponent<SimpleAnimImage>().mSprArray = new Sprite[] { Art("flag_0"), Art("flag_1") };
			lUI[6 + i] = lIcon;
		}
		lUI[17] = AchievementsPanelObj(lRoot);
		lUI[18] = LevelInfoObj("LevelInfoPanel", lRoot, "LevelHeading", out GameObject lInfoBody);
		Btn("StartTimedButton", lInfoBody, "MAP_Timer", () => lMap.OnButtonClick(19));
		Btn("StartButton", lInfoBody, "MAP_NoTimer", () => lMap.OnButtonClick(20));
		lUI[3] = Panel("FadeToBlack", lRoot);
		lUI[3].AddComponent<PanelFadeToBlack>().StartWithBlack = true;
		lMap.mUIElements = lUI;
	}

	// the level grid: ten pages (prefab, holder at child(0).child(0)) of ten LevelButtons, scrolled by world
	static LevelButtonSpawner MapLevelsPanel(GameObject pParent, MapMenu pMap)
	{
		GameObject lPanel = Panel("LevelsPanel", pParent, false);
		// The levels panel starts hidden, and its CanvasGroup is also the spawner's
		// AllLevelsPanel.
		lPanel.GetComponent<CanvasGroup>().alpha = 0;
		GameObject lDialog = Panel("Dialog", lPanel);
		LevelButtonSpawner lSpawner = Add<LevelButtonSpawner>("Levels", lDialog);
		lSpawner.AllLevelsPanel = lPanel.GetComponent<CanvasGroup>();
		lSpawner.DialogBase = lDialog;
		lSpawner.MapMenuObj = pMap;
		lSpawner.MainLevelNames = new string[10];
		for (int i = 0; i < 10; i++)
			lSpawner.MainLevelNames[i] = "MAP_World" + (i + 1);
		lSpawner.MainLevelText = Label("WorldText", lDialog);
		// Index 0 scrolls left and index 1 scrolls right.
		lSpawner.mScrollButtons = new Button[] { Btn("ScrollLeftButton", lDialog, null, lSpawner.OnScrollLeft), Btn("ScrollRightButton", lDialog, null, lSpawner.OnScrollRight) };
		Btn("CloseLevelsButton", lDialog, "UI_Close", lSpawner.OnClickClosePanel);
		lSpawner.MainLevelPanel = Headless.Prefab("LevelPage");
		Obj("Holder", Obj("Frame", lSpawner.MainLevelPanel));

		// The prefab's Text becomes the level number, and its Button is not kept.
		LevelButton lLevel = ButtonPrefab<LevelButton>("LevelButton", out Button _, out Text lNumber);
		lLevel.BgImage = lLevel.GetComponent<Image>();
		lLevel.LevelNumber = lNumber;
		lLevel.StarsAchieved = new GameObject[3];
		for (int i = 0; i < 3; i++)
		{
			lLevel.StarsAchieved[i] = Add<Image>("Star" + (i + 1), lLevel.gameObject).gameObject;
			lLevel.StarsAchieved[i].GetComponent<Image>().sprite = Art("star");
		}
		// There are three background colours: white, a yellow and a grey.
		lLevel.BgImgCol = new Color[] { Color.white, new Color(1f, 0.9f, 0.3f, 1f), new Color(0.5f, 0.5f, 0.5f, 1f) };
		lSpawner.EachLevelGameObject = lLevel.gameObject;
		return lSpawner;
	}

	// LevelInfoPanel, hidden: UIObjs [0] close, [2..5] goal counts, [6..9] goal icons, [10..13] goal slots, [14] limit label,
	// [15] goal heading, [16] body (pBody), [18] limit value, [19] level heading (named pHeading)
	static GameObject LevelInfoObj(string pName, GameObject pParent, string pHeading, out GameObject pBody)
	{
		// ClearDialog gives back the panel component and, through pBody, the object the contents
		// go into.
		LevelInfoPanel lInfo = ClearDialog<LevelInfoPanel>(pName, pParent, out pBody);
		lInfo.TileSprite = Art("tile");
		// There are 20 slots; slots 1 and 17 are never set and stay null.
		GameObject[] lUI = new GameObject[20];
		lUI[16] = pBody;
		lUI[19] = Label(pHeading, pBody).gameObject;
		lUI[15] = Label("GoalHeading", pBody).gameObject;
		// Each goal i fills three slots. For i = 0, Goal1 goes into slot 10, its icon into 6 and
		// its count into 2; for i = 3, Goal4 goes into 13, 9 and 5.
		for (int i = 0; i < 4; i++)
		{
			lUI[10 + i] = Panel("Goal" + (i + 1), pBody);
			lUI[6 + i] = Add<Image>("Icon", lUI[10 + i]).gameObject;
			lUI[2 + i] = Label("Count", lUI[10 + i]).gameObject;
		}
		lUI[14] = Label("LoseLabel", pBody).gameObject;
		lUI[18] = Label("LoseValue", pBody).gameObject;
		lUI[0] = Btn("CloseInfoButton", pBody, "UI_Close", () => lInfo.OnButtonClick(0)).gameObject;
		// UIObjs gets a List built from the array, in the same order.
		lInfo.UIObjs = new List<GameObject>(lUI);
		return lInfo.gameObject;
	}
}
