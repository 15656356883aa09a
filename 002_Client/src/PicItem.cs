/*
 * Shows a large picture: ResetBigImage sets its texture, the upload button forwards to the handler
 * given to Initialize, and Reset ignores its content.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

internal class PicItem : Client.UIItem
{
    [SerializeField]
    private RawImage m_bigPic;

    private IHandler m_handler;

    public void Reset(Content content)
    {

    }

    public void Initialize(IHandler handler)
    {
        m_handler = handler;
    }

    public void OnClickUpImageBtn()
    {
        // Initialize must run first, or there is no handler to call.
        m_handler.UpImage();
    }

    public void ResetBigImage(Texture2D newImage)
    {
        m_bigPic.texture = newImage;
    }

    public class Content : RoleInfoPanel.Content
    {
        public List<Texture2D> SmailImage;
    }

    public interface IHandler
    {
        void UpImage();
    }
}
