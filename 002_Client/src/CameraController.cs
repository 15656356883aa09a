/*
 * Camera rig loaded from the BattleCamera prefab through the caller's loader. Each LateUpdate
 * snaps its x and y onto the target. SetTarget also tells the handler the new position and tweens
 * the camera's orthographic size with DOTween.
 */
using UnityEngine;
using DG.Tweening;
using System;

internal class CameraController : MonoBehaviour
{
	public interface IHandler
	{
		void ResetPosition(Vector3 newPoint);
	}
	[SerializeField] Transform m_target;
    Camera m_camera;
    IHandler m_handler;
    public static CameraController Create(Func<string, GameObject> loadObj, IHandler handler)
    {
        // The Camera component may sit on a child of the loaded prefab, so it is looked up in the
        // children.
        var result = loadObj("Area/Prefabs/BattleCamera").AddComponent<CameraController>();
        result.m_camera = result.GetComponentInChildren<Camera>();
        result.m_handler = handler;
        return result;
    }

	void LateUpdate()
    {
        FollowTarget();
    }

    public void SetTarget(Transform target, float Scale = 1)
    {
        m_target = target;
        if (target != null)
        {
            this.FollowTarget();
            // The handler recomputes which bean grid cells are visible around the new position.
            m_handler.ResetPosition(target.position);
            SetOrthoSize(Scale);
        }
    }

    public void SetOrthoSize(float scale)
    {
        // Tweens to the base size from config times the scale; for example, a size of 10 and a
        // scale of 1.5 give 15.
        m_camera.DOOrthoSize(Client.Main.Instance.GameConfig.CameraSize * scale, Client.Main.Instance.GameConfig.CameraTweenDuration);
    }

    public void FollowTarget()
    {
        if (m_target == null) return;
        var newPoss = transform.position;
        // Depth is fixed at -200 whatever the target's z is; only x and y follow the target.
        newPoss.z = -200;
        newPoss.x = m_target.position.x;
        newPoss.y = m_target.position.y;
        transform.position = newPoss;
    }

    public Transform Target { get { return m_target; } }
    public Camera Camera { get { return m_camera; } }
}
