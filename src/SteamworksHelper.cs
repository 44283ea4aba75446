/*
 * Keeps one instance alive across scene loads. While it lives, it forwards each
 * UpdateAchievementCompletion game event to UpdateAchievement, with the event data cast to a
 * string as the ID and 1 as the value.
 */
using I2.Loc;
using UnityEngine;

public class SteamworksHelper : MonoBehaviour
{
    private static SteamworksHelper _mInstance;

    public uint SteamAppID = 480;

    void Awake()
    {
        if (_mInstance != null)
        {
            Destroy(gameObject);
            return;
        }

        _mInstance = this;

        DontDestroyOnLoad(gameObject);
    }

    // Use this for initialization
    void Start()
    {
        AddEventHandlers();
    }

    void OnDestroy()
    {
        RemoveEventHandlers();
    }

    public static void UpdateAchievement(string pAchID, float pValue)
    {
    }

    void AddEventHandlers()
    {
        GameEventManagerIc.AddHandler("UpdateAchievementCompletion", EventHandler);
    }

    void RemoveEventHandlers()
    {
        GameEventManagerIc.RemoveHandler("UpdateAchievementCompletion", EventHandler);
    }

    void EventHandler(GameEventIc pEvent)
    {
        if (pEvent.mEventType == "UpdateAchievementCompletion")
        {
            // mEventData must be a string or null; any other type makes the cast throw.
            UpdateAchievement((string)pEvent.mEventData, 1f);
        }
    }
}
