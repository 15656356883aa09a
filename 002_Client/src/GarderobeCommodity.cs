/*
 * Renders one commodity tile in the wardrobe shop grid and forwards its clicks to a handler. Reset
 * binds a Content: it loads the localized name and preview sprite, then shows the single button
 * that matches Status and fills in its price or fragment details. A static reference remembers
 * which tile shows the Remove button; when another tile is bound with Remove, the previous one is
 * switched to Use and redrawn. For remove, use and skin purchases, the click handlers pass the
 * tile's own Reset to the handler, so the handler can redraw the tile. The handler is cast to
 * GarderobeProcess for its asset parameter and panel, so it must be one.
 */
using Client;
using DevCommon.Snake.Config.GameEntry;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DevCommon;

class GarderobeCommodity : UIItem, OptimizedGrid.IGridWidget, OptimizedGrid.IGridWidgetHandler
{
    /// <summary>
    /// Per-tile data bound by Reset; which fields are read depends on Status: Buy reads
    /// CurrencyTemplate, Pay reads PayMoney, and Composite reads DropItemTemplate and FragmentNum.
    /// </summary>
    public class Content : OptimizedGrid.IGridWidgetContent
    {
        public uint CommodityId { get; set; }
        public GarderobeProcess.ShopType CommodityType { get; set; }
        public string SkinId { get; set; }
        public string CommodityIcon { get; set; }
        public string CommodityName { get; set; }
        public CurrencyTypeTemplate CurrencyTemplate { get; set; }
        public Status Status { get; set; }
        //合成物品信息
        public DropItemTemplate DropItemTemplate { get; set; }
        public uint FragmentNum { get; set; }
        // 充值金额
        public float PayMoney { get; set; }

        /// <summary>
        /// Back-reference that Reset sets to the tile that bound this content.
        /// </summary>
        public GarderobeCommodity GarderobeCommodity { get; set; }
    }

    private Content m_content;

    [SerializeField]
    private LetterSpacingText m_snakeName;

    [SerializeField]
    private Image m_Image;

    [SerializeField]
    private GameObject m_removeBtn;

    [SerializeField]
    private GameObject m_useBtn;


    [SerializeField]
    private GameObject m_buyBtn;

    [SerializeField]
    private GameObject m_payBtn;

    [SerializeField]
    private GameObject m_compositeBtn;

    // 货币数量
    [SerializeField]
    private Image m_currencyType;

    [SerializeField]
    private LetterSpacingText m_currencyNum;

    [SerializeField]
    private LetterSpacingText m_payNum;
    [SerializeField]
    private Image m_payType;

    // 碎片
    [SerializeField]
    private Image m_FragmentImage;

    [SerializeField]
    private LetterSpacingText m_FragmentNum;

    // 当前使用的皮肤物品
    public static GarderobeCommodity UsingGarderobeCommodity = null;

    private IHandler m_handler;
    /// <summary>
    /// Chooses which one of the five buttons Reset shows on the tile.
    /// </summary>
    public enum Status
    {
        Buy = 0,
        Use = 1,
        Remove = 2,
        Composite = 3,
        Pay = 4
    }

    public void Initialize(IHandler handler, Transform parent)
    {
        m_handler = handler;

        InitializeItem(parent);
    }

