/*
 * Serializable data: fixed and randomized object arrays and a count to find.
 */
using UnityEngine;

[System.Serializable]
public class HOGData
{
    public GameObject[] ObjectsFixed;
    public GameObject[] ObjectsRandomized;

    public int NumObjectsToFind;
}
