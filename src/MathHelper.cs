using System.Collections.Generic;
using UnityEngine;

public class MathHelper
{
    //Get the centre of a circle where the 2 points lie on the circles circumference
    /*
    In a Cartesian Plane,
    X1, Y1 = (pPos1)Point1
    X2, Y2 = (pPos2)Point2
    r = (pRadius)Radius of the circle
    d = distance between both points
    cx, cy = (return value) Centre of the circle
    cx = (x1 + x2) / 2 +- sqrt(r * r - d * d / 4) * (y1 - y2) / d
    cy = (y1 + y2) / 2 +- sqrt(r * r - d * d / 4) * (x2 - x1) / d

    pCircleNo 0: Top/North position away from both points by the given radius
    pCircleNo 1: Bottom/South position away from both points by the given radius
     */
    public static Vector2 GetCircleCentre(Vector2 pPos1, Vector2 pPos2, float pRadius, int pCircleNo)
    {
        // The points must differ, since d is a divisor below. They must also be at most 2 *
        // pRadius apart, or the square root gives NaN.
        float d = (pPos2 - pPos1).magnitude;

        float midPtX = (pPos1.x + pPos2.x) * 0.5f;
        float midPtY = (pPos1.y + pPos2.y) * 0.5f;

        // Any value below 1 picks the first centre; 1 and above pick its mirror across the chord.
        if(pCircleNo < 1)
        {
            // This is the distance from the chord midpoint to the centre. For (0,0), (2,0) and
            // radius 2: d = 2, factor = sqrt(4 - 1) ≈ 1.732, and the centre is (1, 1.732), or (1,
            // -1.732) for the mirror.
            float factor = Mathf.Sqrt(pRadius * pRadius - d * d * 0.25f);
            float cx = midPtX + factor * ((pPos1.y - pPos2.y) / d);
            float cy = midPtY + factor * ((pPos2.x - pPos1.x) / d);

            return new Vector2(cx, cy);
        }
        else
        {
            float factor = Mathf.Sqrt(pRadius * pRadius - d * d * 0.25f);
            float cx = midPtX - factor * ((pPos1.y - pPos2.y) / d);
            float cy = midPtY - factor * ((pPos2.x - pPos1.x) / d);

            return new Vector2(cx, cy);
        }
    }

    public static float GetAngleBetweenPointsOnCircle(Vector2 pPt1, Vector2 pPt2, float pRadius)
    {
        Vector2 lDistance = (pPt2 - pPt1);

        // Gives the central angle from the chord length as 2 * asin(d / 2r). For the same example
        // this is 2 * asin(0.5) ≈ 1.047 rad.
        return 2f * (float)System.Math.Asin(lDistance.magnitude * 0.5 / pRadius);
    }

    public static Vector3[] GetPointsOnArc(Vector2 pPt1, Vector2 pPt2, float pRadius, int pNumPts, int pCircleDir, float pZ = 0)
    {
        Vector2 lCentre = GetCircleCentre(pPt1, pPt2, pRadius, pCircleDir);
        float angle = GetAngleBetweenPointsOnCircle(pPt1, pPt2, pRadius);
        float anglePt1 = (float)System.Math.Atan2((pPt1.y - lCentre.y), (pPt1.x - lCentre.x));

        List<Vector3> lPtsOnArc = new List<Vector3>();
        float lCurAngle = anglePt1;
        // Both ends are included, so pNumPts + 1 points are returned, with the angle rising from
        // pPt1's angle (falling around the mirrored centre). pNumPts must be at least 1.
        float lIncAngle = (pCircleDir < 1 ? angle : -angle) / (float)pNumPts;
        int lPtCount = 0;
        while (lPtCount <= pNumPts)
        {
            float lX = lCentre.x + pRadius * Mathf.Cos(lCurAngle);
            float lY = lCentre.y + pRadius * Mathf.Sin(lCurAngle);

            lPtsOnArc.Add(new Vector3(lX, lY, pZ));

            lCurAngle += lIncAngle;

            ++lPtCount;
        }

        return lPtsOnArc.ToArray();
    }
}
