/*
 * Static rules that match, swap, flip and spawn logic consult about board squares and runes. Most
 * methods are plain switches on SquareType or checks on rune IDs and rune property 64.
 * ApplyFlipEffect is the method that acts: based on the square's type and the caller's flags, it
 * routes a flipped square to BoardManager or queues an event. The square-based overloads first
 * narrow by square type and occupancy and only then inspect the rune.
 */
using UnityEngine;

public class HelpersGame
{
    /// <summary>
    /// Returns true for seven square types that can hold a rune; every other type, CLEARED
    /// included, gives false.
    /// </summary>
    public static bool SquareTypeCanHaveRunes(SquareType pType)
    {
        switch (pType)
        {
            case SquareType.NORMAL:
            case SquareType.COVERED:
            case SquareType.COVERED_TWICE:
            case SquareType.STICKY:
            case SquareType.STICKY_TWICE:
            case SquareType.INVISIBLE:
            case SquareType.DRIPPING:
                return true;
            default:
                break;
        }

        return false;
    }

    public static bool SquareCanHaveRunes(Square pSquare)
    {
        return SquareTypeCanHaveRunes(pSquare.mType);
    }

    // this list is to be used when testing match...
    public static bool SquareIsUnFlipped(SquareType pType)
    {
        switch (pType)
        {
            case SquareType.COVERED:
            case SquareType.COVERED_TWICE:
            //unlocking the lock is 1st priority
            case SquareType.LOCK_HOLY_WATER:
            case SquareType.LOCK_RUNE_NORMAL:
            case SquareType.STAR_ESSENCE:
            case SquareType.STAR_ESSENCE_COVERED:
            case SquareType.OBSTRUCTED:
            case SquareType.OBSTRUCTED_TWICE:
            case SquareType.STICKY:
            case SquareType.STICKY_TWICE:
            case SquareType.INVISIBLE:
            case SquareType.ACHILLES_HEEL_UP:
            case SquareType.ACHILLES_HEEL_RIGHT:
            case SquareType.ACHILLES_HEEL_BOT:
            case SquareType.ACHILLES_HEEL_LEFT:
            case SquareType.EXPLODER:
                return true;
            default:
                break;
        }

        return false;
    }

    //test if a square can be flipped
    public static bool SquareCanBeFlipped(SquareType pType)
    {
        switch (pType)
        {
            case SquareType.CLEARED:
            case SquareType.COVERED:
            case SquareType.COVERED_TWICE:
            case SquareType.OBSTRUCTED:
            case SquareType.OBSTRUCTED_TWICE:
            case SquareType.STICKY:
            case SquareType.STICKY_TWICE:
            case SquareType.STAR_ESSENCE:
            case SquareType.STAR_ESSENCE_COVERED:
            case SquareType.LOCK_HOLY_WATER:
            case SquareType.LOCK_RUNE_NORMAL:
            case SquareType.INVISIBLE:      
            case SquareType.EXPLODER:
                return true;
            default:
                break;
        }

        return false;
    }

    // Test if a square can be flipped, from the direction stated
    public static bool SquareCanBeFlipped(SquareType pType, int pDirection)
    {
        switch (pType)
        {
            case SquareType.ACHILLES_HEEL_BOT: if (pDirection == 0) { return true; } break;
            case SquareType.ACHILLES_HEEL_UP: if (pDirection == 2) { return true; } break;
            case SquareType.ACHILLES_HEEL_LEFT: if (pDirection == 1) { return true; } break;
            case SquareType.ACHILLES_HEEL_RIGHT: if (pDirection == 3) { return true; } break;
            
            case SquareType.CLEARED:
            case SquareType.COVERED:
            case SquareType.COVERED_TWICE:
            case SquareType.OBSTRUCTED:
            case SquareType.OBSTRUCTED_TWICE:
            case SquareType.STICKY:
            case SquareType.STICKY_TWICE:
            case SquareType.LOCK_HOLY_WATER:
            case SquareType.LOCK_RUNE_NORMAL:
            case SquareType.STAR_ESSENCE:
            case SquareType.STAR_ESSENCE_COVERED:
            case SquareType.INVISIBLE:
            case SquareType.EXPLODER:
               return true;
            default:
               break;
        }

        return false;
    }

