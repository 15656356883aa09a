/*
 * Extension methods that convert between the shared FVector2 type and Unity vectors, and derive
 * angles and perpendiculars from directions. Vector3 inputs lose z.
 */
using UnityEngine;
using DevCommon.Common.Lib;
public static class BattleHelper
{
    public static Vector2 ToVector2(this FVector2 v)
    {
        return new Vector2(v.X, v.Y);
    }

    public static Vector3 ToVector3(this FVector2 v)
    {
        return new Vector3(v.X, v.Y, 0);
    }

    public static FVector2 ToFVector2(this Vector2 v)
    {
        return new FVector2(v.x, v.y);
    }

    public static FVector2 ToFVector2(this Vector3 v)
    {
        return new FVector2(v.x, v.y);
    }


    /// <summary>
    /// Degrees measured from the +x axis, in (-180, 180]; for example, (0, 1) gives 90.
    /// </summary>
    public static float GetAngleByDir(this Vector2 dir)
    {
        return Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
    }

    public static float GetAngleByDir(this Vector3 dir)
    {
        return Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
    }

    /// <summary>
    /// A quarter turn of the direction, for example (1, 0) into (0, 1).
    /// </summary>
    public static Vector2 GetUpByDir(this Vector2 dir)
    {
        return Quaternion.AngleAxis(-90, -Vector3.forward) * dir; 
    }

    public static Vector2 GetUpByDir(this Vector3 dir)
    {
        return Quaternion.AngleAxis(-90, -Vector3.forward) * dir;
    }
}
