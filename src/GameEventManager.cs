/*
 * Queues named events and delivers them once per frame to handlers registered per event type.
 * Events are dispatched in the order they were queued. Events queued while a dispatch pass is
 * running wait in a side list and are delivered on the next frame. Dispatched event objects are
 * emptied and pooled, and _EnqueueEvent reuses them before allocating new ones. The first instance
 * to wake becomes the one every static method uses, so Awake must have run before any call.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameEventManagerIc : MonoBehaviour
{
    /// <summary>
    /// One combined delegate per event type; further handlers for the same type are chained onto it
    /// with +=.
    /// </summary>
    private Dictionary<string, GameEventHandler> mEventHandlers = new Dictionary<string, GameEventHandler>();

    private List<GameEventIc> mEvents = new List<GameEventIc>();
    /// <summary>
    /// Pool of dispatched event objects, emptied and waiting to be reused by _EnqueueEvent.
    /// </summary>
    private List<GameEventIc> mUsedEvents = new List<GameEventIc>();
    /// <summary>
    /// Holds events queued by handlers during DispatchEvents; appending them to mEvents would get
    /// them dispatched in the same pass and then cleared with it.
    /// </summary>
    private List<GameEventIc> mTmpEvents = new List<GameEventIc>();
    private bool mIsDispatching = false;

    static GameEventManagerIc _mInstance = null;

    private void Awake()
    {
        // A later copy destroys its own GameObject, so the static methods keep reaching the first
        // instance, which DontDestroyOnLoad keeps across scene loads.
        if (_mInstance != null)
        {
            GameObject.Destroy(this.gameObject);
            return;
        }
        _mInstance = this;
        DontDestroyOnLoad(this);
    }

    // Update is called once per frame
    void Update()
    {
        if (mEvents.Count > 0)
        {
            DispatchEvents();
        }
    }

    private void DispatchEvents()
    {
        mIsDispatching = true;
        for (int i = 0; i < mEvents.Count; i++)
        {
            GameEventIc lEvent = mEvents[i];
            if (mEventHandlers.ContainsKey(lEvent.mEventType) == true)
            {
                // A handler that throws is logged, so the rest of the queue is still dispatched and
                // recycled and later events are not held back.
                try
                {
                    mEventHandlers[lEvent.mEventType](lEvent);
                }
                catch (System.Exception e)
                {
                    GenLog.LogError("{0}.DispatchEvents(): {1}: {2}: Stacktrace:\n{3}", GetType().FullName, lEvent.mEventType, e.Message, e.StackTrace);
                }
            }
            // Clears the payload so a pooled event holds no reference to its old data.
            lEvent.mEventData = null;
            lEvent.mEventType = "";
        }
        mUsedEvents.AddRange(mEvents);
        mEvents.Clear();

        mIsDispatching = false;

        // If a handler for event A queues event B, B is parked in mTmpEvents, moved here, and
        // delivered on the next Update.
        if (mTmpEvents.Count > 0)
        {
            mEvents.AddRange(mTmpEvents);
            mTmpEvents.Clear();
        }
    }

    public static void AddHandler(string pEventType, GameEventHandler pHandler)
    {
        // A null handler is ignored rather than stored under the key.
        if (pHandler == null)
        {
            return;
        }

        if (_mInstance.mEventHandlers.ContainsKey(pEventType) == true)
        {
            // Adding the same handler twice puts it in the invocation list twice, so it runs twice
            // per event.
            _mInstance.mEventHandlers[pEventType] += pHandler;
        }
        else
        {
            _mInstance.mEventHandlers[pEventType] = pHandler;
        }
    }

    public static void RemoveHandler(string pEventType, GameEventHandler pHandler)
    {
        if (pHandler == null)
        {
            return;
        }

        if (_mInstance.mEventHandlers.ContainsKey(pEventType) == true)
        {
            _mInstance.mEventHandlers[pEventType] -= pHandler;
            // Once the last handler is removed the delegate becomes null, and the key is dropped
            // so dispatch skips that type.
            if (_mInstance.mEventHandlers[pEventType] == null)
            {
                _mInstance.mEventHandlers.Remove(pEventType);
            }
        }
    }

    /// <param name="pEventType">Event type.</param>
    /// <param name="pEventData">Event data(variable number of args). Cast to object[] on receiving</param>
    /// <example>
    /// For conversion
    /// <code>
    /// object[] dataObj = (object[])pEvent.mEventData;
    /// string cpyBuf = (string)dataObj[0];
    /// </code>
    /// </example>
    public void _EnqueueEvent(string pEventType, object pEventData)
    {
        // Takes the oldest pooled event first; a new object is allocated only when the pool is
        // empty.
        if (mUsedEvents.Count > 0)
        {
            GameEventIc lEvent = mUsedEvents[0];
            mUsedEvents.RemoveAt(0);
            lEvent.SetValues(pEventType, pEventData);
            if (mIsDispatching == false)
            {
                mEvents.Add(lEvent);
            }
            else
            {
                mTmpEvents.Add(lEvent);
            }
        }
        else
        {
            if (mIsDispatching == false)
            {
                mEvents.Add(new GameEventIc(pEventType, pEventData));
            }
            else
            {
                mTmpEvents.Add(new GameEventIc(pEventType, pEventData));
            }
        }
    }

    /// <param name="pEventType">Event type.</param>
    /// <param name="pEventData">Event data(variable number of args). Cast to object[] on receiving</param>
    /// <example>
    /// For conversion
    /// <code>
    /// object[] dataObj = (object[])pEvent.mEventData;
    /// string cpyBuf = (string)dataObj[0];
    /// </code>
    /// </example>
    public static void EnqueueEvent(string pEventType, object pEventData = null)
    {
        _mInstance._EnqueueEvent(pEventType, pEventData);
    }

    public static void EnqueueEvent(string pEventType, object pEventData0, object pEventData1)
    {
        // Packs both values into an object[] in argument order, so the receiver reads them back at
        // indices 0 and 1.
        _mInstance._EnqueueEvent(pEventType, new object[] { pEventData0, pEventData1 });
    }
}
