// Stand-in for Lean Pool: LeanPool reuses despawned clones and calls IPoolable on them.
using System.Collections.Generic;
using UnityEngine;

namespace Lean.Pool
{
	public interface IPoolable
	{
		void OnSpawn();
		void OnDespawn();
	}

	public static class LeanPool
	{
		static readonly Dictionary<GameObject, List<GameObject>> sFree = new Dictionary<GameObject, List<GameObject>>();
		static readonly Dictionary<GameObject, GameObject> sPrefabOf = new Dictionary<GameObject, GameObject>();
		static readonly Dictionary<GameObject, float> sDelayed = new Dictionary<GameObject, float>();
		static bool sHooked;

		public static GameObject Spawn(GameObject pPrefab, Vector3 pPos, Quaternion pRot, Transform pParent = null)
		{
			// Pools here are only dictionaries keyed by prefab, with no capacity or preload
			// settings; Lean Pool instead makes a LeanGameObjectPool object in the scene for each
			// prefab it spawns.
			if (!sHooked) { sHooked = true; Headless.AddFrameHook(Update, Clear); }
			GameObject lClone = null;
			if (sFree.TryGetValue(pPrefab, out List<GameObject> lFree))
				while (lClone == null && lFree.Count > 0) { lClone = lFree[lFree.Count - 1]; lFree.RemoveAt(lFree.Count - 1); }
			if (lClone == null)
			{
				lClone = Object.Instantiate(pPrefab, pPos, pRot, pParent);
				sPrefabOf[lClone] = pPrefab;
			}
			else
			{
				lClone.transform.SetParent(pParent, false);
				lClone.transform.position = pPos;
				lClone.transform.rotation = pRot;
				lClone.SetActive(true);
			}
			foreach (IPoolable lPoolable in lClone.GetComponents<IPoolable>()) lPoolable.OnSpawn();
			return lClone;
		}

		public static void Despawn(GameObject pClone, float pDelay = 0)
		{
			if (pDelay > 0) { sDelayed[pClone] = pDelay; return; }
			sDelayed.Remove(pClone);
			if (!sPrefabOf.TryGetValue(pClone, out GameObject lPrefab)) { Object.Destroy(pClone); return; }
			if (!pClone.activeSelf) return;
			foreach (IPoolable lPoolable in pClone.GetComponents<IPoolable>()) lPoolable.OnDespawn();
			pClone.SetActive(false);
			if (!sFree.ContainsKey(lPrefab)) sFree[lPrefab] = new List<GameObject>();
			sFree[lPrefab].Add(pClone);
		}

		static void Update()
		{
			foreach (GameObject lClone in new List<GameObject>(sDelayed.Keys))
			{
				if (!sDelayed.ContainsKey(lClone)) continue;
				if (lClone == null) { sDelayed.Remove(lClone); continue; }
				sDelayed[lClone] -= Time.deltaTime;
				if (sDelayed[lClone] <= 0) Headless.Guard(() => Despawn(lClone));
			}
		}

		static void Clear() { sFree.Clear(); sPrefabOf.Clear(); sDelayed.Clear(); }
	}
}

namespace Lean.Common
{
	// Lean Pool's shared helpers live here; the game only names the namespace.
	internal static class LeanHelper { }
}
