using System;
using DevCommon;
using DevCommon.Message.User;
using DevCommon.Message.Chat;
using DevCommon.Message.Battle;
using DevCommon.Message.RegisterGameServer;
using DevCommon.Snake.Config.Snake;
using DevCommon.Snake.Config;
using GameEntry = DevCommon.Snake.Config.GameEntry;
using Snake.Module.Battle;

namespace Client
{
    /// <summary>
    /// Main menu state machine. UI callbacks only set m_stage; Update then returns the child
    /// process for that stage, and each child's pop callback puts the stage back to Normal.
    /// </summary>
    internal class MainStatusProcess : GameProcess, MainStatusPanel.IHandler
    {
        private MainStatusPanel m_mainStatusPanel;

        private Stage m_stage = Stage.Normal;

        /// <summary>
        /// Active id of the match being entered. It is set before any server request, because the
        /// connect, matching and battle params all read it later.
        /// </summary>
        private uint m_activeId;

        public MainStatusProcess(Action<GameProcess> onPop) :
            base(onPop)
        {
        }

        /// <summary>
        /// When re-entering a battle, the panel is hidden and no new one is built; the flow waits
        /// for the re-enter callback instead.
        /// </summary>
        public void Initailize(bool SetNameAndSex, bool isBattleReEnter)
        {
            m_stage = Stage.Normal;
            if (isBattleReEnter)
            {
                if (m_mainStatusPanel != null)
                {
                    m_mainStatusPanel.Show = false;
                }
                Main.Instance.User.BattleModule.BattleReEnterLogic.RegisterOnReEnterBattleCallback(OnReEnterBattleCallback);
            }
            else
            {
                CreatMainStatusPanel();
            }
            if (SetNameAndSex)
            {
                // The returned model is not kept. UpdateNameResult drives the box and closes it
                // only on a successful change.
                var model = UIChangeInfoBox.CreateModel(Main.Instance.User.Entry.PlayerName, false, UIChangeInfoBox.Style.Ok, UpdateNameResult, m_mainStatusPanel);
            }
        }

        /// <summary>
        /// Cancel closes at once. Ok closes only when the server reports Success; on failure the
        /// box stays open and the result name is shown.
        /// </summary>
        private void UpdateNameResult(UIChangeInfoBox.Button button, string newName, bool newSex, Action closeAct)
        {
            if (button != UIChangeInfoBox.Button.Ok)
            {
                closeAct();
                return;
            }
            bool ret = false;
            Main.Instance.User.StartChangeNameRequest(new ChangeUserDataRequestMessgae()
               {
                   Name = newName,
                   Sex = newSex == true ? (uint)1 : (uint)0
               }, (message) =>
               {
                   ret = message.R == ChangeUserDataResultMessgae.Result.Ok;
                   if (ret == true)
                   {
                       closeAct();
                   }
                   else
                   {
                       UIMessageBox.CreateModel(message.R.ToString(), m_mainStatusPanel);
                   }
               });
        }

        /// <summary>
        /// Handles a single re-enter. It stores the active id, connects, then unregisters so a
        /// later message won't connect again.
        /// </summary>
        private void OnReEnterBattleCallback(BattleReEnterMessage battleReEnterMessage)
        {
            m_activeId = battleReEnterMessage.ActiveId;
            ConnectBattleServerReEnter(battleReEnterMessage);
            Main.Instance.User.BattleModule.BattleReEnterLogic.UnRegisterOnReEnterBattleCallback(OnReEnterBattleCallback);
        }

        private void OnReEnterBattleServerBattle()
        {
            m_stage = Stage.BattleReEnter;
        }

        /// <summary>
        /// Reuses the panel instance when one exists. The chat callback is registered only on first
        /// creation, so repeated calls from battle returns don't add duplicate handlers.
        /// </summary>
        private void CreatMainStatusPanel()
        {
            m_mainStatusPanel = MainStatusPanel.Instance;
            if (m_mainStatusPanel == null)
            {
                m_mainStatusPanel = MainStatusPanel.Creat(AssetParameter);
                Main.Instance.UserSc.ChatModule.RegisterOnEnterGameServerCallback(OnPostChatMessageCallback);
            }
            Main.Instance.AudioManager.PlayAudio(Main.Instance.AudioConfig.MainAudioName, AudioManager.AudioGroupType.Ui, true, false, "MainAudioMixer");
            m_mainStatusPanel.Reset(this);
            m_mainStatusPanel.Show = true;
        }

