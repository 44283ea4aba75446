// Stand-in for UnityEngine: Coroutine, yield instructions and the coroutine scheduler.
using System;
using System.Collections;
using System.Collections.Generic;
namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour mOwner;
		internal List<IEnumerator> mStack = new List<IEnumerator>();
		internal object mWait;
		internal double mUntil;
		internal bool mDone;
		internal int mFrame;

		internal static Coroutine Start(MonoBehaviour pOwner, IEnumerator pRoutine)
		{
			if (pRoutine == null) throw new NullReferenceException("routine is null");
			if (!pOwner.mGameObject.activeInHierarchy || pOwner.mGameObject.mAsset)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + pOwner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { mOwner = pOwner };
			c.mStack.Add(pRoutine);
			Headless.mCoroutines.Add(c);
			c.Resume();
			return c;
		}

		void Resume()
		{
			mFrame = Time.frameCount;
			while (mStack.Count > 0 && !mDone)
			{
				IEnumerator e = mStack[mStack.Count - 1];
				bool lMore;
				try { lMore = e.MoveNext(); }
				catch (Exception ex) { Headless.LogException(ex); break; }
				if (!lMore) { mStack.RemoveAt(mStack.Count - 1); continue; }
				object y = e.Current;
				if (y is IEnumerator ie) { mStack.Add(ie); continue; }
				if (y is Coroutine yc && yc.mDone) continue;
				mWait = y;
				if (y is WaitForSeconds w) mUntil = Time.mTime + w.mSeconds;
				return;
			}
			if (mDone) return;
			mDone = true;
			// a coroutine waiting on this one goes on at once, as in Unity
			foreach (Coroutine c in Headless.mCoroutines.ToArray()) if (!c.mDone && c.mWait == this) c.Resume();
		}

		bool Ready()
		{
			if (mFrame == Time.frameCount) return false;
			if (mWait is WaitForSeconds) return Time.mTime >= mUntil - 1e-5;
			if (mWait is Coroutine c) return c.mDone;
			return true;
		}

		internal static void RunAll()
		{
			foreach (Coroutine c in Headless.mCoroutines.ToArray())
				if (!c.mDone && c.Ready()) c.Resume();
			Headless.mCoroutines.RemoveAll(c => c.mDone);
		}

		internal static void StopAll(MonoBehaviour pOwner)
		{
			foreach (Coroutine c in Headless.mCoroutines) if (ReferenceEquals(c.mOwner, pOwner)) c.mDone = true;
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float mSeconds;
		public WaitForSeconds(float pSeconds) { mSeconds = pSeconds; }
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public virtual void Reset() { }
	}
	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> mCond;
		public WaitUntil(Func<bool> pCond) { mCond = pCond; }
		public override bool keepWaiting => !mCond();
	}
	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> mCond;
		public WaitWhile(Func<bool> pCond) { mCond = pCond; }
		public override bool keepWaiting => mCond();
	}
}
