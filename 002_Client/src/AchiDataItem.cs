/*
 * Displays one achievement row in a recycled grid: its name, progress text, description,
 * claim-state label, up to m_rewards.Length reward cells, and icon and star sprites. The grid
 * reuses a cell by calling the explicit IGridWidget.Reset, which replaces the handler and content.
 * Reset(content, doAni) animates only when the achievement Id changes. The handler doubles as a
 * Client.WelfareProcess, because Reset reads its AssetParameter to load sprites. A receive click
 * is passed to the handler only while the row is claimable.
 */
using UnityEngine.UI;
using UnityEngine;
using DevCommon.Snake.Config;
using GameEntry = DevCommon.Snake.Config.GameEntry;
using DevCommon.Snake.User;
using DG.Tweening;

internal class AchiDataItem : Client.UIItem, OptimizedGrid.IGridWidget, OptimizedGrid.IGridWidgetHandler
{
    [SerializeField]
    private LetterSpacingText m_name;
    [SerializeField]
    private LetterSpacingText m_complete;
    [SerializeField]
    private LetterSpacingText m_about;
    [SerializeField]
    private Text m_receiveText;
    [SerializeField]
    private Image m_icon;
    [SerializeField]
    private Image m_star;
    [SerializeField]
    private ItemGrid[] m_rewards;

    private IHandler m_handler;
    private Content m_content;

    /// <summary>
    /// Per-row data built elsewhere; ConditionStr is already rich text with colour and progress
    /// numbers, so Reset shows it as is.
    /// </summary>
    public class Content : OptimizedGrid.IGridWidgetContent
    {
        public GameEntry.AchievementTemplate achievementTemplate;

        public string ConditionStr;
        public ReceiveStage ReceiveStage;
    }

    public interface IHandler : OptimizedGrid.IGridWidgetHandler
    {
        void Receive(AchiDataItem achiDataItem);
    }

    /// <summary>
    /// Declaration order matters: rows are sorted by this value, so claimable rows (UnReceived)
    /// come first, then unmet ones, then already claimed ones.
    /// </summary>
    public enum ReceiveStage
    {
        UnReceived,
        DoNotReceive,
        Received
    }

    /// <summary>
    /// Stores the handler before InitializeItem so the cell has a handler even before the grid
    /// first resets it.
    /// </summary>
    public void Initialize(IHandler handler, Transform parent)
    {
        m_handler = handler;
        InitializeItem(parent);
    }

    public void Reset(Content content, bool doAni)
    {
        // m_content must already be set by an earlier Reset, since its Id is read here.
        if (content.achievementTemplate.Id != m_content.achievementTemplate.Id)
        {
            // New content is applied in OnComplete, while the row is flat, so the text swap is
            // hidden; the scale back to 1 starts in the same callback, for about 0.4s in total.
            transform.DOScaleY(0, 0.20f).OnComplete(() => {
                transform.DOScaleY(1, 0.20f);
                Reset(content);
            });
        }
        else
        {
            Reset(content);
        }
    }

    private void Reset(Content content)
    {
        m_content = content;

        m_name.text = Client.Main.Instance.LocalizationSet.StringTable[content.achievementTemplate.Name];
        m_complete.text = content.ConditionStr;
        m_about.text = Client.Main.Instance.LocalizationSet.StringTable[content.achievementTemplate.Desc];
        if (content.ReceiveStage == ReceiveStage.DoNotReceive)
        {
            m_receiveText.text = Client.Main.Instance.LocalizationSet.StringTable["WelfarePanel.Achi.DoNotReceive"];
        }
        else if (content.ReceiveStage == ReceiveStage.UnReceived)
        {
            m_receiveText.text = Client.Main.Instance.LocalizationSet.StringTable["WelfarePanel.Achi.UnReceived"];
        }
        else if (content.ReceiveStage == ReceiveStage.Received)
        {
            m_receiveText.text = Client.Main.Instance.LocalizationSet.StringTable["WelfarePanel.Achi.Received"];
        }
        // DropItemList holds pairs of (drop item id, amount), so its length divided by 2 is the
        // number of rewards. For example, 6 entries and 4 slots show min(4, 3) = 3 rewards.
        GameEntry.PackDropItemTemplate packDropItemTemplate = (GameEntry.PackDropItemTemplate)DataConfig.Instance.DropItemTemplate[content.achievementTemplate.Reward];
        int shownRewardCount = Mathf.Min(m_rewards.Length, packDropItemTemplate.DropItemList.Length / 2);
        // Throws InvalidCastException unless the handler is a Client.WelfareProcess.
        AssetParameter assetParameter = ((Client.WelfareProcess)m_handler).AssetParameter;
        for (int i = 0; i < m_rewards.Length; i++)
        {
            // Slots past the shown count are hidden so that a recycled cell shows no rewards left
            // over from an earlier achievement.
            m_rewards[i].gameObject.SetActive(shownRewardCount > i);
            if (shownRewardCount > i)
            {
                ItemGrid.Content rewardContent = new ItemGrid.Content();
                rewardContent.DropItemTemplate = DataConfig.Instance.DropItemTemplate[packDropItemTemplate.DropItemList[(2 * i) + 0]];
                rewardContent.Num = packDropItemTemplate.DropItemList[(2 * i) + 1];
                m_rewards[i].Reset(rewardContent, assetParameter);
            }
        }
        // Resource must have at least two entries: index 0 is the icon and index 1 is the star.
        m_icon.overrideSprite = AssetBundleManager.LoadAsset<Sprite>("UI/Image/Achievement/" + content.achievementTemplate.Resource[0], assetParameter);
        m_star.overrideSprite = AssetBundleManager.LoadAsset<Sprite>("UI/Image/Achievement/" + content.achievementTemplate.Resource[1], assetParameter);
    }

    public void OnClickReceiveBtn()
    {
        // Received rows and DoNotReceive rows both ignore the click; only UnReceived reaches the
        // handler.
        if (m_content.ReceiveStage == ReceiveStage.Received)
        {
            return;
        }
        else if (m_content.ReceiveStage == ReceiveStage.UnReceived)
        {
            m_handler.Receive(this);
        }
    }

    void OptimizedGrid.IGridWidget.Reset(OptimizedGrid.IGridWidgetContent content, OptimizedGrid.IGridWidgetHandler handler)
    {
        // The grid passes its handler on every reuse; the cast fails unless that handler
        // implements AchiDataItem.IHandler.
        m_handler = (IHandler)handler;
        Reset((Content)content);
    }

    GameObject OptimizedGrid.IGridWidget.Widget
    {
        get
        {
            return this.gameObject;
        }
    }

    /// <summary>
    /// Returns the content from the last Reset(Content), or null before the first one.
    /// </summary>
    public Content ContentData
    {
        get
        {
            return m_content;
        }
    }
}
