/*
 * Bundles a level index, game mode and winning condition.
 */
using UnityEngine;

public struct PlayDataIc
{
	public int				mLevelIx;
	public GameTypes		mPlayMode;

	public GameWinningCondition	mWinCond;
}
