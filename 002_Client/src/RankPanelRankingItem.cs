/*
 * Renders one ranking row, used both as the fixed own-rank row and as the rows the grid creates
 * and refills through IGridWidget.Reset. Reset writes the content into the text fields, starts the
 * avatar download and loads the sex icon.
 */
using UnityEngine;
using UnityEngine.UI;
using DevCommon.Message.User;
using Client;

internal class RankPanelRankingItem : UIItem, OptimizedGrid.IGridWidget
{
	Content m_content;

	[SerializeField]
	private Text m_rank;

	[SerializeField]
	private Text m_level;

	[SerializeField]
	private Text m_name;

	[SerializeField]
	private Text m_energy;

	[SerializeField]
	private Text m_redeemedEnergy;

	[SerializeField]
    private RawImage m_image;

    [SerializeField]
    private Image m_sex;

	private IHandler m_handler;

	/// <summary>
	/// Used for grid clones; it also attaches the item under the grid's parent.
	/// </summary>
	internal void Initialize(IHandler handler, Transform parent)
	{
		m_handler = handler;
		InitializeItem(parent);
	}

	/// <summary>
	/// Used for the own-rank row, which keeps its place in the prefab.
	/// </summary>
	internal void Initialize(IHandler handler)
	{
		m_handler = handler;
	}

	public void Reset(Content content)
	{
		m_content = content;

		m_rank.text = m_content.Rank.ToString();
		m_name.text = m_content.PointsRankUser.PlayerName;
		m_level.text = m_content.PointsRankUser.Level.ToString();
		m_energy.text = m_content.PointsRankUser.Points.ToString();
		m_redeemedEnergy.text = m_content.PointsRankUser.ExchangePoints.ToString();

		IconDownloader.Create(m_image, content.PointsRankUser.UserId, "avatar");
		// The asset parameter comes from casting the handler to RankProcess, so a handler of any
		// other type makes this cast throw.
		m_sex.overrideSprite = AssetBundleManager.LoadAsset<Sprite>(ValueHelper.GetSexSpriteName(content.PointsRankUser.Sex),((RankProcess)m_handler).AssetParameter);
	}

	/// <summary>
	/// Does nothing until a handler has been set.
	/// </summary>
	public void OnSee()
	{
		if (m_handler != null)
		{
			m_handler.OnSee(m_content);
		}
	}


	#region implemented abstract members of GridWidget

	/// <summary>
	/// The grid passes generic content and a generic handler; both are cast back to this item's
	/// types before the normal Reset.
	/// </summary>
	void OptimizedGrid.IGridWidget.Reset(OptimizedGrid.IGridWidgetContent content, OptimizedGrid.IGridWidgetHandler handler)
	{
		m_handler = (IHandler)handler;
		Reset((Content)content);
	}

	GameObject OptimizedGrid.IGridWidget.Widget
	{
		get
		{
			return gameObject;
		}
	}

	#endregion

	public class Content : OptimizedGrid.IGridWidgetContent
	{
		public UserExchangePointsRankResultMessage.PointsRankUser PointsRankUser;
		public int Rank;
	}

	public interface IHandler : OptimizedGrid.IGridWidgetHandler
	{
		void OnSee(Content content);
	}
}
