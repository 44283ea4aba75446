// Stand-in for LeanTween: tweens that run over the headless frames (LeanTween, LTDescr, LeanTweenType).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using V4 = System.Numerics.Vector4;

public enum LeanTweenType { linear, easeOutQuad, easeInQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeOutQuart, easeInBack, easeOutBack }

public class LTDescr
{
	internal GameObject mOwner;
	internal bool mHasOwner, mStarted, mDone;
	internal float mTime, mPassed, mDelay, mSpeed;
	internal LeanTweenType mEase = LeanTweenType.linear;
	internal V4 mFrom, mTo;
	internal Func<V4> mGet;
	internal Action<V4> mSet;
	internal Action mOnComplete, mOnStart;
	internal Action<float> mOnUpdate;

	public LTDescr setDelay(float pDelay) { mDelay = pDelay; return this; }
	public LTDescr setEase(LeanTweenType pEase) { mEase = pEase; return this; }
	public LTDescr setEaseOutQuad() => setEase(LeanTweenType.easeOutQuad);
	public LTDescr setSpeed(float pSpeed) { mSpeed = pSpeed; return this; }
	public LTDescr setOnComplete(Action pAction) { mOnComplete = pAction; return this; }
	public LTDescr setOnStart(Action pAction) { mOnStart = pAction; return this; }
	public LTDescr setOnUpdate(Action<float> pAction) { mOnUpdate = pAction; return this; }

	// Advances by pDt; returns true when finished.
	internal bool Step(float pDt)
	{
		if (mHasOwner && mOwner == null) return true;
		if (!mStarted)
		{
			mDelay -= pDt;
			if (mDelay > 0) return false;
			mStarted = true;
			mOnStart?.Invoke();
			mFrom = mGet();
			if (mSpeed > 0) mTime = V4.Distance(mFrom, mTo) / mSpeed;
		}
		mPassed += pDt;
		float lRatio = mTime <= 0 ? 1 : Math.Min(1, mPassed / mTime);
		V4 lVal = V4.Lerp(mFrom, mTo, Ease(mEase, lRatio));
		mSet(lVal);
		mOnUpdate?.Invoke(lVal.X);
		return lRatio >= 1;
	}

	static float Ease(LeanTweenType pType, float t)
	{
		const float s = 1.70158f;
		switch (pType)
		{
			case LeanTweenType.easeOutQuad: return 1 - (1 - t) * (1 - t);
			case LeanTweenType.easeInQuad: return t * t;
			case LeanTweenType.easeInOutQuad: return t < 0.5f ? 2 * t * t : 1 - 2 * (1 - t) * (1 - t);
			case LeanTweenType.easeInCubic: return t * t * t;
			case LeanTweenType.easeOutCubic: return 1 - (1 - t) * (1 - t) * (1 - t);
			case LeanTweenType.easeOutQuart: return 1 - (1 - t) * (1 - t) * (1 - t) * (1 - t);
			case LeanTweenType.easeInBack: return t * t * ((s + 1) * t - s);
			case LeanTweenType.easeOutBack: t -= 1; return t * t * ((s + 1) * t + s) + 1;
			default: return t;
		}
	}
}

public static class LeanTween
{
	static readonly List<LTDescr> sTweens = new List<LTDescr>();
	static bool sHooked;

	internal static void Update()
	{
		foreach (LTDescr lTw in sTweens.ToArray())
			if (!lTw.mDone) Headless.Guard(() =>
			{
				if (!lTw.Step(Time.deltaTime)) return;
				lTw.mDone = true;
				sTweens.Remove(lTw);
				if (!lTw.mHasOwner || lTw.mOwner != null) lTw.mOnComplete?.Invoke();
			});
	}

	internal static void Clear() => sTweens.Clear();

	static LTDescr Push(GameObject pOwner, float pTime, V4 pTo, Func<V4> pGet, Action<V4> pSet)
	{
		if (!sHooked) { sHooked = true; Headless.AddFrameHook(Update, Clear); }
		LTDescr lTw = new LTDescr { mOwner = pOwner, mHasOwner = pOwner is not null, mTime = pTime, mTo = pTo, mGet = pGet, mSet = pSet };
		sTweens.Add(lTw);
		return lTw;
	}

