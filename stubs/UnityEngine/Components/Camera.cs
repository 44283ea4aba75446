// Stand-in for UnityEngine.Camera: an orthographic 2D camera looking down +z onto the 1920x1080 screen.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		public float nearClipPlane = 0.3f, farClipPlane = 1000f;
		public Matrix4x4 projectionMatrix = Matrix4x4.identity;

		public float aspect => (float)Screen.width / Screen.height;

		// The enabled camera tagged MainCamera, else the first camera.
		public static Camera main
		{
			get
			{
				Camera lFirst = null;
				foreach (Camera lCam in Object.FindObjectsOfType<Camera>())
				{
					if (lCam.enabled && lCam.CompareTag("MainCamera")) return lCam;
					if (lFirst == null) lFirst = lCam;
				}
				// With no enabled camera tagged MainCamera, this stub falls back to the first
				// camera found, even a disabled one, where Unity returns null.
				return lFirst;
			}
		}

		public Vector3 ScreenToWorldPoint(Vector3 pPos) => ViewportToWorldPoint(ScreenToViewportPoint(pPos));
		public Vector3 WorldToScreenPoint(Vector3 pPos) => ViewportToScreenPoint(WorldToViewportPoint(pPos));
		public Vector3 ScreenToViewportPoint(Vector3 pPos) => new Vector3(pPos.x / Screen.width, pPos.y / Screen.height, pPos.z);
		public Vector3 ViewportToScreenPoint(Vector3 pPos) => new Vector3(pPos.x * Screen.width, pPos.y * Screen.height, pPos.z);

		public Vector3 ViewportToWorldPoint(Vector3 pPos)
		{
			Vector3 lCam = transform.position;
			return new Vector3(lCam.x + (pPos.x * 2f - 1f) * orthographicSize * aspect, lCam.y + (pPos.y * 2f - 1f) * orthographicSize, lCam.z + pPos.z);
		}

		public Vector3 WorldToViewportPoint(Vector3 pPos)
		{
			Vector3 lCam = transform.position;
			return new Vector3(((pPos.x - lCam.x) / (orthographicSize * aspect) + 1f) / 2f, ((pPos.y - lCam.y) / orthographicSize + 1f) / 2f, pPos.z - lCam.z);
		}
	}
}
