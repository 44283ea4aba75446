/*
 * Plays a sound effect or music track when a configured game event fires. Start registers one
 * handler for each PlayInfo entry with GameEventManagerIc and maps each event name to its entry.
 * EventHandler looks up the incoming event and calls AudioManager with that entry's name, delay
 * and loop flag. The first instance marks itself to survive scene loads, and later copies destroy
 * their objects.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlaySfxMusicHelper : MonoBehaviour
{
    public enum PlayType
    {
        Sfx,
        Music
    };

    [System.Serializable]
    public struct PlayInfo
    {
        /// <summary>
        /// Chooses whether EventHandler calls AudioManager.PlaySfx or PlayMusic.
        /// </summary>
        public PlayType mType;
        public string mEventToListen;
        public string mToPlay;
        public float mDelay;
        public bool mLoop;
    }

    //Singleton Instance
    public static PlaySfxMusicHelper _mInstance;

    public PlayInfo[] mSfxVec;
    public PlayInfo[] mMusicVec;

    /// <summary>
    /// Filled in Start; EventHandler uses it to map an event name back to its entry.
    /// </summary>
    Dictionary<string, PlayInfo> mPlayData = new Dictionary<string, PlayInfo>();

    void Awake()
    {
        if(_mInstance != null)
        {
            Destroy(gameObject);
            return;
        }

        _mInstance = this;

        DontDestroyOnLoad(this);
    }

    // Use this for initialization
    void Start ()
    {
        AddEventHandlers();
	}

    void OnDestroy()
    {
        RemoveEventHandlers(); 
    }

    void AddEventHandlers()
    {
        if (mSfxVec != null)
        {
            for (int i = 0; i < mSfxVec.Length; ++i)
            {
                GameEventManagerIc.AddHandler(mSfxVec[i].mEventToListen, EventHandler);
                // Add throws ArgumentException on a repeated event name, so each mEventToListen
                // must be unique across both arrays.
                mPlayData.Add(mSfxVec[i].mEventToListen, mSfxVec[i]);
            }
        }
        
        if(mMusicVec != null)
        {
            for (int i = 0; i < mMusicVec.Length; ++i)
            {
                GameEventManagerIc.AddHandler(mMusicVec[i].mEventToListen, EventHandler);
                mPlayData.Add(mMusicVec[i].mEventToListen, mMusicVec[i]);
            }
        }
    }

    void RemoveEventHandlers()
    {
        if (mSfxVec != null)
        {
            for (int i = 0; i < mSfxVec.Length; ++i)
            {
                GameEventManagerIc.RemoveHandler(mSfxVec[i].mEventToListen, EventHandler);
            }
        }

        if (mMusicVec != null)
        {
            for (int i = 0; i < mMusicVec.Length; ++i)
            {
                GameEventManagerIc.RemoveHandler(mMusicVec[i].mEventToListen, EventHandler);
            }
        }
    }

    void EventHandler(GameEventIc pEvent)
    {
        PlayInfo lPlayInfo;
        
        if(mPlayData.TryGetValue(pEvent.mEventType, out lPlayInfo))
        {
            if(lPlayInfo.mType == PlayType.Sfx)
            {
                // Sound effects ignore mLoop, which only reaches PlayMusic; the -1 is passed
                // through unchanged.
                AudioManager.PlaySfx(lPlayInfo.mToPlay, -1, lPlayInfo.mDelay);
            }
            else if (lPlayInfo.mType == PlayType.Music)
            {
                AudioManager.PlayMusic(lPlayInfo.mToPlay, lPlayInfo.mLoop, lPlayInfo.mDelay);
            }
        }
    }
}