    public void Reset(Content content)
    {
        m_content = content;
        // Grid widgets are reused, so the content points at the tile that bound it last.
        m_content.GarderobeCommodity = this;
        m_snakeName.text = Main.Instance.LocalizationSet.StringTable[m_content.CommodityName];
        // The icon name is appended to SnakePreviewPath; the asset parameter comes from the
        // handler cast to GarderobeProcess.
        m_Image.overrideSprite = AssetBundleManager.LoadAsset<Sprite>(SnakePreviewPath + m_content.CommodityIcon, ((GarderobeProcess)m_handler).AssetParameter);
        m_Image.SetNativeSize();

        m_removeBtn.SetActive(content.Status == Status.Remove);
        if (content.Status == Status.Remove)
        {
            // Demotes the previously used tile to Use. Its Reset then takes the Use branch, so
            // this does not recurse further. Rebinding the same tile skips the demotion.
            if (UsingGarderobeCommodity != null && UsingGarderobeCommodity != this)
            {
                UsingGarderobeCommodity.ContentData.Status = Status.Use;
                UsingGarderobeCommodity.Reset(UsingGarderobeCommodity.ContentData);
            }
            UsingGarderobeCommodity = this;
        }

        m_payBtn.SetActive(content.Status == Status.Pay);
        if (content.Status == Status.Pay)
        {
            m_payType.overrideSprite = AssetBundleManager.LoadAsset<Sprite>("UI/Image/SnakePreview/Currency/Rmb", ((GarderobeProcess)m_handler).AssetParameter);
            // PayMoney is formatted with two decimals, so 6 becomes "6.00", and is inserted into
            // the localized price string.
            m_payNum.text = string.Format(Main.Instance.LocalizationSet.StringTable["GarderobePanel.DiamondPayMoney"], content.PayMoney.ToString("0.00"));
        }

        m_useBtn.SetActive(content.Status == Status.Use);

        m_buyBtn.SetActive(content.Status == Status.Buy);
        if (content.Status == Status.Buy)
        {
            // Currency icon and amount come from CurrencyTemplate, which must be set for Buy
            // tiles.
            m_currencyType.overrideSprite = AssetBundleManager.LoadAsset<Sprite>(ValueHelper.CurrencyTypeSpriteName(content.CurrencyTemplate.CurrencyType), ((GarderobeProcess)m_handler).AssetParameter);
            m_currencyNum.text = content.CurrencyTemplate.Amount.ToString();
        }

        m_compositeBtn.SetActive(content.Status == Status.Composite);
        if (content.Status == Status.Composite)
        {
            m_FragmentImage.overrideSprite = AssetBundleManager.LoadAsset<Sprite>(SnakePreviewPath + m_content.DropItemTemplate.Resource, ((GarderobeProcess)m_handler).AssetParameter);
            // Shows owned fragments against the required amount; FragmentNum 3 and Amount 10 fill
            // the localized format with 3 and "10".
            m_FragmentNum.text = string.Format(Main.Instance.LocalizationSet.StringTable["GarderobePanel.Currency.Num"], m_content.FragmentNum, content.DropItemTemplate.Amount.ToString());
        }
    }

    public void OnClickRemoveBtn()
    {
        // Passes Reset so the handler can rebind this tile with the updated content.
        m_handler.OnRemove(m_content, Reset);
    }

    public void OnClickUseBtn()
    {
        m_handler.OnUse(m_content, Reset);
    }

    public void OnClickBuyBtn()
    {
        // Asks for confirmation, showing the amount, currency name and localized item name;
        // nothing is sent unless Yes is pressed. The process's GarderobePanel is passed to the
        // message box.
        UIMessageBox.CreateModel(Main.Instance.LocalizationSet.StringTable["GarderobePanel.YesOrNoTitle"], string.Format(Main.Instance.LocalizationSet.StringTable["GarderobePanel.YesOrNo"], m_content.CurrencyTemplate.Amount.ToString(), ValueHelper.CurrencyTypeName(m_content.CurrencyTemplate.CurrencyType), Main.Instance.LocalizationSet.StringTable[m_content.CommodityName]), UIMessageBox.Style.YesNo, (b) =>
            {
                if (b == UIMessageBox.Button.Yes)
                {
                    // Only skin purchases pass the Reset callback; other commodity types are
                    // bought with null instead.
                    if (m_content.CommodityType == GarderobeProcess.ShopType.Skin)
                    {
                        m_handler.OnBuy(m_content, Reset);
                    }
                    else
                    {
                        m_handler.OnBuy(m_content, null);
                    }
                }
            }, ((GarderobeProcess)m_handler).GarderobePanel);
    }

    public void OnClickPayBtn()
    {
        m_handler.OnPay(m_content);
    }

    public void OnClickImageBtn()
    {
        // Tapping the image previews a skin only when it has a SkinId, starts payment for
        // diamonds, runs the confirmed purchase for gold, and does nothing otherwise.
        if (m_content.CommodityType == GarderobeProcess.ShopType.Skin && !string.IsNullOrEmpty(m_content.SkinId))
        {
            m_handler.OnSee(m_content);
        }
        else if (m_content.CommodityType == GarderobeProcess.ShopType.Diamond)
        {
            m_handler.OnPay(m_content);
        }
        else if(m_content.CommodityType == GarderobeProcess.ShopType.Gold)
        {
            OnClickBuyBtn();
        }
    }

    void OptimizedGrid.IGridWidget.Reset(OptimizedGrid.IGridWidgetContent content, OptimizedGrid.IGridWidgetHandler handler)
    {
        // Grid entry point; the cast requires the grid to supply this class's Content.
        Reset((Content)content);
    }

    GameObject OptimizedGrid.IGridWidget.Widget
    {
        get
        {
            return gameObject;
        }
    }

    public Content ContentData
    {
        get
        {
            return m_content;
        }
    }

    /// <summary>
    /// 蛇的图片预览
    /// </summary>
    public const string SnakePreviewPath = "UI/Image/SnakePreview/";

    public interface IHandler : OptimizedGrid.IGridWidgetHandler
    {
        void OnRemove(Content content, Action<Content> Reset);

        void OnUse(Content content, Action<Content> Reset);

        void OnBuy(Content content, Action<Content> Reset);

        void OnPay(Content content);

        void OnSee(Content content);
    }


}
