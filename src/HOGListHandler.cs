/*
 * Keeps the on-screen list of object names still to be found, one text per object, keyed by object
 * id. LoadHogListText rebuilds the grid from the objects chosen for the scene. Other scripts then
 * query or strike out entries through the GetHOGListObjByID and RemoveHOGListObjByID events, and
 * removing the last entry raises HOGObjectsAllFound.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using I2.Loc;

public class HOGListHandler : MonoBehaviour 
{
	//-----------------------------------
    private static HOGListHandler               _mInstance;
    /// <summary>
    /// Holds only entries not yet removed, so its count is the number of objects still to find.
    /// </summary>
    private Dictionary<string,TextObjToFind>    mObjsToFind 	= new Dictionary<string, TextObjToFind>();
    public  GameObject                          mObjGrid;
    public  GameObject                          PrefaHOGText;

	//-----------------------------------
    void Awake()
    {
        _mInstance = this;
    }

	//---------------------------------------------
	void Start()
	{
		AddEventHandlers();
	}

	//-------------------------------------------------
	void OnDestroy()
	{
		RemoveEventHandlers();
	}

	//-------------------------------------
	public void LoadHogListText(List<HOGSceneOBJI> pHOGSceneOBJs)
	{
		// With no objects, the old list is left untouched.
		if (pHOGSceneOBJs == null || pHOGSceneOBJs.Count <= 0)
			return;

		// The count is read once and each child is destroyed in turn. Destroy is deferred to the
		// end of the frame, so the old entries remain children until then.
		for( int pIx = mObjGrid.transform.childCount, cIx = 0; cIx < pIx; cIx++ )
		{
			Destroy(mObjGrid.transform.GetChild(cIx).gameObject);
		}

		for (int i = 0; i < pHOGSceneOBJs.Count; i++) 
		{
			GameObject newObj = Instantiate (PrefaHOGText, mObjGrid.transform);
			TextObjToFind          aScript       = newObj.GetComponent<TextObjToFind> ();
            // The value tween serves only as a 0.4 s timer; when it ends, the pivot is recentred
            // on the text.
            LeanTween.value(newObj, 0.0f, 1.0f, 0.4f).setOnComplete(() => {
                aScript.SetPivotAtTextCentre();
            });
			aScript.text  = I2.Loc.LocalizationManager.GetTranslation(pHOGSceneOBJs[i].mObjData.mName);
			// Entries are added without clearing mObjsToFind first, so each id must be new;
			// Dictionary.Add throws on a repeat.
			mObjsToFind.Add(pHOGSceneOBJs[i].mObjData.mId, aScript);	
		}

	}

	//-------------------------------------
	public TextObjToFind GetHOGListText(string pId)
	{
		TextObjToFind aScript = null;
		// A null or empty id returns null without a lookup; an unknown id also yields null.
		if(string.IsNullOrEmpty(pId) == false)
			mObjsToFind.TryGetValue (pId, out aScript);
		return aScript;
	}

	//-------------------------------------
	public TextObjToFind RemoveHOGListText(string pID)
	{
		TextObjToFind aScript = null;
		// Returns the removed text, or null when the id is empty or not in the list.
		if (string.IsNullOrEmpty (pID) == false &&  mObjsToFind.TryGetValue (pID, out aScript) == true)
			mObjsToFind.Remove (pID);
		return aScript;
	}

	//---------------------------------------------
	private void AddEventHandlers()
	{
		GameEventManagerIc.AddHandler("GetHOGListObjByID", this.GameEventHandler);
		GameEventManagerIc.AddHandler("RemoveHOGListObjByID", this.GameEventHandler);
	}

	//---------------------------------------------
	private void RemoveEventHandlers()
	{
		GameEventManagerIc.RemoveHandler("GetHOGListObjByID", this.GameEventHandler);
		GameEventManagerIc.RemoveHandler("RemoveHOGListObjByID", this.GameEventHandler);
	}

	//---------------------------------------------
	private void GameEventHandler( GameEventIc pEvent )
	{
		if( pEvent.mEventType == "GetHOGListObjByID" )
		{
			object[]                 aData  = (object[])pEvent.mEventData;
			string                   lObjID = (string)aData [0];
            TextObjToFind            lObjToFind = GetHOGListText(lObjID);
            // The reply carries the id back with its text, which is null when the id isn't listed.
            GameEventManagerIc.EnqueueEvent("TakeHOGListObjText", new object[]{lObjID,lObjToFind});
		}
		else if( pEvent.mEventType == "RemoveHOGListObjByID" )
		{
			object[]                 aData  = (object[])pEvent.mEventData;
			string                   lObjID = (string)aData [0];
			// The id must be in the list, since the returned text is used directly to fade it out.
			RemoveHOGListText(lObjID).Fade(false, 0.3f);

			if( mObjsToFind != null )
			{
				// Only the removal that empties the map raises HOGObjectsAllFound, with 1.2f as
				// its argument.
				if (mObjsToFind.Count == 0)
					GameEventManagerIc.EnqueueEvent ("HOGObjectsAllFound", 1.2f);
			}
		}
	}

	//-------------------------------------
	public static int GetNumObjectsLeftToFind()
	{
		if( _mInstance != null )
		{
			return _mInstance.mObjsToFind.Count;
		}
		// -1 means no instance exists, kept apart from 0, which means every object has been found.
		return -1;
	}
}
