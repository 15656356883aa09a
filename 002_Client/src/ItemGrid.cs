/*
 * Shows one reward entry: its localized name, an "x" count and an icon from the SnakePreview image
 * folder. The name and count labels are optional and skipped when not assigned, but the icon is
 * always set.
 */
using UnityEngine;
using UnityEngine.UI;
using DevCommon.Snake.Config;
using GameEntry = DevCommon.Snake.Config.GameEntry;

internal class ItemGrid : Client.UIItem
{
    [SerializeField]
    private LetterSpacingText m_name;
    [SerializeField]
    private LetterSpacingText m_num;
    [SerializeField]
    private Image m_icon;

    private IHandler m_handler;
    private Content m_content;

    public class Content
    {
        public GameEntry.DropItemTemplate DropItemTemplate;

        public uint Num;
    }

    public interface IHandler
    {
        void See(GameEntry.DropItemTemplate dropItemTemplate);
    }

    /// <summary>
    /// Returns itself so a caller can chain the call; sprites load through the caller's
    /// AssetParameter.
    /// </summary>
    public ItemGrid Reset(Content content, AssetParameter assetParameter)
    {
        m_content = content;
        if (m_name != null)
        {
            m_name.text = Client.Main.Instance.LocalizationSet.StringTable[m_content.DropItemTemplate.Name];
        }
        if (m_num != null)
        {
            m_num.text = "x" + m_content.Num.ToString();
        }
        m_icon.overrideSprite = AssetBundleManager.LoadAsset<Sprite>("UI/Image/SnakePreview/" + m_content.DropItemTemplate.Resource, assetParameter);
        return this;
    }
}
