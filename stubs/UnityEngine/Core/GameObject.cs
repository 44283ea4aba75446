// Stand-in for UnityEngine: GameObject (components, activation, tags, messages, Find).
using System;
using System.Collections.Generic;
using System.Reflection;
namespace UnityEngine
{
	/// <summary>
	/// Holds a game object's component list, with its Transform first, and registers the object
	/// with Headless. Activation changes and component adds go through Life, so Awake, OnEnable and
	/// OnDisable fire.
	/// </summary>
	public sealed class GameObject : Object
	{
		internal List<Component> mComponents = new List<Component>();
		internal Transform mTransform;
		internal bool mActiveSelf = true, mAsset, mDontDestroy;
		/// <summary>
		/// Any string is accepted here, while Unity throws when the tag is not defined.
		/// </summary>
		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string pName, params Type[] pComponents)
		{
			name = pName;
			mTransform = new Transform();
			mTransform.mGameObject = this;
			mComponents.Add(mTransform);
			Headless.mObjects.Add(this);
			foreach (Type t in pComponents) AddComponent(t);
		}

		public Transform transform => mTransform;
		public GameObject gameObject => this;
		public bool activeSelf => mActiveSelf;
		public bool activeInHierarchy => mActiveSelf && (mTransform.mParent == null || mTransform.mParent.mGameObject.activeInHierarchy);
		public bool CompareTag(string pTag) => tag == pTag;

		public void SetActive(bool pValue)
		{
			if (mActiveSelf == pValue) return;
			bool lWas = activeInHierarchy;
			mActiveSelf = pValue;
			bool lNow = activeInHierarchy;
			if (lWas && !lNow) Life.Deactivate(this);
			else if (!lWas && lNow) Life.Activate(this);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type pType)
		{
			foreach (RequireComponent r in pType.GetCustomAttributes<RequireComponent>(true))
				if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
			Component c = Life.AddRaw(this, pType);
			if (c is Behaviour b && activeInHierarchy) Life.Activate(b);
			return c;
		}

		public T GetComponent<T>() { foreach (Component c in mComponents) if (c is T t) return t; return default; }
		public Component GetComponent(Type pType) { foreach (Component c in mComponents) if (pType.IsInstanceOfType(c)) return c; return null; }
		public T[] GetComponents<T>() { List<T> l = new List<T>(); foreach (Component c in mComponents) if (c is T t) l.Add(t); return l.ToArray(); }

		IEnumerable<GameObject> Tree(bool pIncludeInactive)
		{
			foreach (Transform t in mTransform.SelfAndDescendants())
				if (pIncludeInactive || t.mGameObject.activeInHierarchy) yield return t.mGameObject;
		}
		public T GetComponentInChildren<T>(bool pIncludeInactive = false)
		{
			foreach (GameObject g in Tree(pIncludeInactive)) foreach (Component c in g.mComponents) if (c is T t) return t;
			return default;
		}
		public T[] GetComponentsInChildren<T>(bool pIncludeInactive = false)
		{
			List<T> l = new List<T>();
			foreach (GameObject g in Tree(pIncludeInactive)) foreach (Component c in g.mComponents) if (c is T t) l.Add(t);
			return l.ToArray();
		}
		public T GetComponentInParent<T>(bool pIncludeInactive = false)
		{
			for (Transform p = mTransform; p != null; p = p.mParent)
				if (pIncludeInactive || p.mGameObject.activeInHierarchy) foreach (Component c in p.mGameObject.mComponents) if (c is T t) return t;
			return default;
		}

		public void SendMessage(string pName, object pArg = null, SendMessageOptions pOpt = SendMessageOptions.RequireReceiver)
		{
			bool lFound = false;
			// This stub sends the message to inactive objects too, unlike Unity, which sends no
			// messages to inactive objects.
			foreach (Component c in mComponents.ToArray())
			{
				if (c is not MonoBehaviour) continue;
				MethodInfo m = Life.FindMethod(c.GetType(), pName);
				if (m == null) continue;
				lFound = true;
				Life.Invoke(c, m, m.GetParameters().Length == 0 ? null : new[] { pArg });
			}
			if (!lFound && pOpt == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + pName + " has no receiver!");
		}
		public void SendMessage(string pName, SendMessageOptions pOpt) => SendMessage(pName, null, pOpt);

		public static GameObject Find(string pName) => Life.FindPath(pName);
	}
}
