/*
 * Hands out reusable MonoBehaviour items in order. GetObj returns the pooled item at the running
 * index or creates one through func, and Reset rewinds the index and deactivates every pooled
 * item.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 只是用来粗略储存item而已，不能用于专业项目, 用作做业余和测试和个人使用可以
/// </summary>
class ItemPool<T> where T : MonoBehaviour
{
    private int m_index;
    private List<T> m_itemPool = new List<T>();
    public void Reset()
    {
        m_index = 0;
        for (int i = 0; i < m_itemPool.Count; i++)
        {
            m_itemPool[i].gameObject.SetActive(false);
        }
    }

    public T GetObj(Func<T> func)
    {
        T t = null;

        // Reused items stay inactive after Reset; the caller re-enables them.
        if (m_index < m_itemPool.Count)
        {
            t = m_itemPool[m_index];
        }
        else
        {
            t = func();
            m_itemPool.Add(t);
        }
        m_index++;
        return t;
    }
}
