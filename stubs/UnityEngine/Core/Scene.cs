// Stand-in for UnityEngine.SceneManagement (SceneManager, Scene, LoadSceneMode), UnityEngine.Events, UnityEngine.Assertions, UnityEngine.Networking.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		readonly int mIndex; readonly bool mValid;
		internal Scene(int pIndex) { mIndex = pIndex; mValid = true; }
		public int buildIndex => mValid ? mIndex : -1;
		public string name => mValid ? Headless.mScenes[mIndex].mName : null;
		public bool IsValid() => mValid;
		public bool isLoaded => mValid;
		public static bool operator ==(Scene a, Scene b) => a.mValid == b.mValid && a.mIndex == b.mIndex;
		public static bool operator !=(Scene a, Scene b) => !(a == b);
		public override bool Equals(object o) => o is Scene s && s == this;
		public override int GetHashCode() => mIndex;
	}

	public static class SceneManager
	{
		internal static Scene mActive;
		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
		public static event UnityAction<Scene> sceneUnloaded;
		public static event UnityAction<Scene, Scene> activeSceneChanged;
		public static int sceneCountInBuildSettings => Headless.mScenes.Count;
		public static Scene GetActiveScene() => mActive;
		public static void LoadScene(string pName) => Headless.LoadScene(pName);
		public static void LoadScene(int pIndex) => Headless.LoadScene(pIndex);
		internal static void Reset() { mActive = default; sceneLoaded = null; sceneUnloaded = null; activeSceneChanged = null; }
		internal static void Loaded(Scene pOld)
		{
			if (pOld.IsValid()) Events.UnityEventBase.Safe(() => sceneUnloaded?.Invoke(pOld));
			Events.UnityEventBase.Safe(() => sceneLoaded?.Invoke(mActive, LoadSceneMode.Single));
			Events.UnityEventBase.Safe(() => activeSceneChanged?.Invoke(pOld, mActive));
		}
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 a);
	public delegate void UnityAction<T0, T1>(T0 a, T1 b);
	public delegate void UnityAction<T0, T1, T2>(T0 a, T1 b, T2 c);

	[Serializable]
	public abstract class UnityEventBase
	{
		internal List<Delegate> mCalls = new List<Delegate>();
		public void RemoveAllListeners() => mCalls.Clear();
		public int GetPersistentEventCount() => 0;
		protected void Fire(params object[] pArgs)
		{
			foreach (Delegate d in mCalls.ToArray()) Safe(() => d.DynamicInvoke(pArgs));
		}
		internal static void Safe(Action pCall)
		{
			try { pCall(); }
			catch (System.Reflection.TargetInvocationException e) { Headless.LogException(e.InnerException); }
			catch (Exception e) { Headless.LogException(e); }
		}
	}
	[Serializable] public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction pCall) => mCalls.Add(pCall);
		public void RemoveListener(UnityAction pCall) => mCalls.Remove(pCall);
		public void Invoke() { foreach (Delegate d in mCalls.ToArray()) Safe(() => ((UnityAction)d)()); }
	}
	[Serializable] public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> pCall) => mCalls.Add(pCall);
		public void RemoveListener(UnityAction<T0> pCall) => mCalls.Remove(pCall);
		public void Invoke(T0 a) { foreach (Delegate d in mCalls.ToArray()) Safe(() => ((UnityAction<T0>)d)(a)); }
	}
	[Serializable] public class UnityEvent<T0, T1> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1> pCall) => mCalls.Add(pCall);
		public void RemoveListener(UnityAction<T0, T1> pCall) => mCalls.Remove(pCall);
		public void Invoke(T0 a, T1 b) { foreach (Delegate d in mCalls.ToArray()) Safe(() => ((UnityAction<T0, T1>)d)(a, b)); }
	}
}

namespace UnityEngine.Assertions
{
	public static class Assert
	{
		static void Fail(string pWhat, string pMsg) => Debug.LogError("Assertion failed. " + pWhat + (pMsg != null ? "\n" + pMsg : ""));
		public static void IsTrue(bool c, string pMsg = null) { if (!c) Fail("Value was False", pMsg); }
		public static void IsFalse(bool c, string pMsg = null) { if (c) Fail("Value was True", pMsg); }
		public static void IsNull<T>(T o, string pMsg = null) where T : class { if (!(o is Object u ? u == null : o == null)) Fail("Value was not Null", pMsg); }
		public static void IsNotNull<T>(T o, string pMsg = null) where T : class { if (o is Object u ? u == null : o == null) Fail("Value was Null", pMsg); }
		public static void AreEqual<T>(T a, T b, string pMsg = null) { if (!Equals(a, b)) Fail("Values are not equal.", pMsg); }
		public static void AreNotEqual<T>(T a, T b, string pMsg = null) { if (Equals(a, b)) Fail("Values are equal.", pMsg); }
	}
}

namespace UnityEngine.Networking
{
	// the game only imports this namespace (its web reads go through WWW)
	internal static class NetworkingNamespace { }
}
