/*
 * Serializable slider puzzle layouts: each piece has a size, x/y index, orientation and main flag,
 * and layouts are kept in easy and medium lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public struct SliderObjs
{
	public int mSize;

	public int mXIx;
	public int mYIx;

	public bool mHoriz;
	public bool mMain;
}

[Serializable]
public struct SliderGameData
{
	public List<SliderObjs> mSliderObjects;
}

[Serializable]
public struct AllSliderGameData
{
	public List<SliderGameData> mMediumSliderGames;
	public List<SliderGameData> mEasySliderGames;
}
