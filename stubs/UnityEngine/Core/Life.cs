// Stand-in for UnityEngine: the object life cycle (Awake/OnEnable/OnDisable/OnDestroy), destruction, cloning, finding.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
namespace UnityEngine
{
	internal static class Life
	{
		const BindingFlags cAll = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<(Type, string), MethodInfo> sMethods = new Dictionary<(Type, string), MethodInfo>();

		internal static MethodInfo FindMethod(Type pType, string pName)
		{
			if (sMethods.TryGetValue((pType, pName), out MethodInfo m)) return m;
			for (Type t = pType; m == null && t != null && t != typeof(Object); t = t.BaseType)
				foreach (MethodInfo mi in t.GetMethods(cAll)) if (mi.Name == pName && mi.GetParameters().Length <= 1 && !mi.IsGenericMethodDefinition) { m = mi; break; }
			return sMethods[(pType, pName)] = m;
		}
		internal static object Invoke(object pTarget, MethodInfo pMethod, object[] pArgs)
		{
			try { return pMethod.Invoke(pTarget, BindingFlags.DoNotWrapExceptions, null, pArgs, null); }
			catch (Exception e) { Headless.LogException(e); return null; }
		}
		// calls a parameterless message method if the component's type has one
		internal static object Call(Component pComp, string pName)
		{
			MethodInfo m = FindMethod(pComp.GetType(), pName);
			return m == null || m.GetParameters().Length != 0 ? null : Invoke(pComp, m, null);
		}

		internal static List<Behaviour> Behaviours(GameObject pRoot, bool pActiveOnly)
		{
			List<Behaviour> l = new List<Behaviour>();
			foreach (Transform t in pRoot.mTransform.SelfAndDescendants())
				if (!pActiveOnly || t.mGameObject.activeInHierarchy) foreach (Component c in t.mGameObject.mComponents) if (c is Behaviour b) l.Add(b);
			return l;
		}
		internal static void Activate(GameObject pRoot)
		{
			if (Headless.mBuilding || pRoot.mAsset) return;
			foreach (Behaviour b in Behaviours(pRoot, true)) Activate(b);
		}
		internal static void Activate(Behaviour b)
		{
			if (Headless.mBuilding || b.mDestroyed || b.mGameObject.mAsset || !b.mGameObject.activeInHierarchy) return;
			if (!b.mAwoken) { b.mAwoken = true; Call(b, "Awake"); }
			if (b.mEnabled && !b.mOnEnabled && !b.mDestroyed && b.mGameObject.activeInHierarchy) { b.mOnEnabled = true; Call(b, "OnEnable"); }
		}
		internal static void Deactivate(GameObject pRoot)
		{
			if (pRoot.mAsset) return;
			foreach (Behaviour b in Behaviours(pRoot, false))
			{
				if (b.mOnEnabled && !b.mDestroyed && !b.mGameObject.activeInHierarchy) { b.mOnEnabled = false; Call(b, "OnDisable"); }
				if (b is MonoBehaviour mb && !b.mGameObject.activeInHierarchy) Coroutine.StopAll(mb);
			}
		}