    // Square type has flip effect
    public static bool SquareHasFlipEffect(SquareType pType)
    {
        switch (pType)
        {
            case SquareType.RUNE_REMOVER:
            case SquareType.FIRE_BLOWER_UP:
            case SquareType.FIRE_BLOWER_RIGHT:
            case SquareType.FIRE_BLOWER_BOT:
            case SquareType.FIRE_BLOWER_LEFT:
            case SquareType.SPEAR_THROWER_UP:
            case SquareType.SPEAR_THROWER_RIGHT:
            case SquareType.SPEAR_THROWER_BOT:
            case SquareType.SPEAR_THROWER_LEFT:
                return true;
            default:
                return false;
        }
    }

    // determine square effects when flipped
    public static void ApplyFlipEffect(Square pSquare, int pDir, bool pExploder, bool pStarEssence, bool pFlipStickyToo)
    {
        switch (pSquare.mType)
        {
            case SquareType.OBSTRUCTED:
            case SquareType.OBSTRUCTED_TWICE:
                BoardManager.FlipSquare(pSquare);
                break;
            case SquareType.STAR_ESSENCE:
            case SquareType.STAR_ESSENCE_COVERED:
                if(pStarEssence == true)
                {
                    BoardManager.FlipSquare(pSquare);
                }
                break;

            case SquareType.EXPLODER:
                if(pExploder == true)
                {
                    BoardManager.FlipSquare(pSquare);
                }
                break;
            case SquareType.STICKY:
            case SquareType.STICKY_TWICE:

                if(pFlipStickyToo == true) // we are flipping everything...
                {
                    BoardManager.FlipSquare(pSquare);
                }
                
                break;
            case SquareType.RUNE_REMOVER:
            case SquareType.SPEAR_THROWER_UP:
            case SquareType.SPEAR_THROWER_RIGHT:
            case SquareType.SPEAR_THROWER_BOT:
            case SquareType.SPEAR_THROWER_LEFT:
            case SquareType.FIRE_BLOWER_UP:
            case SquareType.FIRE_BLOWER_RIGHT:
            case SquareType.FIRE_BLOWER_BOT:
            case SquareType.FIRE_BLOWER_LEFT:
                    BoardManager.SquareUpdateSpecial(pSquare);
                break;
            case SquareType.ACHILLES_HEEL_UP:
            case SquareType.ACHILLES_HEEL_RIGHT:
            case SquareType.ACHILLES_HEEL_BOT:
            case SquareType.ACHILLES_HEEL_LEFT:
                // When the directional flip is refused, the square recoils and a sparks event is
                // queued at its position.
                if (BoardManager.FlipSquare(pSquare, pDir) == false)
                {
                    pSquare.DoRecoil(pDir, 0.1f, 0.0f);// do Recoil...
                    GameEventManagerIc.EnqueueEvent("ShowRecoilSparks",pSquare.transform.position, pDir);
                }
                break;
            // An invincible square is never flipped here; it only queues the sparks event.
            case SquareType.INVINCIBLE:
                GameEventManagerIc.EnqueueEvent("ShowRecoilSparks",pSquare.transform.position, pDir);
                break;
            default:
                break;
        }
    }

