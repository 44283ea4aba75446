// Stand-in for UnityEngine.RectTransform and RectTransformUtility: stored anchors, pivot and size; rect and anchored position worked out from the parent's rect as Unity does.
namespace UnityEngine
{
	public class RectTransform : Transform
	{
		public Vector2 anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f), sizeDelta = new Vector2(100f, 100f), pivot = new Vector2(0.5f, 0.5f);

		static Vector2 Mul(Vector2 a, Vector2 b) => new Vector2(a.x * b.x, a.y * b.y);

		// A root canvas covers the screen.
		public Rect rect
		{
			get
			{
				Vector2 lS = sizeDelta;
				if (parent is RectTransform lP) { Rect lR = lP.rect; lS += Mul(anchorMax - anchorMin, new Vector2(lR.width, lR.height)); }
				else if (GetComponent<Canvas>() != null) lS = new Vector2(Screen.width, Screen.height);
				return new Rect(-pivot.x * lS.x, -pivot.y * lS.y, lS.x, lS.y);
			}
		}

		// Where anchoredPosition (0,0) lies in the parent's space.
		Vector2 AnchorRef()
		{
			if (!(parent is RectTransform lP)) return Vector2.zero;
			Rect lR = lP.rect;
			return new Vector2(lR.x, lR.y) + Mul(anchorMin + Mul(anchorMax - anchorMin, pivot), new Vector2(lR.width, lR.height));
		}

		public Vector2 anchoredPosition
		{
			get { Vector3 lP = localPosition; return new Vector2(lP.x, lP.y) - AnchorRef(); }
			set { Vector2 lA = AnchorRef() + value; localPosition = new Vector3(lA.x, lA.y, localPosition.z); }
		}

		public Vector2 offsetMin
		{
			get => anchoredPosition - Mul(sizeDelta, pivot);
			set { Vector2 lD = value - offsetMin; sizeDelta -= lD; anchoredPosition += Mul(lD, Vector2.one - pivot); }
		}

		public Vector2 offsetMax
		{
			get => anchoredPosition + Mul(sizeDelta, Vector2.one - pivot);
			set { Vector2 lD = value - offsetMax; sizeDelta += lD; anchoredPosition += Mul(lD, pivot); }
		}
	}

	public static class RectTransformUtility
	{
		// Canvases are not pixel perfect here, so the rect is returned as it is.
		public static Rect PixelAdjustRect(RectTransform pRect, Canvas pCanvas) => pRect.rect;

		public static Vector2 WorldToScreenPoint(Camera pCam, Vector3 pWorld)
		{
			if (pCam == null) return new Vector2(pWorld.x, pWorld.y);
			Vector3 lS = pCam.WorldToScreenPoint(pWorld);
			return new Vector2(lS.x, lS.y);
		}

		// Without a camera (overlay canvas) screen pixels are world units; the point is taken onto the rect's plane.
		public static bool ScreenPointToLocalPointInRectangle(RectTransform pRect, Vector2 pScreen, Camera pCam, out Vector2 pLocal)
		{
			float lZ = pRect.position.z;
			Vector3 lW = pCam == null ? new Vector3(pScreen.x, pScreen.y, lZ) : pCam.ScreenToWorldPoint(new Vector3(pScreen.x, pScreen.y, lZ - pCam.transform.position.z));
			Vector3 lL = pRect.InverseTransformPoint(lW);
			pLocal = new Vector2(lL.x, lL.y);
			return true;
		}
	}
}
