using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// The persistent tower: TowerScrollData (level → floor) and TowerGenerator with its floors,
	/// parallax background, cover and particles. Both keep themselves across scene loads.
	/// </summary>
	static void AddTowerObjects()
	{
		// 27 levels in 9 floors of 3: the last level of each floor.
		Add<TowerScrollData>("TowerScrollData").TowerScrollLevels = new int[] { 2, 5, 8, 11, 14, 17, 20, 23, 26 };

		TowerGenerator lTower = Add<TowerGenerator>("TowerGenerator");
		GameObject lBase = Obj("TowerBase", lTower.gameObject);
		lTower.mTowerBase = lBase.transform;
		lTower.mFirstTowerPart = TowerPartOn(Obj("FirstTowerPart", lBase));
		lTower.mSecondTowerPart = TowerPartOn(Obj("SecondTowerPart", lBase));
		// on top of the first floor's 2-pixel placeholder, so floors 0 and 1 scroll apart
		lTower.mSecondTowerPart.transform.position = new Vector3(0.0f, 2.0f, 0.0f);
		lTower.mSecondTowerPart.mConnector.sprite = Art("tower_connector");
		lTower.mLastTowerPart = TowerPartOn(Obj("LastTowerPart", lBase));
		lTower.mLastTowerPart.mTowerBase.sprite = Art("tower_last");
		lTower.mLastTowerPart.mConnector.sprite = Art("tower_connector");
		lTower.mTowerPartPrefabs = Headless.Prefab("TowerPart");
		TowerPartOn(lTower.mTowerPartPrefabs);

		lTower.mTowerPartBase = new Sprite[] { Art("tower_base") };
		lTower.mTowerPartConnector = new Sprite[] { Art("tower_connector") };
		lTower.mTowerPartWindows = new Sprite[] { Art("tower_windows") };
		lTower.mTowerPartDoors = new Sprite[] { Art("tower_door") };
		lTower.mTowerPartTop = new Sprite[] { Art("tower_top") };

		ParallaxBackground lBackground = Add<ParallaxBackground>("Background", lTower.gameObject);
		lBackground.mBackgroundBase = lBackground.transform;
		lBackground.mBGMoveSpeed = 250.0f;
		lTower.mBackgroundHandler = lBackground;
		lTower.mTowerCover = Add<SpriteRenderer>("TowerCover", lTower.gameObject).gameObject;
		lTower.mTowerMoveSpeed = 500.0f;

		lTower.mParticlesCloud = new ParticleSystem[] { Add<ParticleSystem>("CloudParticles", lTower.gameObject) };
		lTower.mParticlesDoorOpen = new ParticleSystem[4];
		for (int i = 0; i < 4; i++)
			lTower.mParticlesDoorOpen[i] = Add<ParticleSystem>("DoorOpenParticles" + i, lTower.gameObject);
	}

	/// <summary>A floor: TowerPart on pObj with its base, windows, door, top and connector renderers.</summary>
	static TowerPart TowerPartOn(GameObject pObj)
	{
		TowerPart lPart = pObj.AddComponent<TowerPart>();
		lPart.mTowerBase = Add<SpriteRenderer>("Base", pObj);
		lPart.mTowerWindows = Add<SpriteRenderer>("Windows", pObj);
		lPart.mTowerDoors = Add<SpriteRenderer>("Door", pObj);
		lPart.mTowerTop = Add<SpriteRenderer>("Top", pObj);
		lPart.mConnector = Add<SpriteRenderer>("Connector", pObj);
		return lPart;
	}
}
