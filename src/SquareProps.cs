/*
 * Serializable square settings: a type, a property value and unlock data.
 */
using UnityEngine;
using System;

[System.Serializable]
public struct SquareProps
{
	public SquareType mSquareType;
	public uint mProperties;

	public int mUnlockCount;
	public int mUnlockRuneID;

	public SquareProps(SquareType pSquareType)
	{
		mSquareType = pSquareType;
		mProperties = 0;
		mUnlockCount = 0;
		// The rune ID starts at -1, while the other fields start at zero.
		mUnlockRuneID = -1;
	}
}
