/*
 * Level-filtered logging to a daily file and the Unity console through static methods backed by
 * one persistent instance. Before that instance exists, messages go only to the console and into a
 * static buffer. The next Write through the instance flushes that buffer to the file ahead of its
 * own message. Awake opens the file, Update switches files when the calendar date changes, and
 * OnDestroy closes it. Debug, Info, Warning and Assert calls are Conditional and compile away
 * unless LOG_ENABLED or ASSERT_ENABLED is defined; LogError calls always remain.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

/// <summary>
/// This is a log-singleton that should be attached to a GameObject.
/// It will echo any logging that takes place into a log.txt file located in the specified folder
/// Arguments:
/// 	LogFile - Path and name of the log file where the log will be saved
/// 	EchoToConsole - If logging statements should be echoed to the output console
/// 	AddTimeStamp - If a timestamp should be added to each logging statement
/// 	
/// This script can be called like this: GenLog.Log("Log this");
/// </summary>
public class GenLog : MonoBehaviour
{
    /// <summary>
    /// Higher value means more severe. Each filter returns early when mDisplayLevel is above the
    /// message's level: with Warning set, Debug and Info are dropped, and None drops everything
    /// including errors.
    /// </summary>
    public enum LogType : int { Debug = 0, Info, Warning, Error, None }

    /// <summary>
    /// Copied into the static filter only in Start; until then the filter stays at Debug and passes
    /// all messages.
    /// </summary>
    public LogType                              DisplayLevel;

	/// <summary>
	/// Base name only; OpenNewStream appends the date, e.g. "log.txt" becomes "log.txt_Y_M_D.txt"
	/// with month and day unpadded.
	/// </summary>
	public string 								LogFile = "log.txt";
	public bool 								EchoToConsole = true;
	public bool 								AddTimeStamp = true;
    public bool                                 SaveLogToPersistentData;

    private StreamWriter 						OutputStream;
	private DateTime 							mStartTime = System.DateTime.Now;
	private string 								mLogFilePath;

    private static GenLog                       Singleton = null;
    /// <summary>
    /// Shared by all static log calls while no instance exists; after more than mMsgBufSize entries
    /// the oldest is dropped, so at most 2048 are kept.
    /// </summary>
    private static LinkedList<string>           mMsgBuf = new LinkedList<string>();
    private static LogType                      mDisplayLevel = LogType.Debug;
    private static int                          mMsgBufSize = 2048;


    public static GenLog                        Instance { get { return Singleton; } }

    void Awake()
    {
        if (Singleton != null)
		{
			Destroy(this.gameObject);
			return;
		}
        DontDestroyOnLoad(this);
        Singleton = this;

        // Runs once, on the surviving instance, before the first file is opened, so every daily
        // file lands under persistentDataPath.
        if (this.SaveLogToPersistentData) {
            this.LogFile = Application.persistentDataPath + Path.DirectorySeparatorChar + this.LogFile;
        }
        OpenNewStream();
    }

    void Start()
    {
        mDisplayLevel = DisplayLevel;
    }

	void OnDestroy()
	{
		if (OutputStream != null)
		{
			OutputStream.Close();
			OutputStream = null;
		}
	}

    void Update()
    {
        // Only the date parts are compared, so the switch happens on the first frame after
        // midnight.
        if (System.DateTime.Now.Date > mStartTime.Date) {
            OpenNewStream();
        }
    }

    private void OpenNewStream() {
        // The old writer is closed before being replaced. The new file opens in append mode, so
        // restarting on the same day continues that day's file.
        if (OutputStream != null) {
            OutputStream.Close();
        }
        mStartTime = System.DateTime.Now;
        mLogFilePath = LogFile + string.Format("_{0}_{1}_{2}.txt", mStartTime.Year, mStartTime.Month, mStartTime.Day);
        OutputStream = new StreamWriter(mLogFilePath, true);
    }

    private void Write(string message, LogType pLogType)
    {
        if (AddTimeStamp)
        {
            DateTime Now = System.DateTime.Now;
            // Day/month/four-digit year followed by 24-hour time; buffered messages written below
            // never receive a timestamp.
            message = string.Format("[{0:d/M/yyyy HH:mm:ss}] {1}", Now, message);
        }

        if (OutputStream != null)
        {
            // WriteLine plus the extra "\n" leaves a blank line after every entry.
            if (mMsgBuf.Count > 0) {
                foreach (var bufMsg in mMsgBuf) {
                    OutputStream.WriteLine(bufMsg + "\n");
                }
                mMsgBuf.Clear();
            }

            OutputStream.WriteLine(message + "\n");
            // Flushing after each message keeps the file current if the process ends without
            // OnDestroy.
            OutputStream.Flush();
        }

        // Only the console call is chosen by level here; level filtering already happened in the
        // static caller.
        if (EchoToConsole) {
            if (pLogType == LogType.Info) {
                Debug.Log(message);
            }
            else if (pLogType == LogType.Debug) {
                Debug.Log(message);
            }
            else if (pLogType == LogType.Warning) {
                Debug.LogWarning(message);
            }
            else if (pLogType == LogType.Error) {
                Debug.LogError(message);
            }
        }
    }

    /// <summary>
    /// Sets the filter directly; if called before the instance's Start, Start overwrites it with
    /// DisplayLevel.
    /// </summary>
    public static void AllowOutputType(LogType pAllowType)
    {
        mDisplayLevel = pAllowType;
    }

    /// <summary>
    /// Each static log method follows the same steps: check the level, then write through the
    /// instance, or else buffer the message and print it to the console.
    /// </summary>
    [Conditional("LOG_ENABLED")]
    public static void LogDebug(string Message)
    {
        if (mDisplayLevel > LogType.Debug) { return; }

        if (Instance != null) {
            Instance.Write(Message, LogType.Debug);
        }   
        else {
            mMsgBuf.AddLast(Message);
            if (mMsgBuf.Count > mMsgBufSize) {
                mMsgBuf.RemoveFirst();
            }
            Debug.Log(Message);
        }       
    }

    [Conditional("LOG_ENABLED")]
    public static void LogDebug(string pFormat, params object[] pParams) {
        if (mDisplayLevel > LogType.Debug) { return; }

        // The message is formatted even when it will only be buffered.
        string _vMessage = string.Format(pFormat, pParams);
        if (Instance != null) {
            Instance.Write(_vMessage, LogType.Debug);            
        }   
        else {
            mMsgBuf.AddLast(_vMessage);
            if (mMsgBuf.Count > mMsgBufSize) {
                mMsgBuf.RemoveFirst();
            }
            Debug.Log(_vMessage);
        }       
    }

    [Conditional("LOG_ENABLED")]
    public static void Log(string Message) 
    {
        if (mDisplayLevel > LogType.Info) { return; }
        
        if (Instance != null) {
            Instance.Write(Message, LogType.Info);
        }   
        else {
            mMsgBuf.AddLast(Message);
            if (mMsgBuf.Count > mMsgBufSize) {
                mMsgBuf.RemoveFirst();
            }   
            Debug.Log(Message);
        }       
    }

    [Conditional("LOG_ENABLED")]
    public static void Log(string pFormat, params object[] pParams) {
        if (mDisplayLevel > LogType.Info) { return; }

        string _vMessage = string.Format(pFormat, pParams);
        if (Instance != null) {
            Instance.Write(_vMessage, LogType.Info);
        }   
        else {
            mMsgBuf.AddLast(_vMessage);
            if (mMsgBuf.Count > mMsgBufSize) {
                mMsgBuf.RemoveFirst();
            }   
            Debug.Log(_vMessage);
        }       
    }

    [Conditional("LOG_ENABLED")]
    public static void LogWarning(string Message)
    {
        if (mDisplayLevel > LogType.Warning) { return; }

        if (Instance != null) {
            Instance.Write(Message, LogType.Warning);
        }   
        else {
            mMsgBuf.AddLast(Message);
            if (mMsgBuf.Count > mMsgBufSize) {
                mMsgBuf.RemoveFirst();
            }
            Debug.LogWarning(Message);
        }   
    }

    [Conditional("LOG_ENABLED")]
    public static void LogWarning(string pFormat, params object[] pParams) {
        if (mDisplayLevel > LogType.Warning) { return; }

        string _vMessage = string.Format(pFormat, pParams);
        if (Instance != null) {
            Instance.Write(_vMessage, LogType.Warning);
        }   
        else {
            mMsgBuf.AddLast(_vMessage);
            if (mMsgBuf.Count > mMsgBufSize) {
                mMsgBuf.RemoveFirst();
            }
            Debug.LogWarning(_vMessage);
        }   
    }

    /// <summary>
    /// Not Conditional, so error logging stays in builds without LOG_ENABLED.
    /// </summary>
    public static void LogError(string Message)
    {
        if (mDisplayLevel > LogType.Error) { return; }

        if (Instance != null) {
            Instance.Write(Message, LogType.Error);
        }   
        else {
            mMsgBuf.AddLast(Message);
            if (mMsgBuf.Count > mMsgBufSize) {
                mMsgBuf.RemoveFirst();
            }
            Debug.LogError(Message);
        }   
    }

    public static void LogError(string pFormat, params object[] pParams) {
        if (mDisplayLevel > LogType.Error) { return; }

        string _vMessage = string.Format(pFormat, pParams);
        if (Instance != null) {
            Instance.Write(_vMessage, LogType.Error);
        }   
        else {
            mMsgBuf.AddLast(_vMessage);
            if (mMsgBuf.Count > mMsgBufSize) {
                mMsgBuf.RemoveFirst();
            }
            Debug.LogError(_vMessage);
        }   
    }

    /// <summary>
    /// A failed condition builds a message with the current stack trace. It writes that to the file
    /// only if the instance exists, with no buffering, then throws a NullReferenceException unless
    /// pThrowException is false.
    /// </summary>
    [Conditional("ASSERT_ENABLED")]
    public static void Assert(bool pCondition, string pAssertMsg, bool pThrowException = true) {
        if (pCondition == false) {
            string              _vMessage;

            _vMessage = "Assert " + pAssertMsg + " Failed: \n" + System.Environment.StackTrace;

            if (Instance != null) {
                Instance.Write(_vMessage, LogType.Error);
            }

            if (pThrowException) {
                throw new System.NullReferenceException(_vMessage);
            }
        }
    }
}
