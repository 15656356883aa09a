/*
 * Keeps a short rolling list of chat lines. Each EnqueueMessage takes a row from a pool, fills it
 * and appends it, then returns the oldest rows until at most four remain. Initialize must run
 * first, because it creates the pool.
 */
using Client;
using DevCommon.Message.Chat;
using System.Collections.Generic;
using UnityEngine;

internal class ChatMainMessageItem : UIItem
{
    [SerializeField]
    private ChatMainMessageTemplateItem m_chatMessageTemplate;

    [SerializeField]
    private Transform m_chatMessages;

    private UIGameObjectPool<ChatMainMessageTemplateItem> m_chatMainMessageTemplateItemPool;

    private List<ChatMainMessageTemplateItem> m_texts = new List<ChatMainMessageTemplateItem>();

    public ChatMainMessageItem()
    {
    }

    public void EnqueueMessage(ChatMessage msg, AssetParameter assetParameter)
    {
        ChatMainMessageTemplateItem chatMainMessageTemplateItem = this.m_chatMainMessageTemplateItemPool.Get(this.m_chatMessages);
        chatMainMessageTemplateItem.Reset(msg, assetParameter);
        this.m_texts.Add(chatMainMessageTemplateItem);
        // When a fifth row arrives, the first-added row goes back to the pool, leaving the newest
        // four.
        while (this.m_texts.Count > 4)
        {
            this.m_chatMainMessageTemplateItemPool.Return(this.m_texts[0]);
            this.m_texts.RemoveAt(0);
        }
    }

    public void Initialize(AssetParameter assetParameter)
    {
        this.m_chatMainMessageTemplateItemPool = new UIGameObjectPool<ChatMainMessageTemplateItem>(this.m_chatMessageTemplate, base.transform);
    }
}
