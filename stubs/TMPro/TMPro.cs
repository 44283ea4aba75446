// Stand-in for TextMeshPro: TMP_Text, TextMeshProUGUI, TextMeshPro and TMP_InputField (text, colour, a plain glyph-box bounds, input events).
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public abstract class TMP_Text : Graphic
	{
		[SerializeField] string mText = "";
		public string text { get => mText; set => mText = value ?? ""; }
		const float FontSize = 36f;

		// Glyphs are taken as FontSize/2 wide and FontSize high, set from the top left of the rect
		// (TMP's default alignment), in the text's local space.
		public Bounds bounds
		{
			get
			{
				if (mText.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
				string[] lLines = mText.Split('\n');
				int lMax = 0;
				foreach (string lL in lLines) lMax = Mathf.Max(lMax, lL.Length);
				Vector2 lSize = new Vector2(lMax * FontSize * 0.5f, lLines.Length * FontSize);
				Rect lR = rectTransform != null ? rectTransform.rect : new Rect(0f, 0f, 0f, 0f);
				return new Bounds(new Vector3(lR.x + lSize.x / 2f, lR.y + lR.height - lSize.y / 2f, 0f), new Vector3(lSize.x, lSize.y, 0f));
			}
		}

		// Bounds are worked out when read, so there is no mesh to rebuild.
		public void ForceMeshUpdate(bool pIgnoreActiveState = false, bool pForceTextReparsing = false) { }

		internal override string ScreenInfo() => "text " + Quote(mText);
	}

	public class TextMeshProUGUI : TMP_Text { }

	public class TextMeshPro : TMP_Text { }

	public class TMP_InputField : InputFieldBase { }
}