        /// <summary>
        /// Messages go into the panel's chat ticker and are then marked unread, so the chat view
        /// still counts them as new.
        /// </summary>
        private void OnPostChatMessageCallback(ChatMessage message)
        {
            m_mainStatusPanel.ChatMainMessageItem.EnqueueMessage(message, AssetParameter);
            message.IsRead = false;
        }

        /// <summary>
        /// Called every frame. Each non-Normal stage creates its child process exactly once,
        /// because the returned process replaces this one until its pop callback resets m_stage.
        /// </summary>
        public override GameProcess Update()
        {
            switch (m_stage)
            {
                case Stage.Normal:
                    return this;
                case Stage.Mail:
                    return new MailProcess(s => m_stage = Stage.Normal);
                case Stage.Sign:
                    return new WelfareProcess(WelfareProcess.WelfareType.Sign, s => m_stage = Stage.Normal);
                case Stage.Achi:
                    return new WelfareProcess(WelfareProcess.WelfareType.Achi, s => m_stage = Stage.Normal);
                case Stage.Chat:
                    return new ChatProcess(ChatType.Public, null, AssetParameter, s => m_stage = Stage.Normal);                    
                case Stage.PlayerInfo:                    
                    return new RoleInfoProcess(new RoleInfoProcess.OtherPlayerData(), s => m_stage = Stage.Normal,RoleInfoProcess.InfoType.Info);
                case Stage.Friend:
                    return new RoleInfoProcess(new RoleInfoProcess.OtherPlayerData(), s => m_stage = Stage.Normal, RoleInfoProcess.InfoType.Friend);
                case Stage.Rank:
                    return new RankProcess(s => m_stage = Stage.Normal, DevCommon.Message.User.UserExchangePointsRankRequestMessage.Type.ExchangePointsRank);
                case Stage.Activity:
                    // After the activity screen closes, a chosen ActiveId goes straight into
                    // OnBattle, so the currency checks still apply.
                    return new ActivityProcess(s => 
                    {
                        m_stage = Stage.Normal;
                        int? aid;
                        if ((aid = (s as ActivityProcess).ActiveId) != null)
                        {
                            OnBattle((uint) aid);
                        }
                    });
             case Stage.PointsExchange:
                    return new UniWebViewProcess(s => m_stage = Stage.Normal);
                case Stage.SystemSettings:
                    return new SystemSettingsProcess(s => m_stage = Stage.Normal);
                case Stage.Tips:
                    // The battle server connection starts only after the tips screen closes. The 5
                    // second button delay keeps the player from starting a second entry while it
                    // connects.
                    return new TipsProcess(m_activeId, s =>
                        {
                            m_stage = Stage.Normal;
                            ConnectBattleServer();
                            Main.Instance.UIRoot.DelayAcitveBtn(5f);
                        });
                case Stage.ShopSkin:
                    return new GarderobeProcess(GarderobeProcess.ShopType.Skin, s => m_stage = Stage.Normal);
                 
                case Stage.ShopDiamond:
                    return new GarderobeProcess(GarderobeProcess.ShopType.Diamond, s => m_stage = Stage.Normal);

                case Stage.ShopGold:
                    return new GarderobeProcess(GarderobeProcess.ShopType.Gold, s => m_stage = Stage.Normal);

                case Stage.BattlePre:
                    return new BattleProcess(
                        new BattleProcess.BattleParam()
                        {
                            ActiveId = m_activeId,
                            BattleTag = BattleProcess.BattleTag.PreGame,
                            ScenePath = "Scene/Battle"
                        },
                        s =>
                        {
                            // Returning from any battle rebuilds and shows the panel, since
                            // entering the battle hid it.
                            m_stage = Stage.Normal;
                            CreatMainStatusPanel();
                        });

                case Stage.BattleWatch:
                    return new BattleProcess(
                        new BattleProcess.BattleParam()
                        {
                            ActiveId = m_activeId,
                            BattleTag = BattleProcess.BattleTag.Watch,
                            ScenePath = "Scene/Battle"
                        },
                        s =>
                        {
                            m_stage = Stage.Normal;
                            CreatMainStatusPanel();
                        });

                case Stage.BattleReEnter:
                    return new BattleProcess(
                        new BattleProcess.BattleParam()
                        {
                            ActiveId = m_activeId,
                            BattleTag = BattleProcess.BattleTag.ReEnter,
                            ScenePath = "Scene/Battle"
                        },
                        s =>
                        {
                            m_stage = Stage.Normal;
                            CreatMainStatusPanel();
                        });

                default:
                    throw new ArgumentNullException("unknown Stage: " + m_stage);
            }
        }

