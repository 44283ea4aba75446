using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The game's scenes. Unity keeps them as scene files; here each is a short piece of code that
/// creates its GameObjects, adds the game's components and sets the Inspector fields the code reads.
/// The build order is the order of Register.
/// </summary>
public static partial class Scenes
{
	public static void Register()
	{
		Headless.AddScene("Splash", BuildSplash);
		Headless.AddScene("Logo", BuildLogo);
		Headless.AddScene("MainMenu", BuildMainMenu);
		Headless.AddScene("Tower", BuildTower);
		Headless.AddScene("HiddenObject1", () => BuildHiddenObject(0));
		Headless.AddScene("HiddenObject2", () => BuildHiddenObject(1));
		Headless.AddScene("Cutscene", BuildCutscene);
		Headless.AddScene("GameEditor", BuildGameEditor);
		Headless.AddScene("Map", BuildMap);
		Headless.AddScene("EndScene", BuildEndScene);
		Headless.AddScene("Credits", BuildCredits);
		Headless.AddScene("Village", BuildVillage);
		Headless.AddScene("MiniGames", BuildMiniGames);
		Headless.AddScene("Game", BuildGame);
	}

	/// <summary>
	/// Runs the boot until its persistent objects have loaded the game data, then loads the current
	/// player's save, if there is a current player, and switches to pScene, the way the game does it
	/// for an editor test play.
	/// </summary>
	public static void OpenAfterBoot(string pScene)
	{
		while (!GameManagerIc.IsInstantiated() || GameManagerIc.GetGameState() < GameManagerIc.GameState.Logo)
			Headless.Step();
		if (!string.IsNullOrEmpty(PlrProfileManager.GetCurrentProfile()))
			GameEventManagerIc.EnqueueEvent("LoadGame", "");
		GameEventManagerIc.EnqueueEvent("EnqueueSceneSwitch", pScene);
	}

	// ---- building blocks

	static GameObject Obj(string pName, GameObject pParent = null, bool pActive = true)
	{
		GameObject lObj = new GameObject(pName);
		if (pParent != null)
			lObj.transform.SetParent(pParent.transform, false);
		lObj.SetActive(pActive);
		return lObj;
	}

	static T Add<T>(string pName, GameObject pParent = null) where T : Component
	{
		return Obj(pName, pParent).AddComponent<T>();
	}

	/// <summary>A blank placeholder for a piece of art.</summary>
	static Sprite Art(string pName)
	{
		return Resources.Load<Sprite>(pName);
	}

	/// <summary>A UI panel that fades: RectTransform and CanvasGroup.</summary>
	static GameObject Panel(string pName, GameObject pParent, bool pActive = true)
	{
		GameObject lObj = Obj(pName, pParent, pActive);
		lObj.AddComponent<RectTransform>();
		lObj.AddComponent<CanvasGroup>();
		return lObj;
	}

	/// <summary>A dialog T that waits clear, and hidden unless pActive, until the code fades it in; and its body (pBody).</summary>
	static T ClearDialog<T>(string pName, GameObject pParent, out GameObject pBody, bool pActive = false, string pBodyName = "Dialog") where T : Component
	{
		GameObject lDialog = Panel(pName, pParent, pActive);
		lDialog.GetComponent<CanvasGroup>().alpha = 0f;
		T lCtrl = lDialog.AddComponent<T>();
		pBody = Panel(pBodyName, lDialog);
		return lCtrl;
	}

	/// <summary>A text; with a term, LocalizationHelper fills it in the current language.</summary>
	static Text Label(string pName, GameObject pParent, string pTerm = null)
	{
		Text lText = Add<Text>(pName, pParent);
		if (pTerm != null)
			lText.gameObject.AddComponent<LocalizationHelper>().TextID = pTerm;
		return lText;
	}

	/// <summary>A button made as a prefab: its image, its controller T, the Button and its text (pButton, pText).</summary>
	static T ButtonPrefab<T>(string pName, out Button pButton, out Text pText) where T : Component
	{
		GameObject lObj = Headless.Prefab(pName);
		lObj.AddComponent<RectTransform>();
		lObj.AddComponent<Image>();
		T lCtrl = lObj.AddComponent<T>();
		pButton = lObj.AddComponent<Button>();
		pText = Label("Text", lObj);
		return lCtrl;
	}

	static Button Btn(string pName, GameObject pParent, string pTerm, UnityAction pOnClick)
	{
		GameObject lObj = Panel(pName, pParent);
		lObj.AddComponent<Image>();
		Button lButton = lObj.AddComponent<Button>();
		if (pOnClick != null)
			lButton.onClick.AddListener(pOnClick);
		if (pTerm != null)
			Label("Text", lObj, pTerm);
		return lButton;
	}

	// pOn: the toggle the scene keeps on, as a scene file keeps one on in each group; it is set before the
	// handler is added, so the group's Start finds one on and calls no handler, and saved settings stay
	static Toggle Tgl(string pName, GameObject pParent, string pTerm, UnityAction<bool> pOnChange, ToggleGroup pGroup = null, bool pOn = false)
	{
		Toggle lToggle = Panel(pName, pParent).AddComponent<Toggle>();
		lToggle.group = pGroup;
		lToggle.isOn = pOn;
		if (pOnChange != null)
			lToggle.onValueChanged.AddListener(pOnChange);
		if (pTerm != null)
			Label("Label", lToggle.gameObject, pTerm);
		return lToggle;
	}
}
