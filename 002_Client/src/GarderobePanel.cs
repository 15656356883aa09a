/// <summary>
/// Lists one of three shop catalogues in a grid and routes clicks to a handler. TabShopType
/// rebuilds a list of commodity contents from static config: skins with their owned, worn or
/// fragment status, paid diamond packages, or currency items. It then resets the grid with the
/// list's count. The grid pulls entries by index through GetContent and builds cells through
/// Create, and those cells are wired to the same handler. Tab and close clicks are only forwarded
/// to the handler, which decides whether to call TabShopType.
/// </summary>
internal class GarderobePanel : Client.GameUIPanel, OptimizedGrid.IHandler
{
    /// <summary>
    /// Set in Reset. SelectBtn casts it to GarderobeProcess to reach AssetParameter, so it must be
    /// that type.
    /// </summary>
    private GarderobePanel.IHandler m_handler;

    private GarderobePanel.Content m_content;

    [UnityEngine.SerializeField]
    private UnityEngine.Transform m_tagBtrs;

    [UnityEngine.SerializeField]
    private UnityEngine.GameObject m_skinNum;

    [UnityEngine.SerializeField]
    private LetterSpacingText m_haveText;

    [UnityEngine.SerializeField]
    private LetterSpacingText m_overText;

    [UnityEngine.SerializeField]
    private OptimizedGrid m_optimizedGrid;

    [UnityEngine.SerializeField]
    private GarderobeCommodity m_garderobeSnakeSkin;

    [UnityEngine.SerializeField]
    private UnityEngine.Transform m_selectEffect;

    /// <summary>
    /// Starts as Null, which TabShopType reads as "no previous tab to deselect".
    /// </summary>
    private Client.GarderobeProcess.ShopType m_nowType;

    /// <summary>
    /// Rebuilt on every tab switch. Entry i is grid cell i, so its Count must match the count
    /// passed to the grid.
    /// </summary>
    private System.Collections.Generic.List<GarderobeCommodity.Content> m_snakeCommodityContents = new System.Collections.Generic.List<GarderobeCommodity.Content>();

    private int m_skinCount;

    /// <summary>
    /// Number of skin shop items in config; only the skin tab recomputes it.
    /// </summary>
    private int m_skinMaxCount;

    /// <summary>
    /// Setting this redraws both count texts. Reset zeroes the field directly and does not redraw.
    /// </summary>
    public int SkinCount
    {
        get
        {
            return this.m_skinCount;
        }

        set
        {
            this.m_skinCount = value;
            this.SetHaveText();
        }
    }

    /// <summary>
    /// Instantiates a copy of the prefab's component and initializes its grid; the caller must
    /// still call Reset before the panel has a handler or content.
    /// </summary>
    public static GarderobePanel Creat(AssetParameter assetParameter)
    {
        UnityEngine.GameObject prefab = AssetBundleManager.LoadAsset<UnityEngine.GameObject>("UI/Prefabs/GarderobePanel/GarderobePanel", assetParameter);
        GarderobePanel garderobePanel = UnityEngine.Object.Instantiate<GarderobePanel>(prefab.GetComponent<GarderobePanel>());
        garderobePanel.Initialize();
        return garderobePanel;
    }

    private void Initialize()
    {
        this.InitializePanel(null);
        this.m_optimizedGrid.Initialize(this);
    }

    /// <summary>
    /// Order matters: handler and content must be stored before TabShopType, which reads
    /// OwnedDropItems and passes the handler to the grid. Returns this so calls can be chained.
    /// </summary>
    public GarderobePanel Reset(Client.GarderobeProcess.ShopType shopType, GarderobePanel.IHandler handler, GarderobePanel.Content content)
    {
        this.m_handler = handler;
        this.m_skinCount = 0;
        this.m_content = content;
        this.TabShopType(shopType);
        return this;
    }

