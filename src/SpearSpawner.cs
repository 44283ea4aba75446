/*
 * Spawns a spear under this object once per second and slides it downward; the other class logs
 * each 2D trigger contact it receives.
 */
using UnityEngine;

public class SpearCollider : MonoBehaviour
{
	void OnTriggerEnter2D(Collider2D collision)
	{
		Debug.LogFormat ("{0}.OnTriggerEnter2D()", GetType().FullName);
	}
}

public class SpearMovementTest : MonoBehaviour
{
    #region PUBLIC_MEMBERS                              
    public GameObject PrefabSpear;
    #endregion

    #region PRIVATE_MEMBERS
    private float mTimer = 1.0f;
    #endregion

    /// <summary>
    /// Every second a spear should be instantiated.
    /// </summary>
    void Update ()
    {
        mTimer -= Time.deltaTime;
        if (mTimer <= 0.0f)
        {
            // Resetting to a full second, rather than adding one, drops time left over from a long
            // frame.
            mTimer = 1.0f;
            SpawnASpear();
        }
    }

    private void SpawnASpear()
    {
        Vector3 lStartPos = Vector3.zero;

        // Create the spear
        GameObject lSpearGameObj = Instantiate (PrefabSpear, lStartPos, Quaternion.identity, transform);
		lSpearGameObj.AddComponent<PolygonCollider2D> ();

		lSpearGameObj.GetComponent<PeffectColorDestroyer> ();

        // Move the Spawn
        Vector3 lEndPos = new Vector3(0.0f, -768.0f, 0.0f);
        // The spear starts at the world origin, but this target is local to its parent, the
        // spawner.
        LeanTween.moveLocal (lSpearGameObj, lEndPos, 1.8f);
    }          
}
