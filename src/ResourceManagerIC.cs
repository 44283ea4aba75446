using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Singleton script.  Sets up resource system for easier access of files.
/// </summary>
public class ResourceManagerIc: MonoBehaviour 
{
	// Class variables
	private static ResourceManagerIc 			_mInstance 		= null;
	/// <summary>
	/// Filled in Awake and used only as a prefix in error logs; empty until the first instance
	/// wakes.
	/// </summary>
	private static string						mClassName 		= "";

	// path management
	private static Dictionary<string, object> 	mResources 		= new Dictionary<string, object>();
	/// <summary>
	/// Set by LoadFilePaths from the "ResourcesPath" text asset, one Resources-relative path per
	/// entry.
	/// </summary>
	private static string[] 					mFilePaths 		= null;
	private static bool 						mIsInitialized 	= false;

	/// <summary>
	/// Sets up singleton stuff
	/// </summary>
	void Awake()
	{	
		// singleton
		if( _mInstance != null ) 
		{
			// A later duplicate destroys itself so every static call keeps going through the first
			// instance.
			Destroy( gameObject );
			return;
		}

		_mInstance = this;

		// get the full class name
		mClassName = GetType().FullName;

		// keep this object from being destroyed during scene changes, hopefully saving memory
		DontDestroyOnLoad( this );
	}

	/// <summary>
	/// Initializes the file paths for resources and resource groups
	/// </summary>
	void Update()
	{
		// Runs every frame until the path list loads; if the text asset is missing it retries on
		// each Loading frame.
		if(false == mIsInitialized &&
		   GameManagerIc.GetGameState() == GameManagerIc.GameState.Loading)
		   
		{
				// load the file
			if(LoadFilePaths())
			{
					// load our path groups
				LoadResourceGroupPaths();
				// Set only after both steps succeed, so the group index is built once per run.
				mIsInitialized = true;
			}
		}
	}

	/// <summary>
	/// Loads the full resource file listing and stores it in memory
	/// </summary>
	private bool LoadFilePaths()
	{
		// Expects a text asset named "ResourcesPath" under a Resources folder, listing one path
		// per line.
		TextAsset textAsset	= Resources.Load( "ResourcesPath") as TextAsset;

		if( textAsset == null )
		{
				// load failed
			return false;
		}

			// split on newlines
		char[] separator = { '\n' };
		// RemoveEmptyEntries drops blank lines, including the empty entry after a final newline.
		mFilePaths = textAsset.text.Split( separator, StringSplitOptions.RemoveEmptyEntries );

			// strip off trailing \r, just in case this was created on windows
		for( int ix = 0; ix < mFilePaths.Length; ++ix )
		{
			// A Windows line ending would leave '\r' on each path, and no key or Resources path
			// would match.
			mFilePaths[ix] = mFilePaths[ix].TrimEnd( '\r' );
		}

		return true;
	}

	/// <summary>
	/// Sort the resources into groups, each group named after it's directory and storing the basename of the full file path as the key
	/// </summary>
	private void LoadResourceGroupPaths()
	{
		// Create the paths structure.  A dictionary of sorted lists.
		Dictionary<string, SortedList<string, string>> paths = null;
		// "Paths" shares mResources with the per-group sprite caches; a group named "Paths" leaves
		// its sprites uncached.
		if( mResources.ContainsKey( "Paths" ) )
		{
			// use existing list
			paths = (Dictionary<string, SortedList<string, string>>)mResources[ "Paths" ];
		}
		else 
		{
			// create a new one
			paths = new Dictionary<string, SortedList<string, string>>();
		}

		// iterate through each path
		foreach( string path in mFilePaths )
		{
			// A path that throws is skipped silently and is simply missing from every group.
			try
			{
				// generate the group name & file name from the full path.  All paths are stored with the groupname as their directory.
				// group name is equal to parent dir, filename is equal to the file name
				// Throws exception if path is not relative
				string dirName = Path.GetDirectoryName( path );
				// The group is only the last directory name, so "a/icons/x" and "b/icons/y" both
				// land in group "icons".
				string groupName = Path.GetFileNameWithoutExtension( dirName );
				// A path with no directory, such as "logo", gets an empty dirName and goes into
				// the "." group.
				if( dirName.Length == 0 )
				{
					// this is a standalone file, not a directory, and it belongs to a "." group
					groupName = ".";
				}

				// see if the group already exists
				SortedList<string, string> group = null;
				if( paths.ContainsKey( groupName ) )
				{
					// use existing
					group = paths[ groupName ];
				}
				else
				{
					// create new
					group = new SortedList<string, string>();
				}

				// add this path to the group
				string fileName = Path.GetFileNameWithoutExtension( path );
				// Add throws on a repeated file name in one group; the catch then drops the later
				// path, so the first one listed wins.
				group.Add( fileName, path );

				// replace in paths
				paths[ groupName ] = group;
			}
			catch( Exception )
			{
			}

		} // end of paths loop

		// replace the main dictionary
		mResources[ "Paths" ] = paths;
	}

