// 通讯层Opcode定义
namespace DevCommon.Net
{
    /// <summary>
    /// 调用代码
    /// </summary>
    public enum OperationCode : byte
    {
        /// <summary>
        /// 心跳包
        /// 会话标识[UInt32]
        /// </summary>
        Ping = 1,
        /// <summary>
        /// 会话标识
        /// 会话标识[UInt32]
        /// </summary>
        HandleId = 2,
        /// <summary>
        /// 放纵式注册
        /// 用户名[String]
        /// </summary>
        Indulge = 3,
        /// <summary>
        /// 登录请求
        /// 用户Id[UInt32]
        /// </summary>
        Login = 4,
        /// <summary>
        /// 支付请求
        /// </summary>
        Pay = 5,
        /// <summary>
        /// 支付回调
        /// </summary>
        PayOk = 6,
        /// <summary>
        /// 连接战斗服务器
        /// 战斗服务ip[String]
        /// </summary>
        ConnectBattleServer = 7,
        /// <summary>
        /// 游戏服内部服务请求
        /// 角色Id[UInt32]
        /// </summary>
        EnterGameServer = 8,
        /// <summary>
        /// 游戏服内部服务请求
        /// 角色Id[UInt32]
        /// </summary>
        RegisterGameServer = 9,
        /// <summary>
        /// 获取系统邮箱
        /// 角色Id[UInt32]
        /// </summary>
        GetAllEmailSystem = 10,
        /// <summary>
        /// Codes in this enum go on the wire as a single byte, so every value must stay within 0 to
        /// 255 and must match the value the other side uses. Renumbering an existing member breaks
        /// clients and servers that were built against the old number.
        /// </summary>
        TakenRewardEmailSystem = 11,
        /// <summary>
        /// 获取全部礼物
        /// eg:角色Id[UInt32]
        /// </summary>
        AllTakenEmailReward = 12,
        /// <summary>
        /// Reading and deleting a single mail come next to the reward codes as 13 and 14. The
        /// callback file has matching email read, reward and delete handlers keyed by the mail id.
        /// </summary>
        ReadEmail = 13,
        DeleteEmail = 14,
        /// <summary>
        /// 更改玩家数据(头像、姓名)
        /// </summary>
        ChangePlayerData = 15,
        /// <summary>
        /// 更改性别
        /// </summary>
        ChangeSex = 16,
        /// <summary>
        /// 购买Shop物品
        /// </summary>
        BuyShopItem = 17,
        /// <summary>
        /// 使用蛇皮肤
        /// </summary>
        UserSnakeSkin = 18,
        /// <summary>
        /// 移除蛇皮肤
        /// </summary>
        RemoveSnakeSkin = 19,
        /// <summary>
        /// 获取玩家全部成就
        /// </summary>
        GetAllAchievement = 20,
        /// <summary>
        /// 获取玩家单独成就
        /// </summary>
        GetAchievement = 21,
        /// <summary>
        /// Claiming an achievement reward follows the two achievement queries. Its state change
        /// arrives through the achievement callbacks as AchievementData.
        /// </summary>
        TakenRewardFromAchievement = 22,
        /// <summary>
        /// 发动关注
        /// </summary>
        YouFollow = 23,
        /// <summary>
        /// 解除关注
        /// </summary>
        CancelFollow = 24,
        /// <summary>
        /// 获取数量
        /// </summary>
        FollowInfo = 25,
        /// <summary>
        /// 获取玩家的常见信息
        /// {allFollowCnt = 关注的总数量(UInt32), followerCnt = 粉丝的总数量(UInt32), mFollowList = 输入me关注的用户列表(UserInfo[]), allFollowList = 全服关注的用户列表(UserInfo[])}
        /// </summary>
        UserBaseInfo = 26,
        /// <summary>
        /// 签到
        /// </summary>
        Sign = 27,
        /// <summary>
        /// 领取累计奖励
        /// </summary>
        SignAccumulate = 28,
        /// <summary>
        /// 总排行榜
        /// UInt32 start
        /// </summary>
        UserPointsRank = 29,
        /// <summary>
        /// 兑换Gem的排行榜
        /// </summary>
        UserExchangePointsRank = 30,
        /// <summary>
        /// Code 31 is the last of the non-battle codes in the low block. Codes 32 to 99 are left
        /// unused, so new non-battle codes can take the next free slot below 100 without colliding
        /// with chat.
        /// </summary>
        UnreadPrivateChat = 31,
        /// <summary>
        /// 聊天
        /// 聊天内容[String]
        /// </summary>
        Chat = 100,
        /// <summary>
        /// 请求预匹配战斗
        /// 战斗模式[Int, 不给为自动匹配]
        /// </summary>
        BattlePreMatch = 101,
        /// <summary>
        /// Watching and re-entering a battle sit beside BattlePreMatch in the 101 to 103
        /// matchmaking requests, before the server's BattlePre reply at 104.
        /// </summary>
        BattleWatch = 102,
        BattleReEnter = 103,
        /// <summary>
        /// 预匹配战斗请求回应
        /// 战斗id[UInt32]
        /// 战斗Address[String]
        /// 战斗Port[Int]
        /// 战斗模式[Int]
        /// 预匹配标识Id[UInt32]
        /// </summary>
        BattlePre = 104,
        /// <summary>
        /// 开启战斗,
        /// </summary>
        BattlePreOk = 105,
        /// <summary>
        /// 正在战斗,
        /// 1 预匹配标识Id[UInt32], battleMode[Int]
        /// 2 战斗数量[UInt32], 预匹配标识列表各自[Int, Int, UInt32]
        /// </summary>
        Battling = 106,
        /// <summary>
        /// 战斗结束返回确认,
        /// 1 预匹配标识Id[UInt32]
        /// </summary>
        BattlingWaitOk = 107,
        /// <summary>
        /// 战斗开始,
        /// </summary>
        BattlingStart = 108,
        /// <summary>
        /// BattlingWatch at 109 is a separate in-battle code from the BattleWatch request at 102.
        /// The two must not be swapped, because only the numeric value identifies the message.
        /// </summary>
        BattlingWatch = 109,
        /// <summary>
        /// 开打前的新蛇同步,
        /// </summary>
        BattlingSyncInject = 110,
        /// <summary>
        /// 开打后的新蛇同步,
        /// </summary>
        BattlingSyncSurvival = 111,
        /// <summary>
        /// vip模式开打前的新蛇同步,
        /// </summary>
        BattlingSyncVip = 112,
        /// <summary>
        /// 生成一个地图食物(必定),
        /// </summary>
        BattlingCreatMapPoint = 113,
        /// <summary>
        /// Removing and refreshing map food pair with BattlingCreatMapPoint at 113. Together they
        /// are the three food events sent by the server.
        /// </summary>
        BattlingRemoveMapPoint = 114,
        BattlingRefreshMapPoint = 115,
        /// <summary>
        /// 该连接的蛇的id,
        /// </summary>
        BattlingUserId = 116,
        /// <summary>
        /// 服务器生成新蛇,
        /// </summary>
        BattlingCreatSnake = 117,
        /// <summary>
        /// 该连接的蛇id,
        /// </summary>
        BattlingYourSnake = 118,
        /// <summary>
        /// 客户端蛇移动请求,
        /// </summary>
        BattlingSnakeMoveRequest = 119,
        /// <summary>
        /// 客户端蛇加速移动请求,
        /// </summary>
        BattlingSnakeMoveSpeedupRequest = 120,
        /// <summary>
        /// 客户端蛇使用道具请求,
        /// </summary>
        BattlingSnakeUseItemRequest = 121,
        /// <summary>
        /// 服务器生成新蛇已经到这个头所经历的节点尾巴节点,
        /// </summary>
        BattlingAddNewPoint = 122,
        /// <summary>
        /// 服务器减少已经到这个头所经历的节点尾巴节点,
        /// </summary>
        BattlingReducePoint = 123,
        /// <summary>
        /// 服务器蛇的头尾移动,
        /// </summary>
        BattlingSnakeMove = 124,
        /// <summary>
        /// 服务器蛇的头所在地图信息,
        /// </summary>
        BattlingSnakeHeadData = 125,
        /// <summary>
        /// Head direction and position and the scale change follow the head map data at 125. All
        /// four describe the snake's head and body.
        /// </summary>
        BattlingSnakeHeadDirPos = 126,
        BattlingSnakeScaleChange = 127,
        /// <summary>
        /// 加速消耗能量结果发送,
        /// </summary>
        SpeedUp = 128,
        /// <summary>
        /// 服务器蛇的能量变化,
        /// </summary>
        BattlingSnakeEnergyChange = 129,
        /// <summary>
        /// 服务器蛇的HP变化,
        /// </summary>
        BattlingSnakeHpChange = 130,
        /// <summary>
        /// 服务器蛇的Antidote变化,
        /// </summary>
        BattlingSnakeIsEatAntidoteChange = 131,
        /// <summary>
        /// 服务器蛇的IsVip变化,
        /// </summary>
        BattlingSnakeIsVipChange = 132,
        /// <summary>
        /// 服务器蛇的感染变化,
        /// </summary>
        BattlingSnakeInfectChange = 133,
        /// <summary>
        /// 服务器蛇的根感染变化,
        /// </summary>
        BattlingSnakeRootInfectChange = 134,
        /// <summary>
        /// 服务器发送该某蛇死亡导致人的蛇刷新,
        /// </summary>
        BattlingSnakeWhoKillWho = 135,
        /// <summary>
        /// 服务器发送道具播报,
        /// </summary>
        BattlingSnakeSetItem = 136,
        /// <summary>
        /// From 137 to 151 the codes are in-battle events with no payload notes: item buff and fly
        /// start and end, snakes quitting, map radius shrink and its acknowledgement, dead-snake
        /// food, invincibility and antidote updates.
        /// </summary>
        BattlingSnakeBuffItemStart = 137,
        BattlingSnakeBuffItemEnd = 138,
        BattlingSnakeFlyItemStart = 139,
        BattlingSnakeFlyItemEnd = 140,
        BattlingYourSnakeQuit = 141,
        BattlingWhoseSnakeQuit = 142,
        /// <summary>
        /// The map radius reduction (143) has a separate OK code (144), so the shrink is announced
        /// and then confirmed as two messages.
        /// </summary>
        BattlingReduceMapRadius = 143,
        BattlingReduceMapRadiusOk = 144,
        BattlingCreatSnakeDeadPoint = 145,
        BattlingRemoveSnakeDeadPoint = 146,
        /// <summary>
        /// BattlingSnakeQuitRequest is the client's request to leave. BattlingYourSnakeQuit and
        /// BattlingWhoseSnakeQuit at 141 and 142 carry the outcome for the own snake and for
        /// others.
        /// </summary>
        BattlingSnakeQuitRequest = 147,
        BattlingRecvSnake = 148,
        BattlingInvincible = 149,
        BattlingAntidoteUpdatePoint = 150,
        BattlingAntidoteRemove = 151,
        /// <summary>
        /// VIP此物品可以被谁看见,
        /// </summary>
        BattlingShowVipItem = 152,
        /// <summary>
        /// VIP角色变身为物品,
        /// </summary>
        BattlingActiveVipItem = 153,
        /// <summary>
        /// 传统战斗结束,
        /// </summary>
        TraditionBattleEnd = 154,
        /// <summary>
        /// 病毒战斗结束,
        /// </summary>
        InfectBattleEnd = 155,
        /// <summary>
        /// 生存战斗结束,
        /// </summary>
        SurvivalBattleEnd = 156,
        /// <summary>
        /// VIP战斗结束,
        /// </summary>
        VipBattlEnd = 157,
        /// <summary>
        /// 放置炸弹,
        /// </summary>
        BattlingTrap = 158,
        /// <summary>
        /// Codes 159 to 161 end the contiguous run that starts at 100. The store purchase and
        /// receipt codes share this block with battle traffic.
        /// </summary>
        BattlingCTSPos = 159,
        /// <summary>
        /// In-app payment and store receipt checks are separate from Pay and PayOk at 5 and 6.
        /// </summary>
        InApplePay = 160,
        ReceiptWithAppStore = 161,
        /// <summary>
        /// 创建房间
        /// 会话标识[UInt32], 名称[String], 容量[UInt32], 类型[Int]
        /// </summary>
        CreatRoom = 252,
        /// <summary>
        /// 加入房间
        /// 会话标识[UInt32], 玩家标志Id[UInt32]
        /// </summary>
        JoinRoom = 253,
        /// <summary>
        /// 离开房间
        /// 会话标识[UInt32](可空)
        /// </summary>
        LeaveRoom = 254,
        /// <summary>
        /// Room traffic that the client receives and ignores.
        /// </summary>
        RoomMsgOptionCode = 255,
    }
}
