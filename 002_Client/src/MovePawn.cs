/*
 * Smooths a pawn's movement toward positions fed in over time. OnAddNewPosition queues each target
 * with its distance, direction and angle, and recomputes the time per segment. OnUpdateMove runs
 * every frame, eases the cached position toward the oldest queued target and reports it through
 * the callback.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Snake;

public class MovePawn : MonoBehaviour {
	// 用来优化速度的
	private const float SpeedRadio = 0.7f;

	private Vector3 m_currentPos;
	public Vector3 CurrentPos
	{
		get {
			return m_currentPos;
		}
		set
		{
			m_currentPos = value;
		}
	}
    // 缓存位置, 用来报表当前的位置,每个点的缓存位置,删除过后
    private Vector3 m_cachePos;
    // 用来平滑插值使用
    private float m_passTime;
    // 每一段的时间
    private float m_segTime;
    // 头部预留的同步位置
    private Queue<MovePoint> m_headSyncPos = new Queue<MovePoint>();
    /// <summary>
    /// Clearing the queue and setting the cache to the start position keeps the first interpolation
    /// from beginning at an old point.
    /// </summary>
    protected void InitializePos(Vector3 initPos)
    {
        m_headSyncPos.Clear();
        m_currentPos = initPos;
        m_cachePos = m_currentPos;
    }
    protected void OnUpdateMove(float deltaTime, Action<Vector3> onFreePos, Action<Vector3> onRecvUpdatePos)
    {
        if (m_headSyncPos.Count == 0)
        {
            return;
        }
        while (m_headSyncPos.Count > 0)
        {
            MovePoint p = m_headSyncPos.Peek();

            m_passTime += deltaTime;
            // Lerp starts from the already moved cache position and clamps t to 0..1, so once
            // passTime reaches segTime the result lands exactly on the target.
            m_cachePos = Vector3.Lerp(m_cachePos, p.Pos, m_passTime / m_segTime);

            onRecvUpdatePos(m_cachePos);
            // 更新状态值
            m_currentPos = m_cachePos;

            if (m_passTime >= m_segTime)
            {
                // The leftover time is kept so the loop can move on to the next queued point in
                // the same frame.
                m_passTime -= m_segTime;
                m_headSyncPos.Dequeue();
            }
            else
            {
                break;
            }

        }
        // 没有数据需要移动的时候，归零
        if (m_headSyncPos.Count == 0)
        {
            m_passTime = 0.0f;
        }

    }

    protected void OnAddNewPosition(Vector3 newPoint, float deltaTime)
    {
        // 加入队列中
        MovePoint newPointInfo = new MovePoint();
        newPointInfo.Pos = newPoint;

        // 没有移动数据
        if (m_headSyncPos.Count == 0)
        {
            newPointInfo.Dist = Vector3.Distance(newPoint, m_currentPos);
            // A point equal to the reference position gives a Dist of zero, so Dir is left as
            // the zero vector.
            newPointInfo.Dir = (newPoint - m_currentPos).normalized;
        }
        else
        {
            // Peek returns the oldest queued point, so distance and direction are measured from
            // it.
            MovePoint peekPoint = m_headSyncPos.Peek();
            newPointInfo.Dist = Vector3.Distance(peekPoint.Pos, newPoint);
            newPointInfo.Dir = (newPoint - peekPoint.Pos).normalized;
        }

        newPointInfo.Angle = BattleHelper.GetAngleByDir(newPointInfo.Dir);
        m_headSyncPos.Enqueue(newPointInfo);
        // All queued points share one segment time; for example, deltaTime 0.3 with 3 queued
        // points gives 0.1 each.
        m_segTime = deltaTime / m_headSyncPos.Count;
    }
    public class MovePoint
    {
        public Vector3 Pos;
        public float Dist;
        public Vector3 Dir;
        public float Angle; // 方向角度,这个算好方向角度
    }


}