		internal static void DestroyNow(Object pObj)
		{
			if (pObj.mDestroyed) return;
			if (pObj is GameObject g)
			{
				List<Behaviour> lAll = Behaviours(g, false);
				foreach (Behaviour b in lAll) if (b.mOnEnabled) { b.mOnEnabled = false; Call(b, "OnDisable"); }
				foreach (Behaviour b in lAll) if (b.mAwoken && !b.mDestroyed) Call(b, "OnDestroy");
				if (g.mDestroyed) return;
				foreach (Transform t in g.mTransform.SelfAndDescendants())
				{
					foreach (Component c in t.mGameObject.mComponents) Forget(c);
					t.mGameObject.mDestroyed = true;
				}
				g.mTransform.mParent?.mChildren.Remove(g.mTransform);
			}
			else if (pObj is Component c)
			{
				if (c is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
				if (c is Behaviour b)
				{
					if (b.mOnEnabled) { b.mOnEnabled = false; Call(b, "OnDisable"); }
					if (b.mAwoken && !b.mDestroyed) Call(b, "OnDestroy");
				}
				c.mGameObject.mComponents.Remove(c);
				Forget(c);
			}
			else pObj.mDestroyed = true;
		}
		static void Forget(Component c)
		{
			c.mDestroyed = true;
			if (c is MonoBehaviour mb) Coroutine.StopAll(mb);
		}

		internal static Component AddRaw(GameObject g, Type pType)
		{
			if (typeof(Transform).IsAssignableFrom(pType))
			{
				if (g.mTransform.GetType() == pType) return g.mTransform;
				Transform o = g.mTransform, n = (Transform)Activator.CreateInstance(pType, true);
				n.mGameObject = g;
				n.mParent = o.mParent; n.mChildren = o.mChildren;
				n.mLocalPosition = o.mLocalPosition; n.mLocalRotation = o.mLocalRotation; n.mLocalScale = o.mLocalScale;
				if (o.mParent != null) o.mParent.mChildren[o.mParent.mChildren.IndexOf(o)] = n;
				foreach (Transform ch in n.mChildren) ch.mParent = n;
				g.mComponents[0] = n; g.mTransform = n; o.mDestroyed = true;
				return n;
			}
			Component c = (Component)Activator.CreateInstance(pType, true);
			c.mGameObject = g;
			g.mComponents.Add(c);
			return c;
		}

		// ---- Instantiate ----
		static readonly object sKeep = new object();
		internal static Object Clone(Object pOrig, Transform pParent, bool pWorldStays, Vector3? pPos, Quaternion? pRot)
		{
			if (pOrig == null) throw new ArgumentException("The Object you want to instantiate is null.");
			Dictionary<object, object> lMap = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject lSrc = pOrig is Component oc ? oc.mGameObject : pOrig as GameObject;
			if (lSrc == null)
			{
				Object o = (Object)Activator.CreateInstance(pOrig.GetType(), true);
				lMap[pOrig] = o;
				CopyFields(pOrig, o, typeof(Object), lMap);
				o.name = pOrig.name + "(Clone)";
				return o;
			}
			List<(Component, Component)> lPairs = new List<(Component, Component)>();
			GameObject lRoot = CloneTree(lSrc, lMap, lPairs);
			foreach ((Component a, Component b) in lPairs)
			{
				if (a is Behaviour ba) ((Behaviour)b).mEnabled = ba.mEnabled;
				Type lStop = a is Transform ? typeof(Transform) : a is MonoBehaviour ? typeof(MonoBehaviour) : a is Behaviour ? typeof(Behaviour) : typeof(Component);
				CopyFields(a, b, lStop, lMap);
			}
			lRoot.name = lSrc.name + "(Clone)";
			Transform rt = lRoot.mTransform, st = lSrc.mTransform;
			if (pParent != null)
			{
				rt.mParent = pParent; pParent.mChildren.Add(rt);
				if (pParent.mGameObject.mAsset) foreach (Transform t in rt.SelfAndDescendants()) t.mGameObject.mAsset = true;
			}
			if (pPos != null) { rt.position = pPos.Value; rt.rotation = pRot.Value; }
			else if (pParent == null || pWorldStays) { rt.position = st.position; rt.rotation = st.rotation; }
			if (lRoot.activeInHierarchy) Activate(lRoot);
			return pOrig is Component ? (Object)lMap[pOrig] : lRoot;
		}
		static GameObject CloneTree(GameObject pSrc, Dictionary<object, object> pMap, List<(Component, Component)> pPairs)
		{
			GameObject g = new GameObject(pSrc.name) { tag = pSrc.tag, layer = pSrc.layer, mActiveSelf = pSrc.mActiveSelf };
			pMap[pSrc] = g;
			foreach (Component c in pSrc.mComponents)
			{
				Component n = AddRaw(g, c.GetType());
				n.mGameObject = g;
				pMap[c] = n; pPairs.Add((c, n));
				if (c is Transform t)
				{
					Transform nt = (Transform)n;
					nt.mLocalPosition = t.mLocalPosition; nt.mLocalRotation = t.mLocalRotation; nt.mLocalScale = t.mLocalScale;
					foreach (Transform ch in t.mChildren)
					{
						GameObject cg = CloneTree(ch.mGameObject, pMap, pPairs);
						cg.mTransform.mParent = nt; nt.mChildren.Add(cg.mTransform);
					}
				}
			}
			return g;
		}
		/// <summary>
		/// Every instance field not marked [NonSerialized] is copied, private and delegate fields
		/// included. Unity's Instantiate copies only serialised fields, so there private fields
		/// without [SerializeField] keep their initial values.
		/// </summary>
		static void CopyFields(object pFrom, object pTo, Type pStop, Dictionary<object, object> pMap)
		{
			for (Type t = pFrom.GetType(); t != null && t != pStop && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(cAll))
				{
					if (f.IsDefined(typeof(NonSerializedAttribute))) continue;
					object v = CopyValue(f.GetValue(pFrom), pMap);
					if (v != sKeep) f.SetValue(pTo, v);
				}
		}
		static object CopyValue(object v, Dictionary<object, object> pMap)
		{
			if (v == null) return null;
			if (v is Object o) return pMap.TryGetValue(o, out object m) ? m : o;
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType) return v;
			if (pMap.TryGetValue(v, out object lDone)) return lDone;
			if (v is Delegate d)
			{
				Delegate r = null;
				foreach (Delegate one in d.GetInvocationList())
				{
					object nt = Closure(one.Target, pMap);
					r = Delegate.Combine(r, ReferenceEquals(nt, one.Target) ? one : Delegate.CreateDelegate(one.GetType(), nt, one.Method));
				}
				return r;
			}
			if (v is Array a)
			{
				Array r = Array.CreateInstance(t.GetElementType(), a.Length);
				pMap[v] = r;
				for (int i = 0; i < a.Length; i++) { object e = CopyValue(a.GetValue(i), pMap); r.SetValue(e == sKeep ? a.GetValue(i) : e, i); }
				return r;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList r = (IList)Activator.CreateInstance(t);
				pMap[v] = r;
				foreach (object e in (IList)v) { object n = CopyValue(e, pMap); r.Add(n == sKeep ? e : n); }
				return r;
			}
			if (t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly)
			{
				object r = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
				pMap[v] = r;
				CopyFields(v, r, typeof(object), pMap);
				return r;
			}
			return sKeep;
		}

