/*
 * Serializable UI containers: one groups a button's Button, CanvasGroup, RectTransform and
 * MainButton; the other lists tower structures.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public struct TowerButtons
{
	public Button mButton;
	public CanvasGroup mCanvasGroup;
	public RectTransform mRectTransform;
	public MainButton mMainButton;
}


[Serializable]
public struct TowerOfGod
{
	public List<TowerStructure> mAllTowers;
}
