/*
 * Shakes a set of UI elements with a jitter that fades out over time. Start caches each element's
 * anchored position, and StartShake begins the effect. Update then runs a shake step every
 * ShakeInterval seconds until ShakeTime has elapsed, after which EndShake tweens everything back.
 * Each step moves the elements vertically around their cached positions and rotates them with an
 * alternating sign, both scaled down as time passes.
 */
using UnityEngine;

public class ScreenShakerUI : MonoBehaviour {
  public float StartAmplitude = 4f;
  public float RotationAmplitude = 30f * Mathf.Deg2Rad;
  public float ShakeTime = 1f;
  public float ShakeInterval = 0.1f;
  private static ScreenShakerUI _mInstance;
  public GameObject[] mUIObjs;
  private RectTransform[] mUIObjRectTransforms;
  private Vector2[] mUIObjPos;

  private bool mShakeIsOn;
  private float mShakeIntervalTimer;
  private float mShakeTimeElapsed;

  int mRotDirection = 0; // +1 or -1 or 0

  private void Awake() {
    _mInstance = this;
  }

  private void Start() {
    Init();
  }

  private void Update() {
    if (mShakeIsOn) {
      mShakeTimeElapsed += Time.deltaTime;
      mShakeIntervalTimer -= Time.deltaTime;
      if (mShakeIntervalTimer <= 0) {
        if (mShakeTimeElapsed >= ShakeTime) {
          mShakeIsOn = false;
          EndShake();
        } else {
          mShakeIntervalTimer = ShakeInterval;
          ExecuteShakeStep();
        }
      }
    }
  }

  private void Init() {
    mUIObjPos = new Vector2[mUIObjs.Length];
    mUIObjRectTransforms = new RectTransform[mUIObjs.Length];
    for (int i = 0; i < mUIObjs.Length; i++) {
      mUIObjRectTransforms[i] = mUIObjs[i].GetComponent<RectTransform>();
      mUIObjPos[i] = mUIObjRectTransforms[i].anchoredPosition;
    }
  }

  public void StartShake(float pStartAmplitude, float pShakeTime, float pShakeInterval) {
    if (mUIObjs == null || mUIObjs.Length == 0) {
      return;
    }
    StartAmplitude = pStartAmplitude;
    ShakeTime = pShakeTime;
    ShakeInterval = pShakeInterval;
    StartShake();
  }

  public void StartShake() {
    if (mUIObjs == null || mUIObjs.Length == 0) {
      return;
    }
    mShakeIsOn = true;
    mShakeIntervalTimer = ShakeInterval;
    mShakeTimeElapsed = 0f;
    // Covers StartShake being called before Start has cached the home positions.
    if (mUIObjPos == null || mUIObjPos.Length == 0) {
      Init();
    }
    ExecuteShakeStep();
  }

  public void ExecuteShakeStep() {
    float step = mShakeTimeElapsed / ShakeTime;
    // Decay factor: with ShakeTime 1 and 0.25 seconds elapsed, 1 - sqrt(0.25) = 0.5, so a
    // StartAmplitude of 4 gives offsets within plus or minus 2.
    step = 1 - Mathf.Sqrt(step);
    float amplitude = StartAmplitude * step;
    Vector2 posNew = new Vector2(Random.Range(-amplitude, amplitude), Random.Range(-amplitude, amplitude));
    float rotAmplitude = RotationAmplitude * step;
    float rotValue = 0f;
    // The first step takes the positive rotation and each later step flips its sign, so the
    // elements rock back and forth.
    if (mRotDirection == 0) {
      rotValue = rotAmplitude;
      if (rotValue < 0) {
        mRotDirection = -1;
      } else {
        mRotDirection = 1;
      }
    } else if (mRotDirection == 1) {
      rotValue = -rotAmplitude;
      mRotDirection = -1;
    } else if (mRotDirection == -1) {
      rotValue = rotAmplitude;
      mRotDirection = 1;
    }

    // Each tween is shorter than the interval (0.1 gives about 0.087) so it ends before the next
    // step starts.
    float lTimer = ShakeInterval / 1.15f;
    for (int i = 0; i < mUIObjs.Length; i++) {
      var newPosition = mUIObjPos[i] + posNew;
      // Only the random y offset is applied; x stays at the cached position.
      LeanTween.move(mUIObjRectTransforms[i], new Vector3(mUIObjPos[i].x, newPosition.y, 0), lTimer).setEase(LeanTweenType.easeInOutQuad);
      LeanTween.rotate(mUIObjs[i], new Vector3(0, 0, rotValue), lTimer).setEase(LeanTweenType.easeInOutQuad);
    }
  }

  public void EndShake() {
    float lTimer = ShakeInterval / 1.1f;
    for (int i = 0; i < mUIObjs.Length; i++) {
      Vector2 pos = mUIObjPos[i];
      // Cancelling the running shake tweens first stops them from overriding the return tweens.
      LeanTween.cancel(mUIObjs[i]);
      LeanTween.cancel(mUIObjRectTransforms[i]);
      LeanTween.move(mUIObjRectTransforms[i], new Vector3(pos.x, pos.y, 0), lTimer).setEase(LeanTweenType.easeInOutQuad);
      LeanTween.rotate(mUIObjs[i], new Vector3(0, 0, 0f), lTimer).setEase(LeanTweenType.easeInOutQuad);
    }
  }

  public float GetShakeTimeLeft() {
    if (!mShakeIsOn) {
      return 0f;
    }
    // One extra interval is added because the end is only detected at the first interval tick
    // after ShakeTime is reached.
    return (ShakeTime - mShakeTimeElapsed) + ShakeInterval;
  }
}
