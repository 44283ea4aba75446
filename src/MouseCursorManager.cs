/*
 * Keeps a single persistent holder of cursor textures and hotspots, and swaps the hardware cursor
 * through a static call by enum id.
 */
using UnityEngine;


public class MouseCursorManager : MonoBehaviour
{
	public enum MouseCursorId
	{
		None    = 0,
		Pointer = 1,
		Hand    = 2,
		Trident = 3,
		Shuffle = 4,
	};
	
	public Texture2D[] MouseTextures;
    public Vector2[]   Hotspots;

	////////////////////////////////////////////////
	
	static MouseCursorManager _mInstance;

	////////////////////////////////////////////////

	void Awake()
	{
		// Only the first instance survives scene loads. Any later copy destroys its own
		// GameObject.
		if( _mInstance != null )
		{
			Destroy( gameObject );
			return;
		}
		
		_mInstance = this;

		DontDestroyOnLoad( this );
	}

	////////////////////////////////////////////////
	
	void _SetMouseCursor( MouseCursorId pCursorID )
	{
		int aId = (int)pCursorID;
		// An id must index both arrays, otherwise the request is ignored.
		if( aId > ( MouseTextures.Length - 1 ) || aId > Hotspots.Length - 1 )
			return;

		// None restores the system default cursor. Other ids use software rendering.
		if( pCursorID > 0 )
			Cursor.SetCursor( MouseTextures[aId], Hotspots[aId], CursorMode.ForceSoftware );
		else
			Cursor.SetCursor( null, Vector2.zero, CursorMode.Auto );
	}

	////////////////////////////////////////////////
	

	public static void SetMouseCursor( MouseCursorId pCursorID )
	{
		_mInstance._SetMouseCursor( pCursorID );
	}
}
