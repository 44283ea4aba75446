/*
 * Builds the tower screen in code: drifting clouds, then a canvas holding a TowerSceneManager with
 * six fading buttons, a Levels button, the panels in mUIObjs, the full-version unlock dialog and a
 * hidden fader. Each mButtons entry is filled in place with a Button and the CanvasGroup and
 * RectTransform on it, and its index is the id that button passes to OnButtonPress. The options
 * and achievements panels come from the main menu's builders. The level choose and unlock dialogs
 * are hidden FadeCanvasGroupPanel dialogs whose controllers go on the dialog object above the body
 * that FadingDialog returns.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public static partial class Scenes
{
	/// <summary>
	/// The tower screen: TowerSceneManager with its buttons (mButtons index = OnButtonPress id), the
	/// level title, the options, achievements and level choose panels, the fader, the unlock dialog
	/// of the demo, and drifting clouds. The tower itself is the persistent TowerGenerator.
	/// </summary>
	static void BuildTower()
	{
		Add<Camera>("Main Camera");
		// The clouds are created before the canvas, as scene-root objects rather than children of
		// it.
		AddClouds();
		GameObject lCanvas = Add<Canvas>("Canvas").gameObject;
		TowerSceneManager lTower = Add<TowerSceneManager>("TowerMenu", lCanvas);
		GameObject lRoot = lTower.gameObject;
		GameObject lTitle = Panel("LevelTitle", lRoot);
		lTitle.AddComponent<TextMeshProUGUI>();

		string[] lNames = { "UpButton", "DownButton", "MenuButton", "AchievementsButton", "OptionsButton", "PlayButton" };
		// Up and Down have null terms, so Btn gives them no label.
		string[] lTerms = { null, null, "TOWER_Menu", "MENU_Achievements", "MENU_Options", "MENU_Play" };
		lTower.mButtons = new TowerButtons[lNames.Length];
		for (int i = 0; i < lNames.Length; i++)
		{
			// A per-iteration copy, so each lambda keeps its own id; the for loop's i is one
			// variable shared by all iterations.
			int lId = i;
			Button lButton = Btn(lNames[i], lRoot, lTerms[i], () => lTower.OnButtonPress(lId));
			// Each button starts fully transparent.
			lButton.GetComponent<CanvasGroup>().alpha = 0;
			lTower.mButtons[i].mButton = lButton;
			lTower.mButtons[i].mCanvasGroup = lButton.GetComponent<CanvasGroup>();
			lTower.mButtons[i].mRectTransform = lButton.GetComponent<RectTransform>();
		}
		// Index 5 is PlayButton, and its MainButton is also stored in that entry's mMainButton.
		MainButton lPlay = lTower.mButtons[5].mButton.gameObject.AddComponent<MainButton>();
		lPlay.ShineThrough = Add<Image>("Shine", lPlay.gameObject);
		lPlay.ObjParticleSystems = new GameObject[0];
		lTower.mButtons[5].mMainButton = lPlay;
		// Id 6 lies past the end of the six-entry mButtons, so this button is not in the array and
		// only calls OnButtonPress(6).
		Btn("LevelsButton", lRoot, "TOWER_Levels", () => lTower.OnButtonPress(6));

		// The slots are [0] title, [1] options, [2] achievements, [3] null and [4] the level
		// choose dialog; the builders run in this order, so their panels become TowerMenu children
		// in the same order.
		lTower.mUIObjs = new GameObject[] { lTitle, OptionsPanelObj(lRoot), AchievementsPanelObj(lRoot), null, LevelChooseDialog(lRoot) };
		lTower.mUnlockFullVersion = UnlockFullVersionDialog(lRoot);
		lTower.mDemoVersion = true;
		// The fader starts inactive and at alpha 0, unlike the main menu's, and as the last child
		// created it renders over every earlier child of TowerMenu.
		GameObject lFader = Panel("FadeToBlack", lRoot, false);
		lFader.GetComponent<CanvasGroup>().alpha = 0;
		lTower.mLevelFader = lFader.AddComponent<PanelFadeToBlack>();
	}

	// a FadeCanvasGroupPanel dialog, hidden: [0] itself, [1] its body (returned)
	static GameObject FadingDialog(string pName, GameObject pParent, string pTitleTerm)
	{
		// ClearDialog's default pActive of false makes the dialog inactive as well as clear.
		FadeCanvasGroupPanel lPanel = ClearDialog<FadeCanvasGroupPanel>(pName, pParent, out GameObject lBody);
		lPanel.mUIObjects = new GameObject[] { lPanel.gameObject, lBody };
		Label("Title", lBody, pTitleTerm);
		return lBody;
	}

	// UILevelChooseDialog: one button a level, made from the prefab under ContentParent
	static GameObject LevelChooseDialog(GameObject pParent)
	{
		GameObject lBody = FadingDialog("LevelChooseDialog", pParent, "TOWER_ChooseLevel");
		// The body's parent is the dialog root, so UILevelChooseDialog shares that object with the
		// FadeCanvasGroupPanel, and the root, not the body, is returned.
		UILevelChooseDialog lChooser = lBody.transform.parent.gameObject.AddComponent<UILevelChooseDialog>();
		lChooser.ContentParent = Obj("Levels", lBody);
		Btn("CloseButton", lBody, "UI_Close", () => lChooser.OnButtonClose(0));
		UILevelChooserButton lRef = ButtonPrefab<UILevelChooserButton>("LevelButton", out Button lButton, out Text lText);
		lRef.mButton = lButton;
		lRef.mTextLvlNo = lText;
		lChooser.PrefabButton = lRef.gameObject;
		return lChooser.gameObject;
	}

	// DialogUnlockFullVersion: slides in a ScrollRect's content, cycled by the ScrollSnapBase
	static DialogUnlockFullVersion UnlockFullVersionDialog(GameObject pParent)
	{
		GameObject lBody = FadingDialog("UnlockFullVersion", pParent, "MENU_UnlockFullVersion");
		DialogUnlockFullVersion lUnlock = lBody.transform.parent.gameObject.AddComponent<DialogUnlockFullVersion>();
		Label("Text", lBody, "UNLOCK_Text");
		lUnlock.mSnapBase = Add<ScrollSnapBase>("Slides", lBody);
		GameObject lSlides = Panel("Content", lUnlock.mSnapBase.gameObject);
		// The ScrollRect on Slides takes Content as its content; Content is the parent of the
		// three slide images.
		lUnlock.mSnapBase.GetComponent<ScrollRect>().content = lSlides.GetComponent<RectTransform>();
		for (int i = 0; i < 3; i++)
			Add<Image>("Slide" + i, lSlides).sprite = Art("unlock_slide" + i);
		lUnlock.SlideContainer = lSlides;
		lUnlock.SlideTimer = 3.0f;
		// The click ids are 0 for close, 1 for restore and 2 for buy.
		Btn("CloseButton", lBody, "UI_Close", () => lUnlock.OnClickButton(0));
		Btn("RestoreButton", lBody, "UNLOCK_Restore", () => lUnlock.OnClickButton(1));
		Btn("BuyButton", lBody, "UNLOCK_Buy", () => lUnlock.OnClickButton(2));
		return lUnlock;
	}

	// TowerCloudSpawner: pooled clouds drifting left past the tower
	static void AddClouds()
	{
		GameObject lCloud = Headless.Prefab("Cloud");
		lCloud.AddComponent<SpriteRenderer>().sprite = Art("cloud");
		// The negative x velocity moves each cloud to the left.
		lCloud.AddComponent<CloudMoving>().Velocity = new Vector3(-100.0f, 0.0f, 0.0f);
		TowerCloudSpawner lSpawner = Add<TowerCloudSpawner>("CloudSpawner");
		// There is one cloud prefab, and spawned clouds go under the scene-root Clouds object,
		// with CloudSpawnTime 4 and PreSpawn 3.
		lSpawner.PrefabCloudSpawners = new GameObject[] { lCloud };
		lSpawner.CloudParent = Obj("Clouds");
		lSpawner.CloudSpawnTime = 4.0f;
		lSpawner.PreSpawn = 3;
	}
}
