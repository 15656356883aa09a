/*
 * Pools Unity objects by a path key. New pops a free object stored under that path or creates one
 * through func, and Recycle returns it to the free stack for its path. m_allObj records, by
 * instance id, the path of every object New created, so Recycle can find the right stack. Each
 * path's free stack holds at most m_capacity objects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 装对象通用池
/// </summary>
class ObjPool<T> : GameCore.DisponseObj where T : UnityEngine.Object
{
    private Dictionary<string, Stack<T>> m_freeDict;

    //整个对象池有的所有的对象
    private Dictionary<int, string> m_allObj;
    private int m_capacity;

    public ObjPool(int capacity)
    {
        m_freeDict = new Dictionary<string, Stack<T>>();
        m_allObj = new Dictionary<int, string>();
        m_capacity = capacity;
    }

    public T New(string path, Func<T> func)
    {
        Stack<T> stack = null;
        if (!m_freeDict.TryGetValue(path, out stack))
        {
            stack = new Stack<T>();
            m_freeDict.Add(path, stack);
        }

        T t;
        if (stack.Count == 0)
        {
            t = func();
            // Only freshly created objects are registered; a popped object keeps the entry it got
            // at creation.
            int key = t.GetInstanceID();
            m_allObj.Add(key, path);
        }
        else
        {
            t = stack.Pop();
            if (t == null)
            {
                throw new ArgumentNullException("New Null  " + path);
            }
        }
        return t;
    }

    public void Recycle(T t, Action<bool> IsDestroyAct)
    {
        string path = null;
        int key = t.GetInstanceID();
        if (!m_allObj.TryGetValue(key, out path))
        {
            throw new KeyNotFoundException("No such as item: " + t);
        }

        Stack<T> stack = null;
        if (!m_freeDict.TryGetValue(path, out stack))
        {
            throw new KeyNotFoundException("No such as key: " + path);
        }

        // Example: with capacity 2 and two objects already free, a third Recycle unregisters the
        // object and passes true to IsDestroyAct instead of pooling it.
        if (stack.Count >= m_capacity)
        {
            m_allObj.Remove(key);
            if (IsDestroyAct != null)
            {
                IsDestroyAct(true);
            }
            return;
        }

        if (IsDestroyAct != null)
        {
            IsDestroyAct(false);
        }
        if (t == null)
        {
            throw new ArgumentNullException("Recycle t Null");
        }
        stack.Push(t);
    }

    protected override void ManagedObjectRelease()
    {
        base.ManagedObjectRelease();
        m_freeDict.Clear();
        m_allObj.Clear();
    }
}
