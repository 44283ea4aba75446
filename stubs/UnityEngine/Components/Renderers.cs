// Stand-in for UnityEngine renderers (Renderer, SpriteRenderer, TrailRenderer, MeshRenderer) and Material: plain values, no drawing.
namespace UnityEngine
{
	public class Material : Object
	{
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material;
		public int sortingOrder;
		public string sortingLayerName = "Default";

		public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

		// Drawn by the main camera: enabled on an active object and inside the camera's view.
		public bool isVisible
		{
			get
			{
				Camera lCam = Camera.main;
				if (!enabled || !gameObject.activeInHierarchy || lCam == null) return false;
				Vector3 lMin = lCam.WorldToViewportPoint(bounds.min), lMax = lCam.WorldToViewportPoint(bounds.max);
				return lMax.x >= 0f && lMin.x <= 1f && lMax.y >= 0f && lMin.y <= 1f;
			}
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;

		public override Bounds bounds
		{
			get
			{
				if (sprite == null) return base.bounds;
				Bounds lLocal = sprite.bounds;
				Vector3 lScale = transform.lossyScale;
				Vector3 lSize = Vector3.Scale(lLocal.size, new Vector3(Mathf.Abs(lScale.x), Mathf.Abs(lScale.y), Mathf.Abs(lScale.z)));
				return new Bounds(transform.TransformPoint(lLocal.center), lSize);
			}
		}

		// A fully transparent sprite is not seen.
		internal override string ScreenInfo() => sprite != null && color.a > 0f ? "sprite " + sprite.name : null;
	}

	public class TrailRenderer : Renderer
	{
		public Color startColor = Color.white, endColor = Color.white;

		public void Clear()
		{
		}
	}

	public class MeshRenderer : Renderer
	{
	}
}
