using UnityEngine;

/// <summary>
/// Geometry helpers.
/// </summary>
public static class Math3d
{
    /// <summary>
    /// The point of segment [a, b] nearest to point: its projection on the line, clamped to the
    /// end points.
    /// </summary>
    public static Vector3 ProjectPointOnLineSegment(Vector3 a, Vector3 b, Vector3 point)
    {
        var segment = b - a;
        var lengthSquared = Vector3.Dot(segment, segment);
        if (lengthSquared == 0) return a;

        var t = Mathf.Clamp01(Vector3.Dot(point - a, segment) / lengthSquared);
        return a + segment * t;
    }
}