    public void TabShopType(Client.GarderobeProcess.ShopType shopType)
    {
        // Clearing first keeps entries from the previous tab out of the grid.
        this.m_snakeCommodityContents.Clear();
        if (this.m_nowType != Client.GarderobeProcess.ShopType.Null)
        {
            this.SelectBtn(this.m_nowType, false);
        }
        this.m_nowType = shopType;
        this.SelectBtn(this.m_nowType, true);
        this.m_skinNum.SetActive(shopType == Client.GarderobeProcess.ShopType.Skin);
        switch (shopType)
        {
            // Null falls through to the skin listing.
            case Client.GarderobeProcess.ShopType.Null:
            case Client.GarderobeProcess.ShopType.Skin:
            {
                string skinId = Client.Main.Instance.User.Entry.SkinId;
                // Where is lazy, so the Count below and the foreach each enumerate the template
                // array.
                System.Collections.Generic.IEnumerable<DevCommon.Snake.Config.GameEntry.ShopItemTemplate> skinItems = System.Linq.Enumerable.Where<DevCommon.Snake.Config.GameEntry.ShopItemTemplate>(DevCommon.Snake.Config.DataConfig.Instance.ShopItemTemplate.TElements, (DevCommon.Snake.Config.GameEntry.ShopItemTemplate t) => t.Type == DevCommon.Snake.Config.GameEntry.ShopItemTemplate.ShopType.Skin);
                this.m_skinMaxCount = System.Linq.Enumerable.Count<DevCommon.Snake.Config.GameEntry.ShopItemTemplate>(skinItems);
                int ownedSkinCount = 0;
                foreach (DevCommon.Snake.Config.GameEntry.ShopItemTemplate shopItem in skinItems)
                {
                    DevCommon.Snake.Config.GameEntry.DropItemTemplate fragmentItemTemplate = null;
                    uint fragmentNum = 0u;
                    // The cast below requires every skin shop item's drop item to be a
                    // SkinDropItemTemplate; any other type throws InvalidCastException.
                    DevCommon.Snake.Config.GameEntry.DropItemTemplate dropItemTemplate = DevCommon.Snake.Config.DataConfig.Instance.DropItemTemplate[shopItem.ActiveItemTemplate.DropItemId];
                    DevCommon.Snake.Config.Snake.SnakeSkinTemplate snakeSkin = DevCommon.Snake.Config.DataConfig.Instance.SnakeSkinTemplates[((DevCommon.Snake.Config.GameEntry.SkinDropItemTemplate)dropItemTemplate).SkinId];
                    // Owned and currently worn gives Remove, owned otherwise gives Use, unowned
                    // with a fragment id gives Composite, else Buy. For example, an unowned skin
                    // whose fragment the user holds 3 of becomes Composite with FragmentNum 3, or
                    // 0 if none are held.
                    GarderobeCommodity.Status status = GarderobeCommodity.Status.Buy;
                    DevCommon.Snake.User.UserEntry.DropItemData dropItemData;
                    // OwnedDropItems is keyed by drop item id, for the skin item and for its
                    // fragment alike.
                    if (this.m_content.OwnedDropItems.TryGetValue(shopItem.ActiveItemTemplate.DropItemId, out dropItemData))
                    {
                        if (snakeSkin.Id == skinId)
                        {
                            status = GarderobeCommodity.Status.Remove;
                        }
                        else
                        {
                            status = GarderobeCommodity.Status.Use;
                        }
                        ownedSkinCount++;
                    }
                    else if (shopItem.FragmentId.HasValue)
                    {
                        status = GarderobeCommodity.Status.Composite;
                        fragmentItemTemplate = DevCommon.Snake.Config.DataConfig.Instance.DropItemTemplate[shopItem.FragmentId.Value];
                        if (this.m_content.OwnedDropItems.TryGetValue(shopItem.FragmentId.Value, out dropItemData))
                        {
                            fragmentNum = dropItemData.Amount;
                        }
                    }
                    this.m_snakeCommodityContents.Add(new GarderobeCommodity.Content
                    {
                        CommodityId = shopItem.Id,
                        SkinId = snakeSkin.Id,
                        CommodityName = dropItemTemplate.Name,
                        CommodityType = Client.GarderobeProcess.ShopType.Skin,
                        CurrencyTemplate = shopItem.CurrencyTypeTemplate,
                        CommodityIcon = "Skins/" + shopItem.Resource,
                        Status = status,
                        DropItemTemplate = fragmentItemTemplate,
                        FragmentNum = fragmentNum
                    });
                }
                // Going through the property redraws the owned and remaining texts with the fresh
                // count.
                this.SkinCount = ownedSkinCount;
                this.m_optimizedGrid.Reset(this.m_snakeCommodityContents.Count, this.m_handler);
                break;
            }
            case Client.GarderobeProcess.ShopType.Diamond:
            {
                DevCommon.Snake.Config.GameEntry.PayTemplate[] payTemplates = DevCommon.Snake.Config.DataConfig.Instance.PayTemplate.TElements;
                for (int i = 0; i < payTemplates.Length; i++)
                {
                    DevCommon.Snake.Config.GameEntry.PayTemplate payTemplate = payTemplates[i];
                    // Diamond entries come from the pay templates with status Pay; PayMoney is
                    // divided by 100, so a stored 600 appears as 6.00 in the pay box.
                    this.m_snakeCommodityContents.Add(new GarderobeCommodity.Content
                    {
                        CommodityId = payTemplate.PayId,
                        CommodityName = payTemplate.PayName,
                        CommodityType = Client.GarderobeProcess.ShopType.Diamond,
                        CommodityIcon = "Currency/" + payTemplate.Resource,
                        Status = GarderobeCommodity.Status.Pay,
                        PayMoney = (float)payTemplate.PayMoney / 100f
                    });
                }
                this.m_optimizedGrid.Reset(this.m_snakeCommodityContents.Count, this.m_handler);
                break;
            }
            case Client.GarderobeProcess.ShopType.Gold:
            {
                // The gold tab lists currency shop items, all with Buy status and with the drop
                // item they activate.
                System.Collections.Generic.IEnumerable<DevCommon.Snake.Config.GameEntry.ShopItemTemplate> currencyItems = System.Linq.Enumerable.Where<DevCommon.Snake.Config.GameEntry.ShopItemTemplate>(DevCommon.Snake.Config.DataConfig.Instance.ShopItemTemplate.TElements, (DevCommon.Snake.Config.GameEntry.ShopItemTemplate t) => t.Type == DevCommon.Snake.Config.GameEntry.ShopItemTemplate.ShopType.Currency);
                foreach (DevCommon.Snake.Config.GameEntry.ShopItemTemplate shopItem in currencyItems)
                {
                    this.m_snakeCommodityContents.Add(new GarderobeCommodity.Content
                    {
                        CommodityId = shopItem.Id,
                        CommodityName = shopItem.Name,
                        CommodityType = Client.GarderobeProcess.ShopType.Gold,
                        CurrencyTemplate = shopItem.CurrencyTypeTemplate,
                        CommodityIcon = "Currency/" + shopItem.Resource,
                        Status = GarderobeCommodity.Status.Buy,
                        DropItemTemplate = DevCommon.Snake.Config.DataConfig.Instance.DropItemTemplate[shopItem.ActiveItemTemplate.DropItemId]
                    });
                }
                this.m_optimizedGrid.Reset(this.m_snakeCommodityContents.Count, this.m_handler);
                break;
            }
        }
    }

