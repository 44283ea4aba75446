/*
 * Scene object type that adds nothing to HOGSceneOBJI.
 */
using System;
using UnityEngine;
using UnityObject = UnityEngine.Object;

public class HOGSceneBG : HOGSceneOBJI
{
}
