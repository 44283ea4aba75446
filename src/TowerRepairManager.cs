/*
 * Loads the tower repair cost table from a JSON text asset under Resources when the component
 * wakes, and serves it through static methods that forward to the single stored instance.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TowerRepairManager : MonoBehaviour {
  [Serializable]
  public class TowerRepairData {

    public long[] mGoldRequired;
    public long[] mIronRequired;
    public long[] mWoodRequired;
    public long[] mStoneRequired;
    public string mBuildingName;
    public int mBuildingID;
    /// <summary>
    /// Each resource array starts with two entries of zero.
    /// </summary>
    public TowerRepairData() {
      mGoldRequired = new long[2];
      mIronRequired = new long[2];
      mWoodRequired = new long[2];
      mStoneRequired = new long[2];
      mBuildingName = "";
      mBuildingID = 0;
    }
  }

  public class TowerRepairInfo {
    public List<TowerRepairData> mTowerRepairInfo = new List<TowerRepairData>();
  }    

  public GameObject[] mVillageBuildings;
  private static TowerRepairManager _mInstance;
  public string PlayerAchievementsFileName = "TowerRepairInfo";
  private TowerRepairInfo mInfo = new TowerRepairInfo();

  private void Awake() {
    _mInstance = this; 
    LoadTowerRepairDataI(PlayerAchievementsFileName);
  }

  void LoadTowerRepairDataI(string pFilePath) {
    try {
      // A missing asset makes txtAsset null, so reading its text throws and control lands in the
      // catch.
      var txtAsset = Resources.Load(pFilePath) as TextAsset;
      mInfo = JsonUtility.FromJson<TowerRepairInfo>(txtAsset.text);      
    } catch (Exception e) {
      GenLog.LogError("{0}.LoadTowerRepairDataI(): {1}: Stacktrace:\n{2}", GetType().FullName, e.Message, e.StackTrace);
      // On failure mInfo is set to null rather than keeping the previous table.
      mInfo = null;
    }
  }
  List<TowerRepairData> GetTowerRepairDataI() {
    return mInfo.mTowerRepairInfo;
  }

  /// <summary>
  /// Needs an instance to have run Awake first, since _mInstance is set there.
  /// </summary>
  public static List<TowerRepairData> GetTowerRepairData() {
    return _mInstance.GetTowerRepairDataI();
  }
  public static void LoadTowerRepairData(string pFilePath) {
    _mInstance.LoadTowerRepairDataI(pFilePath);
  }
}
