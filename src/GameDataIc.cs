using UnityEngine;

//This is not a singleton. 
//It'll be called from multiple game modes like
//i) Triple match
//ii) Swipe
//iii) Last remaining
//iv) match with sound as well

public class GameDataIc
{
	public int							mCurrentLevel = 0;

	public int							mCurrentDifficulty = 0;
	public GameWinningCondition			mWinCond = GameWinningCondition.NONE;
	public GameLoseCondition			mLoseCond = GameLoseCondition.NONE;
	public string						mLevelPath = "";
	public GameTypes					mGameType = GameTypes.MATCH3;
	public PlayStatsIc					mPlayStats = new PlayStatsIc();
}
