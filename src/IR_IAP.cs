/*
 * Serializable purchase records with numeric type and payout fields, gathered in a list.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public struct IcIAPData
{
	public int mType;
	public string mID;
	public int mPayoutType;

	public int mPayOut;
}

[Serializable]
public struct IcIAPSBought
{
	public List<IcIAPData> mIAPs;
}
