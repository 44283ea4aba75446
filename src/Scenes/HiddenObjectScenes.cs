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
		lUI.mWinDialog = WinDialogObj(lCanvas, "HOG_WinTitle", "HOG_Score", "HOG_Continue", false);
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
