/*
 * Scene object that can be picked once. The first click while enabled raises pick events, fades it
 * out, disables its collider and sets state 1, after which clicks return false.
 */
using UnityEngine;

public class HOGSceneOBJPickable : HOGSceneOBJI
{
    void Update()
    {
    }

    public override bool OnClick(HOGSceneOBJI pObj, Vector3 pWorldPos)
    {
        // State 1 marks an object already picked.
        if (mObjData.mEnabled == false || mObjData.mState == 1)
        {
            return false;
        }

        GameEventManagerIc.EnqueueEvent("HOGObjectPicked", this.gameObject);

        // mObjDataStatic.mObjs must have at least one entry.
        GameObject aCollectibleObj = mObjDataStatic.mObjs[0];
        object[] aParam = {this, pWorldPos, aCollectibleObj};
        // Only the first listed event is raised, carrying this object, the click position and the
        // collectible.
        if (mObjData.mEvents != null && mObjData.mEvents.Length>0)
        {
            GameEventManagerIc.EnqueueEvent(mObjData.mEvents[0], aParam);
        }
        Fade(false, 0.1f, 0.0f);
        ToggleCollider(false);

        mObjData.mState = 1;
        return true;
    }
}
