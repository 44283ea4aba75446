using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	/// <summary>
	/// The mini games: MiniGameManager runs the current level's memory, jigsaw or slider board,
	/// with the HUD and its pause menu, the help balloon, the win and lose dialogs and the fader.
	/// World units are screen pixels (camera size 540); the boards settle at (0, -30).
	/// </summary>
	static void BuildMiniGames()
	{
		Add<Camera>("Main Camera").orthographicSize = 540f;
		GameObject lCanvas = Add<Canvas>("Canvas").gameObject;

		GameObject lManager = Obj("MiniGameManager");
		MiniGameManager lGame = lManager.AddComponent<MiniGameManager>();
		lManager.AddComponent<MiniGamePlaystatsManager>();
		lManager.AddComponent<MiniGamePlaySfx>();
		lGame.mVisualEffects = Add<VisualEffectsManagerAk>("VisualEffects");
		lGame.mVisualEffects.mPopTxtList = new List<GameObject> { PopUpText("MG_PopStart"), PopUpText("MG_PopGood"), PopUpText("MG_PopGreat"), PopUpText("MG_PopSuperb") };
		lGame.mMemoryCardPrefab = MemoryBoardPrefab();
		lGame.mJigsawPrefab = JigsawBoard();
		lGame.mSliderPrefab = SliderBoardPrefab();

		// the HUD: [0] limit label, [1] moves/time left, [2] score, [3] star bar, [8] pause menu, [9] options
		GameObject lHud = Panel("HUD", lCanvas);
		MinigameUIHud lHudCtrl = lHud.AddComponent<MinigameUIHud>();
		lHudCtrl.UIObjs = new GameObject[10];
		lHudCtrl.UIObjs[0] = Label("LoseLabel", lHud).gameObject;
		lHudCtrl.UIObjs[1] = Label("LoseValue", lHud).gameObject;
		lHudCtrl.UIObjs[2] = Label("Score", lHud).gameObject;
		lHudCtrl.UIObjs[3] = StarBar(lHud);
		Btn("PauseButton", lHud, null, () => lHudCtrl.OnButtonPress(4));
		lHudCtrl.PosStart = new Vector2(0f, 150f);
		lHudCtrl.PosEnd = Vector2.zero;

		UIInGameMenu lPause = PauseMenu(lCanvas, lHudCtrl.OnButtonPress, 7, 6, 5);
		// skipping wins only in play, so the button resumes first
		Btn("SkipButton", lPause.mUIObjects[0], "MG_Skip", () => lHudCtrl.OnButtonPress(7)).onClick.AddListener(() => lHudCtrl.OnButtonPress(10));
		lHudCtrl.UIObjs[8] = lPause.gameObject;
		lHudCtrl.UIObjs[9] = OptionsPanelObj(lCanvas);

		// TutorialScript takes child 0 as the help background and child 1 as the balloon
		GameObject lTut = Panel("TutorialUIElements", lCanvas);
		Obj("HelpBG", lTut, false);
		GameObject lBalloon = Panel("HelpPanel", lTut, false);
		TutorialInGamePanel lBalloonCtrl = lBalloon.AddComponent<TutorialInGamePanel>();
		lBalloonCtrl.TextTitle = Label("Title", lBalloon);
		lBalloonCtrl.TextDescription = Label("Description", lBalloon);
		lTut.AddComponent<MiniGameHelp>().mHelpPanel = lBalloonCtrl;

		lGame.mWinDialog = WinDialogObj(lCanvas, "MG_LevelComplete", null, "MG_Continue", true);
		lGame.mLoseDialog = LoseDialogObj(lCanvas);

		GameObject lFader = Panel("FadeToBlack", lCanvas);
		PanelFadeToBlack lFade = lFader.AddComponent<PanelFadeToBlack>();
		lFade.StartWithBlack = true;
		lGame.mLevelFader = lFade;
		lHudCtrl.LevelFader = lFade;
	}

	// a pop-up text of VisualEffectsManagerAk (slider start, jigsaw streaks)
	static GameObject PopUpText(string pTerm)
	{
		GameObject lPop = Headless.Prefab("PopUp_" + pTerm);
		lPop.AddComponent<RectTransform>();
		lPop.AddComponent<TextMeshPro>();
		lPop.AddComponent<EffectTextMeshText>().TextKey = pTerm;
		return lPop;
	}

	// the memory board: 6 columns of FlipCards (the back is what a face-down card shows), a face per pair (15 for 6x5)
	static GameObject MemoryBoardPrefab()
	{
		GameObject lCard = Headless.Prefab("Card");
		FlipCards lFlip = lCard.AddComponent<FlipCards>();
		lFlip.mSprtRndrrBackImg = lCard.AddComponent<SpriteRenderer>();
		lFlip.mSprtRndrrBackImg.sprite = Art("card_back");
		lFlip.mCollider = lCard.AddComponent<BoxCollider2D>();
		lFlip.mCollider.size = new Vector2(130f, 120f);
		lFlip.mSprtRndrrFrontImg = Add<SpriteRenderer>("Front", lCard);
		lFlip.mAdditiveRenderer = Add<SpriteRenderer>("Highlight", lCard).gameObject;
		lFlip.mAdditiveRenderer.SetActive(false);
		lFlip.mCelebrateParticle = Add<ParticleSystem>("Celebrate", lCard);

		GameObject lBoard = Headless.Prefab("MemoryBoard");
		MemoryBoardManager lMemory = lBoard.AddComponent<MemoryBoardManager>();
		lMemory.mCardPrefab = lCard;
		lMemory.mCardFaces = new Sprite[15];
		for (int i = 0; i < 15; i++)
			lMemory.mCardFaces[i] = Art("card_face_" + i);
		return lBoard;
	}

	// the jigsaw board, a scene object switched on by MiniGameManager: one 4x4 puzzle per jigsaw level
	static GameObject JigsawBoard()
	{
		GameObject lShadow = Headless.Prefab("PieceShadow");
		lShadow.AddComponent<SpriteRenderer>();
		GameObject lGlow = Headless.Prefab("PieceGlow");
		lGlow.AddComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0f);
		lGlow.AddComponent<ParticleSystem>();

		GameObject lBoard = Obj("JigsawBoard", null, false);
		JigsawBoardManager lJigsaw = lBoard.AddComponent<JigsawBoardManager>();
		lJigsaw.mAllPuzzles = new PuzzleParent[3];
		for (int i = 0; i < 3; i++)
		{
			PuzzleParent lPuzzle = Obj("Puzzle" + i, lBoard, false).AddComponent<PuzzleParent>();
			lPuzzle.mPuzzleController = Add<PuzzleController>("Pieces", lPuzzle.gameObject);
			lPuzzle.mPuzzleController.image = Art("jigsaw_" + i);
			lPuzzle.mPuzzleBackground = Add<SpriteRenderer>("Background", lPuzzle.gameObject);
			lPuzzle.mPuzzleBackground.sprite = Art("jigsaw_" + i);
			lPuzzle.mBackgroundColor = new Color(0.5f, 0.5f, 0.5f, 1f);
			lPuzzle.PrefabShadowObj = lShadow;
			lPuzzle.PrefabGlowObj = lGlow;
			lPuzzle.Psys = Add<ParticleSystem>("WinParticles", lPuzzle.gameObject);
			lJigsaw.mAllPuzzles[i] = lPuzzle;
		}
		return lBoard;
	}

	// the slider board on a 7x7 grid of 118-unit cells (x -473..353, y -408..418), exit on the right of row 3
	static GameObject SliderBoardPrefab()
	{
		GameObject lGrid = Headless.Prefab("SliderGame");
		SliderController lCtrl = lGrid.AddComponent<SliderController>();
		lCtrl.mAllSliders = new List<SliderObject>();
		lCtrl.mSliderParent = Obj("Sliders", lGrid).transform;
		lCtrl.mLeftCollider = Box("LeftWall", lGrid, -523f, 5f, 100f, 1000f);
		lCtrl.mUpCollider = Box("UpWall", lGrid, -60f, 468f, 1000f, 100f);
		lCtrl.mDownCollider = Box("DownWall", lGrid, -60f, -458f, 1000f, 100f);
		lCtrl.mRightCollider1 = Box("RightWall1", lGrid, 403f, 291f, 100f, 454f);
		lCtrl.mRightCollider2 = Box("RightWall2", lGrid, 403f, -281f, 100f, 454f);
		// the main block reaches it only when snapped to the exit, x 353.5
		BoxCollider2D lExit = Box("WinningSquare", lGrid, 470f, 5f, 100f, 98f);
		lCtrl.mWinningSquare = lExit.gameObject.AddComponent<SliderWinningSquare>();
		lCtrl.mWinningSquare.mCollider = lExit;

		GameObject lBoard = Headless.Prefab("SliderBoard");
		SliderBoardManager lSlider = lBoard.AddComponent<SliderBoardManager>();
		lSlider.mSliderGameBoard = lGrid;
		lSlider.mMainHorizontalSlider = SliderPrefab("MainSlider", 216f, 98f);
		lSlider.m2HSlider = SliderPrefab("Slider2H", 216f, 98f);
		lSlider.m2VSlider = SliderPrefab("Slider2V", 98f, 216f);
		lSlider.m3HSlider = SliderPrefab("Slider3H", 334f, 98f);
		lSlider.m3VSlider = SliderPrefab("Slider3V", 98f, 334f);
		lSlider.mPsys = Add<ParticleSystem>("WinParticles", lBoard);
		return lBoard;
	}

	static BoxCollider2D Box(string pName, GameObject pParent, float pX, float pY, float pWidth, float pHeight)
	{
		BoxCollider2D lBox = Add<BoxCollider2D>(pName, pParent);
		lBox.transform.localPosition = new Vector3(pX, pY, 0f);
		lBox.size = new Vector2(pWidth, pHeight);
		return lBox;
	}

	// a block: its collider a little smaller than its cells, so neighbours do not touch; the body reports reaching the exit
	static GameObject SliderPrefab(string pName, float pWidth, float pHeight)
	{
		GameObject lObj = Headless.Prefab(pName);
		lObj.tag = "Slider";
		SliderObject lSlider = lObj.AddComponent<SliderObject>();
		lSlider.mSelfRenderer = lObj.AddComponent<SpriteRenderer>();
		lSlider.mSelfRenderer.sprite = Art(pName);
		lSlider.mCollider = lObj.AddComponent<BoxCollider2D>();
		lSlider.mCollider.size = new Vector2(pWidth, pHeight);
		lObj.AddComponent<Rigidbody2D>();
		lSlider.mAdditiveRenderer = Add<SpriteRenderer>("Highlight", lObj).gameObject;
		lSlider.mAdditiveRenderer.SetActive(false);
		return lObj;
	}

	// UIWinDialog: [0] window, [1] score, [5] gold, [10] its icon, [11] score label, [12] title, [13]/[17] background stars,
	// [14]-[16] stars, [18] particles, [19] trophy panel, [20] door panel with the tower's fill bar; the wood, iron and
	// stone counters ([2]-[4], [7]-[9]) are never reached
	static GameObject WinDialogObj(GameObject pParent, string pTitleTerm, string pScoreTerm, string pContinueTerm, bool pExit)
	{
		GameObject[] lUI = new GameObject[21];
		UIWinDialog lWin = WinDialog<UIWinDialog>(pParent, lUI, 11, pTitleTerm, pScoreTerm);
		GameObject lWindow = lUI[0];
		lUI[5] = Label("Gold", lWindow).gameObject;
		lUI[10] = Add<Image>("GoldIcon", lWindow).gameObject;
		lUI[18] = Add<ParticleSystem>("Particles", lWindow).gameObject;

		GameObject lTrophy = Panel("TrophyPanel", lWindow);
		lTrophy.AddComponent<FadeCanvasGroupPanel>().mUIObjects = new GameObject[] { lTrophy };
		lTrophy.AddComponent<UIWinDialogPanelTrophy>().ObjParticleSystem = Add<ParticleSystem>("TrophyParticles", lTrophy).gameObject;
		lUI[19] = lTrophy;

		GameObject lDoor = Panel("DoorPanel", lWindow, false);
		lDoor.GetComponent<CanvasGroup>().alpha = 0f;
		lDoor.AddComponent<FadeCanvasGroupPanel>().mUIObjects = new GameObject[] { lDoor };
		UIWindialogPanelDoor lDoorCtrl = lDoor.AddComponent<UIWindialogPanelDoor>();
		lDoorCtrl.ObjLock = Add<Image>("Lock", lDoor).gameObject;
		lDoorCtrl.ObjLockUnlocked = Add<Image>("LockUnlocked", lDoor).gameObject;
		lDoorCtrl.ObjLockGlow = Add<Image>("LockGlow", lDoor).gameObject;
		lDoorCtrl.ObjFiller = Add<Image>("Fill", lDoor).gameObject;
		lDoorCtrl.ObjFillerHiLight = Add<Image>("FillHighlight", lDoor).gameObject;
		lDoorCtrl.ObjFillerCollide = Add<Image>("FillCollide", lDoor).gameObject;
		lDoorCtrl.ObjAnimStart = Add<Image>("StarEssence", lDoor).gameObject;
		lDoorCtrl.PrefabStarEssenceCollision = Headless.Prefab("StarEssenceHit");
		lDoorCtrl.PrefabStarEssenceCollision.AddComponent<RectTransform>();
		lUI[20] = lDoor;

		WinButtons(lWindow, pContinueTerm, lWin.OnClick, pExit);
		lWin.mUIObjects = lUI;
		return lWin.gameObject;
	}

	// UILoseDialog: [0] pulsing background, [1] dialog, [2] the reason text
	static GameObject LoseDialogObj(GameObject pParent)
	{
		UILoseDialog lLose = ClearDialog<UILoseDialog>("LoseDialog", pParent, out GameObject lBox);
		GameObject lText = Obj("Text", lBox);
		lText.AddComponent<TextMeshProUGUI>();
		lText.AddComponent<LocalizationHelper>();
		lLose.mUIObjects = new GameObject[] { Add<Image>("Background", lLose.gameObject).gameObject, lBox, lText };
		return lLose.gameObject;
	}
}