        /// <summary>
        /// Stops the menu music and hides the panel, but does not destroy the shared instance, so
        /// CreatMainStatusPanel can reuse it.
        /// </summary>
        protected override void ManagedObjectRelease()
        {
            base.ManagedObjectRelease();

            if (m_mainStatusPanel != null)
            {
                Main.Instance.AudioManager.StopAllAudio();
                m_mainStatusPanel.Show = false;
            }
        }

        /// <summary>
        /// Checks the player's currency before a match. Free connects at once. Gold and Diamond
        /// fall through to a confirm box when the balance is enough, or offer the shop when it is
        /// short. Ticket has its own confirm and returns early.
        /// </summary>
        public void OnBattle(uint activeId)
        {
            // Indexing the template table with an id that isn't there throws before any state
            // changes.
            ActiveTemplate active = DataConfig.Instance.ActiveTemplate[activeId];

            m_activeId = activeId;

            switch (active.CostCurrency.CurrencyType)
            {
                case GameEntry.CurrencyType.Null:
                    ConnectBattleServer();
                    return;
                case GameEntry.CurrencyType.GoldCurrency:
                    if (Main.Instance.User.Entry.GoldAmount < active.CostCurrency.Amount)
                    {
                        UIMessageBox.CreateModel(
                            Main.Instance.LocalizationSet.StringTable["Error.Caveat"],
                            Main.Instance.LocalizationSet.StringTable["Error.CurrencyNotEngh.GoldCurrency"],
                            UIMessageBox.Style.OkCancel,
                            s =>
                            {
                                if (s == UIMessageBox.Button.Ok)
                                {
                                    m_stage = Stage.ShopGold;
                                }
                            },
                            m_mainStatusPanel
                        );

                        return;
                    }
                    break;
                case GameEntry.CurrencyType.DiamondCurrency:
                    if (Main.Instance.User.Entry.DiamondAmount < active.CostCurrency.Amount)
                    {
                        UIMessageBox.CreateModel(
                            Main.Instance.LocalizationSet.StringTable["Error.Caveat"],
                            Main.Instance.LocalizationSet.StringTable["Error.CurrencyNotEngh.DiamondCurrency"],
                            UIMessageBox.Style.OkCancel,
                            s =>
                            {
                                if (s == UIMessageBox.Button.Ok)
                                {
                                    m_stage = Stage.ShopDiamond;
                                }
                            },
                            m_mainStatusPanel
                        );
                        return;
                    }
                    break;
                case GameEntry.CurrencyType.TicketCurrency:
                {
                    string content = string.Empty;
                    if (Main.Instance.User.Entry.Tickets < active.CostCurrency.Amount)
                    {
                        // Missing tickets are bought at PerCostCurrency per ticket. For example, a
                        // cost of 3 tickets with 1 held at 10 gold each gives a diff of 20 gold.
                        var diff = (active.CostCurrency.Amount - Main.Instance.User.Entry.Tickets)*
                                   active.PerCostCurrency.Amount;
                        // Only Gold and Diamond per-ticket prices are checked here; any other type
                        // reaches the confirm with no balance check.
                        if ((active.PerCostCurrency.CurrencyType == GameEntry.CurrencyType.GoldCurrency &&
                             Main.Instance.User.Entry.GoldAmount < diff) ||
                            (active.PerCostCurrency.CurrencyType == GameEntry.CurrencyType.DiamondCurrency &&
                             Main.Instance.User.Entry.DiamondAmount < diff))
                        {
                            UIMessageBox.CreateModel(
                                Main.Instance.LocalizationSet.StringTable["Error.Caveat"],
                                Main.Instance.LocalizationSet.StringTable["Error.CurrencyNotEngh.TicketCurrency"],
                                UIMessageBox.Style.OkCancel,
                                s =>
                                {
                                    if (s == UIMessageBox.Button.Ok)
                                    {
                                        // A shortfall in the ticket price always leads to the
                                        // diamond shop, even when the per-ticket currency is gold.
                                        m_stage = Stage.ShopDiamond;
                                    }
                                },
                                m_mainStatusPanel
                            );
                            return;
                        }
                        // Currency.Battle2 takes the ticket cost, the top-up amount and the
                        // localized currency name as arguments 0, 1 and 2.
                        content =
                            string.Format(Main.Instance.LocalizationSet.StringTable["Currency.Battle2"],
                                active.CostCurrency.Amount, diff,
                                Main.Instance.LocalizationSet.StringTable["Currency." +
                                                                           active.PerCostCurrency.CurrencyType.
                                                                               ToString()]);
                    }
                    else
                    {
                        content =
                            string.Format(Main.Instance.LocalizationSet.StringTable["Currency.Battle1"],
                                active.CostCurrency.Amount);
                    }
                    UIMessageBox.CreateModel(
                        Main.Instance.LocalizationSet.StringTable["Error.Caveat"],
                        content,
                        UIMessageBox.Style.OkCancel,
                        b =>
                        {
                            if (b == UIMessageBox.Button.Ok)
                            {
                                m_stage = Stage.Tips;
                            }
                        },
                        m_mainStatusPanel
                    );

                }
                    return;
            }
            // Reached only by Gold and Diamond with enough balance. Confirming goes through Tips,
            // which connects to the server.
            UIMessageBox.CreateModel(
                Main.Instance.LocalizationSet.StringTable["Error.Caveat"],
                string.Format(Main.Instance.LocalizationSet.StringTable["Currency.Battle"],
                    active.CostCurrency.Amount,
                    Main.Instance.LocalizationSet.StringTable["Currency." +
                                                               active.CostCurrency.CurrencyType.ToString()]),
                UIMessageBox.Style.OkCancel,
                b =>
                {
                    if (b == UIMessageBox.Button.Ok)
                    {
                        m_stage = Stage.Tips;
                    }
                },
                m_mainStatusPanel
            );
        }

