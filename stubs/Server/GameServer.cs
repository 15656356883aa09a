// A plain stand-in for the game's servers, which can't be had here: one TCP listener on this
// machine that speaks the PhotonWire framing of stubs/Photon and serves every application name.
// The connect frame's application name picks the role: "ScServer" is the second server of
// Snake/UserSc (login and chat), BattleApp is the battle server, any other name is the
// login/game server. State is kept in memory; each request is answered with the result message
// that the client's logic for its operation code reads, computed from the request with the
// project's own message classes and the shared user rules of DevCommon.Snake.User.UserEntry.
namespace StubServer
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;
    using System.Threading;
    using DevCommon.Common.TimeHelper;
    using DevCommon.Message.Battle;
    using DevCommon.Message.Chat;
    using DevCommon.Message.Email;
    using DevCommon.Message.Follower;
    using DevCommon.Message.Login;
    using DevCommon.Message.Pay;
    using DevCommon.Message.RegisterGameServer;
    using DevCommon.Message.Room;
    using DevCommon.Message.User;
    using DevCommon.Net;
    using DevCommon.Sc.Message;
    using DevCommon.Snake.Config;
    using DevCommon.Snake.Config.GameEntry;
    using DevCommon.Snake.Config.Snake;
    using DevCommon.Snake.User;
    using ExitGames.Client.Photon;
    using ProtocolBufferSerializer;

    public partial class GameServer
    {
        /// <summary>The application name UserSc connects with.</summary>
        public const string ScApp = "ScServer";

        /// <summary>Gold in the welcome mail of a new account.</summary>
        private const uint WelcomeGold = 1000;

        private class Session
        {
            public TcpClient Tcp;
            public Stream Stream;
            public string App;
            public Player Player;
        }

        private partial class Player
        {
            public UserEntry Entry;
            public string Password;
            public string Handle;
            public List<EmailMessage> Mails = new List<EmailMessage>();
            /// <summary>The session of Entry.User, on the game or the battle server.</summary>
            public Session Session;
            /// <summary>The session of UserSc.</summary>
            public Session Sc;
            public Room Room;
        }

        private class Room
        {
            public uint Id;
            public List<Player> Members = new List<Player>();
        }

        private readonly object m_lock = new object();
        private readonly List<Session> m_sessions = new List<Session>();
        private readonly Dictionary<string, Player> m_accounts = new Dictionary<string, Player>();
        private readonly Dictionary<uint, Player> m_players = new Dictionary<uint, Player>();
        private readonly Dictionary<uint, Room> m_rooms = new Dictionary<uint, Room>();
        private readonly Random m_random = new Random();
        private uint m_lastUserId = 10000;
        private uint m_lastMailId;
        private uint m_lastRoomId;
        private uint m_lastOrderId;
        private TcpListener m_listener;

        /// <summary>The address listened on and handed out for the battle server.</summary>
        public string Host { get; set; } = "127.0.0.1";

        /// <summary>The battle server's application name (GameConfig's snake server app).</summary>
        public string BattleApp { get; set; } = "SnakeServer";

        public int Port { get; private set; }

        public Action<string> Log { get; set; } = Console.WriteLine;

        #region Start/Stop

        /// <summary>Listens on Host:port (0 picks a free port, see Port).</summary>
        public void Start(int port)
        {
            global::Snake.Protocol.ProtocolModule.Initailize();
            m_listener = new TcpListener(IPAddress.Parse(Host), port);
            m_listener.Start();
            Port = ((IPEndPoint)m_listener.LocalEndpoint).Port;
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            m_listener.Stop();
            lock (m_lock)
            {
                foreach (var s in m_sessions.ToArray()) Close(s);
                EndBattles();
            }
        }

        private void Accept()
        {
            while (true)
            {
                TcpClient tcp;
                try
                {
                    tcp = m_listener.AcceptTcpClient();
                }
                catch (Exception e) when (e is SocketException || e is ObjectDisposedException || e is InvalidOperationException)
                {
                    return;
                }
                tcp.NoDelay = true;
                tcp.SendTimeout = 5000;
                var s = new Session { Tcp = tcp, Stream = tcp.GetStream() };
                lock (m_lock) m_sessions.Add(s);
                new Thread(() => Serve(s)) { IsBackground = true }.Start();
            }
        }

        private void Serve(Session s)
        {
            try
            {
                byte kind, code;
                short returnCode;
                string debugMessage;
                Dictionary<byte, object> parameters;
                while (PhotonWire.ReadFrame(s.Stream, out kind, out code, out returnCode, out debugMessage, out parameters))
                {
                    object value;
                    parameters.TryGetValue(kind == PhotonWire.KindConnect ? PhotonWire.AppNameKey : code, out value);
                    lock (m_lock)
                    {
                        if (kind == PhotonWire.KindConnect) OnConnect(s, Encoding.UTF8.GetString((byte[])value ?? new byte[0]));
                        else if (kind == PhotonWire.KindOperationRequest) Handle(s, (OperationCode)code, (byte[])value);
                    }
                }
            }
            catch (Exception e)
            {
                // A closed socket ends the session quietly; anything else is a broken frame.
                if (!(e is IOException || e is ObjectDisposedException)) Log("[" + s.App + "] " + Who(s) + ": " + e.Message);
            }
            lock (m_lock) Close(s);
        }

        private void OnConnect(Session s, string app)
        {
            s.App = app;
            Log("[" + app + "] connected");
            // Entry.User moves to the battle server without sending anything; it waits for this
            // notice, then registers with its user id.
            if (app == BattleApp) Push(s, OperationCode.EnterGameServer, null);
        }

        private void Close(Session s)
        {
            if (!m_sessions.Remove(s)) return;
            s.Tcp.Close();
            var p = s.Player;
            if (p != null && p.Session == s)
            {
                p.Session = null;
                Leave(p);
            }
            if (p != null && p.Sc == s) p.Sc = null;
            Log("[" + s.App + "] " + Who(s) + " disconnected");
        }

        #endregion

        #region Accounts (used by the HTTP back-end of a later issue and by tests)

        /// <summary>Makes an account with a password; returns its session handle, null when taken.</summary>
        public string Register(string account, string password)
        {
            lock (m_lock)
            {
                if (string.IsNullOrEmpty(account) || m_accounts.ContainsKey(account)) return null;
                var p = NewPlayer(account);
                p.Password = password;
                return NewHandle(p);
            }
        }

        /// <summary>Checks the password; returns a new session handle, null when refused.</summary>
        public string SignIn(string account, string password)
        {
            lock (m_lock)
            {
                Player p;
                if (account == null || !m_accounts.TryGetValue(account, out p) || p.Password == null || p.Password != password) return null;
                return NewHandle(p);
            }
        }

        private string NewHandle(Player p)
        {
            return p.Handle = m_random.Next(1, int.MaxValue).ToString();
        }

        private Player NewPlayer(string account)
        {
            var e = new UserEntry(false)
            {
                Account = account,
                UserId = ++m_lastUserId,
                OwnedDropItemData = new Dictionary<uint, UserEntry.DropItemData>(),
                OwnedSignData = new UserEntry.SignData(),
                OwnedHistoryData = new UserEntry.HistoryData(),
                OwnedAchievementData = new Dictionary<uint, UserEntry.AchievementData>(),
                OwnedReawrdEmailData = new List<uint>(),
                OwnedReadEmailData = new List<uint>(),
                OwnedDeleteEmailData = new List<uint>(),
                OwnedPointsDayData = new Dictionary<string, UserEntry.PointsDayData>(),
                OwnedPointsMonthData = new Dictionary<string, UserEntry.PointsMonthData>(),
                OwnedPointsWeekData = new Dictionary<int, UserEntry.PointsWeekData>(),
                OwnedFirstActData = new UserEntry.FirstActData(),
            };
            e.PlayerName = "Player" + e.UserId;
            e.OwnedScData = new UserEntry.ScData { UserId = e.UserId };
            var p = new Player { Entry = e };
            var gold = DataLoaded ? DataConfig.Instance.DropItemTemplate.TElements.OfType<CurrencyDropItemTemplate>().FirstOrDefault(t => t.CurrencyType == CurrencyType.GoldCurrency) : null;
            p.Mails.Add(new EmailMessage
            {
                Id = ++m_lastMailId,
                UserId = e.UserId,
                Title = "Welcome",
                Content = "Welcome to the snake battle.",
                RewardId = gold == null ? 0 : gold.Id,
                RewardCount = gold == null ? 0 : WelcomeGold,
                NowMisllesecond = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds,
                LimitDay = 30,
            });
            m_accounts.Add(account, p);
            m_players.Add(e.UserId, p);
            return p;
        }

        #endregion

        #region Dispatch

        private void Handle(Session s, OperationCode code, byte[] body)
        {
            try
            {
                Dispatch(s, code, body ?? new byte[0]);
            }
            catch (Exception e)
            {
                Log("[" + s.App + "] " + Who(s) + ": " + code + " not answered: " + e.GetType().Name + " " + e.Message);
            }
        }

        private void Dispatch(Session s, OperationCode code, byte[] body)
        {
            if (s.App == ScApp)
            {
                switch (code)
                {
                    case OperationCode.Login: LoginSc(s, code, Read<LoginScServerRequestMessage>(body)); return;
                    case OperationCode.Chat: Chat(s, code, Read<ChatMessage>(body)); return;
                }
                Unanswered(s, code, "no such request on the Sc server");
                return;
            }

            switch (code)
            {
                case OperationCode.Ping:
                    Reply(s, code, null);
                    return;
                case OperationCode.Login:
                    Login(s, code, Read<LoginRequestMessage>(body));
                    return;
                case OperationCode.RegisterGameServer:
                    {
                        var q = Read<RegisterGameServerRequestMessage>(body);
                        var r = new RegisterGameServerResultMessage { MessageId = q.MessageId };
                        Player t;
                        if (!m_players.TryGetValue(q.UserId, out t)) r.R = RegisterGameServerResultMessage.Result.NoThisUser;
                        else
                        {
                            Bind(s, t);
                            if (t.Battle != null) r.R = RegisterGameServerResultMessage.Result.BattleReEnter;
                        }
                        Reply(s, code, r);
                        return;
                    }
            }

            var p = s.Player;
            if (p == null)
            {
                Unanswered(s, code, "not logged in");
                return;
            }
            var e = p.Entry;
            switch (code)
            {
                case OperationCode.HandleId:
                    // The http back-end's session handle; the client reads no answer.
                    Unanswered(s, code, "the client reads no answer");
                    break;

                case OperationCode.ChangePlayerData:
                    {
                        var q = Read<ChangeUserDataRequestMessgae>(body);
                        var r = e.StartChangeNameRequest(q);
                        if (r.R == ChangeUserDataResultMessgae.Result.Ok && m_players.Values.Any(o => o != p && o.Entry.PlayerName == q.Name))
                            r.R = ChangeUserDataResultMessgae.Result.Occupy;
                        if (r.R == ChangeUserDataResultMessgae.Result.Ok) e.RefreshPlayerData(q.Name, q.Sex);
                        Reply(s, code, r);
                        break;
                    }

                case OperationCode.BuyShopItem:
                    {
                        var q = Read<BuyShopItemRequestMessgae>(body);
                        DropItemTemplate fragment, owned;
                        var r = e.StartBuyShopItemRequest(q, out fragment, out owned);
                        if (r.R == BuyShopItemResultMessgae.Result.Ok)
                        {
                            var t = r.ShopItemTemplate;
                            uint price = t.CurrencyTypeTemplate.Amount * q.BuyNum;
                            if (t.CurrencyTypeTemplate.CurrencyType == CurrencyType.GoldCurrency) e.RefreshGoldAmount(price, false);
                            else e.RefreshDiamondAmount(price, false);
                            if (fragment != null) e.RefreshDropItemInPackage(t.FragmentId.Value, fragment.Amount, false);
                            e.RefreshDropItemInPackage(t.ActiveItemTemplate.DropItemId, q.BuyNum * t.ActiveItemTemplate.Amount, true);
                        }
                        Reply(s, code, r);
                        break;
                    }

                case OperationCode.UserSnakeSkin:
                    {
                        var q = Read<UserSnakeSkinRequestMessage>(body);
                        var r = e.StartUserSnakeSkinRequest(q);
                        if (r.R == UserSnakeSkinResultMessage.Result.Ok) e.RefreshSkinId(q.SkinId);
                        Reply(s, code, r);
                        break;
                    }

                case OperationCode.RemoveSnakeSkin:
                    {
                        var r = e.StartRemoveSnakeSkinRequest(Read<RemoveSnakeSkinRequestMessage>(body));
                        if (r.R == RemoveSnakeSkinResultMessage.Result.Ok) e.RefreshSkinId(null);
                        Reply(s, code, r);
                        break;
                    }

                case OperationCode.GetAllAchievement:
                    GrantReached(e);
                    Reply(s, code, e.StartGetAllAchievementRequestMessage(Read<GetAllAchievementRequestMessage>(body)));
                    break;

                case OperationCode.TakenRewardFromAchievement:
                    {
                        GrantReached(e);
                        var q = Read<TakeRewardAchievementRequestMessage>(body);
                        var r = e.StartTakeRewardAchievementRequest(q);
                        if (r.R == TakeRewardAchievementResultMessage.Result.Ok)
                        {
                            var t = IfData(() => e.RefreshTakeRewardFromAchievement(q.AchievementId));
                            if (t != null) e.RefreshDropItemInPackage(t.Reward, 1, true);
                        }
                        Reply(s, code, r);
                        break;
                    }

                case OperationCode.Sign:
                    {
                        var r = e.StartSignRequest(Read<SignRequestMessgae>(body));
                        if (r.R == SignResultMessgae.Result.Ok)
                        {
                            var t = IfData(e.RefreshSignData);
                            if (t != null) e.RefreshDropItemInPackage(t.DropItemId, t.Amount, true);
                        }
                        Reply(s, code, r);
                        break;
                    }

                case OperationCode.SignAccumulate:
                    {
                        var q = Read<SignAccumulateRequestMessgae>(body);
                        var r = e.StartSignAccumulateRequest(q);
                        // Only the days whose sign template holds an accumulated reward can be taken.
                        var now = DateTime.Now;
                        if (r.R == SignAccumulateResultMessgae.Result.Ok && DataLoaded
                            && (q.Day == 0 || DataConfig.Instance.SignTemplate.Find(new DateTime(now.Year, now.Month, q.Day))?.Accumulate == null))
                            r.R = SignAccumulateResultMessgae.Result.ReceivedNoCondition;
                        if (r.R == SignAccumulateResultMessgae.Result.Ok)
                        {
                            // The same reward as the client's SignAccumulateLogic.IHandler adds.
                            var t = IfData(() => e.RefreshSignAccumulateData(q.Day));
                            if (t != null) e.RefreshDropItemInPackage(t.Accumulate.DropItemId, t.Accumulate.Amount, true);
                        }
                        Reply(s, code, r);
                        break;
                    }

                case OperationCode.YouFollow:
                    {
                        var q = Read<YouFollowerRequestMessage>(body);
                        // A search by name follows the player of that name.
                        var t = string.IsNullOrEmpty(q.FollowerName) ? Find(q.FollowerId) : m_players.Values.FirstOrDefault(o => o.Entry.PlayerName == q.FollowerName);
                        if (t != null) q.FollowerId = t.Entry.UserId;
                        q.FollowerName = null;
                        var r = e.StartYouFollowerRequest(q);
                        if (r.R == YouFollowerResultMessage.Result.Ok && t == null) r.R = YouFollowerResultMessage.Result.NoThisUser;
                        if (r.R == YouFollowerResultMessage.Result.Ok)
                        {
                            var te = t.Entry;
                            e.RefreshFollowerId(te.UserId);
                            te.OwnedScData.FanDatas.Add(e.UserId);
                            te.OwnedScData.FanCount++;
                            if (te.OwnedScData.FollowerDatas.Contains(e.UserId))
                            {
                                e.OwnedScData.FriendDatas.Add(te.UserId);
                                te.OwnedScData.FriendDatas.Add(e.UserId);
                            }
                        }
                        if (t != null)
                        {
                            r.TargetUserId = t.Entry.UserId;
                            r.TargetName = t.Entry.PlayerName;
                            r.Sex = t.Entry.Sex;
                            r.Level = t.Entry.Level;
                        }
                        Reply(s, code, r);
                        break;
                    }

                case OperationCode.CancelFollow:
                    {
                        var q = Read<CancelFollowRequestMessage>(body);
                        var r = e.StartCancelFollowRequest(q);
                        if (r.R == CancelFollowResultMessage.Result.Ok)
                        {
                            e.RefreshCancelFollowerId(q.FollowerId);
                            var t = Find(q.FollowerId);
                            if (t != null && t.Entry.OwnedScData.FanDatas.Remove(e.UserId))
                            {
                                t.Entry.OwnedScData.FanCount--;
                                t.Entry.OwnedScData.FriendDatas.Remove(e.UserId);
                            }
                        }
                        Reply(s, code, r);
                        break;
                    }

                case OperationCode.FollowInfo:
                    {
                        var sc = e.OwnedScData;
                        Reply(s, code, new FollowInfoResultMessage
                        {
                            MessageId = Read<FollowInfoRequestMessage>(body).MessageId,
                            Friend = Users(sc.FriendDatas),
                            Follow = Users(sc.FollowerDatas),
                            Fan = Users(sc.FanDatas),
                        });
                        break;
                    }

                case OperationCode.UserBaseInfo:
                    {
                        var q = Read<UserBaseInfoRequestMessage>(body);
                        var t = q.UserId == null ? p : Find(q.UserId.Value);
                        var r = new UserBaseInfoResultMessage { MessageId = q.MessageId };
                        if (t == null) r.R = UserBaseInfoResultMessage.Result.NoThisUser;
                        else
                        {
                            var h = t.Entry.OwnedHistoryData;
                            r.FollowCount = t.Entry.OwnedScData.FollowCount;
                            r.FanCount = t.Entry.OwnedScData.FanCount;
                            r.TotalKillNum = h.TotalKillNum;
                            r.MaxContinuousKillNum = h.MaxContinuousKillNum;
                            r.MaxKillNum = h.MaxKillNum;
                            r.MaxLength = h.MaxLength;
                            r.TotalLength = h.TotalLength;
                            r.TotalDeadNum = h.TotalDeadNum;
                            r.TotalBattleNum = h.TotalBattleNum;
                            r.TotalBattleFirstNum = h.TotalBattleFirstNum;
                            r.OwnedSkinIds = !DataLoaded ? new string[0] : t.Entry.OwnedDropItemData.Keys
                                .Select(id => DataConfig.Instance.DropItemTemplate.Find(id) as SkinDropItemTemplate)
                                .Where(k => k != null).Select(k => k.SkinId).ToArray();
                            r.Name = t.Entry.PlayerName;
                        }
                        Reply(s, code, r);
                        break;
                    }

                case OperationCode.UserPointsRank:
                    {
                        var q = Read<UserPointsRankRequestMessage>(body);
                        var ranked = m_players.Values.OrderByDescending(o => Points(o.Entry, q.RankType)).ThenBy(o => o.Entry.UserId).ToList();
                        Reply(s, code, new UserPointsRankResultMessage
                        {
                            MessageId = q.MessageId,
                            PointsRankUsers = ranked.Take(50).Select(o => new UserPointsRankResultMessage.PointsRankUser
                            {
                                UserId = o.Entry.UserId, PlayerName = o.Entry.PlayerName, Level = o.Entry.Level, Sex = o.Entry.Sex, Points = Points(o.Entry, q.RankType),
                            }).ToList(),
                            Rank = new UserPointsRankResultMessage.MyRank { Rank = (uint)ranked.IndexOf(p) + 1, Points = Points(e, q.RankType) },
                        });
                        break;
                    }

                case OperationCode.UserExchangePointsRank:
                    {
                        // Nothing in the client's code earns exchange points, so every player
                        // stands at 0 of them and the lists are ordered by the points of their
                        // time (all, this day, week or month; the exchange lists by all points).
                        var q = Read<UserExchangePointsRankRequestMessage>(body);
                        var time = q.RankType == UserExchangePointsRankRequestMessage.Type.CurrentDay ? UserPointsRankRequestMessage.Type.NowDay
                            : q.RankType == UserExchangePointsRankRequestMessage.Type.CurrentWeek ? UserPointsRankRequestMessage.Type.NowWeek
                            : q.RankType == UserExchangePointsRankRequestMessage.Type.CurrentMonth ? UserPointsRankRequestMessage.Type.NowMonth
                            : UserPointsRankRequestMessage.Type.All;
                        var ranked = m_players.Values.OrderByDescending(o => Points(o.Entry, time)).ThenBy(o => o.Entry.UserId).ToList();
                        Reply(s, code, new UserExchangePointsRankResultMessage
                        {
                            MessageId = q.MessageId,
                            PointsRankUsers = ranked.Take(50).Select(o => new UserExchangePointsRankResultMessage.PointsRankUser
                            {
                                UserId = o.Entry.UserId, PlayerName = o.Entry.PlayerName, Level = o.Entry.Level, Sex = o.Entry.Sex, Points = Points(o.Entry, time),
                            }).ToList(),
                            Rank = new UserExchangePointsRankResultMessage.MyRank { Rank = (uint)ranked.IndexOf(p) + 1, Points = Points(e, time) },
                        });
                        break;
                    }

                #region Mail

                case OperationCode.GetAllEmailSystem:
                    {
                        var r = e.StartEmailSystemRequestMessage(Read<EmailSystemRequestMessage>(body));
                        r.EmailMessages = Inbox(p).ToArray();
                        r.ReadList = e.OwnedReadEmailData.ToArray();
                        Reply(s, code, r);
                        break;
                    }

                case OperationCode.TakenRewardEmailSystem:
                    {
                        var q = Read<TakenRewardEmailSystemRequestMessage>(body);
                        Reply(s, code, new TakenRewardEmailSystemResultMessage { MessageId = q.MessageId, R = TakeMail(p, q.EmailId) });
                        break;
                    }

                case OperationCode.AllTakenEmailReward:
                    {
                        var q = Read<AllTakenEmailRewardRequestMessage>(body);
                        var r = e.StartAllTakenEmailRewardRequestMessage(q);
                        if (r.R == AllTakenEmailRewardResultMessage.Result.Ok) r.Results = q.EmailIds.Select(id => TakeMail(p, id)).ToArray();
                        Reply(s, code, r);
                        break;
                    }

                case OperationCode.ReadEmail:
                    {
                        var q = Read<ReadEmailRequestMessage>(body);
                        var r = e.StartReadEmailRequestMessage(q);
                        if (r.R == ReadEmailResultMessage.Result.Ok && MailOf(p, q.EmailId) == null) r.R = ReadEmailResultMessage.Result.NoSuchAsEmail;
                        if (r.R == ReadEmailResultMessage.Result.Ok) e.RefreshEmailReadData(q.EmailId);
                        Reply(s, code, r);
                        break;
                    }

                case OperationCode.DeleteEmail:
                    {
                        var q = Read<DeleteEmailRequestMessage>(body);
                        var r = e.StartDeleteEmailRequestMessage(q);
                        var mail = MailOf(p, q.EmailId);
                        if (r.R == DeleteEmailResultMessage.Result.Ok && mail == null) r.R = DeleteEmailResultMessage.Result.NoSuchAsEmail;
                        // A mail is deleted by taking its reward; one with a reward still in it stays.
                        else if (r.R == DeleteEmailResultMessage.Result.Ok && mail.RewardId != 0) r.R = DeleteEmailResultMessage.Result.NoAllowDelete;
                        if (r.R == DeleteEmailResultMessage.Result.Ok) e.RefreshEmailDeleteData(q.EmailId);
                        Reply(s, code, r);
                        break;
                    }

                #endregion

                #region Pay (no payment service here: orders stay unpaid, nothing is credited)

                case OperationCode.Pay:
                    {
                        var q = Read<PayRequestMessage>(body);
                        var r = e.StartPayRequestMessage(q);
                        if (DataLoaded && DataConfig.Instance.PayTemplate.Find(q.PayId) == null) r.R = PayResultMessage.Result.ParamError;
                        else
                        {
                            r.OrderId = "order" + ++m_lastOrderId;
                            r.TokenId = "token" + m_random.Next(1, int.MaxValue);
                        }
                        Reply(s, code, r);
                        break;
                    }

                case OperationCode.InApplePay:
                    Reply(s, code, e.StartPayInAppleRequestMessage(Read<PayInAppleRequestMessage>(body)));
                    break;

                case OperationCode.ReceiptWithAppStore:
                    {
                        var r = e.StartReceiptWithAppStoreRequestMessage(Read<ReceiptWithAppStoreRequestMessage>(body));
                        if (r.R == ReceiptWithAppStoreResultMessage.Result.Ok) r.R = ReceiptWithAppStoreResultMessage.Result.ReceiptCantVerify;
                        Reply(s, code, r);
                        break;
                    }

                #endregion

                #region Battle: entering the battle server

                case OperationCode.ConnectBattleServer:
                    {
                        var q = Read<ConnectBattleServerRequestMessage>(body);
                        var r = new ConnectBattleServerResultMessage { MessageId = q.MessageId };
                        var active = DataLoaded ? DataConfig.Instance.ActiveTemplate.Find(q.ActiveId) : null;
                        if (active != null && !CanPay(e, active)) r.R = ConnectBattleServerResultMessage.Result.CurrencyNotEngh;
                        else
                        {
                            r.GameServerIP = Host;
                            r.GameServerPort = Port.ToString();
                            r.GameAppName = BattleApp;
                        }
                        Reply(s, code, r);
                        break;
                    }

                case OperationCode.BattlePre:
                    Reply(s, code, new BattlePreResultMessage { MessageId = Read<BattlePreRequestMessage>(body).MessageId });
                    break;

                // The battle itself: BattleRoom.cs.
                case OperationCode.BattlePreMatch:
                case OperationCode.BattlePreOk:
                case OperationCode.BattleWatch:
                case OperationCode.BattlingSnakeQuitRequest:
                case OperationCode.BattleReEnter:
                case OperationCode.BattlingSnakeMoveRequest:
                case OperationCode.BattlingSnakeMoveSpeedupRequest:
                case OperationCode.BattlingSnakeUseItemRequest:
                case OperationCode.BattlingCTSPos:
                    HandleBattle(s, p, code, body);
                    break;

                #endregion

                #region Room

                case OperationCode.CreatRoom:
                    {
                        var q = Read<CreatRoomRequestMessage>(body);
                        Leave(p);
                        var room = new Room { Id = ++m_lastRoomId };
                        m_rooms.Add(room.Id, room);
                        room.Members.Add(p);
                        p.Room = room;
                        Reply(s, code, new CreatRoomResultMessage { MessageId = q.MessageId, RoomId = room.Id });
                        // The creator is the first member: the member list reaches it as a join notice.
                        Push(s, OperationCode.JoinRoom, Members(room, 0));
                        break;
                    }

                case OperationCode.JoinRoom:
                    {
                        var q = Read<JoinRoomRequestMessage>(body);
                        Room room;
                        if (!m_rooms.TryGetValue(q.RoomId, out room))
                        {
                            Unanswered(s, code, "no room " + q.RoomId + " (the result has no code for it)");
                            break;
                        }
                        if (p.Room != room)
                        {
                            Leave(p);
                            room.Members.Add(p);
                            p.Room = room;
                        }
                        Reply(s, code, Members(room, q.MessageId));
                        foreach (var m in room.Members.Where(m => m != p)) Push(m.Session, code, Members(room, 0));
                        break;
                    }

                case OperationCode.LeaveRoom:
                    {
                        var q = Read<LeaveRoomRequestMessage>(body);
                        var room = p.Room;
                        if (room == null)
                        {
                            Unanswered(s, code, "not in a room (the result has no code for it)");
                            break;
                        }
                        Leave(p);
                        Reply(s, code, new LeaveRoomResultMessage { MessageId = q.MessageId, RoomId = room.Id, UserId = e.UserId });
                        break;
                    }

                #endregion

                default:
                    Unanswered(s, code, "the client sends no such request");
                    break;
            }
        }

        #endregion

        #region Login

        private void Login(Session s, OperationCode code, LoginRequestMessage q)
        {
            var r = new LoginResultMessage { MessageId = q.MessageId };
            Player p;
            if (string.IsNullOrEmpty(q.Account)) r.R = LoginResultMessage.Result.InvalidAccount;
            else if (string.IsNullOrEmpty(q.Channel)) r.R = LoginResultMessage.Result.InvalidChannel;
            else
            {
                if (!m_accounts.TryGetValue(q.Account, out p)) p = NewPlayer(q.Account);
                var e = p.Entry;
                e.Channel = q.Channel;
                e.CheckPerMonthIsClear();
                Bind(s, p);
                bool battling = StillInBattle(p, q.ForceQuitBattle);
                r.UserId = e.UserId;
                r.PlayerName = e.PlayerName;
                r.GoldAmount = e.GoldAmount;
                r.DiamondAmount = e.DiamondAmount;
                r.TicketAmount = e.Tickets;
                r.OwnedDropItemListMessage = e.OwnedDropItemData.Values.Select(d => new LoginResultMessage.OwnedDropItemMessage { ItemId = d.Id, Amount = d.Amount, IsEqual = d.IsEquip }).ToList();
                r.SkinId = e.SkinId;
                r.RealExp = e.RealExp;
                r.Level = e.Level;
                r.Sex = e.Sex;
                // Left out until the first sign: the client reads the date as "Y-M-D".
                var sign = e.OwnedSignData;
                if (sign.LastTakenDateTime != null)
                    r.OwnedSignMessage = new LoginResultMessage.SignMessage { OnlineDays = sign.OnlineDay, LastTakenDateTime = TimeHelper.ToYMD(sign.LastTakenDateTime.Value), AccumulateDays = sign.AccumulateDays };
                r.Follower = e.OwnedScData.FollowerDatas.ToArray();
                r.Points = e.Points;
                r.ChangePlayerDataCount = e.OwnedFirstActData.ChangeDataCount;
                r.UnreadEmail = Inbox(p).Any(m => !e.OwnedReadEmailData.Contains(m.Id));
                GrantReached(e);
                r.IsAchieveReward = e.OwnedAchievementData.Values.Any(a => !a.TakenReward);
                if (battling) r.R = LoginResultMessage.Result.Battling;
            }
            Reply(s, code, r);
            if (r.R == LoginResultMessage.Result.Battling) PushReEnter(s);
        }

        private void LoginSc(Session s, OperationCode code, LoginScServerRequestMessage q)
        {
            var r = new LoginScServerResultMessage { MessageId = q.MessageId };
            Player p;
            if (string.IsNullOrEmpty(q.Channel)) r.R = LoginScServerResultMessage.Result.InvalidChannel;
            else if (q.Account == null || !m_accounts.TryGetValue(q.Account, out p)) r.R = LoginScServerResultMessage.Result.InvalidAccount;
            // An account with a password needs the handle its sign-in gave.
            else if (p.Password != null && q.HandlerId != p.Handle) r.R = LoginScServerResultMessage.Result.InvalidPassword;
            else
            {
                s.Player = p;
                p.Sc = s;
            }
            Reply(s, code, r);
        }

        private void Bind(Session s, Player p)
        {
            s.Player = p;
            p.Session = s;
        }

        #endregion

        #region Chat

        /// <summary>Relays a chat to the other players on the Sc server; the sender shows its own.</summary>
        private void Chat(Session s, OperationCode code, ChatMessage m)
        {
            var from = s.Player;
            if (from == null)
            {
                Unanswered(s, code, "not logged in");
                return;
            }
            m.R = ChatMessage.Result.Ok;
            m.UserId = from.Entry.UserId;
            m.PlayerName = from.Entry.PlayerName;
            m.Sex = from.Entry.Sex;
            if (m.ChatType == ChatType.Private)
            {
                var to = Find(m.Target);
                if (to != null && to.Sc != null) Push(to.Sc, code, m);
                else
                {
                    m.R = ChatMessage.Result.TargetOffline;
                    Reply(s, code, m);
                }
                return;
            }
            foreach (var o in m_players.Values.Where(o => o != from && o.Sc != null)) Push(o.Sc, code, m);
        }

        #endregion

        #region Helpers

        private void Reply(Session s, OperationCode code, object message)
        {
            Send(s, PhotonWire.KindOperationResponse, code, message);
        }

        private void Push(Session s, OperationCode code, object message)
        {
            if (s != null) Send(s, PhotonWire.KindEvent, code, message);
        }

        /// <summary>The client reads a result from the parameter keyed by its operation code.</summary>
        private void Send(Session s, byte kind, OperationCode code, object message)
        {
            var parameters = new Dictionary<byte, object>();
            if (message != null) parameters.Add((byte)code, ProtocolMessageSeriablizer.Serialize(message));
            try
            {
                PhotonWire.WriteFrame(s.Stream, kind, (byte)code, 0, null, parameters);
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException)
            {
                Log("[" + s.App + "] " + Who(s) + ": " + code + " lost: " + e.Message);
                return;
            }
            Log("[" + s.App + "] " + Who(s) + ": " + (kind == PhotonWire.KindEvent ? "push " : "answer ") + code + Describe(message));
        }

        private void Unanswered(Session s, OperationCode code, string why)
        {
            Log("[" + s.App + "] " + Who(s) + ": " + code + " not answered: " + why);
        }

        private static string Who(Session s)
        {
            return s.Player == null ? "-" : s.Player.Entry.Account + "#" + s.Player.Entry.UserId;
        }

        private static string Describe(object message)
        {
            if (message == null) return "";
            var t = message.GetType();
            var p = t.GetProperty("R");
            var f = t.GetField("R");
            var r = p != null ? p.GetValue(message) : f != null ? f.GetValue(message) : null;
            return " " + t.Name + (r == null ? "" : " R=" + r);
        }

        private static T Read<T>(byte[] body) where T : class
        {
            return ProtocolMessageSeriablizer.Deserialize<T>(body);
        }

        private Player Find(uint userId)
        {
            Player p;
            return m_players.TryGetValue(userId, out p) ? p : null;
        }

        private FollowInfoResultMessage.UserMessgae[] Users(IEnumerable<uint> ids)
        {
            return ids.Select(Find).Where(o => o != null).Select(o => new FollowInfoResultMessage.UserMessgae
            {
                UserId = o.Entry.UserId, Sex = o.Entry.Sex, Level = o.Entry.Level, UserName = o.Entry.PlayerName,
            }).ToArray();
        }

        private static bool DataLoaded
        {
            get
            {
                try
                {
                    return DataConfig.Instance != null;
                }
                catch (ArgumentNullException)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Reward templates come from DataConfig: without it loaded the change of state stands and
        /// the reward is left out.
        /// </summary>
        private static T IfData<T>(Func<T> refresh) where T : class
        {
            try
            {
                return refresh();
            }
            catch (ArgumentNullException) when (!DataLoaded)
            {
                return null;
            }
        }

        private static bool CanPay(UserEntry e, ActiveTemplate active)
        {
            var cost = active.CostCurrency;
            if (Balance(e, cost.CurrencyType) >= cost.Amount) return true;
            // Missing tickets are bought at PerCostCurrency each, as MainStatusProcess offers.
            var per = active.PerCostCurrency;
            return cost.CurrencyType == CurrencyType.TicketCurrency && per != null
                && Balance(e, per.CurrencyType) >= (ulong)(cost.Amount - e.Tickets) * per.Amount;
        }

        private static uint Balance(UserEntry e, CurrencyType type)
        {
            switch (type)
            {
                case CurrencyType.GoldCurrency: return e.GoldAmount;
                case CurrencyType.DiamondCurrency: return e.DiamondAmount;
                case CurrencyType.TicketCurrency: return e.Tickets;
                default: return uint.MaxValue;
            }
        }

        private static int Points(UserEntry e, UserPointsRankRequestMessage.Type type)
        {
            var now = DateTime.Now;
            switch (type)
            {
                case UserPointsRankRequestMessage.Type.All:
                    return e.Points;
                case UserPointsRankRequestMessage.Type.LastWeek:
                case UserPointsRankRequestMessage.Type.NowWeek:
                    {
                        UserEntry.PointsWeekData week;
                        int id = TimeHelper.ToWeekId() - (type == UserPointsRankRequestMessage.Type.LastWeek ? 1 : 0);
                        return e.OwnedPointsWeekData.TryGetValue(id, out week) ? week.Count : 0;
                    }
                case UserPointsRankRequestMessage.Type.NowMonth:
                    {
                        UserEntry.PointsMonthData month;
                        return e.OwnedPointsMonthData.TryGetValue(TimeHelper.ToYM(now), out month) ? month.Count : 0;
                    }
                default:
                    {
                        // NowDay, then LossDay1 to LossDay6 for the days before it.
                        UserEntry.PointsDayData day;
                        var date = now.AddDays(-(type - UserPointsRankRequestMessage.Type.NowDay));
                        return e.OwnedPointsDayData.TryGetValue(TimeHelper.ToYMD(date), out day) ? day.Count : 0;
                    }
            }
        }

        private static IEnumerable<EmailMessage> Inbox(Player p)
        {
            return p.Mails.Where(m => !p.Entry.OwnedDeleteEmailData.Contains(m.Id));
        }

        private static EmailMessage MailOf(Player p, uint id)
        {
            return Inbox(p).FirstOrDefault(m => m.Id == id);
        }

        private static TakenRewardEmailSystemResultMessage.Result TakeMail(Player p, uint id)
        {
            var e = p.Entry;
            var r = e.StartTakenRewardEmailSystemRequestMessage(new TakenRewardEmailSystemRequestMessage { EmailId = id }).R;
            if (r != TakenRewardEmailSystemResultMessage.Result.Ok) return r;
            var mail = MailOf(p, id);
            if (mail == null) return TakenRewardEmailSystemResultMessage.Result.NoSuchAsEmail;
            if (mail.RewardId == 0) return TakenRewardEmailSystemResultMessage.Result.NoRewardByEmail;
            e.RefreshDropItemInPackage(mail.RewardId, mail.RewardCount, true);
            e.RefreshEmailRewardData(id);
            return r;
        }

        private static JoinRoomResultMessage Members(Room room, uint messageId)
        {
            return new JoinRoomResultMessage
            {
                MessageId = messageId,
                RoomId = room.Id,
                Actors = room.Members.Select(m => new JoinRoomResultMessage.Actor { UserId = m.Entry.UserId, PlayerName = m.Entry.PlayerName }).ToList(),
            };
        }

        /// <summary>Takes the player out of its room and tells the members left.</summary>
        private void Leave(Player p)
        {
            var room = p.Room;
            if (room == null) return;
            room.Members.Remove(p);
            p.Room = null;
            foreach (var m in room.Members) Push(m.Session, OperationCode.LeaveRoom, new LeaveRoomResultMessage { RoomId = room.Id, UserId = p.Entry.UserId });
            if (room.Members.Count == 0) m_rooms.Remove(room.Id);
        }

        #endregion
    }
}
