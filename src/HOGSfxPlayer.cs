using UnityEngine;

/// <summary>
/// Plays sounds and music in reply to five game events through one handler.
/// </summary>
public class HOGSfxPlayer : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        AddEventHandlers();
    }
    void OnDestroy()
    {
        RemoveEventHandlers();
    }

    void AddEventHandlers()
    {
        GameEventManagerIc.AddHandler("HOGObjectPicked", PlayStatsEventHandler);
        GameEventManagerIc.AddHandler("RemoveHOGListObjByID", PlayStatsEventHandler);
        GameEventManagerIc.AddHandler("PlayBegins", PlayStatsEventHandler);
        GameEventManagerIc.AddHandler("PlayerWon", PlayStatsEventHandler);
        GameEventManagerIc.AddHandler("PlayerLost", PlayStatsEventHandler);
    }
    void RemoveEventHandlers()
    {
        GameEventManagerIc.RemoveHandler("HOGObjectPicked", PlayStatsEventHandler);
        GameEventManagerIc.RemoveHandler("RemoveHOGListObjByID", PlayStatsEventHandler);
        GameEventManagerIc.RemoveHandler("PlayBegins", PlayStatsEventHandler);
        GameEventManagerIc.RemoveHandler("PlayerWon", PlayStatsEventHandler);
        GameEventManagerIc.RemoveHandler("PlayerLost", PlayStatsEventHandler);
    }

    void PlayStatsEventHandler(GameEventIc pEvent)
    {
        if (pEvent.mEventType == "HOGObjectPicked")
        {
            AudioManager.PlaySfx("sfx_ObjectPickup", -1, 0.0f);
        }
        else if (pEvent.mEventType == "RemoveHOGListObjByID")
        {
            AudioManager.PlaySfx("sfx_activate_trident", -1, 0.0f);
        }
        else if (pEvent.mEventType == "PlayBegins")
        {

            float aFadeLen = 0.5f;

            // The three earlier tracks get one flag value, and the newly started "hog" track gets
            // the other.
            AudioManager.Fade("menu", aFadeLen, true, 0.0f);
            AudioManager.Fade("Loading", aFadeLen, true, 0.0f);
            AudioManager.Fade("VictoryMusic", aFadeLen, true, 0.0f);

            AudioManager.PlayMusic("hog", false, 0.0f);
            AudioManager.Fade("hog", 0.5f, false, 0.0f);
            if (GameManagerIc.IsInstantiated())
            {
                PlayStatsIc aPlayStats = GameManagerIc.GetPlayStats();
                // Saved right away so the win handler can fade whichever track was last started.
                aPlayStats.mPlrSaveData.mPlayerStats.mLastGameMusicStr = "hog";
                SaveGameManager.SetSaveData(aPlayStats.mPlrSaveData);
                SaveGameManager.Save();

            }
            
        }


        // handle level complete / level fail
        else if (pEvent.mEventType == "PlayerWon")
        {

            AudioManager.PlaySfx("sfx_LevelComplete", -1, 0.0f);
            AudioManager.PlaySfx("voice_level_complete", -1, 0.5f);
            // Relies on the name stored at PlayBegins.
            string aMusName = GameManagerIc.GetPlayStats().mPlrSaveData.mPlayerStats.mLastGameMusicStr;
            AudioManager.Fade(aMusName, 0.5f, true, 0.0f);
        }
        else if (pEvent.mEventType == "PlayerLost")
        {
            AudioManager.PlaySfx("sfx_game_over", -1, 0.0f);
            AudioManager.PlaySfx("voice_game_over", -1, 0.5f);
        }
    }
}
