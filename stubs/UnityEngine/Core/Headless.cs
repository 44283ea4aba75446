// Stand-in for the Unity player loop: the headless host (scenes, frames, clock, output).
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SceneManagement;
namespace UnityEngine
{
	/// <summary>
	/// Drives frames by hand, each Step running one frame of a fixed 1/30 s. A frame does any
	/// pending scene load, the before-hooks, Start rounds, FixedUpdate and Update, the after-hooks
	/// and coroutines, then queued and due destroys, and finally advances both clocks. A scene load
	/// destroys every root not kept across loads, builds the new scene with activation held back,
	/// then calls Awake and enables what the build made.
	/// </summary>
	public static class Headless
	{
		internal const float FrameStep = 1f / 30f;
		public static TextWriter Out { get; set; } = Console.Out;

		internal static List<GameObject> mObjects = new List<GameObject>();
		internal static List<Object> mDestroyQueue = new List<Object>();
		internal static List<(Object, float)> mDelayedDestroys = new List<(Object, float)>();
		internal static List<Coroutine> mCoroutines = new List<Coroutine>();
		internal static bool mBuilding;
		internal static readonly List<(string mName, Action mBuild)> mScenes = new List<(string, Action)>();
		static int sPending = -1;

		// hooks for the other stand-ins (adding one twice keeps one): start of each frame (before Start/Update),
		// after the Update pass, on Reset
		static Action sBefore, sAfter, sReset;
		internal static event Action BeforeUpdate { add { sBefore -= value; sBefore += value; } remove { sBefore -= value; } }
		internal static event Action AfterUpdate { add { sAfter -= value; sAfter += value; } remove { sAfter -= value; } }
		internal static event Action OnReset { add { sReset -= value; sReset += value; } remove { sReset -= value; } }
		internal static void AddFrameHook(Action pUpdate, Action pReset) { AfterUpdate += pUpdate; OnReset += pReset; }
		static Headless() { BeforeUpdate += HeadlessConsole.BeforeUpdate; OnReset += HeadlessConsole.Clear; }

		// runs game code the way the engine does: an exception is printed and the frame goes on
		internal static void Guard(Action pCall)
		{
			try { pCall(); }
			catch (Exception e) { LogException(e); }
		}

		// live scene objects (no prefabs/assets, not destroyed), in creation order
		internal static IEnumerable<GameObject> SceneObjects()
		{
			foreach (GameObject g in mObjects.ToArray()) if (!g.mDestroyed && !g.mAsset) yield return g;
		}

		public static void AddScene(string pName, Action pBuild) => mScenes.Add((pName, pBuild));
		public static void LoadScene(int pIndex)
		{
			if (pIndex < 0 || pIndex >= mScenes.Count) { Debug.LogError("Scene with build index " + pIndex + " couldn't be loaded because it has not been added to the build settings"); return; }
			sPending = pIndex;
		}
		public static void LoadScene(string pName)
		{
			int i = mScenes.FindIndex(s => s.mName == pName);
			if (i < 0) { Debug.LogError("Scene '" + pName + "' couldn't be loaded because it has not been added to the build settings"); return; }
			sPending = i;
		}
		public static GameObject Prefab(string pName) => new GameObject(pName) { mAsset = true };
		public static GameObject Find(string pName) => Life.FindPath(pName);

		public static void Reset()
		{
			foreach (GameObject g in mObjects.ToArray()) if (!g.mDestroyed && g.mTransform.mParent == null) Life.DestroyNow(g);
			mObjects.Clear(); mDestroyQueue.Clear(); mDelayedDestroys.Clear(); mCoroutines.Clear();
			mScenes.Clear(); sPending = -1; mBuilding = false;
			Time.Reset();
			SceneManager.Reset();
			PlayerPrefs.Load();
			sReset?.Invoke();
		}