        /// <summary>
        /// The callback is registered before the request is sent, so a start reply can't arrive
        /// with no listener.
        /// </summary>
        public void OnEnterBattleServerBattleRequest()
        {
            Main.Instance.User.BattleModule.BattlePreLogic.RegisterOnStartBattleCallback(OnStartBattleCallback);

            Main.Instance.User.BattleModule.StartBattleMatchingRequest(
                new BattlePreMatchRequestMessage()
                    {
                        ActiveId = m_activeId
                    });
        }

        void MainStatusPanel.IHandler.OnSwitchSnakeSkin()
        {
            m_stage = Stage.ShopSkin;
        }
        
        private void OnStartBattleCallback()
        {
            m_stage = Stage.BattlePre;
            Main.Instance.User.BattleModule.BattlePreLogic.UnRegisterOnStartBattleCallback(OnStartBattleCallback);
            if (m_mainStatusPanel != null)
            {
                m_mainStatusPanel.Show = false;
            }
        }

        /// <summary>
        /// The enter-server callback is registered before connecting. Registration and matching
        /// follow once the game server is entered.
        /// </summary>
        private void ConnectBattleServer()
        {
            Main.Instance.User.RegisterOnEnterGameServerCallback(OnEnterGameServerCallback);

            Main.Instance.User.BattleModule.StartConnectBattleServerRequest(
                new ConnectBattleServerRequestMessage()
                    {
                        ActiveId = m_activeId,
                        ServerId = (uint) Main.Instance.IpConfig.BattleServerId
                    },
                OnConnectBattleServerResult);
        }

        /// <summary>
        /// Re-entry skips the connect request. It builds a result from the given IP and the
        /// configured app and port, then follows the same path as a normal connect.
        /// </summary>
        private void ConnectBattleServerReEnter(BattleReEnterMessage battleReEnterMessage)
        {
            Main.Instance.User.RegisterOnEnterGameServerCallback(OnEnterGameServerCallback);

            var result = new ConnectBattleServerResultMessage()
                {
                    GameAppName = Main.Instance.GameConfig.SnakeServerApp,
                    GameServerIP = battleReEnterMessage.Ip,
                    GameServerPort = Main.Instance.GameConfig.ServerPort
                };
            OnConnectBattleServerResult(result);
        }

        private void OnConnectBattleServerResult(ConnectBattleServerResultMessage result)
        {
            // Buttons are switched off whatever the result, including failure, unless something
            // else turns them back on.
            Main.Instance.UIRoot.DoAcitveBtn(false);
            if (result.R == ConnectBattleServerResultMessage.Result.Ok)
            {
                Main.Instance.User.ConnectBattleServer(result);
            }
            else
            {
                switch (result.R)
                {
                    case ConnectBattleServerResultMessage.Result.Ok:
                        return;
                    
                    case ConnectBattleServerResultMessage.Result.ConnectBattleServerFail:
                        UIMessageBox.CreateModel(result.R.ToString(), null);                        
                        break;

                    case ConnectBattleServerResultMessage.Result.CurrencyNotEngh:
                        // The active id comes from the echoed request, so the error key names the
                        // currency of the match that was asked for, not the current m_activeId.
                        var active = DataConfig.Instance.ActiveTemplate[result.Request.ActiveId];
                        UIMessageBox.CreateModel(result.R + "." + active.CostCurrency.CurrencyType, null);
                        break;
                }
            }
        }

