// Stand-in for UnityEngine: Object (destroy, instantiate, find), Component, Behaviour, MonoBehaviour (coroutines).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
namespace UnityEngine
{
	public class Object
	{
		static int sNextId;
		internal int mId = ++sNextId;
		internal bool mDestroyed;
		internal bool mDestroyQueued;
		string mName;
		public string name
		{
			get => this is Component c ? (c.mGameObject != null ? c.mGameObject.name : null) : mName;
			set { if (this is Component c) c.mGameObject.name = value; else mName = value; }
		}

		public static bool operator ==(Object a, Object b)
		{
			if (a is null) return b is null || b.mDestroyed;
			if (b is null) return a.mDestroyed;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => o is not null && !o.mDestroyed;
		public override bool Equals(object o) => o is Object ob ? this == ob : o is null && mDestroyed;
		public override int GetHashCode() => mId;
		public override string ToString() => this ? name + " (" + GetType().FullName + ")" : "null";

		public static void Destroy(Object pObj, float pDelay = 0)
		{
			if (pObj is null || pObj.mDestroyed) return;
			if (pDelay > 0) { Headless.mDelayedDestroys.Add((pObj, Time.time + pDelay)); return; }
			if (pObj.mDestroyQueued) return;
			pObj.mDestroyQueued = true;
			if (pObj is GameObject g) foreach (Transform t in g.transform.SelfAndDescendants()) t.gameObject.mDestroyQueued = true;
			Headless.mDestroyQueue.Add(pObj);
		}
		public static void DontDestroyOnLoad(Object pObj)
		{
			GameObject g = pObj is Component c ? c.gameObject : pObj as GameObject;
			// The flag goes on the root of a child's hierarchy. Unity only logs a warning for an
			// object that is not a root and keeps nothing.
			if (g != null) g.transform.root.gameObject.mDontDestroy = true;
		}

		public static T Instantiate<T>(T pOriginal) where T : Object => (T)Life.Clone(pOriginal, null, false, null, null);
		public static T Instantiate<T>(T pOriginal, Transform pParent) where T : Object => (T)Life.Clone(pOriginal, pParent, false, null, null);
		public static T Instantiate<T>(T pOriginal, Transform pParent, bool pWorldStays) where T : Object => (T)Life.Clone(pOriginal, pParent, pWorldStays, null, null);
		public static T Instantiate<T>(T pOriginal, Vector3 pPos, Quaternion pRot) where T : Object => (T)Life.Clone(pOriginal, null, true, pPos, pRot);
		public static T Instantiate<T>(T pOriginal, Vector3 pPos, Quaternion pRot, Transform pParent) where T : Object => (T)Life.Clone(pOriginal, pParent, true, pPos, pRot);

		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static Object FindObjectOfType(Type pType) { foreach (Object o in Life.FindAll(pType, false)) return o; return null; }
		public static T[] FindObjectsOfType<T>(bool pIncludeInactive = false) where T : Object { List<T> l = new List<T>(); foreach (Object o in Life.FindAll(typeof(T), pIncludeInactive)) l.Add((T)o); return l.ToArray(); }
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Component : Object
	{
		internal GameObject mGameObject;
		public GameObject gameObject => mGameObject;
		public Transform transform => mGameObject.transform;
		public string tag { get => mGameObject.tag; set => mGameObject.tag = value; }
		public bool CompareTag(string pTag) => mGameObject.CompareTag(pTag);
		internal virtual string ScreenInfo() => null;

		public T GetComponent<T>() => mGameObject.GetComponent<T>();
		public Component GetComponent(Type pType) => mGameObject.GetComponent(pType);
		public T[] GetComponents<T>() => mGameObject.GetComponents<T>();
		public T GetComponentInChildren<T>(bool pIncludeInactive = false) => mGameObject.GetComponentInChildren<T>(pIncludeInactive);
		public T[] GetComponentsInChildren<T>(bool pIncludeInactive = false) => mGameObject.GetComponentsInChildren<T>(pIncludeInactive);
		public T GetComponentInParent<T>(bool pIncludeInactive = false) => mGameObject.GetComponentInParent<T>(pIncludeInactive);
		public void SendMessage(string pName, object pArg = null, SendMessageOptions pOpt = SendMessageOptions.RequireReceiver) => mGameObject.SendMessage(pName, pArg, pOpt);
		public void SendMessage(string pName, SendMessageOptions pOpt) => mGameObject.SendMessage(pName, null, pOpt);
	}

	public class Behaviour : Component
	{
		internal bool mEnabled = true;
		internal bool mAwoken, mOnEnabled, mStarted;
		public bool enabled
		{
			get => mEnabled;
			set
			{
				if (mEnabled == value) return;
				mEnabled = value;
				if (mDestroyed || !mAwoken || !mGameObject.activeInHierarchy) return;
				if (value && !mOnEnabled) { mOnEnabled = true; Life.Call(this, "OnEnable"); }
				else if (!value && mOnEnabled) { mOnEnabled = false; Life.Call(this, "OnDisable"); }
			}
		}
		public bool isActiveAndEnabled => mEnabled && mGameObject != null && mGameObject.activeInHierarchy && mAwoken;
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator pRoutine) => Coroutine.Start(this, pRoutine);
		public Coroutine StartCoroutine(string pMethod, object pArg = null)
		{
			MethodInfo m = Life.FindMethod(GetType(), pMethod);
			object r = m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { pArg });
			return Coroutine.Start(this, (IEnumerator)r);
		}
		public void StopCoroutine(Coroutine pRoutine) { if (pRoutine != null) pRoutine.mDone = true; }
		public void StopAllCoroutines() => Coroutine.StopAll(this);
	}
}
