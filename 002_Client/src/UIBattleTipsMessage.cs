/*
 * Shows battle announcements such as FirstBlood or DoubleKill one at a time through a single
 * shared panel. Create makes the panel from the pool on first use, resets and re-initializes it,
 * and queues the content. Update shows the entry at the front of the queue and later shrinks it
 * away. The entry is dequeued only when the shrink tween completes, which lets the next entry
 * show.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

class UIBattleTipsMessage : Client.GameUIPanel
{
    public enum TipsType
    {
        None,
        FirstBlood,
        DoubleKill,
        TribleKill,
        QuadraKill,
        PentaKill,
        Dominate,
        GodLike,
        Legendary,
    }

    public class Content
    {
        public TipsType TipsType;
        public string PlayerAName;
        public uint? PlayerAId;
        public string PlayerBName;
        public uint? PlayerBId;
        public DateTime ShowTime;
        public bool IsShow;
        public bool IsTweening;
    }

    const float MixShowTimeV = 1;
    const float MaxShowTimeV = 3f;
    const string BattleTipsPath = "BattleTips";
    /// <summary>
    /// Shared by every Create call, so the pool is asked for the prefab only while this is null.
    /// </summary>
    private static UIBattleTipsMessage s_instance;

    [SerializeField]
    private Image m_tipsMessageIcon;
    [SerializeField]
    private RawImage m_playerAIcon;
    [SerializeField]
    private Text m_playerAName;
    [SerializeField]
    private RawImage m_playerBIcon;
    [SerializeField]
    private Text m_playerBName;

    [SerializeField]
    private Transform m_tipsMessages;

    /// <summary>
    /// The entry on screen stays at the front of the queue until its shrink tween completes.
    /// </summary>
    private Queue<Content> m_UiBattleTipsMessages = new Queue<Content>();

    public static UIBattleTipsMessage Create(BattleGameObjectPool gameObjectPool, Content content, Client.GameUIPanel parent = null)
    {
        if (s_instance == null)
        {
            s_instance = ((GameObject)gameObjectPool.Get("UI/Prefabs/UIMessageBox/UIBattleTipsMessage", parent.transform)).GetComponent<UIBattleTipsMessage>();
        }
        TransformHelper.Reset(s_instance.transform);
        s_instance.InitializePanel(parent);
        s_instance.m_UiBattleTipsMessages.Enqueue(content);
        return s_instance;
    }

    private void Tips(Content content)
    {
        // The sprite key is "BattleTips" plus the enum's integer value. For example, DoubleKill
        // gives "BattleTips2".
        m_tipsMessageIcon.overrideSprite = Client.Main.Instance.LocalizationSet.GetLocalizationSprite(BattleTipsPath + ((int)content.TipsType).ToString());
        // A finished entry leaves the panel inactive with x scale 2 and y scale 0. Reactivating it
        // tweens both back to 1 over 0.1 s, so each entry pops in again.
        if (!m_tipsMessages.gameObject.activeSelf)
        {
            m_tipsMessages.gameObject.SetActive(true);
            m_tipsMessages.DOScaleX(1, 0.1f);
            m_tipsMessages.DOScaleY(1, 0.1f);
        }
        IconDownloader.Create(m_playerAIcon, content.PlayerAId, "avatar");
        m_playerAName.text = content.PlayerAName;
        IconDownloader.Create(m_playerBIcon, content.PlayerBId, "avatar");
        m_playerBName.text = content.PlayerBName;
        // Timing starts when the entry is displayed, so the time it waits in the queue does not
        // count toward its 1–3 s.
        content.ShowTime = System.DateTime.Now;
        content.IsShow = true;
    }

    private void Update()
    {

        if (m_UiBattleTipsMessages.Count > 0)
        {
            var content = m_UiBattleTipsMessages.Peek();
            if (!content.IsShow)
            {
                Tips(m_UiBattleTipsMessages.Peek());
            }
            else
            {
                // An entry ends at the 3 s maximum, or early once the 1 s minimum has passed and
                // another entry is waiting. It is dequeued once the shrink tween has finished, so
                // the next entry starts after it.
                double shownSeconds = (DateTime.Now - content.ShowTime).TotalSeconds;
                if (!content.IsTweening && (shownSeconds >= MaxShowTimeV || (shownSeconds >= MixShowTimeV && m_UiBattleTipsMessages.Count > 1)))
                {
                    // Marks the shrink as started so that later frames during the 0.1 s tween do
                    // not start it again and dequeue more than once.
                    content.IsTweening = true;
                    m_tipsMessages.DOScaleX(2, 0.1f);
                    m_tipsMessages.DOScaleY(0, 0.1f).OnComplete(() =>
                    {
                        m_UiBattleTipsMessages.Dequeue();
                        m_tipsMessages.gameObject.SetActive(false);
                    });
                }
            }
        }
    }
}
