/*
 * Runs the wardrobe shop screen as a game process: it reuses or creates the shop panel, fills it
 * from the user's owned drop items, and then answers the panel, grid cell and detail view
 * callbacks. Remove, use and buy each send a user request. On an Ok result they change the item's
 * status and pass it back through the supplied Reset callback so the calling view repaints. Any
 * other result shows a message box over whichever window is in front. The process stays alive
 * until the panel's close callback moves the stage to End.
 */
namespace Client
{
    internal class GarderobeProcess : GameProcess, GarderobePanel.IHandler, GarderobeSkinInfo.IHandler, GarderobeCommodity.IHandler, OptimizedGrid.IGridWidgetHandler
    {
        /// <summary>
        /// Selects which catalogue the panel lists; the panel treats Null as "no tab selected yet"
        /// and lists it like Skin.
        /// </summary>
        public enum ShopType
        {
            Null,
            Skin,
            Diamond,
            Gold
        }

        private enum Stage
        {
            Null,
            Normal,
            End
        }

        /// <summary>
        /// Normal from construction until OnClose sets End; Update reads it every call.
        /// </summary>
        private GarderobeProcess.Stage m_stage;

        private GarderobePanel m_garderobePanel;

        private GarderobeSkinInfo m_garderobeSkinInfo;

        public GarderobePanel GarderobePanel
        {
            get
            {
                return this.m_garderobePanel;
            }
        }

        public GarderobeProcess(GarderobeProcess.ShopType shopType, System.Action<GameProcess> onPop) : base(onPop)
        {
            this.m_stage = GarderobeProcess.Stage.Normal;
            // Reuses a panel the process base can already find, and only otherwise instantiates a
            // new one from the asset bundle.
            this.m_garderobePanel = (base.Find<GarderobePanel>() ?? GarderobePanel.Creat(base.AssetParameter));
            this.m_garderobePanel.Reset(shopType, this, new GarderobePanel.Content
            {
                OwnedDropItems = Main.Instance.User.Entry.OwnedDropItemData
            });
            this.m_garderobePanel.Show = true;
        }

        /// <summary>
        /// Returns this while the stage is Normal and null for End, Null or any other value, so the
        /// first null comes on the update after OnClose.
        /// </summary>
        public override GameProcess Update()
        {
            switch (this.m_stage)
            {
                case GarderobeProcess.Stage.Null:
                case GarderobeProcess.Stage.End:
                    return null;
                case GarderobeProcess.Stage.Normal:
                    return this;
                default:
                    return null;
            }
        }

        /// <summary>
        /// After the base release the panel is hidden but not destroyed; a null panel is skipped.
        /// </summary>
        protected override void ManagedObjectRelease()
        {
            base.ManagedObjectRelease();
            if (this.m_garderobePanel != null)
            {
                this.m_garderobePanel.Show = false;
            }
        }

        /// <summary>
        /// Picks the parent for error message boxes: the skin info view when it exists and is
        /// showing, otherwise the main panel. The null test uses Unity's overloaded comparison, so
        /// a destroyed view also counts as absent.
        /// </summary>
        private GameUIPanel GetWindow()
        {
            if (!(this.m_garderobeSkinInfo != null) || !this.m_garderobeSkinInfo.Show)
            {
                return this.m_garderobePanel;
            }
            return this.m_garderobeSkinInfo;
        }

        void GarderobePanel.IHandler.OnTabTag(GarderobeProcess.ShopType shopType)
        {
            this.m_garderobePanel.TabShopType(shopType);
        }

        /// <summary>
        /// A successful remove sets status Use, so the same cell then offers the use action again.
        /// </summary>
        void GarderobeCommodity.IHandler.OnRemove(GarderobeCommodity.Content content, System.Action<GarderobeCommodity.Content> Reset)
        {
            Main.Instance.User.StartRemoveSnakeSkinRequest(new DevCommon.Message.User.RemoveSnakeSkinRequestMessage
            {
                SkinId = content.SkinId
            }, delegate (DevCommon.Message.User.RemoveSnakeSkinResultMessage result)
            {
                if (result.R == DevCommon.Message.User.RemoveSnakeSkinResultMessage.Result.Ok)
                {
                    content.Status = GarderobeCommodity.Status.Use;
                    Reset(content);
                }
                else
                {
                    UIMessageBox.CreateModel(result.R.ToString(), this.GetWindow());
                }
            });
        }

