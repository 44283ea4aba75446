// Stand-in for Unity UI Graphic, Image and Text: colour, sprites, fill amount and text as stored values, shown by the console.
namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : MonoBehaviour
	{
		public Color color = Color.white;
		public RectTransform rectTransform => transform as RectTransform;

		internal static string Quote(string pText) => "\"" + pText.Replace("\n", "\\n") + "\"";
	}

	public class Image : Graphic
	{
		public Sprite sprite;
		[SerializeField] Sprite mOverrideSprite;
		[SerializeField] float mFillAmount = 1f;

		// Reads give the sprite drawn: the override if set, else sprite.
		public Sprite overrideSprite { get => mOverrideSprite != null ? mOverrideSprite : sprite; set => mOverrideSprite = value; }
		public float fillAmount { get => mFillAmount; set => mFillAmount = Mathf.Clamp01(value); }

		// a part-filled image shows its fill
		internal override string ScreenInfo() => overrideSprite == null ? null : "image " + overrideSprite.name +
			(mFillAmount < 1f ? " fill " + mFillAmount.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) : "");
	}

	public class Text : Graphic
	{
		[SerializeField] string mText = "";
		public string text { get => mText; set => mText = value ?? ""; }

		internal override string ScreenInfo() => "text " + Quote(mText);
	}
}
