/*
 * Holds the shared state of battle item pawns and gives their default hooks. Content keeps an id,
 * position, angle and an optional ItemObject. Setting Position or Angle also moves or rotates
 * ItemObject when it exists, so subclasses assign Position to itself after loading an object to
 * push the stored value onto it. The base hooks do nothing and OnUpdate returns false.
 */
using UnityEngine;

internal partial class ItemPawn : MonoBehaviour
{
    public class Content
    {
        protected Vector2 m_postion;
        protected float m_angle;

        public Content(uint id, Vector2 postion, float angle)
        {
            this.Id = id;
            this.Position = postion;
            // m_angle is written directly, so the rotation is not pushed to any object. The
            // Position setter does run, but ItemObject is still null at this point.
            this.m_angle = angle;
        }

        public uint Id { get; set; }

        public Vector2 Position
        {
            get { return m_postion; }
            set
            {
                m_postion = value;
                if (ItemObject != null)
                    ItemObject.transform.position = value;
            }
        }

        public float Angle
        {
            get { return m_angle; }
            set
            {
                m_angle = value;
                if (ItemObject != null)
                    ItemObject.transform.eulerAngles = Vector3.forward * value;
            }
        }

        public GameObject ItemObject { get; set; }
    }

    protected BattlingProcess     m_battlingProcess;
    protected ItemPawn.IHandler m_handler;

    public virtual bool OnUpdate(float deltaTime)
    {
        return false;
    }

    public virtual void OnOver()
    {
    }

    public virtual GameObject OnReturnObject()
    {
        return null;
    }

    public virtual void UpdatePositionAndAngle(Vector2 position, float angle)
    {
    }
}
