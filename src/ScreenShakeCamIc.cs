/*
 * Shakes a camera by tweening it, once per interval, to a random offset around the position it had
 * at Awake and to a z rotation that flips sign each step, with both shrinking as the shake runs
 * out. StartShake sets the shake running and makes the first step at once. Update then counts
 * elapsed time and the interval, calling ExecuteShakeStep whenever the interval expires, until
 * ShakeTime has passed; EndShake then tweens the camera back. The static wrappers route calls
 * through the instance registered in Awake.
 */
using UnityEngine;

public class ScreenShakeCamIc : MonoBehaviour {

    public float StartAmplitude = 4f;
    public float RotationAmplitude = 0.5235988f;
    public float ShakeTime = 1;
    public float ShakeInterval = 0.1f;

    /// <summary>
    /// Set in Awake, so the static wrappers need a component whose Awake has run; if several exist,
    /// the last one awakened is used.
    /// </summary>
    static ScreenShakeCamIc _mInstance;

    public Camera MainCam;

    /// <summary>
    /// Rest position captured once in Awake; every step offsets from it and EndShake returns to it,
    /// whatever the camera did in between.
    /// </summary>
    Vector3 mOldCameraPos;
    bool mShakeIsOn;
    float mShakeIntervalTimer;
    float mShakeTimeElapsed;
    /// <summary>
    /// Starts at 0, then holds 1 or -1 as the sign of the last rotation; StartShake does not reset
    /// it, so a new shake continues the alternation.
    /// </summary>
    int mRotDirection;

    void Awake(){
        _mInstance = this;
        mOldCameraPos = MainCam.gameObject.transform.position;
    }

	// Use this for initialization
	void Start () {
        Init();	
	}
	
	// Update is called once per frame
	void Update () {
        if (mShakeIsOn)
        {
            mShakeTimeElapsed += Time.deltaTime;
            mShakeIntervalTimer -= Time.deltaTime;

            if (mShakeIntervalTimer <= 0)
            {
                // The end test runs only when an interval expires, so a shake can last up to one
                // interval past ShakeTime, which is the extra ShakeInterval that GetShakeTimeLeft
                // adds.
                if (mShakeTimeElapsed >= ShakeTime)
                {
                    mShakeIsOn = false;
                    EndShake();
                    return;
                }
                mShakeIntervalTimer = ShakeInterval;
                ExecuteShakeStep();
            }
        }
	}

    void Init()
    {
    }

    public void StartShake(float pStartAmplitude, float pShakeTime, float pShakeInterval, float pRotAmplitude=0f)
    {
        StartAmplitude = pStartAmplitude;
        ShakeTime = pShakeTime;
        ShakeInterval = pShakeInterval;
        // Only a positive value overrides, so the default 0 keeps the current RotationAmplitude.
        if (pRotAmplitude > 0f)
        {
            RotationAmplitude = pRotAmplitude;
        }

        StartShake();
    }

    public void StartShake()
    {
        mShakeIsOn = true;
        mShakeIntervalTimer = ShakeInterval;
        mShakeTimeElapsed = 0f;
        ExecuteShakeStep();
    }

    public void ExecuteShakeStep()
    {
        float t = mShakeTimeElapsed / ShakeTime;
        // Falloff: elapsed 0 gives t = 1, a quarter of ShakeTime gives 1 - 0.5 = 0.5, and 0.64 of
        // it gives 0.2; StartShake and Update only step while elapsed is below ShakeTime.
        t = 1 - Mathf.Sqrt(t);
        float amplitude = StartAmplitude * t;

        // With StartAmplitude 4 and t = 0.5, each axis gets an offset in [-2, 2].
        Vector2 shakeDir = new Vector2(Random.Range(-amplitude, amplitude), Random.Range(-amplitude, amplitude));

        float rotAmplitude = RotationAmplitude * t;
        float rot = 0;
        if(mRotDirection==0){
            rot = rotAmplitude;
            if(rot<0){
                mRotDirection = -1;
            }else{
                mRotDirection = 1;
            }
        }else if(mRotDirection==1){
            rot = -rotAmplitude;
            mRotDirection = -1;
        }else if(mRotDirection==-1){
            rot = rotAmplitude;
            mRotDirection = 1;
        }

        // Each tween lasts a little less than one interval (0.1 / 1.15 ≈ 0.087), so it ends before
        // the next step starts.
        float time = ShakeInterval / 1.15f;
        Vector3 newCameraPos = mOldCameraPos + new Vector3(shakeDir.x, shakeDir.y, 0);

        LeanTween.move(MainCam.gameObject, newCameraPos, time).setEase(LeanTweenType.easeInOutQuad);
        LeanTween.rotate(MainCam.gameObject, new Vector3(0, 0, rot), time).setEase(LeanTweenType.easeInOutQuad);

    }

    public void EndShake(){
        float time = ShakeInterval / 1.1f;

        LeanTween.move(MainCam.gameObject, mOldCameraPos, time).setEase(LeanTweenType.easeInOutQuad);
        LeanTween.rotate(MainCam.gameObject, new Vector3(0, 0, 0), time).setEase(LeanTweenType.easeInOutQuad);

    }

    public float GetShakeTimeLeft(){
        if(!mShakeIsOn) return 0f;
        // Example: ShakeTime 1, interval 0.1 and 0.3 elapsed give 0.8.
        return (ShakeTime - mShakeTimeElapsed) + ShakeInterval;
    }

    public static void StartShakeS(float pStartAmplitude, float pShakeTime, float pShakeInterval, float pRotAmplitude = 0f){
        _mInstance.StartShake(pStartAmplitude, pShakeTime, pShakeInterval, pRotAmplitude);
    }

    public static float GetShakeTimeLeftS(){
        return _mInstance.GetShakeTimeLeft();
    }
}
