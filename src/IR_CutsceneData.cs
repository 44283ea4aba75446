/*
 * Serializable cutscene records: dialog lines with speaker, text, image and action, grouped under
 * a trigger level.
 */
using System;
using UnityEngine;

[Serializable]
public struct DlgDataAk
{
	public string	mSpeakerName;
	public string	mSpeechText;
	public Sprite	mSpeakerImg;
	public string	mAction;
}

[Serializable]
public struct CutsceneDataAk
{
	public int		mTriggerLevel;
	public DlgDataAk[]	mDialogs;
}
