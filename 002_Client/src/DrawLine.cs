/*
 * Draws a debug trail of this object's recent positions each frame, keeping up to 200 points, so
 * at most 199 segments. The current position is added after drawing, so it first appears in the
 * next frame's trail.
 */
using System.Collections.Generic;
using UnityEngine;

public class DrawLine : MonoBehaviour
{
    [SerializeField]
    private Color m_color = Color.red;

    private List<Vector2> m_poslist = new List<Vector2>();

    private void Start()
    {
    }

    private void Update()
    {
        for (int i = 1; i < m_poslist.Count; i++)
        {
            Debug.DrawLine(m_poslist[i], m_poslist[i - 1], m_color);
        }

        m_poslist.Add(transform.position);

        if (m_poslist.Count > 200)
        {
            m_poslist.RemoveAt(0);
        }
    }
}
