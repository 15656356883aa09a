/*
 * Shows the player's mails in a grid and opens a detail panel for a single mail. Reset turns the
 * server reply into MailDataItem.Content entries, each marked read when its id is in the read
 * list, and passes the count to OptimizedGrid. The grid then fetches entries by index through
 * GetContent and builds rows through Create. DeleteMail removes entries and resets the grid the
 * same way. Close and one-key-get clicks are forwarded to the handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client;
using DG.Tweening;
using DevCommon.Message.Email;
using UnityEngine;
using UnityEngine.UI;

class MailPanel : GameUIPanel, OptimizedGrid.IHandler
{
    public interface IHandler : MailDataItem.IHandler, MailInfoPanel.IHandler, OptimizedGrid.IGridWidgetHandler
    {
        void OneKeyGet(List<MailDataItem.Content> contents);
        void OnClose();
    }

    #region model

    public class Content
    {
        public EmailSystemResultMessage EmailSystemResultMessage { get; set; }
    }

    /// <summary>
    /// Used only as the fixed denominator of the count text, e.g. "37/100".
    /// </summary>
    const int MailMaxCountNum = 100;

    #endregion

    #region properties

    MailPanel.IHandler m_handler;
    [SerializeField]
    OptimizedGrid m_optimizedGrid;
    [SerializeField]
    MailDataItem m_oneMail;
    [SerializeField]
    MailInfoPanel m_mailInfoPanel;
    [SerializeField]
    Text m_numText;
    [SerializeField]
    GameObject m_noMailText;

    #endregion

    #region field

    /// <summary>
    /// Backing list read by the grid by index. It keeps the server's order, so index i in the grid
    /// is entry i here.
    /// </summary>
    List<MailDataItem.Content> m_mailDataItemContents = new List<MailDataItem.Content>();

    #endregion

    #region GameUIPanel

    public static MailPanel Creat(AssetParameter assetParameter)
    {
        GameObject pro = AssetBundleManager.LoadAsset<GameObject>("UI/Prefabs/MailPanel/MailPanel", assetParameter);

        // Each call loads the prefab and instantiates a new panel.
        MailPanel panel = (MailPanel)GameObject.Instantiate(pro.GetComponent<MailPanel>());

        panel.Initialize();

        return panel;
    }

    void Initialize()
    {
        InitializePanel(null);

        m_optimizedGrid.Initialize(this);
        m_mailInfoPanel.InitializePanel(this);
    }

    #endregion

    #region mothod

    public void Reset(MailPanel.IHandler handler, MailPanel.Content content)
    {
        m_handler = handler;

        m_mailDataItemContents.Clear();

        // With no messages the list stays empty, and the no-mail text is shown below.
        if (content.EmailSystemResultMessage.EmailMessages != null)
        {
            foreach (EmailMessage e in content.EmailSystemResultMessage.EmailMessages)
            {
                m_mailDataItemContents.Add(new MailDataItem.Content
                {
                    EmailMessage = e,
                    Readed = content.EmailSystemResultMessage.ReadList != null && content.EmailSystemResultMessage.ReadList.Contains(e.Id)
                });
            }
        }

        m_mailInfoPanel.Reset(handler);
        // The grid gets the entry count plus the process handler, so the rows it builds talk to
        // the process directly.
        m_optimizedGrid.Reset(m_mailDataItemContents.Count, m_handler);

        m_noMailText.SetActive(m_mailDataItemContents.Count < 1);

        ResetMailCountText();
    }

    public void DeleteMail(MailDataItem.Content[] mailContents)
    {
        // Entries passed in that are not in the list are ignored.
        m_mailDataItemContents.RemoveAll(d => mailContents.Contains(d));

        m_optimizedGrid.Reset(m_mailDataItemContents.Count, m_handler);

        ResetMailCountText();
    }

    public void ResetMailCountText()
    {
        m_numText.text = m_mailDataItemContents.Count + "/" + MailMaxCountNum;
    }
    #endregion

    #region event

    public void OnSee(MailDataItem.Content mailContent)
    {
        m_mailInfoPanel.Reset(mailContent);
        m_mailInfoPanel.Show = true;
    }

    public void OnClickClose()
    {
        m_handler.OnClose();
    }

    public void OnClickOneKeyGet()
    {
        // Only mails with a nonzero RewardId are offered for one-key collection.
        m_handler.OneKeyGet(m_mailDataItemContents.Where(c => c.EmailMessage.RewardId != 0).ToList());
    }

    #endregion

    #region OptimizedGrid.IHandler

    OptimizedGrid.IGridWidgetContent OptimizedGrid.IHandler.GetContent(int index)
    {
        // index must lie within the count last passed to m_optimizedGrid.Reset.
        return m_mailDataItemContents[index];
    }

    OptimizedGrid.IGridWidget OptimizedGrid.IHandler.Create(Transform parent)
    {
        MailDataItem mail = (MailDataItem)Instantiate(m_oneMail);
        // Rows get m_handler (the process) rather than this panel, so their clicks bypass the
        // panel.
        mail.Initialize(m_handler, parent);
        return mail;
    }

    #endregion
}
