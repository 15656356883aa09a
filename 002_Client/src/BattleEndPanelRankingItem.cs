/*
 * Fills one row of a battle end ranking list that an optimized grid reuses through the IGridWidget
 * interface. The grid passes content and handler together to the explicit Reset, which stores the
 * handler and then fills the name, avatar, rank and score columns according to game mode. It then
 * picks a medal sprite for the top three and enables a follow button for other players not yet
 * followed. Clicking follow hands the content and this row's Reset method to the handler.
 */
using System;
using DevCommon.Message.Battle;
using UnityEngine;
using Client;
using DevCommon;
using UnityEngine.UI;
using DG.Tweening;

internal class BattleEndPanelRankingItem : Client.UIItem, OptimizedGrid.IGridWidget
{
	public interface IHandler : OptimizedGrid.IGridWidgetHandler 
	{
        void AddFollower(Content content, Action<Content> Reset);
		void OnSee(Content content);
	}

	/// <summary>
	/// Holds the data for one row; the nullable UserId and kill counts may be absent, and each
	/// field is read only by the game modes that use it.
	/// </summary>
	public class Content : OptimizedGrid.IGridWidgetContent
	{
		public GameMode GameMode { set; get; }
		public uint? UserId { set; get; }
		public int Rank { set; get; }
		public string PlayerName { set; get; }
		public uint Energy { set; get; }
        public uint TotalKillNum { set; get; }
        public TimeSpan leftTime { set; get; }
        public uint? KillInjectNum { get; set; }
        public uint? KillSurvivorsCount { get; set; }
        public TimeSpan VipTime { get; set; }
        public bool Followed {get;set;}
	};

	private Content m_content;
    [SerializeField] LetterSpacingText m_snakeRank;
    [SerializeField] LetterSpacingText m_snakeName;
    [SerializeField] LetterSpacingText m_snakeEnergy;
    [SerializeField] LetterSpacingText m_snakeTotalKillNum;
    [SerializeField] Image m_topImage;
    [SerializeField] RawImage m_headImage;
    [SerializeField] Button m_follow;

    /// <summary>
    /// Set only by the grid's Reset. The public Reset(Content) relies on it already being set, and
    /// casts it to BattleEndProcess in Survival mode and for ranks 1 to 3.
    /// </summary>
    private IHandler m_handler;
    private GameMode m_gameMode;

	public void Initialize(Transform parent)
	{
		InitializeItem(parent);
	}

	public void Reset(Content content)
	{
		m_content = content;
        m_snakeName.text = m_content.PlayerName;
        IconDownloader.Create(m_headImage, content.UserId, "avatar");
        // Energy and kill columns are cleared first so a reused row shows nothing in any column
        // that a mode leaves unset.
        m_snakeTotalKillNum.text = string.Empty;
        m_snakeEnergy.text = string.Empty;
        switch (content.GameMode)
        {
		        case GameMode.Tradition:
		        case GameMode.Item:
		        {
		            m_snakeEnergy.text = m_content.Energy.ToString();
		            m_snakeRank.text = m_content.Rank.ToString();
		            m_snakeTotalKillNum.text = m_content.TotalKillNum.ToString();
		            break;
		        }
		        case GameMode.Survival:
		        {
		            m_snakeRank.text = m_content.Rank.ToString();
		            m_snakeTotalKillNum.text = m_content.TotalKillNum.ToString();
		            // The Survival winner gets no remaining time, so its energy column stays
		            // empty; other ranks show leftTime in minutes and seconds.
		            if(m_content.Rank != 1)
		            {
		                m_snakeEnergy.text = TimeHelper.ToString(m_content.leftTime, "mmss");
		            }
		            ((BattleEndProcess)m_handler).BattleEndPanel.BattleRankItem.SetSurvivalEffectPoint(m_content.Rank, m_snakeEnergy.transform);
		            break;
		        }
		        case GameMode.Infect:
		        {
		            m_snakeRank.text = m_content.Rank.ToString();
		            m_snakeEnergy.text = m_content.Energy.ToString();
		            // If both infect counts are present, the survivors count is shown, because it
		            // is written second.
		            if(m_content.KillInjectNum != null)
		            {
		                m_snakeTotalKillNum.text = m_content.KillInjectNum.Value.ToString();
		            }
		            if(m_content.KillSurvivorsCount != null)
		            {
		                m_snakeTotalKillNum.text = m_content.KillSurvivorsCount.Value.ToString();
		            }
		            break;
		        }
                case GameMode.Vip:
                {
                    m_snakeEnergy.text = m_content.Energy.ToString();
                    m_snakeRank.text = m_content.Rank.ToString();
                    // In Vip mode the kill column shows the VIP time instead.
                    m_snakeTotalKillNum.text = TimeHelper.ToString(m_content.VipTime, "mmss");

                    break;
                  }
                default: break;
        }
        // The medal image is shown for any rank below 4; the branches below give ranks 1, 2 and 3
        // their sprites.
        m_topImage.gameObject.SetActive(m_content.Rank < 4);
        if(m_content.Rank == 1)
        {
            m_topImage.overrideSprite = AssetBundleManager.LoadAsset<Sprite>("UI/Image/Battle/battle1st", ((BattleEndProcess)m_handler).AssetParameter);
        }
		else if(m_content.Rank == 2)
		{
            m_topImage.overrideSprite = AssetBundleManager.LoadAsset<Sprite>("UI/Image/Battle/battle2nd", ((BattleEndProcess)m_handler).AssetParameter);
		}
		else if(m_content.Rank == 3)
		{
            m_topImage.overrideSprite = AssetBundleManager.LoadAsset<Sprite>("UI/Image/Battle/battle3rd", ((BattleEndProcess)m_handler).AssetParameter);
		}

        // A row without a UserId is treated as another player, so the follow button is shown but
        // made non-interactable by the HasValue check below.
        bool isSelf = m_content.UserId.HasValue && m_content.UserId.Value == Client.Main.Instance.User.Entry.UserId;
        m_follow.gameObject.SetActive(!isSelf);
        if(!isSelf)
        {
            // Follow is clickable only when the user has a follower list that does not already
            // contain this row's id; a null list disables it.
            m_follow.interactable = m_content.UserId.HasValue && Client.Main.Instance.User.Entry.OwnedClientData.FollowerId != null && 
                    !Client.Main.Instance.User.Entry.OwnedClientData.FollowerId.Contains(m_content.UserId.Value);
        }
	}
	
	public void OnAddFriend()
	{
        // Reset is passed as the callback so the handler can refill this row with the content it
        // returns.
        m_handler.AddFollower(m_content, Reset);
    }

	UnityEngine.GameObject OptimizedGrid.IGridWidget.Widget 
	{ 
		get 
		{ 
			return gameObject; 
		} 
	}

	void OptimizedGrid.IGridWidget.Reset (OptimizedGrid.IGridWidgetContent content, OptimizedGrid.IGridWidgetHandler handler)
	{
		// The handler is stored before Reset runs, because the Survival branch and the medal
		// lookup cast and read it.
		m_handler = (IHandler)handler;
		Reset ((Content)content);
	}
}