	static V4 V(Vector3 p) => new V4(p.x, p.y, p.z, 0);
	static Vector3 V3(V4 p) => new Vector3(p.X, p.Y, p.Z);
	static V4 F(float p) => new V4(p, 0, 0, 0);
	static float Closest(float pFrom, float pTo)
	{
		while (pTo - pFrom > 180) pTo -= 360;
		while (pFrom - pTo > 180) pTo += 360;
		return pTo;
	}

	static LTDescr Axis(GameObject pObj, float pTo, float pTime, Func<float> pGet, Action<float> pSet) =>
		Push(pObj, pTime, F(pTo), () => F(pGet()), v => pSet(v.X));

	// Tweens the euler angles (pAxis -1: all three, else only that one) the short way round.
	static LTDescr Euler(GameObject pObj, Vector3 pTo, float pTime, bool pLocal, int pAxis = -1)
	{
		Transform t = pObj.transform;
		Func<Vector3> lGet = () => pLocal ? t.localEulerAngles : t.eulerAngles;
		LTDescr lTw = null;
		lTw = Push(pObj, pTime, default, () =>
		{
			Vector3 e = lGet();
			lTw.mTo = new V4(Closest(e.x, pTo.x), Closest(e.y, pTo.y), Closest(e.z, pTo.z), 0);
			return V(e);
		}, v =>
		{
			Vector3 e = lGet();
			if (pAxis < 0 || pAxis == 0) e.x = v.X;
			if (pAxis < 0 || pAxis == 1) e.y = v.Y;
			if (pAxis < 0 || pAxis == 2) e.z = v.Z;
			if (pLocal) t.localEulerAngles = e; else t.eulerAngles = e;
		});
		return lTw;
	}

	// Turns pObj by pDegrees about pAxis (relative).
	static LTDescr Spin(GameObject pObj, Vector3 pAxis, float pDegrees, float pTime)
	{
		Transform t = pObj.transform;
		float lDone = 0;
		return Push(pObj, pTime, F(pDegrees), () => F(0), v => { t.Rotate(pAxis, v.X - lDone); lDone = v.X; });
	}

	static LTDescr Alpha(Component pComp, GameObject pObj, float pTo, float pTime)
	{
		if (pComp == null) return value(pObj, 0, 0, pTime);
		if (pComp is CanvasGroup cg) return Axis(pObj, pTo, pTime, () => cg.alpha, a => cg.alpha = a);
		return Push(pObj, pTime, F(pTo), () => F(GetColor(pComp).a), v => { Color c = GetColor(pComp); c.a = v.X; SetColor(pComp, c); });
	}

	static Component ColorTarget(GameObject pObj) =>
		(Component)pObj.GetComponent<SpriteRenderer>() ?? (Component)pObj.GetComponent<Graphic>() ?? pObj.GetComponent<CanvasGroup>();
	static Color GetColor(Component pComp) => pComp is SpriteRenderer sr ? sr.color : ((Graphic)pComp).color;
	static void SetColor(Component pComp, Color pCol) { if (pComp is SpriteRenderer sr) sr.color = pCol; else ((Graphic)pComp).color = pCol; }

	/// <summary>
	/// Does nothing here, so there is no limit on how many tweens run at once; in LeanTween, init
	/// sets the size of its tween pool.
	/// </summary>
	public static void init(int pMaxTweens) { }

	public static LTDescr value(float pFrom, float pTo, float pTime) => value(null, pFrom, pTo, pTime);
	public static LTDescr value(GameObject pObj, float pFrom, float pTo, float pTime) => Push(pObj, pTime, F(pTo), () => F(pFrom), v => { });
	public static LTDescr delayedCall(float pDelay, Action pAction) => value(null, 0, 1, pDelay).setOnComplete(pAction);

