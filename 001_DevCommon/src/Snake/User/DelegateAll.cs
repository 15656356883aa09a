namespace DevCommon.Snake.User
{
    /// <summary>
    /// 角色数据修改,
    /// </summary>
    /// <param name="name">名称</param>
    /// <param name="sex">sex = 0为没配置</param>
    public delegate void OnChangePlayerData(string name, uint sex);
    
    /// <summary>
    /// 分值改变,
    /// </summary>
    /// <param name="dayPoints">每日分数</param>
    public delegate void OnChangeDateTimePoints(int dayPoints, int monthPoints, int weekPoints);
    
    /// <summary>
    /// 积分改变,
    /// </summary>
    /// <param name="value">更改的值</param>
    public delegate void OnChangePoints(int value);
    
    /// <summary>
    /// 钞票变化,
    /// </summary>
    /// <param name="amount">钞票数量</param>
    public delegate void OnChangeGold(uint amount);
    
    /// <summary>
    /// 钻石变化,
    /// </summary>
    /// <param name="amount">钻石数量</param>
    public delegate void OnChangeDiamond(uint amount);
    
    /// <summary>
    /// 票券变化,
    /// </summary>
    /// <param name="ticket">票券数量</param>
    public delegate void OnChangeTicket(uint ticket);
    
    /// <summary>
    /// 角色等级变化,
    /// </summary>
    /// <param name="level">角色等级</param>
    public delegate void OnChangeLevel(uint level);
    
    /// <summary>
    /// 改变角色经验,
    /// </summary>
    /// <param name="exp">exp = 0表示角色还没配置</param>
    public delegate void OnChangeExp(uint exp);
    
    /// <summary>
    /// 邮箱更改,
    /// </summary>
    /// <param name="emailId">ResEmail.id</param>
    public delegate void OnChangeEmailRead(uint emailId);
    
    /// <summary>
    /// 邮箱更改,
    /// </summary>
    /// <param name="emailId">ResEmail.id</param>
    public delegate void OnChangeEmailReward(uint emailId);
    
    /// <summary>
    /// 邮箱更改,
    /// </summary>
    /// <param name="emailId">ResEmail.id</param>
    public delegate void OnChangeEmailDelete(uint emailId);
    
    /// <summary>
    /// 成就状态变化,
    /// </summary>
    public delegate void OnChangeGetAchievement(UserEntry.AchievementData data);
    
    /// <summary>
    /// 成就状态变化,
    /// </summary>
    public delegate void OnChangeTakeRewardAchievement(UserEntry.AchievementData data);
    
    /// <summary>
    /// 关注变化,
    /// </summary>
    /// <param name="data">关系数据, data.targetId[目标Id], data.status[状态]</param>
    public delegate void OnChangeFollowerId(UserEntry.ScData data, uint followerId);
    
    /// <summary>
    /// 关注变化,
    /// </summary>
    /// <param name="data">关系数据, data.targetId[目标Id], data.status[状态]</param>
    public delegate void OnChangeCancelFollowerId(UserEntry.ScData data, uint followerId);
    
    /// <summary>
    /// 首充变化,
    /// </summary>
    /// <param name="dropItemData">ResDropItem.id</param>
    /// <param name="status">0未完成,1可领取,2已完成</param>
    public delegate void OnChangeDropItemId(UserEntry.DropItemData dropItemData, byte status);
    
    /// <summary>
    /// 首充变化,
    /// </summary>
    public delegate void OnChangeFirstActChangeData();
    
    /// <summary>
    /// 首充变化,
    /// </summary>
    public delegate void OnChangeFirstActPaid();
    
    /// <summary>
    /// 签到数据改变,
    /// </summary>
    public delegate void OnChangeSign();
    
    /// <summary>
    /// 签到数据改变,
    /// </summary>
    public delegate void OnChangeSignAccumulate();
    
    /// <summary>
    /// 签到周期改变,
    /// </summary>
    public delegate void OnChangeClearSignData();
    
    /// <summary>
    /// The skin id is passed as a string, unlike the uint ids in the other callbacks, so callers
    /// must not assume it is numeric.
    /// </summary>
    public delegate void OnChangeSkinId(string skinId);
}
