/*
 * Shows one sign-in reward cell: a localized day label, reward icon and count, a red hook mark for
 * claimed days, and an optional highlight effect shown only while the day can be claimed. The
 * owner (SignItem) calls Reset with the state it computes. A click is forwarded to the handler
 * only for UnReceived. Unlike AchiDataItem.ReceiveStage, this enum starts with Received.
 */
using UnityEngine.UI;
using UnityEngine;
using DevCommon.Snake.Config;
using GameEntry = DevCommon.Snake.Config.GameEntry;

internal class SignDayItem : Client.UIItem
{
    public interface IHandler
    {
        void Receive(SignDayItem signDayItem);
    }

    public enum ReceiveStage
    {
        Received,
        UnReceived,
        DoNotReceive,
    }

    [SerializeField]
    private Text m_numDay;
    [SerializeField]
    private Text m_num;
    [SerializeField]
    private Image m_icon;
    [SerializeField]
    private GameObject m_redHook;

    private IHandler m_handler;
    /// <summary>
    /// Once a non-null effect has been given, it stays assigned; later calls with null do not clear
    /// it and only toggle its visibility.
    /// </summary>
    private GameObject m_receivedEffect;
    private Content m_content;

    public class Content
    {
        public int NumDay;
        public uint Num;
        public GameEntry.DropItemTemplate DropItemTemplate;
        public ReceiveStage ReceiveStage;
    }

    public SignDayItem Reset(IHandler handler, Content content, GameObject receivedEffect = null)
    {
        m_handler = handler;
        m_content = content;

        if (receivedEffect != null)
        {
            m_receivedEffect = receivedEffect;
        }
        // The hook marks only claimed days; unclaimed and unavailable days hide it.
        if (content.ReceiveStage == ReceiveStage.Received)
        {
            m_redHook.SetActive(true);
        }
        else
        {
            m_redHook.SetActive(false);
        }
        if (m_receivedEffect != null)
        {
            // Sorting order 11 keeps the effect drawn above the cell's other UI.
            TransformHelper.SetSortingOrder(m_receivedEffect.transform, 11);
            if (content.ReceiveStage == ReceiveStage.UnReceived)
            {
                m_receivedEffect.SetActive(true);
            }
            else
            {
                m_receivedEffect.SetActive(false);
            }
        }

        // The localized string is a format with a {0} slot for the day number.
        m_numDay.text = string.Format(Client.Main.Instance.LocalizationSet.StringTable["WelfarePanel.Sign.DayNum"], content.NumDay);
        // Throws InvalidCastException unless the handler is a Client.WelfareProcess, which
        // supplies the AssetParameter.
        m_icon.overrideSprite = AssetBundleManager.LoadAsset<Sprite>("UI/Image/SnakePreview/" + m_content.DropItemTemplate.Resource, ((Client.WelfareProcess)handler).AssetParameter);
        m_num.text = "x" + content.Num.ToString();
        return this;
    }

    public void OnClickReceiveBtn()
    {
        // DoNotReceive days also ignore the click.
        if (m_content.ReceiveStage == ReceiveStage.Received)
        {
            return;
        }
        else if (m_content.ReceiveStage == ReceiveStage.UnReceived)
        {
            m_handler.Receive(this);
        }
    }

    /// <summary>
    /// Returns the content from the last Reset, which the handler can read to learn which day was
    /// clicked.
    /// </summary>
    public Content Data
    {
        get
        {
            return m_content;
        }
    }
}