	/// <summary>
	/// Gets the full file path to a resource in a resource group
	/// </summary>
	/// <returns>The full path.</returns>
	/// <param name="pPath">Group path to the resource, includes subdirectory path and filename without the extension</param>
	/// <param name="pGroup">Group name, typically the directory the file is in</param>
	private string GetFullPath( string pPath, string pGroup )
	{
		// init search parms
		if( 0 == pPath.Length ||
			0 == pGroup.Length )
		{
			return null;
		}

		// look for our file in the paths
		string fullpath = "";
		if( mResources.ContainsKey( "Paths" ) )
		{
			// look for our path group
			Dictionary<string, SortedList<string, string>> paths = (Dictionary<string, SortedList<string, string>>)mResources[ "Paths" ];
			if( paths.ContainsKey( pGroup ) )
			{
				// look for our file
				SortedList<string, string> group = paths[ pGroup ];
				// Lookup is by file name without extension, which is the key built in
				// LoadResourceGroupPaths.
				if( group.ContainsKey( pPath ) )
				{
					fullpath = group[ pPath ];
				}
			}
		}

		if( 0 == fullpath.Length )
		{
			// no match
			return null;
		}

		return fullpath;
	}

	/// <summary>
	/// Gets the full file path to a resource in a resource group
	/// </summary>
	/// <returns>The full path.</returns>
	/// <param name="pID">Int ID of the file to load</param>
	/// <param name="pGroup">Group name, typically the directory the file is in</param>
	private string GetFullPath( int pID, string pGroup )
	{
		// init search parms
		if( pID < 0 ||
			0 == pGroup.Length )
		{
			return null;
		}

		// look for our file in the paths
		string fullpath = "";
		if( mResources.ContainsKey( "Paths" ) )
		{
			// look for our path group
			Dictionary<string, SortedList<string, string>> paths = (Dictionary<string, SortedList<string, string>>)mResources[ "Paths" ];
			if( paths.ContainsKey( pGroup ) )
			{
				// look for our file
				SortedList<string, string> group = paths[ pGroup ];
				// The int id is a position in the group sorted by file name, so adding a file can
				// move every later id.
				if( group.Count > pID )
				{
					// Example: a group holding "b" and "a" sorts to [a, b], so id 0 is the path of
					// "a".
					fullpath = group.Values[ pID ];
				}
			}
		}

		if( 0 == fullpath.Length )
		{
			// no match
			return null;
		}

		return fullpath;
	}

	/// <summary>
	/// Gets the group dictionary of all paths in pGroup
	/// </summary>
	/// <returns>The path group Sorted List.</returns>
	/// <param name="pGroup">Group name, typically the directory the file is in</param>
	private SortedList<string, string> GetGroup( string pGroup )
	{
		// init search parms
		if( 0 == pGroup.Length )
		{
			return null;
		}

		// look for our file in the paths
		if( mResources.ContainsKey( "Paths" ) )
		{
			// look for our path group
			Dictionary<string, SortedList<string, string>> paths = (Dictionary<string, SortedList<string, string>>)mResources[ "Paths" ];
			if( paths.ContainsKey( pGroup ) )
			{
				// return list
				return paths[ pGroup ];
			}
		}

		// not found
		return null;
	}

	/// <summary>
	/// Gets a single instance of this object
	/// </summary>
	public static ResourceManagerIc GetInstance()
	{
		return _mInstance;
	}

