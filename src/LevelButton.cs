using System;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Levelbutton class. Holds the Data for the Prefab Level Button shown in the Levelselect dialog
/// Also Sets the visible text and the visible Hud Elements
/// </summary>
public class LevelButton: MonoBehaviour
{
	//UI

		//The visible Levelnumber + 1. 0 Index to enhance readability
	public Text LevelNumber;

	//Will be enabled and disabled based on stars achieved
	public GameObject[] StarsAchieved;

	public Image BgImage;

	//3 States background
	public Color[] BgImgCol;		//0 In Progress  1 Completed 2 Locked 

	/// <summary>
	/// prior to displaying levelbutton - renders all visible elements according to passed on parameters
	/// </summary>
	/// <param name="pLevelNumber">P level number.</param>
	/// <param name="pStarsAchieved">Number of stars achieved, 0 to 3</param>
	public void SetupLevel( int pLevelNumber, int pStarsAchieved, bool pInteractive )
	{
		//I2 Localization
		LevelNumber.text = string.Format( I2.Loc.LocalizationManager.GetTranslation("LvlDlg_Heading"), pLevelNumber + 1 );

		// All stars are cleared first so a reused button does not keep stars from earlier setup.
		foreach(var v in StarsAchieved)
		{
			v.SetActive(false);
		}

		// Values outside 1 to 3 leave every star hidden.
		if(pStarsAchieved == 1)
		{
			StarsAchieved[0].SetActive(true);
		}
		else if(pStarsAchieved == 2)
		{
			StarsAchieved[0].SetActive(true);
			StarsAchieved[1].SetActive(true);
		}
		else if(pStarsAchieved == 3)
		{
			StarsAchieved[0].SetActive(true);
			StarsAchieved[1].SetActive(true);
			StarsAchieved[2].SetActive(true);
		}

		//Determine background according to passed on parameters
		if( !pInteractive)
		{
			// A locked button takes the locked colour whatever its stars.
			BgImage.color = BgImgCol[2];
			return;
		}

		// Only three stars count as completed; a played level with fewer stays in progress.
		if(pStarsAchieved == 3)
		{
			BgImage.color = BgImgCol[1];
		}
		else
		{
			BgImage.color = BgImgCol[0];
		}


	}
		
}
