/*
 * Shows one mail's details in a popup: the title with a localized date, the body, and a reward
 * grid. A reward is either a pack, expanded into one slot per id and count pair, or a single item
 * with RewardCount. The Get button appears only when there is a reward and the Delete button only
 * when there is none. Both forward to the handler, and clicking the background just hides the
 * panel.
 */
using Client;
using DevCommon.Message.Email;
using DevCommon.Snake.Config;
using DevCommon.Snake.Config.GameEntry;
using UnityEngine;
using UnityEngine.UI;


internal class MailInfoPanel : GameUIPanel
{
	#region OtherInterface

	public interface IHandler
	{
		void Get(MailInfoPanel content);
		void Del(MailInfoPanel content);
    }

    #endregion //OtherInterface


    private MailDataItem.Content m_content;
	private IHandler m_handler;

	[SerializeField]
	private Text m_titleText;
	[SerializeField]
	private Text m_aboutText;
	[SerializeField]
	private Transform m_awardGrid;
	[SerializeField]
	private GameObject m_getBtn;
	[SerializeField]
	private GameObject m_delBtn;
	[SerializeField]
	private GameObject m_jiangliText;

	/// <summary>
	/// Must be called before Reset(content) when the mail has a reward, because the reward code
	/// casts this handler to MailProcess for its AssetParameter.
	/// </summary>
	public void Reset(IHandler handler)
	{
		m_handler = handler;
	}

	public void Reset(MailDataItem.Content content)
	{
            m_content = content;

            m_titleText.text = content.EmailMessage.Title + " " + TimeHelper.GetDateTimeBySeconds(content.EmailMessage.NowMisllesecond).ToString(Main.Instance.LocalizationSet.StringTable["MailPanel.Date"]) + string.Empty;
            m_aboutText.text = content.EmailMessage.Content;
            // A RewardId of 0 means the mail has no reward.
            if (content.EmailMessage.RewardId != 0)
            {
                DropItemTemplate dropItemTemplate = DataConfig.Instance.DropItemTemplate[content.EmailMessage.RewardId];
                if (dropItemTemplate is PackDropItemTemplate)
                {
                    PackDropItemTemplate pack = (PackDropItemTemplate)dropItemTemplate;
                    // DropItemList alternates item id and count. A length of 6 gives 3 slots
                    // reading [0]/[1], [2]/[3] and [4]/[5], and integer division ignores an odd
                    // trailing entry.
                    int childCount = pack.DropItemList.Length / 2;
                    TransformHelper.AddChild(m_awardGrid, childCount);
                    for (int i = 0; i < childCount; i++)
                    {
                        // Children are read by index 0 to childCount - 1, so AddChild must leave
                        // at least that many under m_awardGrid.
                        m_awardGrid.GetChild(i).GetComponent<ItemGrid>().Reset(new ItemGrid.Content
                        {
                            DropItemTemplate = DataConfig.Instance.DropItemTemplate[pack.DropItemList[2 * i]],
                            Num = pack.DropItemList[2 * i + 1],
                        }, ((MailProcess)m_handler).AssetParameter);
                    }

                    TransformHelper.HideChild(m_awardGrid, childCount);
                }
                else
                {
                    // A non-pack reward uses one slot, with its count taken from RewardCount.
                    TransformHelper.AddChild(m_awardGrid, 1);
                    m_awardGrid.GetChild(0).GetComponent<ItemGrid>().Reset(new ItemGrid.Content
                    {
                        DropItemTemplate = dropItemTemplate,
                        Num = content.EmailMessage.RewardCount,
                    }, ((MailProcess)m_handler).AssetParameter);
                    TransformHelper.HideChild(m_awardGrid, 1);
                }
            }
            else
            {
                // With no reward, HideChild is called with 0.
                TransformHelper.HideChild(m_awardGrid, 0);
            }
            // Exactly one of Get and Delete is active, chosen by whether RewardId is non-zero.
            m_getBtn.SetActive(content.EmailMessage.RewardId != 0);
            m_delBtn.SetActive(content.EmailMessage.RewardId == 0);
            m_jiangliText.SetActive(content.EmailMessage.RewardId != 0);
    }

	public void OnClickGet()
	{
		m_handler.Get(this);
	}

	public void OnClickDel()
	{
		m_handler.Del(this);
	}

	/// <summary>
	/// Closing by the background only hides the panel and does not notify the handler.
	/// </summary>
	public override void OnClickBackground()
	{
		Show = false;
	}

	/// <summary>
	/// Lets the handler know which mail Get or Delete refers to.
	/// </summary>
	public MailDataItem.Content Content
	{
		get { return m_content; }
	}
}