	/// <summary>
	/// Gets a sprite, by file name
	/// </summary>
	/// <returns>The sprite.</returns>
	/// <param name="pPath">Group path to the resource, includes subdirectory path and filename without the extension</param>
	/// <param name="pGroup">Group name, typically the directory the file is in</param>
	public static Sprite GetSprite( string pPath, string pGroup )
	{
		// check params
		if( null == pPath ||
			"" == pPath   ||
			0 == pGroup.Length )
		{
			return null;
		}

		// see if this sprite has already been loaded in this particular group
		if( mResources.ContainsKey( pGroup ) )
		{
			// Each group key holds one kind of cache (or, for "Paths", the path index); another kind
			// gives null here and the sprite is loaded.
			Dictionary<string,Sprite> sprites = mResources[ pGroup ] as Dictionary<string,Sprite>;
			if( null != sprites && sprites.ContainsKey( pPath ) )
			{
				// found - return it
				return sprites[ pPath ];
			}
		}

		// load it new
		return LoadSprite( pPath, pGroup );
	}

	/// <summary>
	/// Gets a sprite, by int id
	/// </summary>
	/// <returns>The sprite.</returns>
	/// <param name="pIx">Int ID of the file to load</param>
	/// <param name="pGroup">Group name, typically the directory the file is in</param>
	public static Sprite GetSprite( int pIx, string pGroup )
	{
		// check params
		if( pIx < 0 || pGroup.Length == 0 )
		{
			return null;
		}

		// see if this sprite has already been loaded in this particular group
		if( mResources.ContainsKey( pGroup ) )
		{
			// Null if this group was first cached by name or as arrays; the sprite is then loaded.
			Dictionary<int, Sprite> sprites = mResources[ pGroup ] as Dictionary<int, Sprite>;
			if( null != sprites && sprites.ContainsKey( pIx ) )
			{
				return sprites[ pIx ];
			}
		}

		// load it new
		return LoadSprite( pIx, pGroup );
	}

	/// <summary>
	/// Gets all sprites under pPath in pGroup
	/// </summary>
	/// <returns>The sprite array.</returns>
	/// <param name="pPath">Group path to the resource, includes subdirectory path and filename without the extension</param>
	/// <param name="pGroup">Group name, typically the directory the file is in</param>
	public static Sprite[] GetSpriteArray( string pPath, string pGroup )
	{
		if( null == pPath 	||
			0 == pPath.Length ||
			0 == pGroup.Length )
		{
			return null;
		}

		// see if this sprite array has already been loaded in this particular group
		if( mResources.ContainsKey( pGroup ) )
		{
			// Sprite arrays and single sprites share the group key, so mixing the two for one
			// group gives null here and the array is loaded.
			Dictionary<string, Sprite[]> sprites = mResources[ pGroup ] as Dictionary<string, Sprite[]>;
			if( null != sprites && sprites.ContainsKey( pPath ) )
			{
				// found - return it
				return sprites[ pPath ];
			}
		}

		// load it new
		return LoadSpriteArray( pPath, pGroup );
	}

	/// <summary>
	/// Gets all sprites under pPath in pGroup
	/// </summary>
	/// <returns>The sprite array.</returns>
	/// <param name="pIx">Int ID of the file to load</param>
	/// <param name="pGroup">Group name, typically the directory the file is in</param>
	public static Sprite[] GetSpriteArray( int pIx, string pGroup )
	{
		if( pIx < 0 || 0 == pGroup.Length )
		{
			return null;
		}

		// see if this sprite array has already been loaded in this particular group
		if( mResources.ContainsKey( pGroup ) )
		{
			Dictionary<int, Sprite[]> sprites = mResources[ pGroup ] as Dictionary<int, Sprite[]>;
			if( null != sprites && sprites.ContainsKey( pIx ) )
			{
				// found - return it
				return sprites[ pIx ];
			}
		}

		// load it new
		return LoadSpriteArray( pIx, pGroup );
	}

	/// <summary>
	/// Gets a all the sprites in a group
	/// </summary>
	/// <returns>The sprite array.</returns>
	/// <param name="pGroup">Group name, typically the directory the file is in</param>
	public static Sprite[] GetSpriteArray( string pGroup )
	{
		if( 0 == pGroup.Length )
		{
			return null;
		}

		// see if this sprite array has already been loaded in this particular group
		if( mResources.ContainsKey( pGroup ) )
		{
			// Nothing shown ever stores a SortedList<int, Sprite>, so this is null and the whole
			// group is reloaded on each call.
			SortedList<int, Sprite> cached = mResources[ pGroup ] as SortedList<int, Sprite>;
			if( null != cached )
			{
				return new List<Sprite>( cached.Values ).ToArray();
			}
		}

		// load it new
		return LoadSpritesForGroup( pGroup );
	}

