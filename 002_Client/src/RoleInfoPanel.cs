/*
 * Profile screen view: a panel holding the role info, friend and picture sub-items plus a row of
 * tag buttons whose object names are InfoType names. Its owner calls Initialize with a handler
 * that is passed on to each sub-item; tag clicks are parsed into InfoType and sent to the handler,
 * and the handler's replies come back through Reset, which picks the visible sub-item from the
 * content's runtime type and moves the selection marker.
 */
using System;
using DevCommon.Message.User;
using Client;
using Common;
using UnityEngine;
using UnityEngine.UI;

internal class RoleInfoPanel : GameUIPanel
{
    public class Content
    {
    }

    /// <summary>
    /// Combines every sub-item handler, so one object serves the whole panel.
    /// </summary>
    public interface IHandler : RoleInfoItem.IHandler, FriendItem.IHandler, PicItem.IHandler, FriendDataItem.IHandler, OptimizedGrid.IGridWidgetHandler
    {
        void OnTabTag(RoleInfoProcess.InfoType infoType);

        void Back();
    }

    private IHandler m_handler;
    [SerializeField]
    private RoleInfoItem m_roleInfoItem;
    [SerializeField]
    private FriendItem m_friendItem;
    [SerializeField]
    private Transform m_tagBtrs;
    [SerializeField]
    private PicItem m_picItem;
    [SerializeField]
    private Transform m_selectEffect;
    /// <summary>
    /// Tab currently shown; Null until the first Reset.
    /// </summary>
    RoleInfoProcess.InfoType m_roleInfoType = RoleInfoProcess.InfoType.Null;
    public void Initialize(IHandler handler)
    {
        m_handler = handler;
        m_roleInfoItem.Initialize(handler);
        m_friendItem.Initialize(handler);
        m_picItem.Initialize(handler);
    }

    public static RoleInfoPanel Creat(AssetParameter assetParameter)
    {
        // Instantiating the prefab's component clones its whole GameObject.
        GameObject prefab = AssetBundleManager.LoadAsset<GameObject>("UI/Prefabs/RoleInfo/RoleInfoPanel", assetParameter);

        RoleInfoPanel roleInfoPanel = Instantiate(prefab.GetComponent<RoleInfoPanel>());
        roleInfoPanel.InitializePanel(null);

        return roleInfoPanel;
    }
    #region 按钮操作

    public void OnClickBackBtn()
    {
        m_handler.Back();
    }

    /// <summary>
    /// Tag object names must be InfoType member names, since Enum.Parse throws on any other name;
    /// clicking the tab already shown sends nothing. Example: an object named Friend becomes
    /// InfoType.Friend.
    /// </summary>
    public void OnTagClick(GameObject tagObject)
    {
        if (tagObject.name == m_roleInfoType.ToString())
        {
            return;
        }
        m_handler.OnTabTag((RoleInfoProcess.InfoType)Enum.Parse(typeof(RoleInfoProcess.InfoType), tagObject.name));
    }

    /// <summary>
    /// Swaps the tab's sprite between the two label images and, when selecting, moves the selection
    /// effect onto that tab at its local origin. The handler must be a RoleInfoProcess, because its
    /// AssetParameter is read through a cast.
    /// </summary>
    public void SelectBtn(RoleInfoProcess.InfoType type, bool selected)
    {
        var node = m_tagBtrs.Find(type.ToString());
        var path = selected ? "UI/Image/Achievement/achiLabel2" : "UI/Image/Achievement/achiLabel1";
        node.GetComponent<Image>().overrideSprite = AssetBundleManager.LoadAsset<Sprite>(path, ((RoleInfoProcess)m_handler).AssetParameter);
        if (selected)
        {
            m_selectEffect.SetParent(node);
            m_selectEffect.localPosition = Vector3.zero;
        }
    }
    #endregion

    public void Reset(RoleInfoProcess.OtherPlayerData otherPlayerData, RoleInfoPanel.Content content)
    {
        // A set PlayerId shows only the Info tab; a null one shows Info and Friend.
        if (otherPlayerData.PlayerId != null)
        {
            for (int i = 0; i < m_tagBtrs.childCount; i++)
            {
                Transform _normal = m_tagBtrs.GetChild(i);
                _normal.gameObject.SetActive(_normal.name == RoleInfoProcess.InfoType.Info.ToString());
            }
        }
        else
        {
            for (int i = 0; i < m_tagBtrs.childCount; i++)
            {
                Transform _normal = m_tagBtrs.GetChild(i);
                _normal.gameObject.SetActive(_normal.name == RoleInfoProcess.InfoType.Info.ToString() || _normal.name == RoleInfoProcess.InfoType.Friend.ToString());
            }
        }
        m_roleInfoItem.gameObject.SetActive(content is RoleInfoItem.Content);
        m_friendItem.gameObject.SetActive(content is FriendItem.Content);
        m_picItem.gameObject.SetActive(content is PicItem.Content);
        // Unselects the previous tab before the new one is chosen from the content type.
        if (m_roleInfoType != RoleInfoProcess.InfoType.Null)
        {
            SelectBtn(m_roleInfoType, false);
        }
        if (content is RoleInfoItem.Content)
        {
            m_roleInfoItem.Reset(otherPlayerData, (RoleInfoItem.Content)content);
            m_roleInfoType = RoleInfoProcess.InfoType.Info;
        }
        else if (content is FriendItem.Content)
        {
            m_friendItem.Reset((FriendItem.Content)content, FriendItem.FriendType.Friend);
            m_roleInfoType = RoleInfoProcess.InfoType.Friend;
        }
        else if (content is PicItem.Content)
        {
            m_picItem.Reset((PicItem.Content)content);
            m_roleInfoType = RoleInfoProcess.InfoType.Pic;
        }
        // If the content matches none of the three types, m_roleInfoType is unchanged and the
        // previous tab is selected again.
        SelectBtn(m_roleInfoType, true);
    }

    #region get/set
    public RoleInfoItem RoleInfoItem
    {
        get
        {
            return m_roleInfoItem;
        }
    }

    public FriendItem FriendItem
    {
        get
        {
            return m_friendItem;
        }
    }

    public PicItem PicItem
    {
        get
        {
            return m_picItem;
        }
    }
    #endregion
}
