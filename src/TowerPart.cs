/*
 * Holds one tower story's sprites and door. Init assigns sprites, places the door at the bottom of
 * the base and returns the base height that TowerGenerator uses to stack stories. SetDoorState
 * shows the door as open by activating it when the story is below the player's saved tower index.
 */
using UnityEngine;

public class TowerPart : MonoBehaviour
{
    public int mLevelIx;
    int mStarIx;

    public SpriteRenderer mTowerBase;
    public SpriteRenderer mTowerWindows;
    public SpriteRenderer mTowerDoors;
    public SpriteRenderer mTowerTop;
    public SpriteRenderer mConnector;

    public Transform[] mStarPos;
    public GameObject[] mStars;
	public Vector3 mLocalStarPos;
    
    public float Init( int pLIx, Sprite pBase, Sprite pWindow, Sprite pDoor, Sprite pTowerTop, Sprite pConnector )
    {
        mLevelIx = pLIx;

        SetDoorState();

		mTowerBase.sprite = pBase;

        if ( pWindow != null )
        {
            mTowerWindows.sprite = pWindow;
        }
        
        if ( pDoor != null )
        {
            mTowerDoors.sprite = pDoor;
            GameObject doorObj = mTowerDoors.gameObject;
            // The door is hidden here whatever SetDoorState chose above, so it stays closed until
            // SetDoorState runs again.
            doorObj.SetActive( false );
            // Aligns the door's bottom with the base's bottom: a 200 high base and a 60 high door
            // put the door centre 70 below the part centre.
            doorObj.transform.position = this.gameObject.transform.position - new Vector3( 0.0f, mTowerBase.sprite.rect.size.y / 2.0f, 0.0f) + new Vector3( 0.0f, mTowerDoors.sprite.rect.size.y / 2.0f, 0.0f );
        }
        
        if ( pTowerTop != null )
        {
            mTowerTop.sprite = pTowerTop;
        }

        if ( pConnector != null )
        {
            mConnector.sprite = pConnector;
        }

        return ( mTowerBase.sprite.rect.size.y );
    }

    public void SetDoorState( bool pOpenDoor = false )
    {
        TowerScrollData.TowerScrollDataBase towerScrollDataBase = TowerScrollData.GetTowerScrollData( GameManagerIc.GetPlayStats().mPlrSaveData.mCurLevel );
        
        // With saved tower index 3, stories 0 to 2 open and the rest close; passing true forces
        // the door open.
        if ( !pOpenDoor )
        {
            if ( mLevelIx < towerScrollDataBase.mTowerLevelIx )
            {
                OpenDoor();
            }
            else
            {
                CloseDoor();
            }
        }
        else
        {
            OpenDoor();
        }
    }
    
    public void OpenDoor()
    {
        if ( !mTowerDoors.gameObject.activeInHierarchy )
        {
            mTowerDoors.gameObject.SetActive( true );
        }
    }

    public void CloseDoor()
    {
        if ( mTowerDoors.gameObject.activeInHierarchy )
        {
            mTowerDoors.gameObject.SetActive( false );
        }
    }
}
