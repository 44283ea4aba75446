/*
 * Shared game enums and contracts: lose and win conditions, game modes, resource indexes,
 * per-store purchase ids, a fade interface and the game event delegate.
 */
using System;
using UnityEngine;

//=======================================================
public enum GameLoseCondition
{
	MOVES,
	TIMED,
	NONE,
	/// <summary>
	/// These three aliases have MOVES' value 0, so they compare equal to MOVES and cannot be told
	/// apart once stored.
	/// </summary>
	MAX_ACTIONS = MOVES,
	MOVE_COUNT = MOVES,
	NO_LEVELS_COMPLETED = MOVES
}

//=======================================================
[Serializable]
public struct IAPInfo
{
	public string mID;
	public string mIDGoogle;
	public string mIDiOS;
	public string mIDMac;
	public string mIDWindows;
	public string mIDSteam;
}

//=======================================================
public interface Fadeable
{
	void Fade(bool pFadeIn, float pTimer, float pDelay);
}

//=======================================================
public delegate void GameEventHandler(GameEventIc pEvent);

//=======================================================
public enum GameTypes
{
	MATCH3,
	MATCH3_SWIPE2,
	MATCH3_SWIPE_ANY,
	MATCH3_PUZZLE,

	HOG,
	FIND_DIFFERENCES,

	JIGSAW,
	SLIDER,

	MEMORY,
	/// <summary>
	/// RUNE8 is an alias of MATCH3 (value 0), not a separate mode.
	/// </summary>
	RUNE8 = MATCH3
}

//=======================================================
public enum GameWinningCondition
{
	NONE						= 0,
	
	/// <summary>
	/// Each condition is its own bit so several can be OR-ed, e.g. CLEAR_ALL_TILES | REACH_SCORE
	/// gives 5.
	/// </summary>
	CLEAR_ALL_TILES				= 1 << 0,
	MATCH_RUNES					= 1 << 1,
	REACH_SCORE					= 1 << 2,
	MAKE_RUNE_FALL				= 1 << 3
}

//=======================================================
public enum GamePlayRes
{
	/// <summary>
	/// Indexes of PlayerSaveDataIc.mResources, which is saved as a list, so add new ones last.
	/// </summary>
	GOLD,
	WOOD,
	STONE,
	IRON,
	ESSENCE
}
