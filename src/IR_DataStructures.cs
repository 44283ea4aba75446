using UnityEngine;

//=======================================================
public enum SquareType
{
	/// <summary>
	/// Unity saves this as its number, so inserting or reordering entries changes what saved data
	/// means; add new kinds last. The default, 0, is CLEARED.
	/// </summary>
	CLEARED,
	COVERED,
	COVERED_TWICE,
	OBSTRUCTED,
	BLOCKED,
	STICKY,
	STICKY_TWICE,
	OBSTRUCTED_TWICE,
	STAR_ESSENCE,
	STAR_ESSENCE_COVERED,
	LOCK_HOLY_WATER,
	LOCK_RUNE_NORMAL,
	INVISIBLE,
	DRIPPING,
	TRANSFORMING,
	RUNE_REMOVER,
	FIRE_BLOWER_UP,
	FIRE_BLOWER_RIGHT,
	FIRE_BLOWER_BOT,
	FIRE_BLOWER_LEFT,
	SPEAR_THROWER_UP,
	SPEAR_THROWER_RIGHT,
	SPEAR_THROWER_BOT,
	SPEAR_THROWER_LEFT,
	CHAIN_THROWER,
	INVINCIBLE,
	ACHILLES_HEEL_UP,
	ACHILLES_HEEL_RIGHT,
	ACHILLES_HEEL_BOT,
	ACHILLES_HEEL_LEFT,
	EXPLODER,
	DISABLED,
	NONE,
	NORMAL = CLEARED
}

//=======================================================
public enum SquareState
{
	/// <summary>
	/// The default value, 0, is SQUARE_EMPTY.
	/// </summary>
	SQUARE_EMPTY,
	SQUARE_OCCUPIED,
	SQUARE_INCOMING,
	SQUARE_OUTGOING,
}

//=======================================================
public enum RuneType
{
	/// <summary>
	/// No rune: UIHud's goal key for clearing the tiles. Rune ids are 0 and up.
	/// </summary>
	NA = -1
}

//=======================================================
public enum GameRuneType
{
	/// <summary>
	/// No rune: LevelInfoPanel's goal key for clearing the tiles.
	/// </summary>
	NONE = -1
}

//=======================================================
public static class GameConstants
{
	public enum MaterialType
	{
		/// <summary>
		/// UIHud's goal key for star essence, set apart from rune ids and RuneType.NA.
		/// </summary>
		StarEssence = -2
	}
}
