/*
 * Base component for clickable scene objects. It holds read-only assets in mObjDataStatic and
 * per-object state in mObjData, which round-trips through JsonUtility as JSON text. It offers
 * virtual hooks for clicks, fading, enabling and colliders, which subclasses override. Named
 * string values live in mUserDataStr, where StoreUserData replaces the entry with a matching id or
 * appends a new one, and GetUserData reads the first match.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HOGSceneOBJI : MonoBehaviour
{
    // proper members
    public SceneObjectDataStatic mObjDataStatic = null;
    public SceneObjectData mObjData = null;
    
    // container classes
    [Serializable]
    public class SceneObjectDataStatic     // contains readnly data
    {
        /// <summary>
        /// Indexed by subclasses; the pickable object reads mObjs[0] as its collectible.
        /// </summary>
        public GameObject[]             mObjs;
        public Sprite[]                 mSprites;
        public PolygonCollider2D[]      mColliders;
    }

    [Serializable]
    public class ObjDataString
    {
        public string mId = "";
        public string mValue = "";
        public ObjDataString(string pId, string pVal)
        {
            mId = pId;
            mValue = pVal;
        }
    }

    [Serializable]
    public class SceneObjectData           // should contain the data we need to save
    {
        public string mId = "";
        /// <summary>
        /// Only public fields of these [Serializable] classes, including the nested lists, are
        /// written by JsonUtility.
        /// </summary>
        public string mName;
        public bool mEnabled = true;
        public int mCurCollider;
        public int mState;
        public float mStateTimer;
        public string[] mEvents;
        public List<ObjDataString> mUserDataStr = new List<ObjDataString>();
        public List<ObjDataInt> mUserDataInt = new List<ObjDataInt>();
    }

    [Serializable]
    public class ObjDataInt
    {
        public string mId;
        public int mValue;
    }

    public virtual string GetSaveData()
    {
        return JsonUtility.ToJson(mObjData);
    }
    public virtual void LoadSaveData(string pVars)
    {
        // Replaces the whole mObjData object, so any reference held to the old one no longer
        // tracks the object.
        mObjData = JsonUtility.FromJson<SceneObjectData>(pVars);
    }


    public virtual bool OnClick(HOGSceneOBJI pObj, Vector3 pWorldPos)
    {
        // By default a click is not handled, and the method returns false.
        return false;
    }

    public virtual void Fade(bool pFadeIn, float pFadeTimer, float pDelay = 0.0f)
    {
        if (pFadeIn)
        {
            LeanTween.alpha(gameObject, 1.0f, pFadeTimer).setDelay(pDelay);
        }
        else
        {
            LeanTween.alpha(gameObject, 0.0f, pFadeTimer).setDelay(pDelay);
        }
    }

    public virtual void ToggleEnable(bool pEnable)
    {
        // Only sets the saved flag; the collider and renderer are left as they are.
        mObjData.mEnabled = pEnable;
    }

    public virtual void ToggleCollider(bool pEnable)
    {
        // Needs a Collider2D on the same GameObject; without one, GetComponent returns null and
        // this line throws.
        GetComponent<Collider2D>().enabled = pEnable;
    }

    private int GetIndex(string pVariableName, string pData)
    {
        // Linear search that returns the first index whose id matches, or -1 when none does.
        for (int i = 0; i < mObjData.mUserDataStr.Count; i++)
        {
            if (mObjData.mUserDataStr[i].mId == pVariableName)
            {
                return i;
            }
        }
        return -1;
    }

    public virtual void StoreUserData(string pVariableName, string pData)
    {
        int aIndex = GetIndex(pVariableName, pData);
        ObjDataString aDataItem = new ObjDataString(pVariableName, pData);
        if (aIndex >= 0)
        {
            // Replacing in place keeps the entry's position in the list.
            mObjData.mUserDataStr[aIndex] = aDataItem;
            return;
        }

        mObjData.mUserDataStr.Add(aDataItem);
    }

    public string GetUserData(string pVariableName)
    {
        for(int i=0;i< mObjData.mUserDataStr.Count; i++)
        {
            if (mObjData.mUserDataStr[i].mId == pVariableName)
            {
                return mObjData.mUserDataStr[i].mValue;
            }
        }
        // An empty string is returned when no entry has the id, the same as a stored empty value.
        return "";
    }
}
