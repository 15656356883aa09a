using UnityEngine;

/// <summary>
/// Math helpers for the 2D battle view.
/// </summary>
public static class MathUtility
{
    public static float Clamp01(this float value)
    {
        return Mathf.Clamp01(value);
    }

    /// <summary>
    /// The world box an orthographic camera looking along +z sees: its view rectangle around the
    /// camera position, and in depth from the near to the far clip plane.
    /// </summary>
    public static AABB Camra2DWorldAABB(Camera camera)
    {
        Vector3 position = camera.transform.position;
        float halfHeight = camera.orthographicSize;
        float halfWidth = halfHeight * camera.aspect;
        return new AABB
        {
            Min = new Vector3(position.x - halfWidth, position.y - halfHeight, position.z + camera.nearClipPlane),
            Max = new Vector3(position.x + halfWidth, position.y + halfHeight, position.z + camera.farClipPlane),
        };
    }
}