        /// <summary>
        /// Unregisters after sending the request, so each connect registers only once with the game
        /// server.
        /// </summary>
        private void OnEnterGameServerCallback()
        {
            Main.Instance.User.RegisterGameServerModule.StartRegisterGameServerRequest(
                new RegisterGameServerRequestMessage()
                    {
                        UserId = Main.Instance.User.Entry.UserId
                    },
                OnGetRegisterGameServerResultMessage
            );
            Main.Instance.User.UnRegisterOnEnterGameServerCallback(OnEnterGameServerCallback);
        }

        private void OnGetRegisterGameServerResultMessage(RegisterGameServerResultMessage result)
        {
            // BattleReEnter means the server still holds an unfinished match. The stage moves to
            // BattleReEnter instead of starting matchmaking.
            if (result.R == RegisterGameServerResultMessage.Result.Ok)
            {
                OnEnterBattleServerBattleRequest();
            }else if (result.R == RegisterGameServerResultMessage.Result.BattleReEnter)
            {
                OnReEnterBattleServerBattle();
            }
            else
            {
                UIMessageBox.CreateModel(result.R.ToString(), null);
            }
        }

        void MainStatusPanel.IHandler.OnWatchBattle()
        {
            Main.Instance.User.BattleModule.StartBattleWatchRequest(
                new BattleWatchRequestMessage()
                    {
                        Progress = WatchProgress.First
                    },
                s =>
                    {
                        // Only the EnterSc progress enters watch mode. Other successful replies
                        // leave the menu as it is.
                        if (s.R == BattleWatchResultMessage.Result.Ok && s.Progress == WatchProgress.EnterSc)
                        {
                            m_stage = Stage.BattleWatch;
                            // Watch always uses active id 1.
                            m_activeId = 1u;
                            m_mainStatusPanel.Show = false;
                        }
                    }
            );
        }

        #region MainStatusPanel.IHandler implementation

        void MainStatusPanel.IHandler.OnSign() 
        {
            m_stage = Stage.Sign;
        }

        void MainStatusPanel.IHandler.OnChat()
        {
            m_stage = Stage.Chat;
        }

        void MainStatusPanel.IHandler.OnAchi()
        {
            m_stage = Stage.Achi;
        }

        void MainStatusPanel.IHandler.OnSeePlayerInfo()
        {
            m_stage = Stage.PlayerInfo;
        }

        void MainStatusPanel.IHandler.OnMail()
        {
            m_stage = Stage.Mail;
        }

        void MainStatusPanel.IHandler.OnFriend()
        {
            m_stage = Stage.Friend;
        }

        void MainStatusPanel.IHandler.OnDiamondAddition()
        {
            m_stage = Stage.ShopDiamond;
        }

        void MainStatusPanel.IHandler.OnGoldAddition()
        {
            m_stage = Stage.ShopGold;
        }

        void MainStatusPanel.IHandler.OnRank()
        {
            m_stage = Stage.Rank;
        }

        void MainStatusPanel.IHandler.OnActivity()
        {
            m_stage = Stage.Activity;
        }           

        void MainStatusPanel.IHandler.OnSystemSettings()
        {
            m_stage = Stage.SystemSettings;
        }

        /// <summary>
        /// Points exchange is blocked in tourist mode; that player gets only an Ok notice.
        /// </summary>
        void MainStatusPanel.IHandler.OnPointsExchange()
        {
            if (Main.Instance.PrefsManager.TouristsMode)
            {
                UIMessageBox.CreateModel(Main.Instance.LocalizationSet.StringTable["Error.Caveat"], Main.Instance.LocalizationSet.StringTable["Error.UnRegistError"], UIMessageBox.Style.Ok, null, m_mainStatusPanel);
                return;
            }
           
            m_stage = Stage.PointsExchange;
        }
        
        #endregion

        private enum Stage
        {
            Normal,
            Sign,
            Chat,
            ShopSkin,
            ShopDiamond,
            ShopGold,
            BattlePre,
            BattleWatch,
            BattleReEnter,
            Achi,
            PlayerInfo,
            Mail,
            Friend,
            Rank,
            Activity,
            SystemSettings,
            PointsExchange,
            Tips
        }
    }
}
