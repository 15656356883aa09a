/*
 * Recycles clones of one UI component template. Returned items are parked under an inactive holder
 * placed beneath the constructor's parent. Get pops a parked item or clones the template,
 * activates it and attaches it to the requested parent. Releasing the pool destroys the holder,
 * and the parked items with it.
 */
using System;
using GameCore;
using UnityEngine;
using System.Collections.Generic;

public class UIGameObjectPool<T>:DisponseObj where T:MonoBehaviour
{
    T m_child;
    GameObject m_cacheGameobject;
    Stack<T> m_prefabPool = new Stack<T>();

    public UIGameObjectPool(T child,Transform parent)
    {
        m_cacheGameobject = new GameObject("CacheGameObject");
        m_cacheGameobject.SetActive(false);
        m_cacheGameobject.transform.SetParent(parent);
        m_cacheGameobject.transform.Reset();
        m_child = child;
    }

    public T Get(Transform parent)
    {
        if (parent == null)
        {
            // A parent is required because the item is always attached to one.
            throw new Exception();
        }
        T child;
        if (m_prefabPool.Count>0)
        {
            child = m_prefabPool.Pop();

        }
        else
        {

            child = GameObject.Instantiate<T>(m_child, parent);
        }
        child.gameObject.SetActive(true);
        // Passing false keeps the item's local transform values, rather than its world ones, under
        // the new parent.
        child.transform.SetParent(parent,false);

        return child;
    }

    public T Return(T child)
    {
        if (child == null) return null;
        m_prefabPool.Push(child); 
        // Parking under the inactive holder hides the item while keeping its own active flag.
        child.transform.SetParent(m_cacheGameobject.transform);
        return child;
    }

    protected override void ManagedObjectRelease()
    {
        base.ManagedObjectRelease();
        // Items that were handed out and never returned are not under the holder, so they survive
        // this.
        GameObject.Destroy(m_cacheGameobject);
        m_prefabPool.Clear();
    }
}
