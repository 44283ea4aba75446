/*
 * Listens for the hint-button event and plays a particle effect at a randomly chosen object from
 * the handler's in-use list; the handler registers in Start and unregisters in OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;

public class HOGHintDisplay : MonoBehaviour
{
    public GameObject HintParticleSystem;

    public HOGHandler mScriptHogHandler;

    private ParticleSystem mPsysHint = null;

    void Start()
    {
        AddEventHandlers();

        mPsysHint = HintParticleSystem.GetComponent<ParticleSystem>();
    }

    void OnDestroy()
    {
        RemoveEventHandlers();
    }

    public void DisplayHint()
    {
        // Fetched here if a hint is requested before Start has cached it.
        if (mPsysHint == null)
        {
            mPsysHint = HintParticleSystem.GetComponent<ParticleSystem>();
        }

        List<GameObject> objectsInUse = mScriptHogHandler.GetObjsInUse();

        // With no objects in use there is nothing to point at, so no effect plays.
        if (null == objectsInUse || objectsInUse.Count <= 0)
        {
            return;
        }

        // Integer Range excludes the max, so with 3 objects the index is 0, 1 or 2.
        int objIndex = UnityEngine.Random.Range (0, objectsInUse.Count);

        HintParticleSystem.transform.position = objectsInUse [objIndex].transform.position;

        mPsysHint.Play();
    }

    private void AddEventHandlers()
    {
        GameEventManagerIc.AddHandler("HintButtonActivated",
                this.GameEventHandler);
    }

    private void RemoveEventHandlers()
    {
        GameEventManagerIc.RemoveHandler("HintButtonActivated",
                this.GameEventHandler);
    }

    private void GameEventHandler(GameEventIc pEvent)
    {
        if (pEvent.mEventType == "HintButtonActivated")
        {
            DisplayHint();
        }
    }
}
