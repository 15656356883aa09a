/*
 * Formats one chat line as the sender name, a colon and the colored message, with a type label and
 * a background sprite chosen by chat type.
 */
using Client;
using DevCommon.Message.Chat;
using UnityEngine;
using UnityEngine.UI;

internal class ChatMainMessageTemplateItem : UIItem
{
    [SerializeField]
    private Text m_content;

    [SerializeField]
    private Text m_chatType;

    [SerializeField]
    private Image m_chatTypeIcon;

    public float Hight
    {
        get
        {
            return this.RectTran.sizeDelta.y;
        }
    }

    public ChatMainMessageTemplateItem()
    {
    }

    public void Reset(ChatMessage msg, AssetParameter assetParameter)
    {
        // Public chat is yellow; every other type is shown in magenta and, like the label and
        // background below, is treated as private.
        string str = (msg.ChatType == ChatType.Public ? "<color=#ffff00>" : "<color=#ff00ff>");
        // A UserId of 0 shows the localized "me" text instead of a player name.
        this.m_content.text = string.Format("{0}:{1}{2}</color>", (msg.UserId != 0 ? msg.PlayerName : Main.Instance.LocalizationSet.StringTable["ChatPanel.Me"]), str, msg.Content);
        this.m_chatType.text = (msg.ChatType == ChatType.Public ? Main.Instance.LocalizationSet.StringTable["ChatPanel.Public"] : Main.Instance.LocalizationSet.StringTable["ChatPanel.Private"]);
        string spriteName = (msg.ChatType == ChatType.Public ? "UI/Image/MainStatus/mainChatBg1" : "UI/Image/MainStatus/mainChatBg2");
        this.m_chatTypeIcon.overrideSprite = AssetBundleManager.LoadAsset<Sprite>(spriteName, assetParameter);
    }
}
