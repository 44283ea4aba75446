// Stand-in for UnityEngine.SceneManagement (SceneManager, Scene), UnityEngine.Events, UnityEngine.Assertions, UnityEngine.Networking.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		readonly int mIndex; readonly bool mValid;
		internal Scene(int pIndex) { mIndex = pIndex; mValid = true; }
		public int buildIndex => mValid ? mIndex : -1;
		public string name => mValid ? Headless.mScenes[mIndex].mName : null;
	}

	public static class SceneManager
	{
		internal static Scene mActive;
		public static event UnityAction<Scene, Scene> activeSceneChanged;
		public static Scene GetActiveScene() => mActive;
		public static void LoadScene(string pName) => Headless.LoadScene(pName);
		public static void LoadScene(int pIndex) => Headless.LoadScene(pIndex);
		internal static void Reset() { mActive = default; activeSceneChanged = null; }
		internal static void Loaded(Scene pOld) => Headless.Guard(() => activeSceneChanged?.Invoke(pOld, mActive));
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 a);
	public delegate void UnityAction<T0, T1>(T0 a, T1 b);

	// listeners are kept in a list the way Unity keeps its calls; each one runs guarded
	[Serializable]
	public abstract class UnityEventBase
	{
		internal List<Delegate> mCalls = new List<Delegate>();
		public void RemoveAllListeners() => mCalls.Clear();
	}
	[Serializable] public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction pCall) => mCalls.Add(pCall);
		public void Invoke() { foreach (Delegate d in mCalls.ToArray()) Headless.Guard(() => ((UnityAction)d)()); }
	}
	[Serializable] public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> pCall) => mCalls.Add(pCall);
		public void Invoke(T0 a) { foreach (Delegate d in mCalls.ToArray()) Headless.Guard(() => ((UnityAction<T0>)d)(a)); }
	}
}

namespace UnityEngine.Assertions
{
	// the game only imports this namespace
	internal static class AssertionsNamespace { }
}

namespace UnityEngine.Networking
{
	// the game only imports this namespace (its web reads go through WWW)
	internal static class NetworkingNamespace { }
}
