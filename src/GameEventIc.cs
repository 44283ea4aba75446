using UnityEngine;
/// <summary>
/// Class used to pass data about an event to the panel it will
/// be broadcast to.
/// </summary>
public class GameEventIc
{
    public string mEventType;
    public object mEventData;

    public GameEventIc(string pEventType, object pEventData)
    {
        this.mEventType = pEventType;
        this.mEventData = pEventData;
    }

    /// <summary>
    /// Replaces both fields together, so a reused instance never keeps data from a previous event.
    /// </summary>
    public void SetValues(string pEventType, object pEventData)
    {
        mEventType = pEventType;
        mEventData = pEventData;
    }
}
