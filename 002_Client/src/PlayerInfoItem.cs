/*
 * Floating name label that follows a world object. Each LateUpdate raises the handler's head
 * position by m_offset, projects it to screen space with the main camera, then maps it back into
 * the UI camera's world space. Reset must run before the first LateUpdate, because that reads the
 * handler.
 */
using Client;
using UnityEngine;
using UnityEngine.UI;

internal class PlayerInfoItem : UIItem
{
    [SerializeField]
    private Text m_playerName;

    [SerializeField]
    private float m_offset;

    private PlayerInfoItem.IHandler m_handler;

    public PlayerInfoItem()
    {
    }

    public void Reset(PlayerInfoItem.Content content, PlayerInfoItem.IHandler handler)
    {
        this.m_handler = handler;
        this.m_playerName.text = content.PlayerName;
        this.Show = true;
    }

    private void LateUpdate()
    {
        Vector3 screenPos = Camera.main.WorldToScreenPoint(this.m_handler.GetHeadPos + this.m_offset * Vector2.up);
        base.transform.position = UIRoot.UICamera.ScreenToWorldPoint(screenPos);
    }

    public class Content
    {
        public string PlayerName;

        public Content()
        {
        }
    }

    public interface IHandler
    {
        Vector2 GetHeadPos { get; }
    }
}
