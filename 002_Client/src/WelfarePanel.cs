/*
 * Shows a welfare panel whose sign view and achievement view are switched by tab buttons. Creat
 * builds an instance from a prefab. Reset stores the handler and content and calls TabType, which
 * restyles the tab buttons and fills the active view. Tab and close clicks are passed back to the
 * handler.
 */
using System;
using Client;
using DevCommon;
using DevCommon.Message.User;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

class WelfarePanel : GameUIPanel
{
    public class Content
    {
    }

    /// <summary>
    /// Bundles the item handler interfaces so one object can serve as the handler for every child
    /// view.
    /// </summary>
    public interface IHandler: SignItem.IHandler, AchiItem.IHandler, SignDayItem.IHandler, AchiDataItem.IHandler, OptimizedGrid.IGridWidgetHandler
    {
        void OnTabTag(WelfareProcess.WelfareType shopType);
        void OnClose();
    }
    private IHandler m_handler;

    private Content m_content;

    [SerializeField]
    private Transform m_tagBtrs;
    [SerializeField]
    private SignItem m_signPanel;
    [SerializeField]
    private AchiItem m_achiPanel;
    [SerializeField]
    Transform m_selectEffect;

    /// <summary>
    /// Null until the first tab is chosen, so TabType knows there is no earlier button to deselect.
    /// </summary>
    WelfareProcess.WelfareType m_welfareType = WelfareProcess.WelfareType.Null;

    static public WelfarePanel Creat(AssetParameter assetParameter)
    {
        GameObject gameObj = AssetBundleManager.LoadAsset<GameObject>("UI/Prefabs/WelfarePanel/WelfarePanel", assetParameter);
        // Instantiates a copy of the prefab's WelfarePanel component and initializes the copy.
        WelfarePanel ret = UnityEngine.Object.Instantiate(gameObj.GetComponent<WelfarePanel>());;
        ret.Initialize();
        return ret;
    }

    private void Initialize()
    {
        base.InitializePanel();

        m_achiPanel.Initialize();
    }

    public void Reset(IHandler handler, Content content, WelfareProcess.WelfareType welfareType)
    {
        m_handler = handler;
        Reset(content, welfareType);
    }
    public void Reset(Content content, WelfareProcess.WelfareType welfareType)
    {
        m_content = content;
        TabType(welfareType);
    }
    /// <summary>
    /// Deselects the previous tab button and selects the new one. The sign view is shown for every
    /// type but Achi, and the achievement view only for Achi.
    /// </summary>
    private void TabType(WelfareProcess.WelfareType welfareType)
    {
        if(m_welfareType != WelfareProcess.WelfareType.Null)
        {
            SelectBtn(m_welfareType, false);
        }
        m_welfareType = welfareType;
        SelectBtn(m_welfareType, true);
        m_signPanel.gameObject.SetActive(m_welfareType != WelfareProcess.WelfareType.Achi);
        m_achiPanel.gameObject.SetActive(m_welfareType == WelfareProcess.WelfareType.Achi);
        switch(welfareType)
        {
            case WelfareProcess.WelfareType.Null:
            case WelfareProcess.WelfareType.Sign:
            {
                // For Sign and Null the stored content is cast to SignItem.Content.
                m_signPanel.Reset(m_handler, (SignItem.Content)m_content);
            }break;
            case WelfareProcess.WelfareType.Achi:
            {
                // Clears the main status panel's achievement button state. The achievement view is
                // then filled in the request callback, which does not check the result.
                MainStatusPanel.Instance.SetAchiBtnState(false);
                Main.Instance.User.StartGetAllAchievementRequest(new GetAllAchievementRequestMessage(), (s) => { m_achiPanel.Reset(m_handler); });
            }break;
            default:
            break;
        }
    }

    public void OnTagClick(GameObject tagObject)
    {
        // Tab objects are named after WelfareType members. A click on the current tab does
        // nothing, and Enum.Parse throws for a name that matches no member.
        if (tagObject.name == m_welfareType.ToString())
        {
            return;
        }
        m_handler.OnTabTag((WelfareProcess.WelfareType)Enum.Parse(typeof(WelfareProcess.WelfareType), tagObject.name));
    }

    public void OnClickClose()
    {
        m_handler.OnClose();
    }

    public void SelectBtn(WelfareProcess.WelfareType type, bool selected)
    {
        Transform btn = m_tagBtrs.Find(type.ToString());
        string path = selected ? "UI/Image/Achievement/achiLabel2" : "UI/Image/Achievement/achiLabel1";
        // Casts the handler to WelfareProcess to get its asset parameter, so the handler must be a
        // WelfareProcess.
        btn.GetComponent<Image>().overrideSprite = AssetBundleManager.LoadAsset<Sprite>(path, ((WelfareProcess)m_handler).AssetParameter);
        if (selected)
        {
            // Only a selection moves the highlight effect, parenting it to the button at its local
            // origin.
            m_selectEffect.SetParent(btn);
            m_selectEffect.localPosition = Vector3.zero;
        }
    }

    public AchiItem AchiItem
    {
        get
        {
            return m_achiPanel;
        }
    }
};
