// Stand-in for UnityEngine.Input and KeyCode: mouse and key state set by the headless console, rolled once per frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None, Backspace, Tab, Return, Escape, Space, Delete, UpArrow, DownArrow, RightArrow, LeftArrow,
		Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12
	}

	public static class Input
	{
		// What the console asks for; Roll makes it the state of the coming frame.
		internal static readonly bool[] sNextMouse = new bool[3];
		internal static readonly HashSet<KeyCode> sNextKeys = new HashSet<KeyCode>();
		static bool[] sMouse = new bool[3], sPrevMouse = new bool[3];
		static HashSet<KeyCode> sKeys = new HashSet<KeyCode>(), sPrevKeys = new HashSet<KeyCode>();

		public static Vector3 mousePosition { get; internal set; }

		internal static void Roll()
		{
			sPrevMouse = sMouse;
			sMouse = (bool[])sNextMouse.Clone();
			sPrevKeys = sKeys;
			sKeys = new HashSet<KeyCode>(sNextKeys);
		}

		internal static void Clear()
		{
			System.Array.Clear(sNextMouse);
			sNextKeys.Clear();
			Roll();
			Roll();
		}

		public static bool GetMouseButton(int pButton) => sMouse[pButton];
		public static bool GetMouseButtonDown(int pButton) => sMouse[pButton] && !sPrevMouse[pButton];
		public static bool GetMouseButtonUp(int pButton) => !sMouse[pButton] && sPrevMouse[pButton];

		// The default input axes: Fire1/2/3 are the left/right/middle mouse buttons.
		public static bool GetButton(string pName) => GetMouseButton(FireButton(pName));
		public static bool GetButtonDown(string pName) => GetMouseButtonDown(FireButton(pName));
		static int FireButton(string pName) => pName[4] - '1';

		public static bool GetKeyDown(KeyCode pKey) => sKeys.Contains(pKey) && !sPrevKeys.Contains(pKey);
	}
}
