/*
 * Groups sprites into nested arrays that can be edited in the inspector.
 */
using UnityEngine;

public class SpritesLoaderHelper : MonoBehaviour
{
	/// <summary>
	/// Unity serializes this nested class only because of this attribute.
	/// </summary>
	[System.Serializable]
	public class SpriteArray
	{
		public Sprite[] mSprites;
	};

	public SpriteArray[] mArrays;
}
