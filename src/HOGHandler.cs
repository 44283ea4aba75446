/*
 * Chooses which hidden objects are active for one play of a hidden-object scene and keeps the list
 * of those still to be found. Init takes one HOGData entry, enables its chosen objects and
 * disables every other object in ObjectsAll. Other scripts then read the resulting lists, which
 * shrink as HOGObjectPicked events arrive.
 */
using UnityEngine;
using System.Collections.Generic;

public class HOGHandler : MonoBehaviour
{
	//======================================
	public  string                      mLevelName      = "";
	public GameObject[]                 ObjectsAll;
	/// <summary>
	/// One entry per object set; the index passed to Init selects which one is used.
	/// </summary>
	public HOGData[]                    mHOGData;

	private List<GameObject>		    mObjectsInUse   = new List<GameObject>();
	private List<HOGSceneOBJI>          mObjScripts     = new List<HOGSceneOBJI>();

	//---------------------------------------------
	void Start()
	{
		AddEventHandlers();
	}

	//---------------------------------------------
	void OnDestroy()
	{
		RemoveEventHandlers();
	}

	//---------------------------------------------
	/// <summary>
	/// Initialize the objects in the HOG scene
	/// Sets the number randomly from a list of found objects
	/// </summary>
	/// <param name="pLoadIx"></param>
	public void Init(int pLoadIx)
	{
		Dictionary<GameObject, int>      objsAvailableToFind    = new Dictionary<GameObject, int>();
		for( int i = 0; i < ObjectsAll.Length; i++ ) 
		{
			 // Dictionary.Add throws on a repeated key, so ObjectsAll must not list the same
			 // object twice.
			 objsAvailableToFind.Add (ObjectsAll[i], i);	
		}

		HOGData                          aHOGData               = mHOGData [pLoadIx]; 

		mObjectsInUse.Clear ();
		mObjScripts.Clear ();

		List<GameObject>                 lObjectsRandomized         = new List<GameObject>();
		// The list is copied so that removing picked entries leaves the HOGData entry's array
		// untouched.
		lObjectsRandomized.AddRange(aHOGData.ObjectsRandomized);

		// Pick the fixed number first
		for(int i = 0; i < aHOGData.NumObjectsToFind; i++)
		{
			// Example: NumObjectsToFind 5 with 2 fixed objects takes both fixed ones, then 3
			// distinct random ones. The randomized list needs at least 3 entries, or indexing the
			// emptied list throws.
			if( i < aHOGData.ObjectsFixed.Length )
				mObjectsInUse.Add (aHOGData.ObjectsFixed[i]);
			else
			{
				int lOBJIx = Random.Range (0, lObjectsRandomized.Count);
				mObjectsInUse.Add( lObjectsRandomized[lOBJIx] );
				lObjectsRandomized.RemoveAt(lOBJIx);
			}
		}

		for(int i = 0; i < mObjectsInUse.Count; i++)
		{
			if(objsAvailableToFind.ContainsKey(mObjectsInUse[i]))
			{
				objsAvailableToFind.Remove(mObjectsInUse[i]);
			}
			// Every chosen object needs a HOGSceneOBJI component.
			HOGSceneOBJI aScript = mObjectsInUse[i].GetComponent<HOGSceneOBJI>();
			mObjScripts.Add( aScript );
			aScript.ToggleEnable( true );
			aScript.ToggleCollider(true);
		}

		// What remains in the dictionary is each object of ObjectsAll that was not chosen; each is
		// hidden and made unclickable.
		foreach (KeyValuePair<GameObject,int> pair in objsAvailableToFind) 
		{
			pair.Key.GetComponent<HOGSceneOBJI>().ToggleEnable( false );
			pair.Key.GetComponent<HOGSceneOBJI>().ToggleCollider(false);
		}
	}

	//---------------------------------------------
	public List<GameObject> GetObjsInUse()
	{
		// Returns the live list, so callers see the removals made by GameEventHandler.
		return mObjectsInUse;
	}

	//---------------------------------------------
	public List<HOGSceneOBJI> GetObjScriptsInUse()
	{
		return mObjScripts;
	}

	//---------------------------------------------
	public int GetNumHogData()
	{
		if( mHOGData != null )
			return mHOGData.Length;
		return 0;
	}

	//---------------------------------------------
	private void AddEventHandlers()
	{
		GameEventManagerIc.AddHandler("HOGObjectPicked", this.GameEventHandler);
	}

	//---------------------------------------------
	private void RemoveEventHandlers()
	{
		GameEventManagerIc.RemoveHandler("HOGObjectPicked", this.GameEventHandler);
	}

	//---------------------------------------------
	private void GameEventHandler( GameEventIc pEvent )
	{
		if( pEvent.mEventType == "HOGObjectPicked" )
		{
			// The event data must be the picked GameObject itself.
			GameObject aGameObject = (GameObject) pEvent.mEventData;
			HOGSceneOBJI aOBJScript = aGameObject.GetComponent<HOGSceneOBJI> ();
			mObjectsInUse.Remove(aGameObject);
			mObjScripts.Remove(aOBJScript);
		}
	}
}
