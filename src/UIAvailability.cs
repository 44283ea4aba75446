/*
 * Deactivates its GameObject at startup when Windows appears in the inspector-set list of
 * platforms where the object should be unavailable.
 */
using UnityEngine;

public class UIAvailability : MonoBehaviour
{
    public enum Platforms
    {
        iOS = 0,
        Android = 1,
        Windows = 2,
        MacOs = 3
    }

    public Platforms[] UnAvailableOnPlatforms;

    // Use this for initialization
    void Start()
    {
        var platformSupported = true;

        // Entries other than Windows are ignored, and an empty list leaves the object active.
        foreach (Platforms platforn in UnAvailableOnPlatforms)
        {
            if (platforn == Platforms.Windows)
            {
                platformSupported = false;
                break;
            }
        }
        if (!platformSupported)
        {
            this.gameObject.SetActive(false);
        }
    }
}
