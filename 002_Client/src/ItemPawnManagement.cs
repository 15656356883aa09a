/*
 * Holds item pawns both by key and in an insertion-ordered list. Update drops list entries whose
 * OnUpdate returns false. Remove and RemoveAll only clear the dictionary and call OnOver, so the
 * list keeps those entries until an OnUpdate on them returns false.
 */
using System.Collections.Generic;

internal class ItemPawnManagement<T1, T2> where T2 : ItemPawn
{
    private Dictionary<T1, T2> m_pawnsDist = new Dictionary<T1, T2>();
    private List<T2> m_pawnsList = new List<T2>();
    public ItemPawnManagement()
    {

    }

    /// <summary>
    /// Dictionary.Add throws on a duplicate key before the list is changed.
    /// </summary>
    public void Add(T1 key,T2 value)
    {
        m_pawnsDist.Add(key, value);
        m_pawnsList.Add(value);
    }

    /// <summary>
    /// An unknown key is ignored.
    /// </summary>
    public void Remove(T1 key)
    {
        T2 buffObject;
        if (TryGetValue(key, out buffObject))
        {
            m_pawnsDist.Remove(key);
            buffObject.OnOver();
        }
    }

    public void RemoveAll()
    {
        for (int i = 0; i < PawnsList.Count; i++)
        {
            PawnsList[i].OnOver();
        }
        m_pawnsDist.Clear();
    }

    public void Update(float deltaTime)
    {
        m_pawnsList.RemoveAll(item => !item.OnUpdate(deltaTime));
    }

    public Dictionary<T1, T2> PawnsDist
    {
        get { return m_pawnsDist; }
    }

    public List<T2> PawnsList
    {
        get
        {
            return m_pawnsList;
        }
    }

    internal bool TryGetValue(T1 id, out T2 buffObject)
    {
        return m_pawnsDist.TryGetValue(id, out buffObject);
    }
}
