/*
 * A bean that can own a scene object for its display. Show(true) takes an object from the handler
 * when the bean has a position and holds none, then sets its scale, a random spin and a depth from
 * the shared WorldPawn.BeanZ counter. Show(false) hands the object back to the handler. IsShow
 * simply reports whether an object is currently held.
 */
using UnityEngine;
using DevCommon.Snake.Battle;
using DevCommon.Common.Lib;

public class ShowBean : Bean
{
    public interface IHandler
    {
        GameObject GetEntityObject(string resourceName);
        void ReturnPointSelfRotateObject(GameObject gameObject);
    }

    GameObject m_entity;
    string m_resourceName;
    IHandler m_handler;

    public ShowBean(IHandler handler, BeanType type, string resourceName,Vector2 postion,Vector3 scale):base(type,BattleHelper.ToFVector2(postion), scale.x)
    {
        m_handler = handler;
        Type = type;
        m_resourceName = resourceName;
    }

    public void Show(bool show)
    {
		// A bean without a position goes to the else branch, so Show(true) on it releases any
		// entity it holds instead of showing one.
		if (show && Postion.HasValue)
        {
            if (IsShow == false)
            {
                m_entity = m_handler.GetEntityObject(m_resourceName);
                m_entity.transform.localScale = Vector3.one * Scale;
                //改变深度，防止重叠的对象互相遮挡
                var tempPos = Postion.Value.ToVector3();
                // Each newly shown bean sits 0.001 deeper than the last; starting from 0, the
                // third bean shown gets 0.003.
                WorldPawn.BeanZ += 0.001f;
                tempPos.z = WorldPawn.BeanZ;
                m_entity.transform.position = tempPos;
                // The integer overload excludes its upper bound, so the spin is a whole number of
                // degrees from -180 to 179.
                m_entity.transform.localEulerAngles = Vector3.forward * Random.Range(-180, 180);
            }
        }
        else
        {
            if (IsShow)
            {
                m_handler.ReturnPointSelfRotateObject(m_entity);
                m_entity = null;
            }
        }
    }

    public bool IsShow { get { return m_entity != null; } }

    public void UpdeteNewPos(FVector2 newPost)
    {
        // Only the stored position changes; an entity that is already shown is not moved here.
        this.Postion = newPost;
    }

    public GameObject Entity
    {
        get
        {
            return m_entity;
        }

        // The setter lets BeanGrid.MoveBean detach the entity, so no return to the handler happens
        // for it.
        set
        {
            m_entity = value;
        }
    }
}