	/// <summary>
	/// Loads a sprite from a full file path but stores it in a group
	/// </summary>
	/// <returns>The sprite.</returns>
	/// <param name="pPath">Group path to the resource, includes subdirectory path and filename without the extension</param>
	/// <param name="pGroup">Group name, typically the directory the file is in</param>
	public static Sprite LoadSprite( string pPath, string pGroup )
	{
		// load it from full path name
		string fullPath = _mInstance.GetFullPath( pPath, pGroup );
		// Group lookups go through _mInstance, so calling before Awake throws
		// NullReferenceException.
		if( null == fullPath || 0 == fullPath.Length )
		{
			// not found in path group
			return null;
		}

		// load it by the full path
		Sprite sprite = LoadSprite( fullPath );
		// Failed loads are not cached, so a missing sprite is looked for again on every call.
		if( null != sprite )
		{
			// stick it in our resources, hashed by group and by full path
			Dictionary<string, Sprite> sprites = null;
			if( mResources.ContainsKey( pGroup ) )
			{
				// found list, get it
				sprites = mResources[ pGroup ] as Dictionary<string,Sprite>;
			}
			else
			{
				// no list, create one
				sprites = new Dictionary<string, Sprite>();
			}

			// add the sprite, unless the key holds another kind of cache or the path index
			if( null != sprites )
			{
				sprites[ pPath ] = sprite;
				// put the sprites back into resource group
				mResources[ pGroup ] = sprites;
			}
		}

		return sprite;
	}

	/// <summary>
	/// Loads the array of sprites and stores it in a group
	/// </summary>
	/// <returns>The sprite.</returns>
	/// <param name="pPath">Group path to the resource, includes subdirectory path and filename without the extension</param>
	/// <param name="pGroup">Group name, typically the directory the file is in</param>
	public static Sprite[] LoadSpriteArray( string pPath, string pGroup )
	{
		// load it from full path name
		string fullPath = _mInstance.GetFullPath( pPath, pGroup );
		if( null == fullPath || 0 == fullPath.Length )
		{
			// not found in path group
			return null;
		}

		// load it by the full path
		Sprite[] sprite = LoadSpriteArray( fullPath );
		if( null != sprite )
		{
			// stick it in our resources, hashed by group and by full path
			Dictionary<string, Sprite[]> sprites = null;
			if( mResources.ContainsKey( pGroup ) )
			{
				// found list, get it
				sprites = mResources[ pGroup ] as Dictionary<string,Sprite[]>;
			}
			else
			{
				// no list, create one
				sprites = new Dictionary<string, Sprite[]>();
			}

			// add the sprite array, unless the key holds another kind of cache or the path index
			if( null != sprites )
			{
				sprites[ pPath ] = sprite;
				// put the sprites back into resource group
				mResources[ pGroup ] = sprites;
			}
		}

		return sprite;
	}

	/// <summary>
	/// Loads a sprite from a full file path and stores it in a group
	/// </summary>
	/// <returns>The sprite.</returns>
	/// <param name="pIx">Int ID of the file to load</param>
	/// <param name="pGroup">Group name, typically the directory the file is in</param>
	public static Sprite LoadSprite( int pIx, string pGroup )
	{
		// load it from full path name
		string fullPath = _mInstance.GetFullPath( pIx, pGroup );
		if( null == fullPath || 0 == fullPath.Length )
		{
			// not found in path group
			return null;
		}

		// load it by the full path
		Sprite sprite = LoadSprite( fullPath );
		if( null != sprite )
		{
			// stick it in our resources, hashed by group and by full path
			Dictionary<int, Sprite> sprites = null;
			if( mResources.ContainsKey( pGroup ) )
			{
				// found list, get it
				sprites = mResources[ pGroup ] as Dictionary<int,Sprite>;
			}
			else
			{
				// no list, create one
				sprites = new Dictionary<int, Sprite>();
			}

			// add the sprite, unless the key holds another kind of cache or the path index
			if( null != sprites )
			{
				sprites[ pIx ] = sprite;
				// put the sprites back into resource group
				mResources[ pGroup ] = sprites;
			}
		}

		return sprite;
	}

