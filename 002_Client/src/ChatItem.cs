/*
 * Renders one chat row, drawing the message on the left for other users and on the right for the
 * local user. Each side has a name, a sex icon, an avatar and a text bubble sized to the content.
 */
using Client;
using DevCommon.Message.Chat;
using System;
using UnityEngine;
using UnityEngine.UI;

internal class ChatItem : UIItem
{
    [SerializeField]
    private RawImage m_iconImg;

    [SerializeField]
    private Image m_sex;

    [SerializeField]
    private Text m_playerName;

    [SerializeField]
    private Text m_contentTxt;

    [SerializeField]
    private RectTransform m_contentTxtBg;

    [SerializeField]
    private RawImage m_iconImgRight;

    [SerializeField]
    private Image m_sexRight;

    [SerializeField]
    private Text m_playerNameRight;

    [SerializeField]
    private Text m_contentTxtRight;

    [SerializeField]
    private RectTransform m_contentTxtBgRight;

    [SerializeField]
    private GameObject m_left;

    [SerializeField]
    private GameObject m_right;

    public Text ContentTxt
    {
        get
        {
            return this.m_contentTxt;
        }
    }

    public ChatItem()
    {
    }

    internal void Reset(ChatItem.Content content, AssetParameter parameter)
    {
        // Only one side is active at a time, so only that side's fields are filled.
        this.m_left.SetActive(!content.IsMe);
        this.m_right.SetActive(content.IsMe);
        string spriteName = ValueHelper.GetSexSpriteName(content.Sex);
        if (!content.IsMe)
        {
            this.m_contentTxt.text = content.ChatContent;
            this.m_playerName.text = content.PlayerName;
            this.m_sex.overrideSprite = AssetBundleManager.LoadAsset<Sprite>(spriteName, parameter);
            // The bubble width follows the text's preferred width plus 45 but is capped at the
            // text box width plus 25. A preferred width of 100 in a 300-wide box gives 145, and
            // 400 gives 325.
            this.m_contentTxtBg.sizeDelta = new Vector2(Mathf.Min(this.m_contentTxt.preferredWidth + 45f, ((Graphic)this.m_contentTxt).rectTransform.sizeDelta.x + 25f), this.m_contentTxt.preferredHeight + 30f);
            IconDownloader.Create(this.m_iconImg, new uint?(content.UserId), "avatar");
        }
        else
        {
            this.m_contentTxtRight.text = content.ChatContent;
            this.m_playerNameRight.text = content.PlayerName;
            this.m_sexRight.overrideSprite = AssetBundleManager.LoadAsset<Sprite>(spriteName, parameter);
            // The right bubble caps its width at the box width plus 45 and adds 25 to its height,
            // where the left side uses 25 and 30.
            this.m_contentTxtBgRight.sizeDelta = new Vector2(Mathf.Min(this.m_contentTxtRight.preferredWidth + 45f, ((Graphic)this.m_contentTxtRight).rectTransform.sizeDelta.x + 45f), this.m_contentTxtRight.preferredHeight + 25f);
            IconDownloader.Create(this.m_iconImgRight, new uint?(content.UserId), "avatar");
        }
    }

    /// <summary>
    /// Row data for a UITableView vertical list; Height is a plain settable property with no
    /// computation here.
    /// </summary>
    public class Content : UITableView.IVerticalItem
    {
        public string PlayerName;

        public uint Sex;

        public string ChatContent;

        public ChatType Type;

        public bool IsMe;

        public uint UserId;

        public Content()
        {
        }

        public float Height
        {
            get;
            set;
        }
    }
}
