// Stand-in for UnityEngine: TextAsset, Texture, Texture2D, Sprite.
using System;
using System.Text;
namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] mBytes;
		public TextAsset() : this("") { }
		public TextAsset(string pText) { mBytes = Encoding.UTF8.GetBytes(pText); }
		internal TextAsset(byte[] pBytes) { mBytes = pBytes; }
		public string text => Encoding.UTF8.GetString(mBytes);
		public override string ToString() => text;
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		Color[] mPixels;
		public Texture2D(int pWidth, int pHeight)
		{
			width = pWidth; height = pHeight; name = "";
			mPixels = new Color[pWidth * pHeight];
		}
		/// <summary>
		/// Out-of-range coordinates are clamped to the edge whatever the wrap mode, whereas Unity's
		/// GetPixel follows the texture's wrap mode.
		/// </summary>
		public Color GetPixel(int x, int y) => mPixels[Math.Clamp(y, 0, height - 1) * width + Math.Clamp(x, 0, width - 1)];
		public void SetPixels(Color[] pColors) { Array.Copy(pColors, mPixels, Math.Min(pColors.Length, mPixels.Length)); }
		public Color GetPixelBilinear(float u, float v)
		{
			float x = u * width - 0.5f, y = v * height - 0.5f;
			int x0 = (int)Math.Floor(x), y0 = (int)Math.Floor(y);
			float fx = x - x0, fy = y - y0;
			Color a = Color.Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), fx), b = Color.Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), fx);
			return Color.Lerp(a, b, fy);
		}
		/// <summary>
		/// Does nothing here, while Unity uploads the changed pixels to the GPU.
		/// </summary>
		public void Apply() { }
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; } = 100;
		public Bounds bounds => new Bounds(new Vector3((rect.width / 2 - pivot.x) / pixelsPerUnit, (rect.height / 2 - pivot.y) / pixelsPerUnit), new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit));
		// pPivot is normalised (0..1) as in Unity; Sprite.pivot is in pixels
		public static Sprite Create(Texture2D pTexture, Rect pRect, Vector2 pPivot, float pPixelsPerUnit = 100)
			=> new Sprite { texture = pTexture, rect = pRect, pivot = new Vector2(pPivot.x * pRect.width, pPivot.y * pRect.height), pixelsPerUnit = pPixelsPerUnit, name = pTexture != null ? pTexture.name : "" };
		internal static Sprite Blank(string pName)
		{
			Sprite s = Create(new Texture2D(2, 2) { name = pName }, new Rect(0, 0, 2, 2), new Vector2(0.5f, 0.5f));
			s.name = pName;
			return s;
		}
	}
}
