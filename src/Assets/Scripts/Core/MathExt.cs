/*
 * Geometry helpers: a 2D segment intersection, an angle test against a limit, and projection of a
 * point onto a line.
 */
using UnityEngine;

public static class MathExt {
    // intersection of the segments ab and cd
    public static bool IntersectionVec2(Vector2 a, Vector2 b, Vector2 c, Vector2 d, ref Vector2 point) {
        Vector2 r = b - a;
        Vector2 s = d - c;
        // The 2D cross product of the two directions; near zero means parallel or collinear
        // segments, which return false even when they overlap.
        float denom = r.x * s.y - r.y * s.x;
        if (Mathf.Abs(denom) < Mathf.Epsilon)
            return false;

        Vector2 ac = c - a;
        float t = (ac.x * s.y - ac.y * s.x) / denom;
        // t is the position along ab and u the position along cd, and both must lie in 0..1. For
        // a=(0,0), b=(2,0), c=(1,-1), d=(1,1): denom=4, t=0.5, u=0.5, and the point is (1,0).
        float u = (ac.x * r.y - ac.y * r.x) / denom;
        if (t < 0f || t > 1f || u < 0f || u > 1f)
            return false;

        point = a + r * t;
        return true;
    }

    public static bool CompareVectorsAngle(Vector3 v1, Vector3 v2, float degrees) {
        return Vector3.Angle(v1, v2) <= degrees;
    }

    public static Vector3 ProjectPointToLine(Vector3 lineA, Vector3 lineB, Vector3 point) {
        // The line is infinite: the result is not clamped between lineA and lineB.
        return lineA + Vector3.Project(point - lineA, lineB - lineA);
    }
}
