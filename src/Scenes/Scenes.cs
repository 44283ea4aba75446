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
	/// player's save and switches to pScene, the way the game does it for an editor test play.
	/// </summary>
	public static void OpenAfterBoot(string pScene)
	{
		while (!GameManagerIc.IsInstantiated() || GameManagerIc.GetGameState() < GameManagerIc.GameState.Logo)
			Headless.Step();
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

	/// <summary>A text; with a term, LocalizationHelper fills it in the current language.</summary>
	static Text Label(string pName, GameObject pParent, string pTerm = null)
	{
		Text lText = Add<Text>(pName, pParent);
		if (pTerm != null)
			lText.gameObject.AddComponent<LocalizationHelper>().TextID = pTerm;
		return lText;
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

	static Toggle Tgl(string pName, GameObject pParent, string pTerm, UnityAction<bool> pOnChange, ToggleGroup pGroup = null)
	{
		Toggle lToggle = Panel(pName, pParent).AddComponent<Toggle>();
		lToggle.group = pGroup;
		if (pOnChange != null)
			lToggle.onValueChanged.AddListener(pOnChange);
		if (pTerm != null)
			Label("Label", lToggle.gameObject, pTerm);
		return lToggle;
	}
}