	/// <summary>
	/// Loads the array of sprites and stores it in a group
	/// </summary>
	/// <returns>The sprite array.</returns>
	/// <param name="pIx">Int ID of the file to load</param>
	/// <param name="pGroup">Group name, typically the directory the file is in</param>
	public static Sprite[] LoadSpriteArray( int pIx, string pGroup )
	{
		// load it from full path name
		string fullPath = _mInstance.GetFullPath( pIx, pGroup );
		if( null == fullPath || 0 == fullPath.Length )
		{
			// not found in path group
			return null;
		}

		// load it by the full path
		Sprite[] sprite = LoadSpriteArray( fullPath );
		if( null != sprite )
		{
			// stick it in our resources, hashed by group and by full id
			Dictionary<int, Sprite[]> sprites = null;
			if( mResources.ContainsKey( pGroup ) )
			{
				// found list, get it
				sprites = mResources[ pGroup ] as Dictionary<int,Sprite[]>;
			}
			else
			{
				// no list, create one
				sprites = new Dictionary<int, Sprite[]>();
			}

			// add the sprite array, unless the key holds another kind of cache or the path index
			if( null != sprites )
			{
				sprites[ pIx ] = sprite;
				// put the sprites back into resource group
				mResources[ pGroup ] = sprites;
			}
		}

		return sprite;
	}

	/// <summary>
	/// Get all the sprites in a group together in one array
	/// </summary>
	/// <returns>The sprite array.</returns>
	/// <param name="pGroup">Group name, typically the directory the file is in</param>
	public static Sprite[] LoadSpritesForGroup( string pGroup )
	{
		// load all the sprites for a group together into one array.  Careful - makes a new array
		List<Sprite> sprites = new List<Sprite>();
		// Loads in file name order and skips failures, so an array index need not match the int id
		// of GetSprite.
		SortedList<string,string> group = _mInstance.GetGroup( pGroup );
		if( null != group )
		{
			// iterate through the group, loading each sprite
			foreach( string path in group.Values )
			{
				// load sprite from full path
				Sprite sprite = LoadSprite( path );
				if( null != sprite )
				{
					// load it and add it to our array
					sprites.Add( sprite );
				}
			}
		}

		// return null if nothing found
		if( 0 == sprites.Count )
		{
			// An empty or unknown group gives null, not an empty array.
			return null;
		}

		// found, return it as an array
		return sprites.ToArray();
	}

	/// <summary>
	/// Simple shortcut that does all the checks before loading a sprite
	/// </summary>
	/// <returns>The sprite.</returns>
	/// <param name="aPath">Full path to the sprite</param>
	public static Sprite LoadSprite( string aPath ) 
	{
		// load sprite!
		Sprite sprite = null;
		try
		{
			// Takes the first sprite under the path; an empty result throws
			// IndexOutOfRangeException, which is logged here as an exception.
			sprite = Resources.LoadAll<Sprite>( aPath )[0];
		}
		catch( Exception err )
		{
			// GenLog is given format arguments here, in the same way as string.Format.
			GenLog.LogError( "{0}.LoadSprite(): Exception: {1}: aPath: [{2}]\n{3}", mClassName, err.Message, aPath, err.StackTrace );
			return null;
		}

		if( sprite == null )
		{
			GenLog.LogError( "{0}.LoadSprite(): Loading Failed: aPath: [{1}]\n{2}", mClassName, aPath, Environment.StackTrace );
		}
		return sprite;
	}

	/// <summary>
	/// Simple shortcut that does all the checks before loading a sprite
	/// </summary>
	/// <returns>The sprite.</returns>
	/// <param name="aPath">Full path to the sprite</param>
	public static Sprite[] LoadSpriteArray( string aPath ) 
	{
		// load sprite!
		Sprite[] sprite = null;
		try
		{
			// LoadAll returns an empty array for a missing path, so this can return a zero-length
			// array that the callers cache.
			sprite = Resources.LoadAll<Sprite>( aPath );
		}
		catch( Exception err )
		{
			GenLog.LogError( "{0}.LoadSpriteArray(): Exception: {1}: aPath: [{2}]\n{3}", mClassName, err.Message, aPath, err.StackTrace );
			return null;
		}

		if( sprite == null )
		{
			GenLog.LogError( "{0}.LoadSpriteArray(): Loading Failed: aPath: [{1}]\n{2}", mClassName, aPath, Environment.StackTrace );
		}

		return sprite;
	}
}
