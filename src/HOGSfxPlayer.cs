/*
 * Plays sounds and music in response to game events. It registers one handler for five event types
 * on Start and removes the same five on destroy. PlayBegins switches the music to "hog" and saves
 * that name, and PlayerWon later reads the saved name to fade that track.
 */
using UnityEngine;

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
        // Must match the RemoveHandler list below, or events would still reach a destroyed
        // component.
        GameEventManagerIc.AddHandler("HOGObjectPicked", SfxEventHandler);
        GameEventManagerIc.AddHandler("RemoveHOGListObjByID", SfxEventHandler);
        GameEventManagerIc.AddHandler("PlayBegins", SfxEventHandler);
        GameEventManagerIc.AddHandler("PlayerWon", SfxEventHandler);
        GameEventManagerIc.AddHandler("PlayerLost", SfxEventHandler);
    }
    void RemoveEventHandlers()
    {
        GameEventManagerIc.RemoveHandler("HOGObjectPicked", SfxEventHandler);
        GameEventManagerIc.RemoveHandler("RemoveHOGListObjByID", SfxEventHandler);
        GameEventManagerIc.RemoveHandler("PlayBegins", SfxEventHandler);
        GameEventManagerIc.RemoveHandler("PlayerWon", SfxEventHandler);
        GameEventManagerIc.RemoveHandler("PlayerLost", SfxEventHandler);
    }

    void SfxEventHandler(GameEventIc pEvent)
    {
        if (pEvent.mEventType == "HOGObjectPicked")
        {
            AudioManager.PlaySfx("sfx_ObjectPickup", -1, 0.0f);
        }
        else if (pEvent.mEventType == "RemoveHOGListObjByID")
        {
            // Sounds when a found object's list entry is removed at the end of its flight.
            AudioManager.PlaySfx("sfx_activate_trident", -1, 0.0f);
        }
        else if (pEvent.mEventType == "PlayBegins")
        {

            float aFadeLen = 0.5f;

            // The menu, loading and victory tracks all get the same true flag; the newly started
            // hog track below gets false.
            AudioManager.Fade("menu", aFadeLen, true, 0.0f);
            AudioManager.Fade("Loading", aFadeLen, true, 0.0f);
            AudioManager.Fade("VictoryMusic", aFadeLen, true, 0.0f);

            AudioManager.PlayMusic("hog", false, 0.0f);
            AudioManager.Fade("hog", 0.5f, false, 0.0f);
            // The music name is stored only when the game manager exists.
            if (GameManagerIc.IsInstantiated())
            {
                PlayStatsIc aPlayStats = GameManagerIc.GetPlayStats();
                aPlayStats.mPlrSaveData.mPlayerStats.mLastGameMusicStr = "hog";
                // Saved straight away, so the stored music name is kept even if the level is left
                // before it ends.
                SaveGameManager.SetSaveData(aPlayStats.mPlrSaveData);
                SaveGameManager.Save();

            }
            
        }


        // handle level complete / level fail
        else if (pEvent.mEventType == "PlayerWon")
        {

            AudioManager.PlaySfx("sfx_LevelComplete", -1, 0.0f);
            AudioManager.PlaySfx("voice_level_complete", -1, 0.5f);
            // Reads the name stored at PlayBegins and fades it with the same true flag used for
            // the old tracks at play start.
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
