// Stand-in for UnityEngine 2D physics: colliders with shapes placed by their transform, point queries, contact messages; no simulation.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public abstract class Collider2D : Behaviour
	{
		public Vector2 offset;
		public bool isTrigger;

		// World-space box of the shape; empty while the collider is off, as in Unity.
		public Bounds bounds
		{
			get
			{
				if (!isActiveAndEnabled) return new Bounds();
				Bounds lBounds = new Bounds(transform.TransformPoint(LocalCorners()[0]), Vector3.zero);
				foreach (Vector2 lCorner in LocalCorners()) lBounds.Encapsulate(transform.TransformPoint(lCorner));
				return lBounds;
			}
		}

		internal abstract Vector2[] LocalCorners();
		internal abstract bool ContainsLocal(Vector2 pPoint);

		public bool OverlapPoint(Vector2 pPoint) => isActiveAndEnabled && ContainsLocal(transform.InverseTransformPoint(pPoint));
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;

		internal override Vector2[] LocalCorners() => new[] { offset - size / 2f, offset + size / 2f, offset + new Vector2(size.x, -size.y) / 2f, offset + new Vector2(-size.x, size.y) / 2f };

		internal override bool ContainsLocal(Vector2 pPoint) => Mathf.Abs(pPoint.x - offset.x) <= size.x / 2f && Mathf.Abs(pPoint.y - offset.y) <= size.y / 2f;
	}

	public class PolygonCollider2D : Collider2D
	{
		public Vector2[] points = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };

		internal override Vector2[] LocalCorners() => points.Select(p => p + offset).ToArray();

		// Even-odd rule over the outline.
		internal override bool ContainsLocal(Vector2 pPoint)
		{
			bool lIn = false;
			Vector2[] lPts = LocalCorners();
			for (int i = 0, j = lPts.Length - 1; i < lPts.Length; j = i++)
			{
				if ((lPts[i].y > pPoint.y) != (lPts[j].y > pPoint.y) &&
					pPoint.x < (lPts[j].x - lPts[i].x) * (pPoint.y - lPts[i].y) / (lPts[j].y - lPts[i].y) + lPts[i].x)
					lIn = !lIn;
			}
			return lIn;
		}
	}

	// A body makes its object's colliders report contacts (OnCollisionEnter2D); nothing is pushed or simulated.
	public class Rigidbody2D : Component
	{
		public Rigidbody2D() { Headless.AddFrameHook(Physics2D.Contacts, Physics2D.ClearContacts); }
	}

	public class Collision2D
	{
		public Collider2D collider, otherCollider;
		public GameObject gameObject => collider.gameObject;
	}

	public struct RaycastHit2D
	{
		public Collider2D collider;
		public Vector2 point;
		public float distance;
		public Transform transform => collider != null ? collider.transform : null;

		public static implicit operator bool(RaycastHit2D pHit) => pHit.collider != null;
	}

	public static class Physics2D
	{
		// Active colliders containing the point, nearest the camera (lowest z) first.
		internal static List<Collider2D> CollidersAt(Vector2 pPoint) =>
			Object.FindObjectsOfType<Collider2D>().Where(c => c.OverlapPoint(pPoint)).OrderBy(c => c.transform.position.z).ToList();

		// Only the point form (zero direction) is used: every collider at the origin.
		public static RaycastHit2D[] RaycastAll(Vector2 pOrigin, Vector2 pDirection) =>
			CollidersAt(pOrigin).Select(c => new RaycastHit2D { collider = c, point = pOrigin }).ToArray();

		static HashSet<(Collider2D, Collider2D)> sContacts = new HashSet<(Collider2D, Collider2D)>();
		internal static void ClearContacts() => sContacts.Clear();

		// Each frame after Update: a collider on a body that begins to overlap another solid collider sends
		// OnCollisionEnter2D to both objects, each told the other's collider.
		internal static void Contacts()
		{
			List<Collider2D> lAll = Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled && !c.isTrigger).ToList();
			HashSet<(Collider2D, Collider2D)> lNow = new HashSet<(Collider2D, Collider2D)>();
			foreach (Collider2D a in lAll.Where(c => c.GetComponent<Rigidbody2D>() != null))
				foreach (Collider2D b in lAll)
					if (b.gameObject != a.gameObject && !lNow.Contains((b, a)) && a.bounds.Intersects(b.bounds)) lNow.Add((a, b));
			foreach ((Collider2D a, Collider2D b) in lNow)
				if (!sContacts.Contains((a, b)) && !sContacts.Contains((b, a)))
				{
					a.SendMessage("OnCollisionEnter2D", new Collision2D { collider = b, otherCollider = a }, SendMessageOptions.DontRequireReceiver);
					b.SendMessage("OnCollisionEnter2D", new Collision2D { collider = a, otherCollider = b }, SendMessageOptions.DontRequireReceiver);
				}
			sContacts = lNow;
		}

		// Only colliders on a body report contacts and the callers' colliders have none, so nothing is kept.
		public static void IgnoreCollision(Collider2D pA, Collider2D pB)
		{
		}
	}
}
