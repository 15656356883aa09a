/// <summary>
/// Shows one commodity in detail, with a small snake walking a looping path and the action buttons
/// that match the commodity's status. Reset fills the view and is also passed to the handler as the
/// callback for remove, use and buy, so a successful result repaints this view and its grid cell
/// together. The snake pawn is driven by frame updates converted to whole milliseconds. It asks
/// GetNextPosition for each waypoint, which cycles through the children of m_snakeTransform and
/// turns speed-up on for the later points.
/// </summary>
internal class GarderobeSkinInfo : Client.GameUIPanel, SmailSnakePawn.ISmailSnakeHandler
{
    private GarderobeSkinInfo.IHandler m_handler;

    [UnityEngine.SerializeField]
    private LetterSpacingText m_snakeName;

    [UnityEngine.SerializeField]
    private UnityEngine.GameObject m_removeBtn;

    [UnityEngine.SerializeField]
    private UnityEngine.GameObject m_useBtn;

    [UnityEngine.SerializeField]
    private UnityEngine.GameObject m_buyBtn;

    [UnityEngine.SerializeField]
    private UnityEngine.GameObject m_compositeBtn;

    [UnityEngine.SerializeField]
    private UnityEngine.Transform m_snakeTransform;

    [UnityEngine.SerializeField]
    private UnityEngine.UI.Image m_CurrencyType;

    [UnityEngine.SerializeField]
    private LetterSpacingText m_CurrencyNum;

    [UnityEngine.SerializeField]
    private UnityEngine.UI.Image m_FragmentImage;

    [UnityEngine.SerializeField]
    private LetterSpacingText m_FragmentNum;

    [UnityEngine.SerializeField]
    private UnityEngine.Vector3[] m_movePoint;

    /// <summary>
    /// In each lap, waypoints at or beyond this index are walked with speed-up on.
    /// </summary>
    [UnityEngine.SerializeField]
    private int m_speedUpIndex = 5;

    private SmailSnakePawn m_snakePawn;

    private FixedUpdateTime m_fixedUpdateTime;

    private GarderobeCommodity.Content m_content;

    /// <summary>
    /// Count of waypoints handed out so far; GetNextPosition wraps it by modulo.
    /// </summary>
    private int m_nowIndex;

    /// <summary>
    /// The handler must be a GarderobeProcess, because later code casts it to reach AssetParameter
    /// and GarderobePanel.
    /// </summary>
    public static GarderobeSkinInfo Creat(GarderobeSkinInfo.IHandler handler, AssetParameter assetParameter)
    {
        UnityEngine.GameObject prefab = AssetBundleManager.LoadAsset<UnityEngine.GameObject>("UI/Prefabs/GarderobePanel/GarderobeSkinInfo", assetParameter);
        GarderobeSkinInfo garderobeSkinInfo = UnityEngine.Object.Instantiate<GarderobeSkinInfo>(prefab.GetComponent<GarderobeSkinInfo>());
        garderobeSkinInfo.m_handler = handler;
        garderobeSkinInfo.m_fixedUpdateTime = new FixedUpdateTime(1u);
        garderobeSkinInfo.InitializePanel(null);
        garderobeSkinInfo.Init();
        return garderobeSkinInfo;
    }

    public void Init()
    {
        // Replaces any serialized points with the world positions of m_snakeTransform's children.
        // Reset needs at least two children to derive the start direction.
        this.m_movePoint = new UnityEngine.Vector3[this.m_snakeTransform.childCount];
        for (int i = 0; i < this.m_movePoint.Length; i++)
        {
            this.m_movePoint[i] = this.m_snakeTransform.GetChild(i).position;
        }
    }

    /// <summary>
    /// Stops the pawn before the handler hides the view; the pawn object itself is kept.
    /// </summary>
    public void OnClickCloseBtn()
    {
        this.m_snakePawn.OnOver();
        this.m_handler.OnCloseInfo();
    }

    public void OnClickRemoveBtn()
    {
        this.m_handler.OnRemove(this.m_content, this.Reset);
    }

    public void OnClickUseBtn()
    {
        this.m_handler.OnUse(this.m_content, this.Reset);
    }

    public override void OnClickBackground()
    {
        this.OnClickCloseBtn();
    }

    public void OnClickBuyBtn()
    {
        // The confirmation shows the price, the currency name and the localized commodity name.
        UIMessageBox.CreateModel(Client.Main.Instance.LocalizationSet.StringTable["GarderobePanel.YesOrNoTitle"], string.Format(Client.Main.Instance.LocalizationSet.StringTable["GarderobePanel.YesOrNo"], this.m_content.CurrencyTemplate.Amount.ToString(), ValueHelper.CurrencyTypeName(this.m_content.CurrencyTemplate.CurrencyType), Client.Main.Instance.LocalizationSet.StringTable[this.m_content.CommodityName]), UIMessageBox.Style.YesNo, delegate (UIMessageBox.Button b)
        {
            if (b == UIMessageBox.Button.Yes)
            {
                // Only skin purchases pass Reset, and the handler only invokes it for skins.
                if (this.m_content.CommodityType == Client.GarderobeProcess.ShopType.Skin)
                {
                    this.m_handler.OnBuy(this.m_content, this.Reset);
                }
                else
                {
                    this.m_handler.OnBuy(this.m_content, null);
                }
            }
        }, ((Client.GarderobeProcess)this.m_handler).GarderobePanel, null, null);
    }

