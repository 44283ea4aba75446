using Lean.Common;
using Lean.Pool;
using UnityEngine;
using UnityEngine.Assertions;

public class TowerCloudSpawner : MonoBehaviour
{
    public GameObject[] PrefabCloudSpawners;
    public GameObject CloudParent;

    public float CloudSpawnTime = 1.0f;
    public int PreSpawn;

    private float mSpawnTimer;
    
    // Start is called before the first frame update
    void Start()
    {
        // Each pre-spawned cloud adds one interval, so with PreSpawn 3 and CloudSpawnTime 1 the
        // first timed cloud comes after 3 seconds.
        for (int i = 0; i < PreSpawn; ++i)
        {
            mSpawnTimer += CloudSpawnTime;
            SpawnACloud();
        }
    }

    // Update is called once per frame
    void Update()
    {
        mSpawnTimer -= Time.deltaTime;

        if (mSpawnTimer <= 0.0f)
        {
            // Resetting instead of adding drops any overshoot from the frame.
            mSpawnTimer = CloudSpawnTime;
            SpawnACloud();
        }
    }

    void SpawnACloud()
    {
        int index = Random.Range(0, PrefabCloudSpawners.Length);

        GameObject cloud = LeanPool.Spawn(PrefabCloudSpawners[index], Vector3.zero, Quaternion.identity, CloudParent.transform);
        cloud.SetActive(true);

        float randX = Random.Range(-640.0f, 640.0f);
        cloud.transform.position = this.transform.position + new Vector3(randX, 0, 0);

        float randScale = Random.Range(0.2f, 1.0f);
        // From the prefab's scale, so a cloud taken again from the pool does not shrink further.
        cloud.transform.localScale = PrefabCloudSpawners[index].transform.localScale * randScale;
        
        // After scaling Move down so they dont intersect with the tower asset
        Bounds spriteBounds = cloud.GetComponent<SpriteRenderer>().sprite.bounds;
        // Puts the scaled cloud's top edge at y = 384: centre ends at 384 minus the scaled half
        // height.
        float yOffset = 384 - (spriteBounds.extents.y * randScale + cloud.transform.position.y);
        cloud.transform.position += new Vector3(0, yOffset, 0);
        
        // A half turn about Y mirrors the sprite sideways.
        if(Random.Range(0,2) == 1)
            cloud.transform.Rotate(new Vector3(0, 1, 0), 180.0f);
    }
}
