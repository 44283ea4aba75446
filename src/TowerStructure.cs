/*
 * Holds three integer indices, for base, window and top, that together describe one tower;
 * Serializable lets Unity save and show it.
 */
using UnityEngine;

[System.Serializable]
public struct TowerStructure
{
    public int mTowerBaseIndex;
    public int mTowerWindowIndex;
    public int mTowerTopIndex;

    public TowerStructure(int pBaseIx, int pWindowIx, int pTowerTopIx) {
        mTowerBaseIndex = pBaseIx;
        mTowerWindowIndex = pWindowIx;
        mTowerTopIndex = pTowerTopIx;
    }
}
