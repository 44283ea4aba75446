using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	// The objects hidden in each scene (GameObject names; the list shows the term "HOG_" + name) and
	// their places, the same for every scene.
	static readonly string[][] HOGObjects = {
		new string[] { "Key", "Candle", "Book", "Skull", "Scroll", "Goblet" },
		new string[] { "Sword", "Shield", "Helmet", "Lantern", "Bell", "Crown" } };
	static readonly Vector2[] HOGPlaces = { new Vector2(-6, 2), new Vector2(-3, -3), new Vector2(0, 3), new Vector2(4, -2), new Vector2(-1, -1), new Vector2(6, 1) };

	/// <summary>
	/// A hidden-object scene, "HiddenObject" + (pIx + 1): its objects and two object sets
	/// (HOGHandler.mHOGData, picked by the level's mLoseVals[1]): three fixed objects and one drawn
	/// from the other three, which stay in the scene as decoys.
	/// </summary>
	static void BuildHiddenObject(int pIx)
	{
		Add<Camera>("Main Camera");
		GameObject[] lObjs = new GameObject[6];
		for (int i = 0; i < 6; i++)
			lObjs[i] = HOGObject(HOGObjects[pIx][i], HOGPlaces[i]);
		Obj("SceneObjBanner").transform.position = new Vector3(0, 4, 0);

		GameObject lHOG = Obj("HOG");
		HOGHandler lHandler = lHOG.AddComponent<HOGHandler>();
		lHandler.ObjectsAll = lObjs;
		lHandler.mHOGData = new HOGData[] {
			new HOGData { ObjectsFixed = new GameObject[] { lObjs[0], lObjs[1], lObjs[2] }, ObjectsRandomized = new GameObject[] { lObjs[3], lObjs[4], lObjs[5] }, NumObjectsToFind = 4 },
			new HOGData { ObjectsFixed = new GameObject[] { lObjs[3], lObjs[4], lObjs[5] }, ObjectsRandomized = new GameObject[] { lObjs[0], lObjs[1], lObjs[2] }, NumObjectsToFind = 4 } };
		HOGPlayHandler lPlay = lHOG.AddComponent<HOGPlayHandler>();
		lPlay.mHOGHandler = lHandler;
		lPlay.mHOGListHandler = lHOG.AddComponent<HOGListHandler>();
		lHOG.AddComponent<HOGInputHandler>();
		lHOG.AddComponent<HOGPlayStatsManager>();
		lHOG.AddComponent<HOGSfxPlayer>();
		HOGHintDisplay lHint = lHOG.AddComponent<HOGHintDisplay>();
		lHint.HintParticleSystem = Add<ParticleSystem>("HintParticles").gameObject;
		lHint.mScriptHogHandler = lHandler;

		GameObject lCanvas = Add<Canvas>("Canvas").gameObject;
		UIHandler lUI = lCanvas.AddComponent<UIHandler>();
		// the list of objects to find: one entry (the prefab) per object
		lUI.mHOGListPanel = Panel("HOGList", lCanvas);
		lPlay.mHOGListHandler.mObjGrid = Obj("Grid", lUI.mHOGListPanel);
		lPlay.mHOGListHandler.mObjGrid.AddComponent<RectTransform>();
		GameObject lEntry = Headless.Prefab("HOGText");
		lEntry.AddComponent<RectTransform>();
		lEntry.AddComponent<TextMeshProUGUI>();
		GameObject lSparks = Obj("Sparks", lEntry);
		lSparks.AddComponent<RectTransform>();
		lEntry.AddComponent<TextObjToFind>().aPsys = lSparks.AddComponent<ParticleSystem>();
		lPlay.mHOGListHandler.PrefaHOGText = lEntry;

		Button lHintButton = Btn("HintButton", lCanvas, "HOG_Hint", null);
		UIHintButton lHintCtrl = lHintButton.gameObject.AddComponent<UIHintButton>();
		lHintButton.onClick.AddListener(lHintCtrl.OnClick);
		lHintCtrl.HintButton = lHintButton;
		lHintCtrl.ButtonSprites = new Sprite[] { Art("hog_hint_ready"), Art("hog_hint_used") };
		lHintButton.GetComponent<Image>().sprite = lHintCtrl.ButtonSprites[1];
		lHintCtrl.FillImage = Add<Image>("Fill", lHintButton.gameObject);
		lHintCtrl.ObjParticleSystem = Add<ParticleSystem>("Particles", lHintButton.gameObject).gameObject;
		lUI.mButtonHint = lHintButton.gameObject;
		lUI.mButtonSkip = Btn("SkipButton", lCanvas, "HOG_Skip", lUI.OnButtonClicked).gameObject;

		InfoDisplayTop lInfo = Panel("InfoTop", lCanvas).AddComponent<InfoDisplayTop>();
		lInfo.GetComponent<CanvasGroup>().alpha = 0;
		lInfo.mText = Label("Text", lInfo.gameObject);
		lUI.mWinDialog = HOGWinDialog(lCanvas);
		TutorialElements(lCanvas, "TutorialPanel");
		lUI.mFader = Panel("Fader", lCanvas);
		lUI.mFader.AddComponent<PanelFadeToBlack>().StartWithBlack = true;
	}

	// A pickable object and its copy that flies into the list once it is found.
	static GameObject HOGObject(string pName, Vector2 pPlace)
	{
		GameObject lCopy = Obj(pName + "Found", null, false);
		lCopy.transform.position = pPlace;
		lCopy.AddComponent<SpriteRenderer>().sprite = Art("hog_" + pName);
		lCopy.AddComponent<BoxCollider2D>();
		lCopy.AddComponent<HOGSceneObjPicked>().mObjData = new HOGSceneOBJI.SceneObjectData();

		GameObject lObj = Obj(pName);
		lObj.tag = "HogObjPickable";
		lObj.transform.position = pPlace;
		lObj.AddComponent<SpriteRenderer>().sprite = Art("hog_" + pName);
		lObj.AddComponent<BoxCollider2D>();
		HOGSceneOBJPickable lPickable = lObj.AddComponent<HOGSceneOBJPickable>();
		lPickable.mObjData = new HOGSceneOBJI.SceneObjectData { mId = pName, mName = "HOG_" + pName, mEvents = new string[] { "ObjectActivatedHOG" } };
		lPickable.mObjDataStatic = new HOGSceneOBJI.SceneObjectDataStatic { mObjs = new GameObject[] { lCopy } };
		return lObj;
	}

	/// <summary>
	/// UIWinDialog, hidden until shown (mUIObjects as it reads them; the wood, iron and stone
	/// counters are never reached): trophy part first, then the door part with the tower's fill bar.
	/// </summary>
	static GameObject HOGWinDialog(GameObject pCanvas)
	{
		GameObject lDialog = Panel("WinDialog", pCanvas, false);
		UIWinDialog lWin = lDialog.AddComponent<UIWinDialog>();
		GameObject lWindow = Panel("Window", lDialog);
		GameObject[] lUI = new GameObject[21];
		lUI[0] = lWindow;
		lUI[12] = Label("Title", lWindow, "HOG_WinTitle").gameObject;
		lUI[11] = Label("ScoreLabel", lWindow, "HOG_Score").gameObject;
		lUI[1] = Label("Score", lWindow).gameObject;
		lUI[10] = Obj("GoldIcon", lWindow);
		lUI[5] = Label("Gold", lWindow).gameObject;
		lUI[13] = Obj("BackStars1", lWindow);
		lUI[17] = Obj("BackStars2", lWindow);
		for (int i = 0; i < 3; i++)
		{
			lUI[14 + i] = Panel("Star" + (i + 1), lWindow);
			lUI[14 + i].GetComponent<CanvasGroup>().alpha = 0;
			lUI[14 + i].AddComponent<Image>().sprite = Art("win_star");
		}
		lUI[18] = Add<ParticleSystem>("Particles", lWindow).gameObject;

		GameObject lTrophy = Panel("Trophy", lWindow);
		lTrophy.AddComponent<FadeCanvasGroupPanel>().mUIObjects = new GameObject[] { lTrophy };
		lTrophy.AddComponent<UIWinDialogPanelTrophy>().ObjParticleSystem = Add<ParticleSystem>("Particles", lTrophy).gameObject;
		lUI[19] = lTrophy;

		GameObject lDoor = Panel("Door", lWindow, false);
		lDoor.AddComponent<FadeCanvasGroupPanel>().mUIObjects = new GameObject[] { lDoor };
		UIWindialogPanelDoor lDoorCtrl = lDoor.AddComponent<UIWindialogPanelDoor>();
		lDoorCtrl.ObjFiller = Add<Image>("Fill", lDoor).gameObject;
		lDoorCtrl.ObjFillerHiLight = Add<Image>("FillHighlight", lDoor).gameObject;
		lDoorCtrl.ObjFillerCollide = Add<Image>("FillHit", lDoor).gameObject;
		lDoorCtrl.ObjLock = Add<Image>("Lock", lDoor).gameObject;
		lDoorCtrl.ObjLockGlow = Add<Image>("LockGlow", lDoor).gameObject;
		lDoorCtrl.ObjLockUnlocked = Add<Image>("LockOpen", lDoor).gameObject;
		lDoorCtrl.ObjAnimStart = Add<Image>("EssenceStart", lDoor).gameObject;
		lDoorCtrl.PrefabStarEssenceCollision = Headless.Prefab("EssenceHit");
		lDoorCtrl.PrefabStarEssenceCollision.AddComponent<RectTransform>();
		lUI[20] = lDoor;

		Btn("ContinueButton", lWindow, "HOG_Continue", () => lWin.OnClick(0));
		lWin.mUIObjects = lUI;
		return lDialog;
	}

	/// <summary>
	/// What TutorialScript finds under the canvas: TutorialUIElements with the named balloon panels
	/// (a HOG scene takes child 0) and the pointing Indicator (a sprite with a glow as child 0).
	/// </summary>
	static GameObject TutorialElements(GameObject pCanvas, params string[] pPanels)
	{
		GameObject lElements = Obj("TutorialUIElements", pCanvas);
		lElements.AddComponent<RectTransform>();
		foreach (string lName in pPanels)
		{
			GameObject lPanelObj = Panel(lName, lElements, false);
			TutorialInGamePanel lPanel = lPanelObj.AddComponent<TutorialInGamePanel>();
			lPanel.TextTitle = Label("Title", lPanelObj);
			lPanel.TextDescription = Label("Description", lPanelObj);
			lPanel.SkipHelpToggle = Tgl("SkipHelpToggle", lPanelObj, "TUT_SkipHelp", pOn => lPanel.SkipAllHelpToggle());
			Btn("CloseButton", lPanelObj, "UI_Close", lPanel.Close);
		}
		GameObject lIndicator = Obj("Indicator", lElements);
		lIndicator.AddComponent<SpriteRenderer>();
		Add<SpriteRenderer>("Glow", lIndicator);
		return lElements;
	}
}
