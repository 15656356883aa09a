/*
 * Renders one mail as a reusable OptimizedGrid row, showing the title with a formatted date, the
 * body, and an unread marker. The grid refills rows through the explicit IGridWidget.Reset, which
 * casts the generic content and handler to this item's types. The See button passes the item back
 * to the handler.
 */
using DevCommon.Message.Email;
using DevCommon.Snake.Config;
using UnityEngine;
using UnityEngine.UI;
using Client;

internal class MailDataItem : Client.UIItem, OptimizedGrid.IGridWidget, OptimizedGrid.IGridWidgetHandler
{


	#region OtherInterface

	public interface IHandler : OptimizedGrid.IGridWidgetHandler
	{
		void OnSee(MailDataItem achiDataItem);
	}

    #endregion //OtherInterface


    #region Content

    public class Content : OptimizedGrid.IGridWidgetContent
	{
		public EmailMessage EmailMessage;
		/// <summary>
		/// The unread marker is shown while this is false.
		/// </summary>
		public bool Readed;
    }

	#endregion //Content


	private IHandler m_handler;
	private Content m_content;

	[SerializeField]
	private Text m_title;
	[SerializeField]
	private Text m_about;
	[SerializeField]
	private GameObject m_readed;

	public void Initialize(IHandler handler, Transform parent)
	{
		m_handler = handler;
		InitializeItem(parent);
	}

	public MailDataItem Reset(Content content)
	{
		m_content = content;

        // NowMisllesecond is passed to TimeHelper.GetDateTimeBySeconds, and the date is appended
        // in parentheses after the title.
        m_title.text = content.EmailMessage.Title + "(" + TimeHelper.GetDateTimeBySeconds(content.EmailMessage.NowMisllesecond).ToString("yyyy/MM/dd hh:mm") + ")";
		m_about.text = content.EmailMessage.Content;
		// Readed false activates the marker, and true hides it.
		m_readed.SetActive(!content.Readed);

		return this;
	}

	public void OnClickSeeBtn()
	{
		m_handler.OnSee(this);
	}

	#region OptimizedGrid.IGridWidget

	/// <summary>
	/// The handler is replaced on every reuse. The casts throw if the grid passes content or a
	/// handler of another type.
	/// </summary>
	void OptimizedGrid.IGridWidget.Reset(OptimizedGrid.IGridWidgetContent content, OptimizedGrid.IGridWidgetHandler handler)
	{
		m_handler = (IHandler)handler;
		Reset((Content)content);
	}

	GameObject OptimizedGrid.IGridWidget.Widget
	{
		get { return gameObject; }
	}

	#endregion //OptimizedGrid.IGridWidget

	/// <summary>
	/// Lets the handler read the mail behind the item passed to OnSee.
	/// </summary>
	public Content ContentData
	{
		get { return m_content; }
	}
}
