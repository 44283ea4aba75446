// Stand-in for the Unity player's screen, mouse and keyboard: text commands in, a text view of the screen out.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class HeadlessConsole
	{
		// Collider objects for the OnMouse messages: pressed with button 0, and under the mouse last frame.
		static GameObject sMouseDown, sMouseOver;
		// UI pointer targets of down/move/up.
		static GameObject sPointerPress, sPointerEnter;

		public static void Run(TextReader pIn)
		{
			string lLine;
			while (!Application.mQuit && (lLine = pIn.ReadLine()) != null && Execute(lLine))
			{
			}
		}

		// Runs one command; false on quit.
		public static bool Execute(string pLine)
		{
			string[] lParts = pLine.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
			if (lParts.Length == 0) return true;
			string lArg = lParts.Length > 1 ? lParts[1].Trim() : "";
			switch (lParts[0])
			{
				case "quit": return false;
				case "wait" when float.TryParse(lArg, NumberStyles.Float, CultureInfo.InvariantCulture, out float lSeconds): Headless.Advance(Math.Max(lSeconds, 0.001f)); break;
				case "frames" when int.TryParse(lArg, out int lFrames): Headless.Step(Math.Max(lFrames, 1)); break;
				case "show": Show(); break;
				case "click": Click(lArg); break;
				case "down": Pointer(lArg, 1); break;
				case "move": Pointer(lArg, 0); break;
				case "up": Pointer(lArg, -1); break;
				case "key": Key(lArg); break;
				case "type": Type(lArg); break;
				default: Headless.Out.WriteLine("? unknown command"); break;
			}
			return true;
		}

		// scene: NAME, then every active, visible object that shows something itself or below, indented by depth.
		static void Show()
		{
			Headless.Out.WriteLine("scene: " + SceneManager.GetActiveScene().name);
			foreach (GameObject lRoot in Headless.SceneObjects().Where(o => o.transform.parent == null))
				foreach (string lLine in Lines(lRoot, 0)) Headless.Out.WriteLine(lLine);
		}

		static List<string> Lines(GameObject pObj, int pDepth)
		{
			List<string> lLines = new List<string>();
			CanvasGroup lGroup = pObj.GetComponent<CanvasGroup>();
			if (!pObj.activeInHierarchy || (lGroup != null && lGroup.alpha <= 0f)) return lLines; // a faded-out panel is not seen
			foreach (Transform lChild in pObj.transform) lLines.AddRange(Lines(lChild.gameObject, pDepth + 1));
			List<string> lInfo = pObj.GetComponents<Component>().Where(IsOn).Select(c => c.ScreenInfo()).Where(s => s != null).ToList();
			if (lInfo.Count > 0 || lLines.Count > 0)
				lLines.Insert(0, new string(' ', pDepth * 2) + pObj.name + (lInfo.Count > 0 ? ": " + string.Join(" | ", lInfo) : ""));
			return lLines;
		}

		static bool IsOn(Component pComp) => pComp is Behaviour lB ? lB.enabled : !(pComp is Renderer lR) || lR.enabled;

		// NAME, a path Parent/Child, or NAME#N: the Nth active object of that name (from 1, in creation order)
		static GameObject Find(string pName)
		{
			int lHash = pName.LastIndexOf('#');
			GameObject lObj = lHash > 0 && int.TryParse(pName.Substring(lHash + 1), out int lNth)
				? Headless.SceneObjects().Where(o => o.name == pName.Substring(0, lHash) && o.activeInHierarchy).ElementAtOrDefault(lNth - 1)
				: Headless.Find(pName);
			if (lObj == null) Headless.Out.WriteLine("? no object " + pName);
			return lObj;
		}

		// A UI click through the pointer handlers; an object without them gets a mouse press at its position.
		static void Click(string pName)
		{
			GameObject lObj = Find(pName);
			if (lObj == null) return;
			GameObject lClick = Handler<IPointerClickHandler>(lObj);
			if (lClick == null)
			{
				MoveMouse(Position(lObj));
				Press(true);
				Press(false);
				return;
			}
			Send<IPointerClickHandler>(lClick, h => h.OnPointerClick(new PointerEventData()));
			Headless.Step();
		}

		// down/move/up (pDir 1/0/-1) at "X Y" in world coordinates or at an object.
		static void Pointer(string pArg, int pDir)
		{
			string[] lXY = pArg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			GameObject lObj = null;
			if (lXY.Length == 2 && float.TryParse(lXY[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float lX) &&
				float.TryParse(lXY[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float lY))
				MoveMouse(new Vector3(lX, lY, 0f));
			else if ((lObj = Find(pArg)) != null)
				MoveMouse(Position(lObj));
			else
				return;
			PointerEventData lData = new PointerEventData();
			if (pDir == 0 && lObj != null && Handler<IPointerEnterHandler>(lObj) != sPointerEnter)
			{
				Send<IPointerExitHandler>(Handler<IPointerExitHandler>(sPointerEnter), h => h.OnPointerExit(lData));
				sPointerEnter = Handler<IPointerEnterHandler>(lObj);
				Send<IPointerEnterHandler>(sPointerEnter, h => h.OnPointerEnter(lData));
			}
			if (pDir == 1 && lObj != null) sPointerPress = Handler<IPointerClickHandler>(lObj);
			if (pDir == -1)
			{
				Send<IPointerClickHandler>(sPointerPress, h => h.OnPointerClick(lData));
				sPointerPress = null;
			}
			if (pDir != 0) Press(pDir == 1);
			else Headless.Step();
		}

		static void Key(string pName)
		{
			if (!Enum.TryParse(pName, true, out KeyCode lKey))
			{
				Headless.Out.WriteLine("? unknown key " + pName);
				return;
			}
			Input.sNextKeys.Add(lKey);
			Headless.Step();
			Input.sNextKeys.Remove(lKey);
			Headless.Step();
		}

		static void Type(string pArg)
		{
			string[] lParts = pArg.Split(' ', 2);
			GameObject lObj = Find(lParts[0]);
			if (lObj == null) return;
			string lText = lParts.Length > 1 ? lParts[1] : "";
			if (lObj.GetComponent<UI.InputFieldBase>() is UI.InputFieldBase lField) lField.HeadlessType(lText);
			else if (lObj.GetComponent<UI.Dropdown>() is UI.Dropdown lDrop && lDrop.options.FindIndex(o => o.text == lText) is int lIx && lIx >= 0) lDrop.value = lIx; // picks the option with that text
			else if (lObj.GetComponent<UI.Slider>() is UI.Slider lSlider && float.TryParse(lText, NumberStyles.Float, CultureInfo.InvariantCulture, out float lValue)) lSlider.value = lValue; // as a drag to that value: clamped, the listeners told
			else
			{
				Headless.Out.WriteLine("? no input field, option or slider value " + lParts[0]);
				return;
			}
			Headless.Step();
		}

		// Where a press on the object lands: the middle of its collider, else its position.
		static Vector3 Position(GameObject pObj)
		{
			Collider2D lCollider = pObj.GetComponent<Collider2D>();
			return lCollider != null && lCollider.isActiveAndEnabled ? lCollider.bounds.center : pObj.transform.position;
		}

		// World point to screen pixels through the main camera; without a camera the numbers are screen pixels.
		static void MoveMouse(Vector3 pWorld)
		{
			Camera lCam = Camera.main;
			Vector3 lScreen = lCam != null ? lCam.WorldToScreenPoint(pWorld) : pWorld;
			Input.mousePosition = new Vector3(lScreen.x, lScreen.y, 0f);
		}

		static void Press(bool pDown)
		{
			Input.sNextMouse[0] = pDown;
			Headless.Step();
		}

		// The object that takes a pointer event: the nearest one up the hierarchy with an active handler.
		static GameObject Handler<T>(GameObject pObj)
		{
			for (Transform lT = pObj != null ? pObj.transform : null; lT != null; lT = lT.parent)
				if (lT.GetComponents<Component>().Any(c => c is T && IsOn(c))) return lT.gameObject;
			return null;
		}

		static void Send<T>(GameObject pObj, Action<T> pCall)
		{
			if (pObj == null) return;
			foreach (Component lComp in pObj.GetComponents<Component>().Where(c => c is T && IsOn(c)).ToList())
				Headless.Guard(() => pCall((T)(object)lComp));
		}

		// Each frame before Update: input state rolls, then the OnMouse messages as Unity sends them to colliders.
		internal static void BeforeUpdate()
		{
			Input.Roll();
			Camera lCam = Camera.main;
			List<Collider2D> lHits = lCam != null ? Physics2D.CollidersAt(lCam.ScreenToWorldPoint(Input.mousePosition)) : new List<Collider2D>();
			GameObject lOver = lHits.Count > 0 ? lHits[0].gameObject : null;
			if (Input.GetMouseButtonDown(0))
			{
				sMouseDown = lOver;
				Message(sMouseDown, "OnMouseDown");
			}
			else if (!Input.GetMouseButton(0))
			{
				Message(sMouseDown, "OnMouseUp");
				sMouseDown = null;
			}
			else
				Message(sMouseDown, "OnMouseDrag");
			if (lOver != sMouseOver)
			{
				Message(sMouseOver, "OnMouseExit");
				Message(lOver, "OnMouseEnter");
				sMouseOver = lOver;
			}
		}

		static void Message(GameObject pObj, string pName)
		{
			if (pObj != null) pObj.SendMessage(pName, SendMessageOptions.DontRequireReceiver);
		}

		internal static void Clear()
		{
			Input.Clear();
			sMouseDown = sMouseOver = sPointerPress = sPointerEnter = null;
		}
	}
}
