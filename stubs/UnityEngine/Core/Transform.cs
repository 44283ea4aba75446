// Stand-in for UnityEngine: Transform (hierarchy, local/world position, rotation, scale).
using System.Collections;
using System.Collections.Generic;
namespace UnityEngine
{
	public enum Space { World, Self }

	public class Transform : Component, IEnumerable
	{
		internal Transform mParent;
		internal List<Transform> mChildren = new List<Transform>();
		internal Vector3 mLocalPosition;
		internal Quaternion mLocalRotation = Quaternion.identity;
		internal Vector3 mLocalScale = Vector3.one;
		protected internal Transform() { }

		public Vector3 localPosition { get => mLocalPosition; set => mLocalPosition = value; }
		public Quaternion localRotation { get => mLocalRotation; set => mLocalRotation = value; }
		public Vector3 localScale { get => mLocalScale; set => mLocalScale = value; }
		public Vector3 localEulerAngles { get => mLocalRotation.eulerAngles; set => mLocalRotation = Quaternion.Euler(value); }
		public Vector3 position
		{
			get => mParent == null ? mLocalPosition : mParent.TransformPoint(mLocalPosition);
			set => mLocalPosition = mParent == null ? value : mParent.InverseTransformPoint(value);
		}
		public Quaternion rotation
		{
			get => mParent == null ? mLocalRotation : mParent.rotation * mLocalRotation;
			set => mLocalRotation = mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value;
		}
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 lossyScale => mParent == null ? mLocalScale : Vector3.Scale(mParent.lossyScale, mLocalScale);
		public Vector3 right => rotation * Vector3.right;
		public Vector3 up => rotation * Vector3.up;

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 l = mLocalPosition + mLocalRotation * Vector3.Scale(mLocalScale, p);
			return mParent == null ? l : mParent.TransformPoint(l);
		}
		public Vector3 TransformPoint(float x, float y, float z) => TransformPoint(new Vector3(x, y, z));
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (mParent != null) p = mParent.InverseTransformPoint(p);
			return Div(Quaternion.Inverse(mLocalRotation) * (p - mLocalPosition), mLocalScale);
		}
		static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);


		public void Translate(Vector3 v, Space pSpace = Space.Self) { position += pSpace == Space.Self ? rotation * v : v; }
		void Rotate(Quaternion q, Space pSpace) { if (pSpace == Space.Self) mLocalRotation = mLocalRotation * q; else rotation = q * rotation; }
		public void Rotate(Vector3 pEuler, Space pSpace = Space.Self) => Rotate(Quaternion.Euler(pEuler), pSpace);
		public void Rotate(float x, float y, float z, Space pSpace = Space.Self) => Rotate(Quaternion.Euler(x, y, z), pSpace);
		public void Rotate(Vector3 pAxis, float pAngle, Space pSpace = Space.Self) => Rotate(Quaternion.AngleAxis(pAngle, pAxis), pSpace);

		public Transform parent { get => mParent; set => SetParent(value, true); }
		public Transform root { get { Transform t = this; while (t.mParent != null) t = t.mParent; return t; } }
		public int childCount => mChildren.Count;
		public Transform GetChild(int i) => mChildren[i];
		/// <summary>
		/// Iterates over a copy of the child list, so children that are reparented during a foreach
		/// are still visited. Unity's enumerator reads the live list by index.
		/// </summary>
		public IEnumerator GetEnumerator() => new List<Transform>(mChildren).GetEnumerator();

		public void SetParent(Transform pParent) => SetParent(pParent, true);
		public void SetParent(Transform pParent, bool pWorldPositionStays)
		{
			if (pParent is not null && pParent.mDestroyed) pParent = null;
			if (ReferenceEquals(pParent, mParent)) return;
			Vector3 lPos = position, lScale = lossyScale; Quaternion lRot = rotation;
			bool lWas = mGameObject.activeInHierarchy;
			mParent?.mChildren.Remove(this);
			mParent = pParent;
			pParent?.mChildren.Add(this);
			if (pWorldPositionStays)
			{
				position = lPos; rotation = lRot;
				mLocalScale = pParent == null ? lScale : Div(lScale, pParent.lossyScale);
			}
			if (pParent != null && pParent.mGameObject.mAsset) foreach (Transform t in SelfAndDescendants()) t.mGameObject.mAsset = true;
			bool lNow = mGameObject.activeInHierarchy;
			if (lWas && !lNow) Life.Deactivate(mGameObject);
			else if (!lWas && lNow) Life.Activate(mGameObject);
		}

		List<Transform> Siblings()
		{
			if (mParent != null) return mParent.mChildren;
			List<Transform> l = new List<Transform>();
			foreach (GameObject g in Headless.mObjects) if (g.mTransform.mParent == null) l.Add(g.mTransform);
			return l;
		}
		public int GetSiblingIndex() => Siblings().IndexOf(this);

		public Transform Find(string pPath)
		{
			Transform t = this;
			foreach (string lPart in pPath.Split('/'))
			{
				Transform lNext = null;
				foreach (Transform c in t.mChildren) if (c.mGameObject.name == lPart) { lNext = c; break; }
				if (lNext == null) return null;
				t = lNext;
			}
			return t;
		}

		internal List<Transform> SelfAndDescendants()
		{
			List<Transform> l = new List<Transform>(); Collect(l); return l;
		}
		void Collect(List<Transform> l) { l.Add(this); foreach (Transform c in mChildren) c.Collect(l); }
	}
}