		// A listener's target (a component, or a lambda's captured variables) that points into the copied tree points
		// at the clone, as Unity's persistent listeners do; otherwise the target is kept.
		static object Closure(object c, Dictionary<object, object> pMap)
		{
			if (c is Object o) return pMap.TryGetValue(o, out object m) ? m : o;
			if (c == null || !c.GetType().IsDefined(typeof(CompilerGeneratedAttribute), false)) return c;
			if (pMap.TryGetValue(c, out object lDone)) return lDone;
			object r = null;
			foreach (FieldInfo f in c.GetType().GetFields(cAll))
			{
				object v = f.GetValue(c), n = Closure(v, pMap);
				if (ReferenceEquals(v, n)) continue;
				if (r == null)
				{
					r = RuntimeHelpers.GetUninitializedObject(c.GetType());
					foreach (FieldInfo g in c.GetType().GetFields(cAll)) g.SetValue(r, g.GetValue(c));
					pMap[c] = r;
				}
				f.SetValue(r, n);
			}
			return r ?? c;
		}

		// ---- finding ----
		internal static IEnumerable<Object> FindAll(Type pType, bool pIncludeInactive)
		{
			foreach (GameObject g in Headless.SceneObjects())
			{
				if (!pIncludeInactive && !g.activeInHierarchy) continue;
				if (pType.IsInstanceOfType(g)) yield return g;
				else foreach (Component c in g.mComponents.ToArray()) if (pType.IsInstanceOfType(c)) yield return c;
			}
		}
		internal static GameObject FindPath(string pPath)
		{
			string[] lParts = pPath.TrimStart('/').Split('/');
			foreach (GameObject g in Headless.SceneObjects())
			{
				if (g.name != lParts[lParts.Length - 1] || !g.activeInHierarchy) continue;
				Transform t = g.mTransform.mParent;
				int i = lParts.Length - 2;
				for (; i >= 0 && t != null && t.mGameObject.name == lParts[i]; i--) t = t.mParent;
				if (i < 0 && (!pPath.StartsWith("/") || t == null)) return g;
			}
			return null;
		}
	}
}
