/*
 * An axis-aligned box held as Min and Max corners, with derived size, half-extents and center,
 * point containment tests, growth by points or margins, overlap tests against another box or a
 * Unity Bounds, a debug outline and an implicit conversion to Bounds. Calling Clear and then
 * Encapsulate for each point builds the smallest box around a set of points.
 */
using UnityEngine;

public struct AABB {
    public Vector3 Min;
    public Vector3 Max;

    public Vector3 Size {
        get { return Max - Min; }
    }

    public Vector3 Extents {
        get { return (Max - Min) * 0.5f; }
    }

    public Vector3 Center {
        get { return (Max + Min) * 0.5f; }
    }

    public void Clear() {
        // The corners are inverted on purpose, so the first Encapsulate makes Min and Max both
        // equal to that point.
        Min = Vector3.one * float.MaxValue;
        Max = Vector3.one * float.MinValue;
    }

    public bool Contains(Vector3 v3) {
        // Boundaries are inclusive, so a point lying on a face counts as inside.
        if (Min.x > v3.x || Min.y > v3.y || Min.z > v3.z || v3.x > Max.x || v3.y > Max.y || v3.z > Max.z) {
            return false;
        }
        return true;
    }

    public bool Contains(Vector2 v2) {
        if (Min.x > v2.x || Min.y > v2.y || v2.x > Max.x || v2.y > Max.y) {
            return false;
        }
        return true;
    }

    public void Encapsulate(Vector3 v3) {
        Min = Vector3.Min(v3, Min);
        Max = Vector3.Max(v3, Max);
    }

    public AABB Enlarge(float f) {
        return Enlarge(Vector3.one * f);
    }

    /// <summary>
    /// Changes this box in place and also returns the changed value.
    /// </summary>
    public AABB Enlarge(Vector3 point) {
        Min -= point;
        Max += point;
        return this;
    }

    public bool Intersect(Bounds bounds) {
        var extents = bounds.extents;
        var min = Min - extents;
        var max = Max + extents;
        var center = bounds.center;
        if (min.x > center.x || min.y > center.y || min.z > center.z || center.x > max.x || center.y > max.y || center.z > max.z) {
            return false;
        }
        return true;
    }

    public bool Intersect(AABB aabb) {
        // Grows this box by the other box's half-extents, then tests whether the other box's
        // center falls inside; boxes that only touch still count. Example: this box spans x 0..2
        // and the other has center 3 and extent 1, which gives 3 within -1..3, so the result is
        // true.
        var extents = aabb.Extents;
        var min = Min - extents;
        var max = Max + extents;
        var center = aabb.Center;
        if (min.x > center.x || min.y > center.y || min.z > center.z || center.x > max.x || center.y > max.y || center.z > max.z) {
            return false;
        }
        return true;
    }

    public void DebugLine() {
        DebugLine(Color.yellow, 0.1f);
    }

    public void DebugLine(Color color, float time) {
        var point1 = new Vector3(Min.x, Max.y);
        var point2 = new Vector3(Max.x, Min.y);
        UnityEngine.Debug.DrawLine(point1, Min, color, time);
        UnityEngine.Debug.DrawLine(point2, Min, color, time);
        UnityEngine.Debug.DrawLine(point1, Max, color, time);
        UnityEngine.Debug.DrawLine(point2, Max, color, time);
    }

    public static implicit operator Bounds(AABB aabb) {
        var center = (aabb.Min + aabb.Max) * 0.5f;
        var bounds = new Bounds(center, aabb.Max - aabb.Min);
        return bounds;
    }
}