		public static void Advance(float pSeconds)
		{
			double lEnd = Time.mUnscaled + pSeconds - 1e-4;
			while (Time.mUnscaled < lEnd) Step();
		}

		public static void Step(int pFrames = 1)
		{
			for (int n = 0; n < pFrames; n++) Frame();
		}

		static void Frame()
		{
			Time.frameCount++;
			Time.deltaTime = FrameStep * Time.timeScale;
			if (sPending >= 0) DoLoad();
			sBefore?.Invoke();
			for (int lRound = 0; lRound < 10 && StartPass(); lRound++) { }
			// FixedUpdate runs exactly once per frame here, not at Unity's own fixed timestep,
			// which can run it zero or several times a frame.
			if (Time.timeScale > 0) UpdatePass("FixedUpdate");
			UpdatePass("Update");
			sAfter?.Invoke();
			Coroutine.RunAll();
			foreach (var d in mDelayedDestroys.ToArray())
				if (d.Item2 <= Time.time + 1e-4f) { mDelayedDestroys.Remove(d); Object.Destroy(d.Item1); }
			while (mDestroyQueue.Count > 0)
			{
				Object[] lQueue = mDestroyQueue.ToArray();
				mDestroyQueue.Clear();
				foreach (Object o in lQueue) Life.DestroyNow(o);
			}
			mObjects.RemoveAll(g => g.mDestroyed);
			Time.mTime += Time.deltaTime;
			Time.mUnscaled += FrameStep;
		}

		static bool StartPass()
		{
			bool lAny = false;
			foreach (GameObject g in SceneObjects())
				foreach (Component c in g.mComponents.ToArray())
					if (c is MonoBehaviour b && !b.mStarted && b.mAwoken && b.mEnabled && !b.mDestroyed && !b.mDestroyQueued && !g.mDestroyQueued && g.activeInHierarchy)
					{
						b.mStarted = true; lAny = true;
						if (Life.Call(b, "Start") is System.Collections.IEnumerator e) b.StartCoroutine(e);
					}
			return lAny;
		}
		static void UpdatePass(string pName)
		{
			foreach (GameObject g in SceneObjects())
				foreach (Component c in g.mComponents.ToArray())
					if (c is MonoBehaviour b && b.mStarted && b.mEnabled && !b.mDestroyed && g.activeInHierarchy) Life.Call(b, pName);
		}

		static void DoLoad()
		{
			int lIndex = sPending; sPending = -1;
			foreach (GameObject g in mObjects.ToArray())
				if (!g.mDestroyed && !g.mAsset && g.mTransform.mParent == null && !g.mDontDestroy) Life.DestroyNow(g);
			mObjects.RemoveAll(g => g.mDestroyed);
			Scene lOld = SceneManager.mActive;
			SceneManager.mActive = new Scene(lIndex);
			Out.WriteLine("[scene] " + mScenes[lIndex].mName);
			mBuilding = true;
			try { mScenes[lIndex].mBuild(); }
			catch (Exception e) { LogException(e); }
			finally { mBuilding = false; }
			List<Behaviour> lNew = new List<Behaviour>();
			foreach (GameObject g in SceneObjects())
				if (g.activeInHierarchy) foreach (Component c in g.mComponents) if (c is Behaviour b && !b.mAwoken) lNew.Add(b);
			foreach (Behaviour b in lNew)
				if (!b.mAwoken && !b.mDestroyed && b.mGameObject.activeInHierarchy) { b.mAwoken = true; Life.Call(b, "Awake"); }
			foreach (Behaviour b in lNew) Life.Activate(b);
			SceneManager.Loaded(lOld);
		}

		internal static void LogException(Exception e)
		{
			string lAt = e.StackTrace?.Split('\n')[0].Trim();
			Out.WriteLine("[exception] " + e.GetType().Name + ": " + e.Message + (string.IsNullOrEmpty(lAt) ? "" : "  " + lAt));
		}
	}
}
