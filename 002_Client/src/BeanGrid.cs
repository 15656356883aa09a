/*
 * Holds the beans that lie in one square cell of the map and shows or hides their entities
 * together. A cell counts as visible when its box overlaps the shared WorldPawn.CameraAABB.
 * Removing or moving a bean of type WorldBean only hides it or takes its entity, and the bean
 * stays in the list; other types are taken out of the list. Callers address beans by list index,
 * so those indices shift whenever a non-WorldBean is removed.
 */
using UnityEngine;
using System.Collections.Generic;
using DevCommon.Snake.Config;
using DevCommon.Snake.Battle;
using DevCommon.Common.Lib;

public class BeanGrid
{
    int m_id;
    AABB m_aabb;
    List<ShowBean> m_beans = new List<ShowBean>();

    public BeanGrid(int id, AABB aabb)
    {
        m_id = id;
        m_aabb = aabb;
    }


    public void AddBean(ShowBean newBean)
    {
        newBean.Show(IsShow);

        m_beans.Add(newBean);
    }

    public void RemoveBean(ShowBean newBean)
    {
        // The search matches the same bean object and then removes it through the index-based
        // method.
        int index = m_beans.LastIndexOf(newBean);
        if (index != -1)
            RemoveBean(index);
    }


    public void RemoveBean(int index)
    {
        if (index < 0 || index >= m_beans.Count) return;

        m_beans[index].Show(false);
        // Keeping world beans in the list leaves the later indices unchanged, so UpdateBean can
        // give the same slot a new position afterwards.
        if (m_beans[index].Type != Bean.BeanType.WorldBean)
        {
            m_beans.RemoveAt(index);
        }
    }

    public void RemoveAllBean()
    {
        for (int i = 0; i < m_beans.Count; i++)
        {
            m_beans[i].Show(false);
        }
        m_beans.Clear();
    }

    /// <summary>
    /// Applies the cell's current visibility to every bean; ShowBean.Show only acquires or releases
    /// an entity when its state actually changes.
    /// </summary>
    public bool ShowCheck()
    {
        bool show = IsShow;
        for (int i = 0; i < m_beans.Count; i++)
        {
            m_beans[i].Show(show);
        }
        return show;
    }

    /// <summary>
    /// Hands the entity to the caller instead of returning it to the pool; clearing Entity makes
    /// the bean count as hidden, so a later Show(true) loads a fresh one.
    /// </summary>
    public GameObject MoveBean(int index)
    {
        GameObject result = m_beans[index].Entity;
        m_beans[index].Entity = null;

        if (m_beans[index].Type != Bean.BeanType.WorldBean)
        {
            m_beans.RemoveAt(index);
        }
        return result;
    }

    public void UpdateBean(int index, FVector2 beansPos)
    {
        m_beans[index].UpdeteNewPos(beansPos);
        m_beans[index].Show(IsShow);
    }

    public bool IsShow
    {
        get
        {
            return WorldPawn.CameraAABB.Intersect(m_aabb);
        }
    }

	public AABB AABB
	{
		get
		{
			return m_aabb;
		}
	}

    public int Id { get { return m_id; } }

}
