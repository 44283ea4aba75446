using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class Scenes
{
	/// <summary>
	/// The match-3 level: PlayHandler plays the current level on the board BoardManager builds
	/// (19 x 14 squares of 64 units centred on the origin, row 0 at the top; camera size 540, so
	/// world units are screen pixels), RuneSpawner fills it, InputHandlerIc turns mouse drags into
	/// swaps for RuneSwapAndMatch. Around it: the effects, the powers on the right, the HUD and its
	/// pause menu, the tutorial balloons, the win and lose dialogs and the fader.
	/// </summary>
	static void BuildGame()
	{
		Camera lCam = Add<Camera>("Main Camera");
		lCam.orthographicSize = 540f;
		lCam.gameObject.AddComponent<ScreenShakeCamIc>().MainCam = lCam;
		Add<SpriteRenderer>("Background").gameObject.AddComponent<BackgroundLoader>();

		// a tile image per square type; blocked squares show nothing
		BoardManager lBoard = Add<BoardManager>("Board");
		lBoard.SquarePrefab = SquarePrefab();
		lBoard.SquareSprites = new Sprite[(int)SquareType.NONE + 1];
		for (int i = 0; i < lBoard.SquareSprites.Length; i++)
			if ((SquareType)i != SquareType.BLOCKED)
				lBoard.SquareSprites[i] = Art("tile_" + ((SquareType)i).ToString().ToLower());
		lBoard.SquareShineSprites = new Sprite[] { Art("tile_shine_0"), Art("tile_shine_1") };
		HintMatch lHint = Add<SpriteRenderer>("HintArrow", lBoard.gameObject).gameObject.AddComponent<HintMatch>();
		lHint.HintSprites = new Sprite[] { Art("hint_left"), Art("hint_right"), Art("hint_down"), Art("hint_up") };
		lHint.GameObjGlow = Add<SpriteRenderer>("Glow", lHint.gameObject).gameObject;

		// the runes are the spawner's children, placed like the squares; sprite array i is rune i, 21 and 22
		// the shine (two frames: a single frame never plays, so it would never hide again)
		RuneSpawner lSpawner = Add<RuneSpawner>("Runes");
		lSpawner.RunePrefab = RunePrefab();
		lSpawner.mSpriteLoader = lSpawner.gameObject.AddComponent<SpritesLoaderHelper>();
		lSpawner.mSpriteLoader.mArrays = new SpritesLoaderHelper.SpriteArray[26];
		for (int i = 0; i < 26; i++)
			lSpawner.mSpriteLoader.mArrays[i] = new SpritesLoaderHelper.SpriteArray { mSprites = i == 21 || i == 22
				? new Sprite[] { Art("rune_shine_" + i), Art("rune_shine_" + i + "b") } : new Sprite[] { Art("rune_" + i) } };
		lSpawner.gameObject.AddComponent<RuneSwapAndMatch>();
		lSpawner.gameObject.AddComponent<RuneEffectsHandler>();

		// the input first, so the powers see the mouse of the frame: [0] the panel, [1] trident, [2] shuffle
		InputHandlerIc lInput = Add<InputHandlerIc>("InputHandler");
		GameObject lPowers = Obj("Powers");
		RunePowersDisplay lDisplay = lPowers.AddComponent<RunePowersDisplay>();
		RunePowerTrident lTrident = PowerButton<RunePowerTrident>("SpritePowerTridentBase", lPowers, 150f, "Gray", "Colored");
		RunePowerShuffle lShuffle = PowerButton<RunePowerShuffle>("SpritePowerShuffleBase", lPowers, -150f, "Icon");
		lDisplay.mUIObjects = new GameObject[] { lPowers, lTrident.gameObject, lShuffle.gameObject };
		lTrident.mUIObjects = PowerParts(lTrident.gameObject);
		lTrident.mPsysHover = lTrident.GetComponentInChildren<ParticleSystem>();
		lShuffle.mUIObjects = PowerParts(lShuffle.gameObject);
		lShuffle.mPsysHover = lShuffle.GetComponentInChildren<ParticleSystem>();
		lInput.mTridentPower = lTrident;
		lInput.mShufflePower = lShuffle;

		// the HUD is made before PlayHandler, so it updates first in a frame and shows the last move
		// before the level leaves GamePlay
		GameObject lCanvas = Add<Canvas>("Canvas").gameObject;
		UIHud lHud = GameHud(lCanvas);
		GameEffects(lHud);
		GameObject lPlay = Obj("PlayHandler");
		PlayHandler lPlayCtrl = lPlay.AddComponent<PlayHandler>();
		lPlay.AddComponent<PlayStatsManagerIc>();

		GameObject lTut = TutorialElements(lCanvas, "MakeMatchPanels", "TutorialPanels", "PowTutPanels", "WinningCondHelpPanel");
		// found by name when the scene opens, so it waits shown but clear
		GameObject lWinHelp = lTut.transform.Find("WinningCondHelpPanel").gameObject;
		lWinHelp.SetActive(true);
		lWinHelp.GetComponent<CanvasGroup>().alpha = 0f;
		Obj("Panel_HelpBG", lTut, false);

		lPlayCtrl.mWinDialog = WinDialogSimpleObj(lCanvas);
		lPlayCtrl.mLoseDialog = LoseDialogObj(lCanvas).GetComponent<UILoseDialog>();
		GameObject lFader = Panel("FadeToBlack", lCanvas);
		lPlayCtrl.mLevelFader = lFader.AddComponent<PanelFadeToBlack>();
		lPlayCtrl.mLevelFader.StartWithBlack = true;
		lHud.LevelFader = lPlayCtrl.mLevelFader;
	}

	// a square: its tile, the hover highlight, the shine, a rune image, a cover and a lock counter
	static GameObject SquarePrefab()
	{
		GameObject lObj = Headless.Prefab("Square");
		lObj.AddComponent<SpriteRenderer>();
		Square lSquare = lObj.AddComponent<Square>();
		lSquare.SelectedStatusDisplay = ClearSprite("Highlight", lObj, "tile_highlight").gameObject;
		lSquare.ShineDisplay = ClearSprite("Shine", lObj, null).gameObject.AddComponent<SpriteAnimSimpleIc>();
		lSquare.ObjRuneImage = Add<SpriteRenderer>("RuneImage", lObj).gameObject;
		lSquare.ObjCover = Add<SpriteRenderer>("Cover", lObj).gameObject;
		lSquare.ObjUnlockTest = Add<TextMeshPro>("LockCount", lObj).gameObject;
		return lObj;
	}

	// a rune: its sprite, the shine and the modifier overlay
	static GameObject RunePrefab()
	{
		GameObject lObj = Headless.Prefab("Rune");
		lObj.AddComponent<SpriteRenderer>();
		Rune lRune = lObj.AddComponent<Rune>();
		lRune.ShineDisplay = Add<SpriteRenderer>("Shine", lObj).gameObject.AddComponent<SpriteAnimSimpleIc>();
		lRune.ModifierDisplay = Add<SpriteRenderer>("Modifier", lObj).gameObject.AddComponent<SpriteAnimSimpleIc>();
		return lObj;
	}

	static SpriteRenderer ClearSprite(string pName, GameObject pParent, string pArt)
	{
		SpriteRenderer lSprite = Add<SpriteRenderer>(pName, pParent);
		lSprite.sprite = pArt != null ? Art(pArt) : null;
		lSprite.color = new Color(1f, 1f, 1f, 0f);
		return lSprite;
	}

	// a power button right of the board: clear until the board plays; its icons (the last one animated), then fill and mask
	static T PowerButton<T>(string pName, GameObject pParent, float pY, params string[] pIcons) where T : Component
	{
		SpriteRenderer lBase = ClearSprite(pName, pParent, pName);
		lBase.transform.position = new Vector3(800f, pY, 0f);
		ClearSprite("ManaFill", lBase.gameObject, "power_fill");
		foreach (string lIcon in pIcons)
			ClearSprite(lIcon, lBase.gameObject, pName + "_" + lIcon);
		lBase.transform.GetChild(pIcons.Length).gameObject.AddComponent<SpriteAnimSimpleIc>().mSprArray = new Sprite[] { Art(pName + "_" + pIcons[pIcons.Length - 1]) };
		ClearSprite("ImageMask", lBase.gameObject, "power_mask");
		Add<ParticleSystem>("Particles", lBase.gameObject);
		return lBase.gameObject.AddComponent<T>();
	}

	// mUIObjects in the powers' UIIDs order: the base, then its children
	static GameObject[] PowerParts(GameObject pBase)
	{
		GameObject[] lParts = new GameObject[pBase.transform.childCount + 1];
		lParts[0] = pBase;
		for (int i = 1; i < lParts.Length; i++)
			lParts[i] = pBase.transform.GetChild(i - 1).gameObject;
		return lParts;
	}

	// the HUD's star progress: an image whose fill the HUD sets
	static GameObject StarBar(GameObject pHud)
	{
		Image lBar = Add<Image>("StarBar", pHud);
		lBar.sprite = Art("star_bar");
		return lBar.gameObject;
	}

	/// <summary>
	/// UIHud.UIObjs: [0] limit caption, [1] moves/time left, [2]-[5] goal counts, [6] score, [7] star bar,
	/// [12] pause menu, [14] options, [15]-[18] goal icons, [19]-[22] goal slots, [26]-[29] their check marks,
	/// [31] star essence particles. The pause button and the menu's buttons call OnButtonPress.
	/// </summary>
	static UIHud GameHud(GameObject pCanvas)
	{
		GameObject lHudObj = Panel("HUD", pCanvas);
		UIHud lHud = lHudObj.AddComponent<UIHud>();
		GameObject[] lUI = new GameObject[32];
		lUI[0] = Label("LoseLabel", lHudObj).gameObject;
		lUI[1] = Label("LoseValue", lHudObj).gameObject;
		lUI[6] = Label("Score", lHudObj).gameObject;
		lUI[7] = StarBar(lHudObj);
		for (int i = 0; i < 4; i++)
		{
			lUI[19 + i] = Panel("Goal" + i, lHudObj);
			lUI[19 + i].GetComponent<CanvasGroup>().alpha = 0f;
			lUI[15 + i] = Add<Image>("Icon", lUI[19 + i]).gameObject;
			lUI[2 + i] = Label("Count", lUI[19 + i]).gameObject;
			lUI[26 + i] = Panel("Check", lUI[19 + i]);
			lUI[26 + i].GetComponent<CanvasGroup>().alpha = 0f;
			lUI[26 + i].AddComponent<Image>().sprite = Art("goal_check");
		}
		lUI[31] = Add<ParticleSystem>("EssenceParticles", lHudObj).gameObject;
		Btn("PauseButton", lHudObj, null, () => lHud.OnButtonPress(8));

		lUI[12] = PauseMenu(pCanvas, lHud.OnButtonPress, 11, 10, 9).gameObject;
		lUI[14] = OptionsPanelObj(pCanvas);

		lHud.UIObjs = lUI;
		lHud.TileSprite = Art("goal_tile");
		lHud.StarEssenceSprite = Art("goal_star_essence");
		lHud.PosStart = new Vector2(0f, 150f);
		lHud.PosEnd = Vector2.zero;
		return lHud;
	}

	// a HUD's pause menu, hidden: its body is mUIObjects[0]; its buttons call pOnButton with the ids given
	static UIInGameMenu PauseMenu(GameObject pCanvas, UnityAction<int> pOnButton, int pResume, int pOptions, int pQuit)
	{
		UIInGameMenu lMenu = ClearDialog<UIInGameMenu>("PauseMenu", pCanvas, out GameObject lDialog);
		lMenu.mUIObjects = new GameObject[] { lDialog };
		Btn("ResumeButton", lDialog, "MG_Resume", () => pOnButton(pResume));
		Btn("OptionsButton", lDialog, "MENU_Options", () => pOnButton(pOptions));
		Btn("QuitButton", lDialog, "MG_Quit", () => pOnButton(pQuit));
		return lMenu;
	}

	// VisualEffectsManagerAk and its pooled effects; life +1/-1 texts fly to the moves left, star essence to goal slot 1
	static void GameEffects(UIHud pHud)
	{
		VisualEffectsManagerAk lVfx = Add<VisualEffectsManagerAk>("VisualEffects");
		lVfx.PrefabRuneExplodes = Explosion("RuneExplodes");
		lVfx.PrefabRuneExplodesBIG = Explosion("RuneExplodesBig");
		lVfx.PrefabLavaSquareExplodes = Explosion("LavaExplodes");

		GameObject lArrow = Headless.Prefab("RowColumnDestroyer");
		lArrow.AddComponent<SpriteRenderer>();
		lArrow.AddComponent<TrailRenderer>();
		PeffectRowColDestroyer lArrowCtrl = lArrow.AddComponent<PeffectRowColDestroyer>();
		lArrowCtrl.ObjSmoke = Add<ParticleSystem>("Smoke", lArrow).gameObject;
		lArrowCtrl.mArrows.AddRange(new Sprite[] { Art("arrow_up"), Art("arrow_down"), Art("arrow_left"), Art("arrow_right") });
		lVfx.PrefabRowColumnDestroyer = lArrow;

		GameObject lColor = Headless.Prefab("ColorDestroyer");
		PeffectColorDestroyer lColorCtrl = lColor.AddComponent<PeffectColorDestroyer>();
		lColorCtrl.mTrailRenderer = lColor.AddComponent<TrailRenderer>();
		lColorCtrl.ObjSmoke = Add<ParticleSystem>("Smoke", lColor).gameObject;
		lColorCtrl.ObjRandomRune = Add<ParticleSystem>("RandomRune", lColor).gameObject;
		lColorCtrl.ObjCircularRune = Add<ParticleSystem>("CircularRune", lColor).gameObject;
		lVfx.PrefabColorDestroyer = lColor;

		GameObject lToss = Headless.Prefab("SquareToss");
		lToss.AddComponent<SpriteRenderer>();
		lToss.AddComponent<EffectSquareToss>().TopObj = Add<SpriteRenderer>("Top", lToss).gameObject;
		lVfx.PrefabSquareToss = lToss;

		GameObject lLife = Headless.Prefab("MatchMadeLife");
		lLife.AddComponent<RectTransform>();
		lLife.AddComponent<TextMeshProUGUI>();
		lLife.AddComponent<EffectMatchMadeLife>();
		lVfx.PrefabMatchMadeLife = lLife;

		lVfx.PrefabStarEssence = Flyer("StarEssence").AddComponent<EffectStarEssence>().gameObject;
		EffectUnlockRune lFiller = Flyer("RunelockFiller").AddComponent<EffectUnlockRune>();
		lFiller.EventToFireOnEnd = "RuneLockFilled";
		lVfx.PrefabRunelockFiller = lFiller.gameObject;

		GameObject lSparks = Headless.Prefab("CollisionSparks");
		lSparks.AddComponent<PeffectCollision>().ObjParticleSystem = Add<ParticleSystem>("Sparks", lSparks).gameObject;
		lVfx.PrefabCollisonEffect = lSparks;
		GameObject lShuffle = Headless.Prefab("ShuffleEffects");
		lShuffle.AddComponent<PEffectShuffle>().ParticleSystems = new ParticleSystem[] { Add<ParticleSystem>("Burst", lShuffle) };
		lVfx.mShuffleEffects = lShuffle;
		lVfx.PrefabStarEssenceCoverRemoved = Particles("StarEssenceCoverRemoved");
		lVfx.PrefabSparksRecoil = Particles("SparksRecoil");
		lVfx.PrefabSpecialRuneSpawn = Particles("SpecialRuneSpawn");
		lVfx.PrefabRunelockUnlocked = Particles("RunelockUnlocked");
		lVfx.mLightning = Particles("Lightning");

		lVfx.mPopTxtList.AddRange(new GameObject[] { PopUpText("MG_PopStart"), PopUpText("MG_PopGood"), PopUpText("MG_PopGreat"), PopUpText("MG_PopSuperb") });
		lVfx.mMovesText = pHud.UIObjs[1];
		lVfx.mStarEssenceRemaining = pHud.UIObjs[16].GetComponent<RectTransform>();
	}

	static GameObject Explosion(string pName)
	{
		GameObject lObj = Headless.Prefab(pName);
		PEffectMatchMade lFx = lObj.AddComponent<PEffectMatchMade>();
		lFx.ObjCircularRune = Add<ParticleSystem>("CircularRune", lObj).gameObject;
		lFx.ObjSmoke = Add<ParticleSystem>("Smoke", lObj).gameObject;
		lFx.ObjRandomRune1 = Add<ParticleSystem>("RandomRune", lObj).gameObject;
		return lObj;
	}

	// a sprite that flies somewhere, animated, with particles
	static GameObject Flyer(string pName)
	{
		GameObject lObj = Headless.Prefab(pName);
		lObj.AddComponent<SpriteRenderer>();
		lObj.AddComponent<ParticleSystem>();
		lObj.AddComponent<SpriteAnimSimpleIc>().mSprArray = new Sprite[] { Art(pName) };
		return lObj;
	}

	static GameObject Particles(string pName)
	{
		GameObject lObj = Headless.Prefab(pName);
		lObj.AddComponent<ParticleSystem>();
		return lObj;
	}

	// UIWinDialogSimple: [0] window, [1] score, [3] score icon (a Text), [4] title, [5]/[9] background stars, [6]-[8] stars
	static UIWinDialogSimple WinDialogSimpleObj(GameObject pParent)
	{
		GameObject[] lUI = new GameObject[10];
		UIWinDialogSimple lWin = WinDialog<UIWinDialogSimple>(pParent, lUI, 3, "MG_LevelComplete", null);
		WinButtons(lUI[0], "MG_Continue", lWin.OnClick, true);
		lWin.mUIObjects = lUI;
		return lWin;
	}

	// a win dialog T, hidden, and its window: pUI[0] the window, [1] the score, then from pAt the score label (a Text,
	// pScoreTerm), the title, a background star, the three stars and the other background star
	static T WinDialog<T>(GameObject pParent, GameObject[] pUI, int pAt, string pTitleTerm, string pScoreTerm) where T : Component
	{
		T lWin = ClearDialog<T>("WinDialog", pParent, out GameObject lWindow, false, "Window");
		pUI[0] = lWindow;
		pUI[pAt + 1] = Label("Title", lWindow, pTitleTerm).gameObject;
		pUI[pAt] = Label("ScoreIcon", lWindow, pScoreTerm).gameObject;
		pUI[1] = Label("Score", lWindow).gameObject;
		pUI[pAt + 2] = Add<Image>("BgStar1", lWindow).gameObject;
		pUI[pAt + 6] = Add<Image>("BgStar2", lWindow).gameObject;
		for (int i = 0; i < 3; i++)
		{
			pUI[pAt + 3 + i] = Panel("Star" + (i + 1), lWindow);
			pUI[pAt + 3 + i].GetComponent<CanvasGroup>().alpha = 0f;
			pUI[pAt + 3 + i].AddComponent<Image>().sprite = Art("win_star");
		}
		return lWin;
	}

	// the win dialog's last buttons: Continue (pOnClick(0)) and, with pExit, Exit (pOnClick(1))
	static void WinButtons(GameObject pWindow, string pContinueTerm, UnityAction<int> pOnClick, bool pExit)
	{
		Btn("ContinueButton", pWindow, pContinueTerm, () => pOnClick(0));
		if (pExit)
			Btn("ExitButton", pWindow, "MG_Exit", () => pOnClick(1));
	}
}
