/*
 * Sets mIsWon when a Slider-tagged object whose SliderObject has mIsMain set collides with this
 * square.
 */
using UnityEngine;

public class SliderWinningSquare : MonoBehaviour
{
    public BoxCollider2D mCollider;

    public bool mIsWon;

    private void OnCollisionEnter2D(Collision2D pCollision)
    {
        if (pCollision.collider.tag == "Slider")
        {
            if (pCollision.gameObject.GetComponent<SliderObject>().mIsMain)
            {
                // Nothing here clears the flag, so it stays true.
                mIsWon = true;
            }
        }
    }
}