    /// <summary>
    /// Clicking the tab already shown is ignored. Otherwise the tab object's name is parsed as a
    /// ShopType, so each tab must be named exactly after an enum member or Enum.Parse throws.
    /// </summary>
    public void OnTagClick(UnityEngine.GameObject tagObject)
    {
        if (tagObject.name == this.m_nowType.ToString())
        {
            return;
        }
        this.m_handler.OnTabTag((Client.GarderobeProcess.ShopType)System.Enum.Parse(typeof(Client.GarderobeProcess.ShopType), tagObject.name));
    }

    public void OnClickClose()
    {
        this.m_handler.OnClose();
    }

    public void SetHaveText()
    {
        // Remaining is max minus owned. For example, 12 skin items with 5 owned shows 5 owned and
        // 7 remaining. The max is only set by the skin tab.
        this.m_haveText.text = string.Format(Client.Main.Instance.LocalizationSet.StringTable["GarderobePanel.Have"], this.SkinCount);
        this.m_overText.text = string.Format(Client.Main.Instance.LocalizationSet.StringTable["GarderobePanel.UnHave"], this.m_skinMaxCount - this.SkinCount);
    }

    public void SelectBtn(Client.GarderobeProcess.ShopType type, bool selected)
    {
        // Tabs are found by child name under m_tagBtrs, so each child name must equal its ShopType
        // name. The two sprites mark the unselected and selected states.
        UnityEngine.Transform transform = this.m_tagBtrs.Find(type.ToString());
        string assetName = (!selected) ? "UI/Image/Achievement/achiLabel1" : "UI/Image/Achievement/achiLabel2";
        transform.GetComponent<UnityEngine.UI.Image>().overrideSprite = AssetBundleManager.LoadAsset<UnityEngine.Sprite>(assetName, ((Client.GarderobeProcess)this.m_handler).AssetParameter);
        if (selected)
        {
            // The single selection effect is reparented under the chosen tab and centred on it;
            // deselecting leaves it in place until the next selection.
            this.m_selectEffect.SetParent(transform);
            this.m_selectEffect.localPosition = UnityEngine.Vector3.zero;
        }
    }

    OptimizedGrid.IGridWidgetContent OptimizedGrid.IHandler.GetContent(int index)
    {
        return this.m_snakeCommodityContents[index];
    }

    OptimizedGrid.IGridWidget OptimizedGrid.IHandler.Create(UnityEngine.Transform parent)
    {
        // Each cell is a fresh copy of the serialized template cell, initialized with the panel's
        // handler so its buttons call the process directly.
        GarderobeCommodity garderobeCommodity = UnityEngine.Object.Instantiate<GarderobeCommodity>(this.m_garderobeSnakeSkin);
        garderobeCommodity.Initialize(this.m_handler, parent);
        return garderobeCommodity;
    }

    public class Content
    {
        /// <summary>
        /// Keyed by drop item id; the skin tab reads it for ownership and fragment counts.
        /// </summary>
        public System.Collections.Generic.Dictionary<uint, DevCommon.Snake.User.UserEntry.DropItemData> OwnedDropItems { get; set; }
    }

    public interface IHandler : GarderobeCommodity.IHandler, OptimizedGrid.IGridWidgetHandler
    {
        void OnTabTag(Client.GarderobeProcess.ShopType shopType);

        void OnClose();
    }
}