	public static LTDescr move(GameObject pObj, Vector3 pTo, float pTime)
	{
		Transform t = pObj.transform;
		return Push(pObj, pTime, V(pTo), () => V(t.position), v => t.position = V3(v));
	}
	/// <summary>
	/// Only x and y of pTo reach anchoredPosition here, so z is dropped; LeanTween's RectTransform
	/// move tweens anchoredPosition3D, z included.
	/// </summary>
	public static LTDescr move(RectTransform pRect, Vector3 pTo, float pTime) =>
		Push(pRect.gameObject, pTime, V(pTo), () => V(pRect.anchoredPosition), v => pRect.anchoredPosition = V3(v));
	public static LTDescr moveLocal(GameObject pObj, Vector3 pTo, float pTime)
	{
		Transform t = pObj.transform;
		return Push(pObj, pTime, V(pTo), () => V(t.localPosition), v => t.localPosition = V3(v));
	}
	public static LTDescr moveY(GameObject pObj, float pTo, float pTime)
	{
		Transform t = pObj.transform;
		return Axis(pObj, pTo, pTime, () => t.position.y, y => { Vector3 p = t.position; p.y = y; t.position = p; });
	}
	public static LTDescr moveLocalX(GameObject pObj, float pTo, float pTime)
	{
		Transform t = pObj.transform;
		return Axis(pObj, pTo, pTime, () => t.localPosition.x, x => { Vector3 p = t.localPosition; p.x = x; t.localPosition = p; });
	}
	public static LTDescr moveLocalY(GameObject pObj, float pTo, float pTime)
	{
		Transform t = pObj.transform;
		return Axis(pObj, pTo, pTime, () => t.localPosition.y, y => { Vector3 p = t.localPosition; p.y = y; t.localPosition = p; });
	}

	public static LTDescr scale(GameObject pObj, Vector3 pTo, float pTime)
	{
		Transform t = pObj.transform;
		return Push(pObj, pTime, V(pTo), () => V(t.localScale), v => t.localScale = V3(v));
	}
	public static LTDescr scale(RectTransform pRect, Vector3 pTo, float pTime) => scale(pRect.gameObject, pTo, pTime);
	public static LTDescr scaleY(GameObject pObj, float pTo, float pTime)
	{
		Transform t = pObj.transform;
		return Axis(pObj, pTo, pTime, () => t.localScale.y, y => { Vector3 s = t.localScale; s.y = y; t.localScale = s; });
	}

	public static LTDescr rotate(GameObject pObj, Vector3 pTo, float pTime) => Euler(pObj, pTo, pTime, false);
	public static LTDescr rotate(RectTransform pRect, float pDegrees, float pTime) => Spin(pRect.gameObject, Vector3.forward, pDegrees, pTime);
	public static LTDescr rotateLocal(GameObject pObj, Vector3 pTo, float pTime) => Euler(pObj, pTo, pTime, true);
	public static LTDescr rotateY(GameObject pObj, float pTo, float pTime) => Euler(pObj, new Vector3(0, pTo, 0), pTime, false, 1);
	public static LTDescr rotateZ(GameObject pObj, float pTo, float pTime) => Euler(pObj, new Vector3(0, 0, pTo), pTime, false, 2);
	public static LTDescr rotateAroundLocal(GameObject pObj, Vector3 pAxis, float pDegrees, float pTime) => Spin(pObj, pAxis, pDegrees, pTime);

	public static LTDescr alpha(GameObject pObj, float pTo, float pTime) => Alpha(ColorTarget(pObj), pObj, pTo, pTime);
	public static LTDescr alpha(RectTransform pRect, float pTo, float pTime) => alpha(pRect.gameObject, pTo, pTime);
	public static LTDescr alphaCanvas(CanvasGroup pGroup, float pTo, float pTime) => Alpha(pGroup, pGroup.gameObject, pTo, pTime);
	public static LTDescr alphaText(RectTransform pRect, float pTo, float pTime) => Alpha(pRect.GetComponent<Text>(), pRect.gameObject, pTo, pTime);
	public static LTDescr color(GameObject pObj, Color pTo, float pTime)
	{
		Component lComp = ColorTarget(pObj);
		return Push(pObj, pTime, new V4(pTo.r, pTo.g, pTo.b, pTo.a), () => { Color c = GetColor(lComp); return new V4(c.r, c.g, c.b, c.a); },
			v => SetColor(lComp, new Color(v.X, v.Y, v.Z, v.W)));
	}

	public static void cancel(GameObject pObj)
	{
		foreach (LTDescr lTw in sTweens)
			if (ReferenceEquals(lTw.mOwner, pObj)) lTw.mDone = true;
		sTweens.RemoveAll(lTw => lTw.mDone);
	}
	public static void cancel(RectTransform pRect) => cancel(pRect.gameObject);
	public static bool isTweening(GameObject pObj) => sTweens.Exists(lTw => !lTw.mDone && ReferenceEquals(lTw.mOwner, pObj));
}
