/*
 * Pairs a square reference with its grid coordinates.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public struct SquareInfo
{
    public int mX;
    public int mY;
    public Square mSquare;

    /// <summary>
    /// Empty state uses -1 coordinates and no square.
    /// </summary>
    public void Reset()
    {
        mX = -1;
        mY = -1;
        mSquare = null;
    }

    /// <summary>
    /// Takes Y before X, the reverse of the field order.
    /// </summary>
    public SquareInfo(Square pSquare, int pY, int pX)
    {
        mX = pX;
        mY = pY;
        mSquare = pSquare;
    }

    public override string ToString()
    {
        return string.Format("SquareInfo: ({0}, {1}), {2}",mX, mY, mSquare);
    }
}
