using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// This class holds all the Data necessary tot he sunnsoon monsters in the Tower level scene
/// </summary>
public class TowerScrollData : MonoBehaviour
{
	//internal data for each monster bubble
	public struct TowerScrollDataBase
	{
		/// <summary>
		/// Index into TowerScrollLevels of the tower segment this level belongs to; -1 means no
		/// data.
		/// </summary>
		public int mTowerLevelIx;
		public float mFillStart;
		public float mFillEnd;
		public TowerScrollDataBase(int pIx)
		{
			mTowerLevelIx = pIx;
			mFillStart = 0.0f;
			mFillEnd = 0.0f;
		}
	};

	//CLASS VARIABLES
	public static TowerScrollData _mInstance;
	private List<TowerScrollDataBase> mTowerScrollData = new List<TowerScrollDataBase>();
	/// <summary>
	/// Last level index of each tower segment, in ascending order; set in the editor.
	/// </summary>
	public int[] TowerScrollLevels;

	void Awake()
	{
		//check singleton
		if( _mInstance != null)
		{
			Destroy( gameObject );
			return;
		}
		_mInstance = this;

		//don't destroy when changing scenes
		DontDestroyOnLoad( this );


		int towerIx = 0; //dummy Level Ix
		for( int currLevelIx = 0; currLevelIx <= 99; )
		{
			// Example: if the list is {4, 9}, levels 0-4 fill segment 0 in steps of 0.2 and levels
			// 5-9 fill segment 1.
			int towerLevelIx = TowerScrollLevels[towerIx];

			float currRangeFill = 0.0f;
			// Levels from currLevelIx to towerLevelIx share the segment equally; a value not above
			// the previous one makes the divisor zero or negative.
			float currRangeStep = 1.0f / (towerLevelIx - currLevelIx + 1);

			float nextRangeFill = currRangeFill + currRangeStep;

			while( currLevelIx <= towerLevelIx )
			{
				TowerScrollDataBase tsdb;

				//Range Ix
				tsdb.mTowerLevelIx = towerIx;

				//Range Fill Start
				tsdb.mFillStart = currRangeFill;

				//Range Fill End
				tsdb.mFillEnd = nextRangeFill;

				mTowerScrollData.Add (tsdb);

				// The inner loop moves the outer index on, to the first level of the next segment.
				currLevelIx++;
				currRangeFill = nextRangeFill;
				nextRangeFill = currRangeFill + currRangeStep;
			}

			towerIx++; //The next Tower Level Ix

			//quit - Error not found in Config -> Editor shound Check if all levels have a scroll value assigned
			if( towerIx > TowerScrollLevels.Length - 1)
			{
				// Stops after the last segment, so levels past the final entry get no data; the
				// loop also caps at level 99.
				break;
			}
		}
	}


	/// <summary>
	/// Gets the size of the tower array
	/// </summary>
	/// <returns>The tower size.</returns>
	public static int GetTowerSize()
	{
		if( _mInstance != null && _mInstance.TowerScrollLevels != null )
		{
			return _mInstance.TowerScrollLevels.Length;
		}

		return 0;
	}
		

	/// <summary>
	/// Gets the tower scroll data from a level that has been defined in the 
	/// </summary>
	/// <returns>The level from tower ix.</returns>
	/// <param name="pTowerIx">P tower ix.</param>
	public static int GetLevelFromTowerIx(int pTowerIx)
	{
		if( pTowerIx >= 0 && _mInstance != null && _mInstance.TowerScrollLevels != null && pTowerIx < _mInstance.TowerScrollLevels.Length)
		{
			return _mInstance.TowerScrollLevels[ pTowerIx ];
		}

		return -1;
	}

	/// <summary>
	/// Some Class might need the data encapsulate for all the Scroll Data
	/// </summary>
	/// <returns>The tower scroll data.</returns>
	public static List<TowerScrollDataBase> GetTowerScrollData()
	{
		if( _mInstance != null )
		{
			return _mInstance.mTowerScrollData;
		}

		return null;
	}

	/// <summary>
	/// gets the Data for a specific level ix
	/// </summary>
	/// <returns>The tower scroll data.</returns>
	/// <param name="pLevelIx">P level ix.</param>
	public static TowerScrollDataBase GetTowerScrollData( int pLevelIx )
	{
		// An index out of range gives a zeroed entry with mTowerLevelIx -1, not an exception.
		if( _mInstance != null &&
			_mInstance.mTowerScrollData.Count > pLevelIx &&
			pLevelIx >= 0 )
		{
			return _mInstance.mTowerScrollData[ pLevelIx ];
		}

		//No data to return
		return new TowerScrollDataBase(-1);
	}


}
