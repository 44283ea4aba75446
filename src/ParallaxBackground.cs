/*
 * Positions a background transform vertically in steps tied to the active tower. Init splits
 * mHeight into equal per-tower steps, and tower index n maps to Y = -step * n. The Set methods
 * jump there at once, while the Move and Snap methods tween there with LeanTween. Init must run
 * first, because the step starts at 0 and every target would otherwise be Y 0.
 */
using UnityEngine;

public class ParallaxBackground : MonoBehaviour
{
    //
    //--- Public ------------------------------------
    //
    public float mBGMoveSpeed;
    public float mHeight = 1999.5f;

    /// <summary>
    /// Example: with mHeight 1999.5 and 5 towers, each step is 399.9, so tower 3 sits at Y -1199.7.
    /// </summary>
    public void Init()
    {
        mMovement = mHeight / TowerGenerator.GetNumberOfTowers();
    }

    public void SetToCurrentMinusOne()
    {
        mBackgroundBase.transform.position = new Vector3(mBackgroundBase.transform.position.x,
            -mMovement * (TowerGenerator.GetActiveTowerIndex() - 1),
            mBackgroundBase.transform.position.z);
    }

    public void SetToCurrent()
    {
        mBackgroundBase.transform.position = new Vector3(mBackgroundBase.transform.position.x,
            -mMovement * TowerGenerator.GetActiveTowerIndex(),
            mBackgroundBase.transform.position.z);
    }

    public void MoveToCurrent()
    {
        // Cancelling first stops an earlier tween on the same object from fighting the new one;
        // setSpeed makes the duration follow distance instead of the 1.00 s given.
        LeanTween.cancel(mBackgroundBase.gameObject);
        LeanTween.moveY(mBackgroundBase.gameObject, -mMovement * TowerGenerator.GetActiveTowerIndex(), 1.00f)
            .setSpeed(mBGMoveSpeed);
    }

    public void MoveToBottom()
    {
        LeanTween.cancel(mBackgroundBase.gameObject);
        // Tweens to Y 0, the position for tower index 0, after a 0.2 s delay.
        LeanTween.moveY(mBackgroundBase.gameObject, 0, 1.00f)
            .setSpeed(mBGMoveSpeed)
            .setDelay(0.2f);
    }

    public void MoveOneUp()
    {
        LeanTween.cancel(mBackgroundBase.gameObject);
        // Targets the absolute Y -mMovement, the tower 1 position, not one step from wherever the
        // background is now.
        LeanTween.moveY(mBackgroundBase.gameObject, -mMovement, 1.00f)
            .setSpeed(mBGMoveSpeed)
            .setDelay(0.2f);
    }

    public void MoveOneDown()
    {
        LeanTween.cancel(mBackgroundBase.gameObject);
        // Targets the absolute Y +mMovement, one step above the tower 0 position.
        LeanTween.moveY(mBackgroundBase.gameObject, mMovement, 1.00f)
            .setSpeed(mBGMoveSpeed)
            .setDelay(0.2f);
    }

    public bool IsMoving()
    {
        // True while a LeanTween tween is running on the background object.
        return LeanTween.isTweening(mBackgroundBase.gameObject);
    }

    /// <summary>
    /// Does not cancel running tweens first, so one already running on the object keeps going
    /// alongside this one; eases out on the way to tower pTowerIx.
    /// </summary>
    public void SnapBGWithTower(int pTowerIx, float pDelay)
    {
        LeanTween.moveY(mBackgroundBase.gameObject, -mMovement * pTowerIx, 1.00f)
            .setEaseOutQuad()
            .setSpeed(mBGMoveSpeed)
            .setDelay(pDelay);
    }

    //
    //--- Private ------------------------------------
    //
    private float mMovement = 0.0f;

    //
    //--- Refs ------------------------------------
    //
    public Transform mBackgroundBase;

    public VisibilityRenderer[] mAllRenderers;
}