        /// <summary>
        /// A successful use sets status Remove; OnRemove flips it back to Use.
        /// </summary>
        void GarderobeCommodity.IHandler.OnUse(GarderobeCommodity.Content content, System.Action<GarderobeCommodity.Content> Reset)
        {
            Main.Instance.User.StartSnakeSkinRequest(new DevCommon.Message.User.UserSnakeSkinRequestMessage
            {
                SkinId = content.SkinId
            }, delegate (DevCommon.Message.User.UserSnakeSkinResultMessage result)
            {
                if (result.R == DevCommon.Message.User.UserSnakeSkinResultMessage.Result.Ok)
                {
                    content.Status = GarderobeCommodity.Status.Remove;
                    Reset(content);
                }
                else
                {
                    UIMessageBox.CreateModel(result.R.ToString(), this.GetWindow());
                }
            });
        }

        /// <summary>
        /// Always buys one unit of the shop item. Only skin purchases change status, bump SkinCount
        /// (whose setter redraws the owned and remaining texts) and call Reset, so callers may pass
        /// a null Reset for other commodity types; a non-skin Ok result does nothing here.
        /// </summary>
        void GarderobeCommodity.IHandler.OnBuy(GarderobeCommodity.Content content, System.Action<GarderobeCommodity.Content> Reset)
        {
            Main.Instance.User.StartBuyShopItemRequest(new DevCommon.Message.User.BuyShopItemRequestMessgae
            {
                BuyNum = 1u,
                ShopItemId = content.CommodityId
            }, delegate (DevCommon.Message.User.BuyShopItemResultMessgae result)
            {
                if (result.R == DevCommon.Message.User.BuyShopItemResultMessgae.Result.Ok)
                {
                    if (content.CommodityType == GarderobeProcess.ShopType.Skin)
                    {
                        content.Status = GarderobeCommodity.Status.Use;
                        this.m_garderobePanel.SkinCount++;
                        Reset(content);
                    }
                }
                else
                {
                    UIMessageBox.CreateModel(result.R.ToString(), this.GetWindow());
                }
            });
        }

        /// <summary>
        /// The detail view is created on first use and reused afterwards, refilled with the chosen
        /// content before it is shown.
        /// </summary>
        void GarderobeCommodity.IHandler.OnSee(GarderobeCommodity.Content content)
        {
            if (this.m_garderobeSkinInfo == null)
            {
                this.m_garderobeSkinInfo = GarderobeSkinInfo.Creat(this, base.AssetParameter);
            }
            this.m_garderobeSkinInfo.Reset(content);
            this.m_garderobeSkinInfo.Show = true;
        }

        /// <summary>
        /// Only sets the stage; the process ends on the next Update.
        /// </summary>
        void GarderobePanel.IHandler.OnClose()
        {
            this.m_stage = GarderobeProcess.Stage.End;
        }

        /// <summary>
        /// Hides the detail view but keeps it for the next OnSee.
        /// </summary>
        void GarderobeSkinInfo.IHandler.OnCloseInfo()
        {
            this.m_garderobeSkinInfo.Show = false;
        }

        void GarderobeCommodity.IHandler.OnPay(GarderobeCommodity.Content content)
        {
            // PC and Android show a pay box with the localized commodity name and the price with
            // two decimals (6 becomes "6.00"); iOS starts the in-app purchase directly; any other
            // platform stage does nothing.
            switch (Platform.PlatformStage)
            {
                case Platform.Stage.PC:
                case Platform.Stage.Android:
                    UIPayBox.CreateModel(Main.Instance.LocalizationSet.StringTable[content.CommodityName], content.PayMoney.ToString("0.00"), delegate (UIPayBox.Button button, bool weChat, System.Action closeAct)
                    {
                        // Any button other than Ok only closes the box. On Ok the box's boolean
                        // flag picks one of two channel codes for StartPay, and the box is not
                        // closed here.
                        if (button != UIPayBox.Button.Ok)
                        {
                            closeAct();
                            return;
                        }
                        if (weChat)
                        {
                            Main.Instance.StartPay(content.CommodityId, "WX");
                        }
                        else
                        {
                            Main.Instance.StartPay(content.CommodityId, "ZFB");
                        }
                    }, this.m_garderobePanel);
                    break;
                case Platform.Stage.Ios:
                    Main.Instance.StartInAppPay(content.CommodityId);
                    break;
            }
        }
    }
}