    /// <summary>
    /// Frame time becomes whole milliseconds, truncated: 0.0167 s gives 16. FixedUpdateTime then
    /// calls OnFixedUpdate, which converts back to seconds.
    /// </summary>
    public void Update()
    {
        this.m_fixedUpdateTime.Update((uint)(UnityEngine.Time.deltaTime * 1000f), this.OnFixedUpdate);
    }

    private void OnFixedUpdate(uint delta)
    {
        this.m_snakePawn.OnUpdate(delta * 0.001f);
    }

    public void Reset(GarderobeCommodity.Content content)
    {
        this.m_content = content;
        // Also repaints the grid cell that owns this content.
        content.GarderobeCommodity.Reset(content);
        this.m_snakeName.text = Client.Main.Instance.LocalizationSet.StringTable[this.m_content.CommodityName];
        // The pawn is built only on the first Reset, starting at point 0 and heading towards point
        // 1, and is kept for later contents.
        if (this.m_snakePawn == null)
        {
            this.m_nowIndex = 0;
            UnityEngine.Vector3 startDir = this.m_movePoint[1] - this.m_movePoint[0];
            this.m_snakePawn = SmailSnakePawn.CreatSnakePawn(this, new SmailSnakePawn.SnakeContent(1u, DevCommon.Snake.Config.DataConfig.Instance.SnakeSkinTemplates[content.SkinId], DevCommon.Snake.Config.DataConfig.Instance.JointNum, this.m_movePoint[0], startDir, 2.5f), this.m_snakeTransform, ((Client.GarderobeProcess)this.m_handler).AssetParameter);
            TransformHelper.SetLayer(this.m_snakePawn.transform, 5);
            this.m_snakePawn.SetSortingOrder(30);
        }
        this.m_removeBtn.SetActive(content.Status == GarderobeCommodity.Status.Remove);
        this.m_useBtn.SetActive(content.Status == GarderobeCommodity.Status.Use);
        // Composite items also show the buy button and a price.
        this.m_buyBtn.SetActive(content.Status == GarderobeCommodity.Status.Buy || content.Status == GarderobeCommodity.Status.Composite);
        if (content.Status == GarderobeCommodity.Status.Buy || content.Status == GarderobeCommodity.Status.Composite)
        {
            this.m_CurrencyType.overrideSprite = AssetBundleManager.LoadAsset<UnityEngine.Sprite>(ValueHelper.CurrencyTypeSpriteName(content.CurrencyTemplate.CurrencyType), ((Client.GarderobeProcess)this.m_handler).AssetParameter);
            this.m_CurrencyType.SetNativeSize();
            this.m_CurrencyNum.text = content.CurrencyTemplate.Amount.ToString();
        }
        this.m_compositeBtn.SetActive(content.Status == GarderobeCommodity.Status.Composite);
        if (content.Status == GarderobeCommodity.Status.Composite)
        {
            this.m_FragmentImage.overrideSprite = AssetBundleManager.LoadAsset<UnityEngine.Sprite>(GarderobeCommodity.SnakePreviewPath + this.m_content.DropItemTemplate.Resource, ((Client.GarderobeProcess)this.m_handler).AssetParameter);
            // Shows held fragments against the amount the fragment template requires, such as 3 of
            // 10.
            this.m_FragmentNum.text = string.Format(Client.Main.Instance.LocalizationSet.StringTable["GarderobePanel.Currency.Num"], this.m_content.FragmentNum, content.DropItemTemplate.Amount.ToString());
        }
    }

    /// <summary>
    /// With 8 points and m_speedUpIndex 5, successive calls return points 1 to 7, then 0, then 1.
    /// Speed-up is on for points 5 to 7 and off again at 0. SpeedUp is written only when it
    /// changes.
    /// </summary>
    UnityEngine.Vector3 SmailSnakePawn.ISmailSnakeHandler.GetNextPosition()
    {
        this.m_nowIndex++;
        int pointCount = this.m_movePoint.Length;
        int pointIndex = this.m_nowIndex % pointCount;
        bool speedUp = pointIndex >= this.m_speedUpIndex;
        if (speedUp != this.m_snakePawn.Data.SpeedUp)
        {
            this.m_snakePawn.Data.SpeedUp = speedUp;
        }
        return this.m_movePoint[pointIndex];
    }

    public interface IHandler : GarderobeCommodity.IHandler, OptimizedGrid.IGridWidgetHandler
    {
        void OnCloseInfo();
    }
}