    //test if the "rune"(ossibly the square) with this square can be matched....
    public static bool IsMatchPossible(Square pSquare)
    {
        // Because of the && order, mRune is read only when the type can hold runes and the square
        // is occupied.
        return (SquareTypeCanHaveRunes(pSquare.mType) == true && pSquare.mState == SquareState.SQUARE_OCCUPIED &&
                CanMatch(pSquare.mRune) == true);
    }
    //test if the square can be swapped with another...
    public static bool CanSwap(Square pSquare)
    {
        // Swapping is allowed only for these four types and only when the square is occupied;
        // passing -1 skips the directional test in the rune overload.
        if (pSquare.mType == SquareType.NORMAL ||
            pSquare.mType == SquareType.COVERED ||
            pSquare.mType == SquareType.COVERED_TWICE ||
            pSquare.mType == SquareType.INVISIBLE)
        {
            if (pSquare.mState == SquareState.SQUARE_OCCUPIED)
            {
                return CanSwap(pSquare.mRune, -1);
            }
        }

        return false;
    }

    // Test if a particular rune can be moved
    public static bool CanSwap(Rune pRune, int pDirectional)
    {
        // The rune ID 6 block applies only for direction 2, so -1 and 0 skip it, whereas property
        // 64 blocks every direction.
        if (pDirectional > 0)
        {
            if (pDirectional == 2 && pRune.mRuneData.mRuneID == 6)
            {
                return false;
            }
        }
        if (pRune.mRuneData.IsSetProperty(64))
        {
            return false;
        }
        return true;
    }

    //check if a rune with  this particular property can be matched...
    public static bool CanMatch(Rune pRune)
    {
        if (pRune.mRuneData.mRuneID == 6) // can't match a bomb...
        {
            return false;
        }
        if (pRune.mRuneData.mRuneID == 2) // can't match a cross...
        {
            return false;
        }
        // Unlike CanMatch(int) below, this overload also rejects runes with property 64.
        if (pRune.mRuneData.IsSetProperty(64))
        {
            return false;
        }
        return true;
    }

    //check if a rune with  this particular property can be matched...
    public static bool CanMatch(int pRuneID)
    {
        if (pRuneID == 6) // can't match a bomb...
        {
            return false;
        }
        if (pRuneID == 2) // can't match a cross...
        {
            return false;
        }
        return true;
    }

    // check if this rune can be destrtoyed with other contiguous runes...even with lightting..
    public static bool CanDestroyWithEffects(Rune pRune)
    {
        // Rune IDs 5, 6, 1 and 2 give false; any other ID gives true.
        if (pRune.mRuneData.mRuneID == 5)
        {
            return false;
        }
        if (pRune.mRuneData.mRuneID == 6)
        {
            return false;
        }
        if (pRune.mRuneData.mRuneID == 1)
        {
            return false;
        }
        if (pRune.mRuneData.mRuneID == 2)
        {
            return false;
        }
        return true;
    }


    //get the matched Rune ID
    public static int GetMatchedRuneID(RuneMatchResult pMatchData)
    {
        // Reads the vertical run when it has three or more squares and the horizontal run
        // otherwise. The loop stops after the first ID above 10 and returns it; otherwise it
        // returns the last square's ID, or -1 for an empty run. For example, IDs 3, 12, 4 return
        // 12, and IDs 3, 4, 5 return 5.
        int lRuneID = -1;
        if (pMatchData.mMatchesVert.Length >= 3)
        {
            for (int i = 0; lRuneID <= 10 && i < pMatchData.mMatchesVert.Length; i++)
            {
                lRuneID = pMatchData.mMatchesVert[i].mRune.mRuneData.mRuneID;
            }
        }
        else
        {
            for (int i = 0; lRuneID <= 10 && i < pMatchData.mMatchesHoriz.Length; i++)
            {
                lRuneID = pMatchData.mMatchesHoriz[i].mRune.mRuneData.mRuneID;
            }
        }

        return lRuneID;
    }

    /// <summary>
    /// Returns false for rune IDs 1 through 4 and true for every other value, negatives included.
    /// </summary>
    public static bool IsSpawnableNormally(int pRuneId)
    {
        if (pRuneId == 3)
        {
            return false;
        }
        if (pRuneId == 4)
        {
            return false;
        }
        if (pRuneId == 1)
        {
            return false;
        }
        if (pRuneId == 2)
        {
            return false;
        }
        return true;
    }
}
