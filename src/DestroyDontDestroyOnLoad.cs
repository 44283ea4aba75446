/*
 * Destroys the TowerGenerator object during Awake and the GameManagerIc object during Start, each
 * only when its GetInstance() returns one.
 */
using UnityEngine;

public class DestroyDontDestroyOnLoad : MonoBehaviour
{
    private void Awake()
    {
        TowerGenerator lTG = TowerGenerator.GetInstance();
        if(lTG != null)
        {
            GameObject.Destroy(lTG.gameObject);
        }
	}
    private void Start()
    {
        GameManagerIc lGMIC = GameManagerIc.GetInstance();
        if (lGMIC != null)
        {
            GameObject.Destroy(lGMIC.gameObject);
        }
    }
}
