/*
 * Holds one player's account state and applies the game's rules to it. Most scalar values live in
 * one UserBaseData object behind properties whose setters raise the matching OnChange delegate.
 * Inventory, sign-in, achievement, follow, email and points records sit in separate collections.
 * Request handling is split in two. Each Start...Request method checks a request message against
 * the current state and returns a result whose R code names the outcome. A matching Refresh...
 * method applies the change and raises the callbacks without checking again. Apart from setting
 * Account on login and the monthly sign-in reset, the Start methods change nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevCommon.Common.TimeHelper;
using DevCommon.Common.Lib;
using DevCommon.Snake.Config;
using DevCommon.Message.Login;
using DevCommon.Snake.Config.GameEntry;
using DevCommon.Message.User;
using DevCommon.Message.Pay;
using DevCommon.Message.Follower;
using DevCommon.Message.Email;

namespace DevCommon.Snake.User
{
    public delegate void OnChangeGold(uint amount);
    public delegate void OnChangeDiamond(uint amount);
    public delegate void OnChangeSkinId(string skinId);
    public delegate void OnChangeExp(uint exp);
    public delegate void OnChangeLevel(uint level);
    public delegate void OnChangePlayerData(string name, uint sex);
    public delegate void OnChangeTicket(uint ticket);
    /// <summary>
    /// dataChangeType follows UpdateDropItemInpackage: 0 when a new entry is created, 1 when an
    /// existing amount goes up or down, and 2 when the entry is removed from the package.
    /// </summary>
    public delegate void OnChangeDropItemId(UserEntry.DropItemData dropItemData, int dataChangeType);
    public delegate void OnChangeSign();
    public delegate void OnChangeSignAccumulate();
    public delegate void OnChangeClearSignData();
    public delegate void OnChangeGetAchievement(UserEntry.AchievementData achievementData);
    public delegate void OnChangeTakeRewardAchievement(UserEntry.AchievementData achievementData);
    public delegate void OnChangeFollowerId(UserEntry.ScData scData, uint followerId);
    public delegate void OnChangeCancelFollowerId(UserEntry.ScData scData, uint followerId);
    public delegate void OnChangeEmailReward(uint emailId);
    public delegate void OnChangeEmailRead(uint emailId);
    public delegate void OnChangeEmailDelete(uint emailId);
    public delegate void OnChangePoints(int points);
    public delegate void OnChangeDateTimePoints(int dayPoints, int monthPoints, int weekPoints);
    public delegate void OnChangeFirstActChangeData();
    public delegate void OnChangeFirstActPaid();
    /// <summary>
    /// Listeners subscribe by assigning the delegate properties. Each one is checked for null
    /// before it is invoked, so leaving one unset is allowed.
    /// </summary>
    public class UserEntry
    {
        /// <summary>
        /// Backing record for the scalar properties further down. Swapping it with SetUserData
        /// changes every such property at once.
        /// </summary>
        public class UserBaseData
        {
            public string Channel;
            public uint Id;
            public string PlayerName;
            public uint Gold;
            public uint Diamond;
            public string SkinId;
            public uint Exp;
            /// <summary>
            /// Written by DataConfig.GetLevelExp through an out argument in RefreshLevelExp, which
            /// bypasses the RealExp property. Progress divides it by the current level's MaxExp.
            /// </summary>
            public uint RealExp;
            /// <summary>
            /// Starts at 1 because Progress indexes ExpTemplates with Level - 1. A fresh entry
            /// therefore reads the first template instead of index -1.
            /// </summary>
            public uint Level = 1;
            public uint Sex;
            public uint Ticket;
            public int Points;
            public int ExchangePoints;
        }

        /// <summary>
        /// Created with TakenReward false by RefreshGetAchievement. It flips to true once in
        /// RefreshTakeRewardFromAchievement and is never reset in this class.
        /// </summary>
        public class AchievementData
        {
            public uint AchievementId;
            public bool TakenReward;
        }

        public class PayData
        {
            public uint UserId;
            public string Orderid;
            public string Tokenid;
            public uint PayId;
            public uint Fee;
            public bool IsDone;
            public DateTime DateTime;
        }

        /// <summary>
        /// One package slot, stored in OwnedDropItemData under the same Id. The slot is removed as
        /// soon as a decrease brings it to zero, so stored entries hold a positive Amount.
        /// </summary>
        public class DropItemData
        {
            public uint Id;
            public uint Amount;
            public bool IsEquip;
        }

        /// <summary>
        /// Battle statistics. StartGetAllAchievementRequestMessage copies them field by field,
        /// reporting 0 for every field while OwnedHistoryData is null.
        /// </summary>
        public class HistoryData
        {
            public uint MaxLength;
            public uint TotalKillNum;
            public uint MaxContinuousKillNum;
            public uint MaxKillNum;
            public uint TotalBattleNum;
            public uint TotalDeadNum;
            public uint TotalLength;
            public uint TotalEnergy;
            public uint TotalVipNum;
            public uint MaxVipTime;
            public uint TotalVipTime;
            public uint TotalKillVipNum;
            public uint TotalUseMagnetNum;
            public uint TotalUseGhostNum;
            public uint TotalUseReverseDirectorNum;
            public uint TotalUseEnergyDrainNum;
            public uint TotalUseMissileNum;
            public uint TotalEatAntidoteNum;
            public uint TotalKillSurvivalNum;
            public uint TotalCureInjectNum;
            public uint MaxSurvivalTime;
            public uint TotalSurvivalTime;
            public uint TotalLeftTime;
            public uint TotalBattleFirstNum;
        }

        //簽到資料
        public class SignData
        {
            /// <summary>
            /// Number of days signed in during the current month. RefreshSignData increments it,
            /// and CheckPerMonthIsClear sets it back to 0 when the month changes.
            /// </summary>
            public byte OnlineDay;
            /// <summary>
            /// Null means no sign-in has happened since the last monthly reset. A value blocks a
            /// second sign-in on the same calendar day.
            /// </summary>
            public DateTime? LastTakenDateTime;
            /// <summary>
            /// Days for which the accumulated reward was already claimed.
            /// StartSignAccumulateRequest rejects a day found here.
            /// </summary>
            public List<byte> AccumulateDays = new List<byte>();
        }

        /// <summary>
        /// Follow relations of this user. FollowCount is raised and lowered together with
        /// FollowerDatas by RefreshFollowerId and RefreshCancelFollowerId.
        /// </summary>
        public class ScData
        {
            public uint UserId;
            public List<uint> FollowerDatas = new List<uint>();
            public List<uint> FriendDatas = new List<uint>();
            public List<uint> FanDatas = new List<uint>();
            public uint FollowCount;
            public uint FanCount;
        }

        /// <summary>
        /// Points earned on one day, keyed in OwnedPointsDayData by the string from
        /// TimeHelper.ToYMD. RefreshPoints keeps Count at 0 or above.
        /// </summary>
        internal class PointsDayData
        {
            public uint UserId;
            public string DateTime;
            public int Count;

            public PointsDayData(uint userId, string dateTime) 
            {
                UserId = userId;
                DateTime = dateTime;
                Count = 0;
            }
        }

        /// <summary>
        /// Monthly counterpart of PointsDayData, keyed by the string from TimeHelper.ToYM. It is
        /// clamped at 0 the same way.
        /// </summary>
        internal class PointsMonthData 
        {
            public uint UserId;
            public string DateTime;
            public int Count;

            public PointsMonthData(uint userId, string dateTime) 
            {
                UserId = userId;
                DateTime = dateTime;
                Count = 0;
            }
        }

        /// <summary>
        /// Weekly counterpart, keyed by the integer from TimeHelper.ToWeekId instead of a string.
        /// </summary>
        internal class PointsWeekData 
        {
            public uint UserId;
            public int WeekId;
            public int Count;

            public PointsWeekData(uint userId, int weekId) 
            {
                UserId = userId;
                WeekId = weekId;
                Count = 0;
            }
        }

        /// <summary>
        /// ChangeDataCount is raised by RefreshPlayerData on every name or sex change while this
        /// object exists.
        /// </summary>
        internal class FirstActData 
        {
            public int ChangeDataCount = 0;
            public int PaidCount = 0;
        }

        /// <summary>
        /// Exists only on entries built with isClient set true. It is null otherwise.
        /// </summary>
        public class ClientData
        {
            public int ChangePlayerDataCount;
            public bool UnreadEmail;
            public bool IsAchieveReward;
            public List<uint> UnreadPrivateChatList = new List<uint>();
            public List<uint> FollowerId = new List<uint>();
        }

        /// <summary>
        /// Every property from Channel to Points reads and writes through this object. Replacing it
        /// raises none of the change callbacks.
        /// </summary>
        private UserBaseData m_userBaseData;
        /// <summary>
        /// Only the base data and, for clients, ClientData are created here. The dictionaries and
        /// SignData stay null until assigned. RefreshPoints, UpdateDropItemInpackage and the sign
        /// methods dereference them directly, so they must be set before those run.
        /// </summary>
        internal UserEntry(bool isClient)
        {
            m_userBaseData = new UserBaseData();

            if (isClient)
                OwnedClientData = new ClientData();
        }

        /// <summary>
        /// Takes the given object by reference, so later property writes change the caller's
        /// UserBaseData too. No OnChange delegate fires for the new values.
        /// </summary>
        internal void SetUserData(UserBaseData userBaseData)
        {
            m_userBaseData = userBaseData;
        }

        /// <summary>
        /// 處理登陸請求
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        internal LoginResultMessage StartLoginRequest(LoginRequestMessage request) 
        {
            // Account is stored before any check, so it is kept even when the result comes back as
            // InvalidChannel.
            Account = request.Account;

            LoginResultMessage result = new LoginResultMessage();
            result.R = LoginResultMessage.Result.Ok;
            result.MessageId = request.MessageId;
            // The channel is the only field validated. A null or empty channel fails, and anything
            // else is accepted.
            if (string.IsNullOrEmpty(request.Channel))
            {
                result.R = LoginResultMessage.Result.InvalidChannel;
                return result;
            }

            return result;
        }

        /// <summary>
        /// 商店購買商品
        /// </summary>
        internal BuyShopItemResultMessgae StartBuyShopItemRequest(BuyShopItemRequestMessgae request, out DropItemTemplate fragmentTemplate, out DropItemTemplate willOwnerTemplate)
        {
            // Both out values start as null so every early return leaves them assigned. Only
            // fragmentTemplate is ever given another value below.
            fragmentTemplate = null;
            willOwnerTemplate = null;
            BuyShopItemResultMessgae result = new BuyShopItemResultMessgae();
            result.MessageId = request.MessageId;
            result.ShopItemId = request.ShopItemId;
            result.R = BuyShopItemResultMessgae.Result.Ok;

            // A quantity of zero is rejected before the template lookup, so nothing further is
            // read for such requests.
            if (request.BuyNum == 0)
            {
                result.R = BuyShopItemResultMessgae.Result.BuyNumIsZero;
                return result;
            }

            result.ShopItemTemplate = DataConfig.Instance.ShopItemTemplate.Find(request.ShopItemId);
            // A shop item with a FragmentId can only be bought while the player holds enough of
            // that fragment. For example, a template Amount of 10 against 7 owned gives
            // FragmentNotEnough.
            if (result.ShopItemTemplate.FragmentId != null)
            {
                DropItemData fragmentData;
                if (!OwnedDropItemData.TryGetValue(result.ShopItemTemplate.FragmentId.Value, out fragmentData))
                {
                    result.R = BuyShopItemResultMessgae.Result.NoFragment;
                    return result;
                }

                fragmentTemplate = DataConfig.Instance.DropItemTemplate.Find(fragmentData.Id);
                if (fragmentTemplate.Amount > fragmentData.Amount)
                {
                    result.R = BuyShopItemResultMessgae.Result.FragmentNotEnough;
                    return result;
                }
            }

            // Both factors are widened to ulong before multiplying, so two uint values cannot
            // overflow. A unit price of 3,000,000,000 times 2 gives 6,000,000,000, which fits
            // here. The uint balances are widened for the comparison below.
            ulong totalPrice = (ulong)result.ShopItemTemplate.CurrencyTypeTemplate.Amount * (ulong)request.BuyNum;

            // Only affordability is checked. No gold or diamonds are taken off in this method.
            switch (result.ShopItemTemplate.CurrencyTypeTemplate.CurrencyType)
            {
                case CurrencyType.GoldCurrency:
                    if (GoldAmount < totalPrice)
                    {
                        result.R = BuyShopItemResultMessgae.Result.GoldNotEnough;
                        return result;
                    }
                    break;
                case CurrencyType.DiamondCurrency:
                    if (DiamondAmount < totalPrice)
                    {
                        result.R = BuyShopItemResultMessgae.Result.DiamondNotEnough;
                        return result;
                    }

                    break;
                default:
                    // Any currency other than gold or diamond, including Null and TicketCurrency,
                    // ends here with an exception instead of a result code.
                    throw new ArgumentNullException("unknow CurrencyType: " + result.ShopItemTemplate.CurrencyTypeTemplate.CurrencyType);
            }

            return result;
        }

        /// <summary>
        /// 使用蛇的皮膚
        /// </summary>
        /// <returns></returns>
        internal UserSnakeSkinResultMessage StartUserSnakeSkinRequest(UserSnakeSkinRequestMessage request) 
        {
            UserSnakeSkinResultMessage result = new UserSnakeSkinResultMessage();
            result.MessageId = request.MessageId;
            result.R = UserSnakeSkinResultMessage.Result.Ok;
            result.SkinId = request.SkinId;

            // Equipping the skin already worn is refused first. A null request SkinId while none
            // is worn also matches here.
            if (SkinId == request.SkinId) 
            {
                result.R = UserSnakeSkinResultMessage.Result.YourEquiped;
                return result;
            }

            // Scans every drop item template for a skin template with this SkinId. Ownership is
            // then tested by that template's Id in the package, not by the skin string.
            DropItemTemplate template = DataConfig.Instance.DropItemTemplate.TElements.FirstOrDefault(s => s is SkinDropItemTemplate && (s as SkinDropItemTemplate).SkinId == request.SkinId);
            if (template == null || !OwnedDropItemData.ContainsKey(template.Id)) 
            {
                result.R = UserSnakeSkinResultMessage.Result.YouNoThisSkin;
                return result;
            }

            return result;
        }

        internal RemoveSnakeSkinResultMessage StartRemoveSnakeSkinRequest(RemoveSnakeSkinRequestMessage request) 
        {
            RemoveSnakeSkinResultMessage result = new RemoveSnakeSkinResultMessage();
            result.MessageId = request.MessageId;
            result.R = RemoveSnakeSkinResultMessage.Result.Ok;

            // Removing is only allowed for the skin currently worn. Any other id fails before the
            // ownership lookup.
            if (SkinId != request.SkinId) 
            {
                result.R = RemoveSnakeSkinResultMessage.Result.YouNoEquipRemoveFail;
                return result;
            }

            DropItemTemplate template = DataConfig.Instance.DropItemTemplate.TElements.FirstOrDefault(s => s is SkinDropItemTemplate && (s as SkinDropItemTemplate).SkinId == request.SkinId);
            if (template == null || !OwnedDropItemData.ContainsKey(template.Id)) 
            {
                result.R = RemoveSnakeSkinResultMessage.Result.YouNoThisSkin;
                return result;
            }

            return result;
        }

        #region 改名
        /// <summary>
        /// 改名
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        internal ChangeUserDataResultMessgae StartChangeNameRequest(ChangeUserDataRequestMessgae request)
        {
            ChangeUserDataResultMessgae result = new ChangeUserDataResultMessgae();
            result.MessageId = request.MessageId;
            result.R = ChangeUserDataResultMessgae.Result.Ok;

            // An empty or null name gets the same InvalidFormat code that CheckNameValid uses for
            // bad characters.
            if (string.IsNullOrEmpty(request.Name))
            {
                result.R = ChangeUserDataResultMessgae.Result.InvalidFormat;
                return result;
            }

            // Sex is limited to the two values 0 and 1.
            if (request.Sex != 0 && request.Sex != 1) 
            {
                result.R = ChangeUserDataResultMessgae.Result.InvalidSex;
                return result;
            }

            // The bounds 4 and 14 are in CheckNameValid's weighted units, not characters.
            int code = CheckNameValid(request.Name, 4, 14);
            // Code 0 falls through to Ok. Codes 1 and 2 map to length and format errors.
            switch (code)
            {
                case 0:
                    break;
                case 1:
                    result.R = ChangeUserDataResultMessgae.Result.InvalidStringLength;//名字长度广播有误
                    return result;
                case 2:
                    result.R = ChangeUserDataResultMessgae.Result.InvalidFormat;
                    return result;
            }

            return result;
        }

        /// <summary>
        /// Returns 0 when the name is acceptable, 1 when its weighted length is outside
        /// minLength..maxLength, and 2 for a leading space or a character ConvertToUtf32 rejects.
        /// Characters U+4E00 to U+9FBB count 2 and others 1. "張三ab" weighs 6 and passes 4..14,
        /// while "abc" weighs 3 and returns 1.
        /// </summary>
        private int CheckNameValid(string c, int minLength, int maxLength)
        {
            int nameLen = 0;

            char b;
            for (int i = 0; i < c.Length; i++)
            {
                b = c[i];
                // Only a space at index 0 is refused. Spaces later in the name, and a trailing
                // one, are counted like any other character.
                if (i == 0 && b == ' ')
                {
                    return 2;
                }

                try
                {
                    // ConvertToUtf32 throws at an unpaired surrogate and also at the low half of a
                    // valid pair. The loop visits that low half on its own, so characters outside
                    // the Basic Multilingual Plane return 2 as well.
                    char.ConvertToUtf32(c, i);
                }
                catch (Exception)
                {
                    return 2;
                }

                int charCode = (int)b;
                if (charCode >= 0x4E00 && charCode <= 0x9FBB)
                {
                    nameLen += 2;
                }
                else
                {
                    ++nameLen;
                }
            }

            if (nameLen > maxLength || nameLen < minLength)
            {
                return 1;
            }

            return 0;
        }
        #endregion

        #region Sin
        /// <summary>
        /// 簽到請求
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        internal SignResultMessgae StartSignRequest(SignRequestMessgae request)
        {
            // Apart from the same-day check, the only effect is the monthly reset run at the end,
            // which may clear the sign data.
            SignResultMessgae result = new SignResultMessgae();
            result.MessageId = request.MessageId;
            result.R = SignResultMessgae.Result.Ok;

            if (OwnedSignData.LastTakenDateTime != null)
            {
                // Compares year, month and day separately, so the time of day stored in
                // LastTakenDateTime plays no part.
                if (DateTime.Now.Day == OwnedSignData.LastTakenDateTime.Value.Day && DateTime.Now.Year == OwnedSignData.LastTakenDateTime.Value.Year && DateTime.Now.Month == OwnedSignData.LastTakenDateTime.Value.Month)
                {
                    result.R = SignResultMessgae.Result.HaveReceived;
                    return result;
                }
            }

            // Runs after the same-day test. When the month has changed, that test could not have
            // matched, and the reset prepares the data for a new month.
            CheckPerMonthIsClear();

            return result;
        }

        /// <summary>
        /// 累積簽到
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        internal SignAccumulateResultMessgae StartSignAccumulateRequest(SignAccumulateRequestMessgae request)
        {
            SignAccumulateResultMessgae result = new SignAccumulateResultMessgae();
            result.MessageId = request.MessageId;
            result.R = SignAccumulateResultMessgae.Result.Ok;

            // The reset comes first so last month's count cannot satisfy this month's request. If
            // OnlineDay was 20 last month, a request for day 5 now finds OnlineDay 0 and gets
            // ReceivedNoCondition.
            CheckPerMonthIsClear();

            // Day is checked to be between 1 and 31, but the actual gate is the one that follows:
            // the day must not exceed the days already signed.
            if (request.Day < 1 || request.Day > 31)
            {
                result.R = SignAccumulateResultMessgae.Result.InvalidDateTimeFormatOutDay;
                return result;
            }

            // With OnlineDay at 7, any day from 1 to 7 passes this test, while day 8 is refused.
            if (request.Day > OwnedSignData.OnlineDay)
            {
                result.R = SignAccumulateResultMessgae.Result.ReceivedNoCondition;
                return result;
            }

            // A day may be claimed once per month. AccumulateDays is emptied only by
            // CheckPerMonthIsClear.
            if (OwnedSignData.AccumulateDays.Contains(request.Day))
            {
                result.R = SignAccumulateResultMessgae.Result.HaveReceived;
                return result;
            }

            return result;

        }

        /// <summary>
        /// 簽到刷新
        /// </summary>
        /// <returns></returns>
        internal SignTemplate RefreshSignData()
        {
            // Counts the sign-in, stamps the date and fires OnChangeSign before looking up the
            // reward. It does no checks of its own.
            OwnedSignData.OnlineDay++;
            OwnedSignData.LastTakenDateTime = TimeHelper.NowYMD();

            if (OnChangeSign != null)
            {
                OnChangeSign();
            }

            // The reward is chosen by how many days have been signed, not by today's date. A third
            // sign-in in a month reads the template for day 3 of the current month. OnlineDay is
            // at least 1 here because it was just incremented.
            DateTime dateTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, OwnedSignData.OnlineDay);
            return DataConfig.Instance.SignTemplate.Find(dateTime);
        }

        /// <summary>
        /// Does nothing while LastTakenDateTime is null. Otherwise it resets when either the month
        /// or the year differs, so the same month in a later year also counts as new.
        /// </summary>
        internal void CheckPerMonthIsClear()
        {
            //检查是否隔月，是则重置簽到數據
            if (OwnedSignData.LastTakenDateTime != null)
            {
                if (DateTime.Now.Month != OwnedSignData.LastTakenDateTime.Value.Month || DateTime.Now.Year != OwnedSignData.LastTakenDateTime.Value.Year)
                {
                    OwnedSignData.OnlineDay = 0;
                    // A new list is assigned instead of clearing the old one. Code holding the
                    // previous list keeps its contents.
                    OwnedSignData.AccumulateDays = new List<byte>();
                    // Clearing the date lets the next StartSignRequest pass its same-day check
                    // immediately.
                    OwnedSignData.LastTakenDateTime = null;
                    if (OnChangeClearSignData != null)
                    {
                        OnChangeClearSignData();
                    }
                }
            }
        }

        /// <summary>
        /// Records the claimed day and returns the template for that day of the current month.
        /// Duplicates are not checked here, only in StartSignAccumulateRequest.
        /// </summary>
        internal SignTemplate RefreshSignAccumulateData(byte whichDay)
        {
            OwnedSignData.AccumulateDays.Add(whichDay);

            if (OnChangeSignAccumulate != null)
            {
                OnChangeSignAccumulate();
            }

            DateTime dateTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, whichDay);
            return DataConfig.Instance.SignTemplate.Find(dateTime);
        }
        #endregion

        #region 揹包道具
        /// <summary>
        /// 存檔道具
        /// </summary>
        /// <param name="itemId">道具編號</param>
        /// <param name="num">道具數量</param>
        private List<DropItemData> SaveDropItem(uint itemId, uint num)
        {
            // Turns one granted item into package entries. Currency items are added straight to
            // the balances and yield no entry. Packs are expanded recursively, so the returned
            // list can hold several entries or none.
            List<DropItemData> dropItemDatas = new List<DropItemData>();

            DropItemTemplate template = DataConfig.Instance.DropItemTemplate.Find(itemId);
            switch (template.Type)
            {
                case DropItemTemplate.FallItemType.Null:
                    break;

                case DropItemTemplate.FallItemType.SkinFragment:
                    // Skin fragments and whole skins become package entries with the granted
                    // amount.
                    dropItemDatas.Add(new DropItemData() { Id = itemId, Amount = num });
                    break;
                case DropItemTemplate.FallItemType.Skin:
                    dropItemDatas.Add(new DropItemData() { Id = itemId, Amount = num });
                    break;
                case DropItemTemplate.FallItemType.Currency:
                    {
                        // A Currency type is cast to CurrencyDropItemTemplate. A template of
                        // another class with this type would throw InvalidCastException.
                        CurrencyDropItemTemplate currencyDropItemTemplate = (CurrencyDropItemTemplate)template;

                        switch (currencyDropItemTemplate.CurrencyType)
                        {
                            // Currency Null grants nothing. Any other currency value not listed
                            // also falls out of this switch with no effect.
                            case CurrencyType.Null:
                                break;
                            case CurrencyType.GoldCurrency:
                                RefreshGoldAmount(num, true);
                                break;

                            case CurrencyType.DiamondCurrency:
                                RefreshDiamondAmount(num, true);
                                break;
                            case CurrencyType.TicketCurrency:
                                RefreshTicketAmount(num, true);
                                break;
                        }
                    }
                    break;

                case DropItemTemplate.FallItemType.Pack:
                    {
                        // DropItemList is read as a flat list of id and amount pairs, so it needs
                        // an even length. Granting [101, 2, 205, 1] with num 3 calls
                        // SaveDropItem(101, 6) and SaveDropItem(205, 3).
                        PackDropItemTemplate packDropItemTemplate = (PackDropItemTemplate)template;

                        for (int i = 0; i < packDropItemTemplate.DropItemList.Length;)
                        {
                            uint packItemId = packDropItemTemplate.DropItemList[i];
                            uint packItemAmount = packDropItemTemplate.DropItemList[i + 1];
                            // Amounts multiply through nested packs. The same id can appear more
                            // than once in the result, and each occurrence is added to the package
                            // in turn.
                            dropItemDatas.AddRange(SaveDropItem(packItemId, packItemAmount * num));

                            i += 2;
                        }
                    }
                    break;
            }

            return dropItemDatas;
        }

        /// <summary>
        /// Adding expands the item through SaveDropItem first. Removing works on the given id
        /// directly, with no pack or currency expansion.
        /// </summary>
        internal void RefreshDropItemInPackage(uint itemId, uint num, bool isAdd) 
        {
            if (isAdd)
            {
                List<DropItemData> dropItemDatas = SaveDropItem(itemId, num);

                // An empty list, from a currency or Null item, leaves the package unchanged and
                // fires no OnChangeDropItemId.
                if (dropItemDatas.Count > 0)
                {
                    for (int i = 0; i < dropItemDatas.Count; i++)
                        UpdateDropItemInpackage(dropItemDatas[i].Id, dropItemDatas[i].Amount, isAdd);
                }
            }
            else 
            {
                UpdateDropItemInpackage(itemId, num, false);
            }
        }

        /// <summary>
        /// Removing at least the held amount deletes the entry instead of failing. Holding 3 and
        /// removing 3 or 5 both remove it with change type 2, and removing 1 leaves 2 with type 1.
        /// Removing an id that is not held throws.
        /// </summary>
        private void UpdateDropItemInpackage(uint itemId, uint num, bool isAdd)
        {
            DropItemData dropItemData;
            if (OwnedDropItemData.TryGetValue(itemId, out dropItemData))
            {
                if (isAdd)
                {
                    dropItemData.Amount += num;
                    if (OnChangeDropItemId != null)
                        OnChangeDropItemId(dropItemData, 1);
                }
                else 
                {
                    if (dropItemData.Amount > num)
                    {
                        dropItemData.Amount -= num;
                        if (OnChangeDropItemId != null)
                            OnChangeDropItemId(dropItemData, 1);
                    }
                    else 
                    {
                        // Amount is zeroed before the callback, so listeners see 0 on the removed
                        // entry.
                        dropItemData.Amount = 0;
                        OwnedDropItemData.Remove(itemId);
                        if (OnChangeDropItemId != null)
                            OnChangeDropItemId(dropItemData, 2);
                    }
                }
            }
            else 
            {
                if (isAdd)
                {
                    // New entries start unequipped. IsEquip is not changed anywhere in this class.
                    dropItemData = new DropItemData() { Amount = num, Id = itemId, IsEquip = false };
                    OwnedDropItemData.Add(itemId, dropItemData);
                    if (OnChangeDropItemId != null)
                        OnChangeDropItemId(dropItemData, 0);
                }
                else
                {
                    throw new ArgumentNullException("減少揹包失敗");
                }
            }
        }
        #endregion

        #region 成就獎牌
        /// <summary>
        /// 更新成就
        /// </summary>
        /// <param name="id"></param>
        internal void RefreshGetAchievement(uint id)
        {
            // Dictionary.Add throws ArgumentException for an id already present, so each
            // achievement can be granted only once.
            AchievementData achievementData = new AchievementData() { AchievementId = id, TakenReward = false };
            OwnedAchievementData.Add(id, achievementData);

            if (OnChangeGetAchievement != null)
            {
                OnChangeGetAchievement(achievementData);
            }
        }

        internal AchievementTemplate RefreshTakeRewardFromAchievement(uint id)
        {
            // The indexer throws KeyNotFoundException for an id not owned.
            // StartTakeRewardAchievementRequest is where absence and an earlier claim are checked.
            AchievementData achievementData = OwnedAchievementData[id];
            achievementData.TakenReward = true;
            if (OnChangeTakeRewardAchievement != null)
            {
                OnChangeTakeRewardAchievement(achievementData);
            }

            return DataConfig.Instance.AchievementTemplate.Find(id);
        }

        /// <summary>
        /// 成就獎勵請求
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        internal TakeRewardAchievementResultMessage StartTakeRewardAchievementRequest(TakeRewardAchievementRequestMessage request)
        {
            TakeRewardAchievementResultMessage result = new TakeRewardAchievementResultMessage();
            result.MessageId = request.MessageId;
            result.R = TakeRewardAchievementResultMessage.Result.Ok;

            AchievementData data;
            // An achievement must be owned and its reward not yet taken. The two cases return
            // different codes.
            if (!OwnedAchievementData.TryGetValue(request.AchievementId, out data))
            {
                result.R = TakeRewardAchievementResultMessage.Result.AchieveNoGet;
                return result;
            }

            if (data.TakenReward)
            {
                result.R = TakeRewardAchievementResultMessage.Result.HaveReceived;
                return result;
            }

            return result;
        }

        /// <summary>
        /// 獲取所有成就數據
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        internal GetAllAchievementResultMessage StartGetAllAchievementRequestMessage(GetAllAchievementRequestMessage request)
        {
            // Builds a full snapshot: every owned achievement with its taken flag, plus each
            // history counter. A null dictionary gives an empty array, and null history gives
            // zeros.
            GetAllAchievementResultMessage result = new GetAllAchievementResultMessage()
            {
                MessageId = request.MessageId,
                R = GetAllAchievementResultMessage.Result.Ok,
                AchievementDatas = OwnedAchievementData == null ? new GetAllAchievementResultMessage.AchievementData[0] : OwnedAchievementData.Values.Select(s => new GetAllAchievementResultMessage.AchievementData() { AchieveId = s.AchievementId, IsTaken = s.TakenReward }).ToArray(),

                MaxLength = OwnedHistoryData == null ? 0 : OwnedHistoryData.MaxLength,
                TotalKillNum = OwnedHistoryData == null ? 0 : OwnedHistoryData.TotalKillNum,
                MaxContinuousKillNum = OwnedHistoryData == null ? 0 : OwnedHistoryData.MaxContinuousKillNum,
                MaxKillNum = OwnedHistoryData == null ? 0 : OwnedHistoryData.MaxKillNum,
                TotalBattleNum = OwnedHistoryData == null ? 0 : OwnedHistoryData.TotalBattleNum,
                TotalDeadNum = OwnedHistoryData == null ? 0 : OwnedHistoryData.TotalDeadNum,
                TotalLength = OwnedHistoryData == null ? 0 : OwnedHistoryData.TotalLength,
                TotalEnergy = OwnedHistoryData == null ? 0 : OwnedHistoryData.TotalEnergy,
                TotalVipNum = OwnedHistoryData == null ? 0 : OwnedHistoryData.TotalVipNum,
                MaxVipTime = OwnedHistoryData == null ? 0 : OwnedHistoryData.MaxVipTime,
                TotalVipTime = OwnedHistoryData == null ? 0 : OwnedHistoryData.TotalVipTime,
                TotalKillVipNum = OwnedHistoryData == null ? 0 : OwnedHistoryData.TotalKillVipNum,
                TotalUseMagnetNum = OwnedHistoryData == null ? 0 : OwnedHistoryData.TotalUseMagnetNum,
                TotalUseMissileNum = OwnedHistoryData == null ? 0 : OwnedHistoryData.TotalUseMissileNum,
                TotalUseGhostNum = OwnedHistoryData == null ? 0 : OwnedHistoryData.TotalUseGhostNum,
                TotalUseEnergyDrainNum = OwnedHistoryData == null ? 0 : OwnedHistoryData.TotalUseEnergyDrainNum,
                TotalUseReverseDirectorNum = OwnedHistoryData == null ? 0 : OwnedHistoryData.TotalUseReverseDirectorNum,
                TotalEatAntidoteNum = OwnedHistoryData == null ? 0 : OwnedHistoryData.TotalEatAntidoteNum,
                TotalKillSurvivalNum = OwnedHistoryData == null ? 0 : OwnedHistoryData.TotalKillSurvivalNum,
                TotalCureInjectNum = OwnedHistoryData == null ? 0 : OwnedHistoryData.TotalCureInjectNum,
                MaxSurvivalTime = OwnedHistoryData == null ? 0 : OwnedHistoryData.MaxSurvivalTime,
                TotalSurvivalTime = OwnedHistoryData == null ? 0 : OwnedHistoryData.TotalSurvivalTime,
                TotalLeftTime = OwnedHistoryData == null ? 0 : OwnedHistoryData.TotalLeftTime,
                TotalBattleFirstNum = OwnedHistoryData == null ? 0 : OwnedHistoryData.TotalBattleFirstNum,

            };

            return result;
        }
        #endregion

        #region 关注好友
        /// <summary>
        /// 关注玩家处理
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        internal YouFollowerResultMessage StartYouFollowerRequest(YouFollowerRequestMessage request)
        {
            YouFollowerResultMessage result = new YouFollowerResultMessage();
            result.MessageId = request.MessageId;
            // The result carries this user's own id, not the followed id.
            result.UserId = UserId;
            result.R = YouFollowerResultMessage.Result.Ok;

            if (request.FollowerId == UserId)
            {
                result.R = YouFollowerResultMessage.Result.NoAllowFollowerSelf;
                return result;
            }

            // A non-empty FollowerName sets Tag to 1. The duplicate-follow check below then runs
            // only while Tag is still 0.
            if (!string.IsNullOrEmpty(request.FollowerName))
                result.Tag = 1;

            if (result.Tag == 0 && OwnedScData != null)
            {
                if (OwnedScData.FollowerDatas.Contains(request.FollowerId))
                {
                    result.R = YouFollowerResultMessage.Result.HaveFollower;
                    return result;
                }
            }
            return result;
        }

        /// <summary>
        /// Creates ScData on first use. It appends the id and raises FollowCount without checking
        /// for duplicates, which StartYouFollowerRequest handles on the unnamed path.
        /// </summary>
        internal void RefreshFollowerId(uint followerId)
        {
            if (OwnedScData == null)
            {
                OwnedScData = new ScData() { UserId = UserId };
            }

            OwnedScData.FollowCount++;
            OwnedScData.FollowerDatas.Add(followerId);

            if (OnChangeFollowerId != null)
                OnChangeFollowerId(OwnedScData, followerId);
        }


        /// <summary>
        /// 取消关注玩家处理
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        internal CancelFollowResultMessage StartCancelFollowRequest(CancelFollowRequestMessage request)
        {
            CancelFollowResultMessage result = new CancelFollowResultMessage();
            result.MessageId = request.MessageId;
            result.R = CancelFollowResultMessage.Result.Ok;

            if (UserId == request.FollowerId)
            {
                result.R = CancelFollowResultMessage.Result.NoAllowCancelFollowerSelf;
                return result;
            }

            // A null ScData means nothing has been followed, so it gets the same code as an id not
            // in the list.
            if (OwnedScData == null || !OwnedScData.FollowerDatas.Contains(request.FollowerId))
            {
                result.R = CancelFollowResultMessage.Result.HaveNotFollower;
                return result;
            }

            return result;
        }

        /// <summary>
        /// 刷新关注數據
        /// </summary>
        /// <param name="followerId"></param>
        internal void RefreshCancelFollowerId(uint followerId)
        {
            // Lowers FollowCount and drops the id from both FollowerDatas and FriendDatas.
            // FanDatas and FanCount are left as they are.
            if (OwnedScData == null)
            {
                OwnedScData = new ScData() { UserId = UserId };
            }

            OwnedScData.FollowCount--;
            OwnedScData.FollowerDatas.Remove(followerId);
            OwnedScData.FriendDatas.Remove(followerId);

            if (OnChangeCancelFollowerId != null)
                OnChangeCancelFollowerId(OwnedScData, followerId);
        }
        #endregion

        #region 獎牌郵件
        /// <summary>
        /// Ids of emails whose reward, read or delete action has been recorded. Each list is null
        /// until its first Refresh call, and the Start checks treat null as empty.
        /// </summary>
        internal List<uint> OwnedReawrdEmailData { get; set; }
        internal List<uint> OwnedReadEmailData { get; set; }
        internal List<uint> OwnedDeleteEmailData { get; set; }

        internal EmailSystemResultMessage StartEmailSystemRequestMessage(EmailSystemRequestMessage request)
        {
            // Only MessageId is filled in, so R keeps its default value.
            EmailSystemResultMessage result = new EmailSystemResultMessage() { MessageId = request.MessageId };

            return result;
        }

        internal TakenRewardEmailSystemResultMessage StartTakenRewardEmailSystemRequestMessage(TakenRewardEmailSystemRequestMessage request)
        {
            TakenRewardEmailSystemResultMessage result = new TakenRewardEmailSystemResultMessage() { MessageId = request.MessageId, R = TakenRewardEmailSystemResultMessage.Result.Ok };
            // An email's reward may be taken only once. A null list means no reward has been taken
            // yet.
            if (OwnedReawrdEmailData != null && OwnedReawrdEmailData.Contains(request.EmailId))
            {
                result.R = TakenRewardEmailSystemResultMessage.Result.HaveReceived;
                return result;
            }

            return result;
        }

        internal ReadEmailResultMessage StartReadEmailRequestMessage(ReadEmailRequestMessage request)
        {
            ReadEmailResultMessage result = new ReadEmailResultMessage() { MessageId = request.MessageId, R = ReadEmailResultMessage.Result.Ok };
            if (OwnedReadEmailData != null && OwnedReadEmailData.Contains(request.EmailId))
            {
                result.R = ReadEmailResultMessage.Result.HaveRead;
                return result;
            }

            return result;
        }

        internal DeleteEmailResultMessage StartDeleteEmailRequestMessage(DeleteEmailRequestMessage request)
        {
            DeleteEmailResultMessage result = new DeleteEmailResultMessage() { MessageId = request.MessageId, R = DeleteEmailResultMessage.Result.Ok };
            if (OwnedDeleteEmailData != null && OwnedDeleteEmailData.Contains(request.EmailId))
            {
                result.R = DeleteEmailResultMessage.Result.HaveDelete;
                return result;
            }

            return result;
        }

        internal AllTakenEmailRewardResultMessage StartAllTakenEmailRewardRequestMessage(AllTakenEmailRewardRequestMessage request)
        { 
            AllTakenEmailRewardResultMessage result = new AllTakenEmailRewardResultMessage() { MessageId = request.MessageId, R = AllTakenEmailRewardResultMessage.Result.Ok };

            // Only the presence of ids is checked. Ids that already had their reward taken are not
            // filtered out here.
            if (request.EmailIds == null || request.EmailIds.Length == 0)
            {
                result.R = AllTakenEmailRewardResultMessage.Result.NoId;
                return result;
            }

            return result;
        }

        internal void RefreshEmailRewardData(uint emailId)
        {
            if (OwnedReawrdEmailData == null)
                OwnedReawrdEmailData = new List<uint>();
            if (OwnedDeleteEmailData == null)
                OwnedDeleteEmailData = new List<uint>();
            if (OwnedReadEmailData == null)
                OwnedReadEmailData = new List<uint>();

            // Taking an email's reward also marks it deleted and read, so a rewarded email is
            // moved out of the mailbox. The reward, delete and read lists are created when
            // missing.
            OwnedReawrdEmailData.Add(emailId);
            // List.Add does not test for duplicates. Only the read list below is guarded with
            // Contains.
            OwnedDeleteEmailData.Add(emailId);


            if (!OwnedReadEmailData.Contains(emailId))
                OwnedReadEmailData.Add(emailId);

            if (OnChangeEmailReward != null)
                OnChangeEmailReward(emailId);
        }

        internal void RefreshEmailReadData(uint emailId)
        {
            if (OwnedReadEmailData == null)
                OwnedReadEmailData = new List<uint>();

            // Unlike the read step in RefreshEmailRewardData, this adds without Contains. Repeated
            // calls store the id again, and StartReadEmailRequestMessage already refuses an email
            // marked read.
            OwnedReadEmailData.Add(emailId);

            if (OnChangeEmailRead != null)
                OnChangeEmailRead(emailId);
        }

        internal void RefreshEmailDeleteData(uint emailId)
        {
            if (OwnedDeleteEmailData == null)
                OwnedDeleteEmailData = new List<uint>();

            // Added without a duplicate check. StartDeleteEmailRequestMessage is the step that
            // refuses an email already deleted.
            OwnedDeleteEmailData.Add(emailId);

            if (OnChangeEmailDelete != null)
                OnChangeEmailDelete(emailId);
        }
        #endregion

        #region 支付
        /// <summary>
        /// 购买道具
        /// </summary>
        /// <returns></returns>
        internal PayResultMessage StartPayRequestMessage(PayRequestMessage request)
        {
            // No field of the request is checked. The result is Ok whenever the method is called.
            PayResultMessage result = new PayResultMessage() { MessageId = request.MessageId, R = PayResultMessage.Result.Ok };
            return result;
        }

        internal PayInAppleResultMessage StartPayInAppleRequestMessage(PayInAppleRequestMessage request) 
        {
            PayInAppleResultMessage result = new PayInAppleResultMessage() { MessageId = request.MessageId, R = PayInAppleResultMessage.Result.Ok };
            return result;
        }

        internal ReceiptWithAppStoreResultMessage StartReceiptWithAppStoreRequestMessage(ReceiptWithAppStoreRequestMessage request)
        {
            ReceiptWithAppStoreResultMessage result = new ReceiptWithAppStoreResultMessage() { MessageId = request.MessageId, R = ReceiptWithAppStoreResultMessage.Result.Ok };
            // Only an empty or null receipt string is refused, with ReadJsonFail. The receipt is
            // not parsed here.
            if (string.IsNullOrEmpty(request.ReceiptData))
            {
                result.R = ReceiptWithAppStoreResultMessage.Result.ReadJsonFail;
                return result;
            }

            return result;
        }

        internal void RefreshPayData(PayData data)
        {

        }
        #endregion

        #region 金幣
        public OnChangeGold OnChangeGold { get; set; }
        /// <summary>
        /// Adding goes straight to GoldAmount. Subtracting clamps at zero, so 50 minus 80 gives 0.
        /// Each branch writes the property once, so OnChangeGold fires exactly once per call.
        /// </summary>
        internal void RefreshGoldAmount(uint amount, bool isAdd)
        {
            if (isAdd)
                GoldAmount += amount;
            else 
            {
                if (GoldAmount > amount)
                    GoldAmount -= amount;
                else
                    GoldAmount = 0;
            }
        }

        /// <summary>
        /// The setter fires OnChangeGold on every write, even when the value is the same.
        /// </summary>
        public uint GoldAmount
        {
            get { return m_userBaseData.Gold; }
            internal set
            {
                m_userBaseData.Gold = value;

                if (OnChangeGold != null)
                    OnChangeGold(value);
            }
        }
        #endregion

        #region 鑽石
        public OnChangeDiamond OnChangeDiamond { get; set; }
        /// <summary>
        /// Same rules as RefreshGoldAmount: subtraction stops at zero, and OnChangeDiamond fires
        /// once per call.
        /// </summary>
        internal void RefreshDiamondAmount(uint amount, bool isAdd)
        {
            if (isAdd)
                DiamondAmount += amount;
            else
            {
                if (DiamondAmount > amount)
                    DiamondAmount -= amount;
                else
                    DiamondAmount = 0;
            }
        }

        public uint DiamondAmount
        {
            get { return m_userBaseData.Diamond; }
            internal set
            {
                m_userBaseData.Diamond = value;

                if (OnChangeDiamond != null)
                    OnChangeDiamond(value);
            }
        }
        #endregion

        public string Channel
        {
            get { return m_userBaseData.Channel; }
            internal set { m_userBaseData.Channel = value; }
        }

        /// <summary>
        /// Held on the entry itself, not in UserBaseData, so SetUserData leaves it unchanged.
        /// </summary>
        public string Account { get; set; }

        public uint UserId
        {
            get { return m_userBaseData.Id; }
            internal set { m_userBaseData.Id = value; }
        }        

        public string PlayerName 
        {
            get { return m_userBaseData.PlayerName; }
            internal set { m_userBaseData.PlayerName = value; }
        }

        public OnChangePlayerData OnChangePlayerData { get; set; }
        /// <summary>
        /// Writes name and sex without validation, which lives in StartChangeNameRequest. The
        /// first-act counter rises only while OwnedFirstActData exists.
        /// </summary>
        internal void RefreshPlayerData(string name, uint sex)
        {
            PlayerName = name;
            Sex = sex;
            if (OnChangePlayerData != null)
                OnChangePlayerData(name, sex);

            if (OwnedFirstActData != null)
            {
                OwnedFirstActData.ChangeDataCount++;
                if (OnChangeFirstActChangeData != null)
                    OnChangeFirstActChangeData();
            }
        }

        public OnChangeSkinId OnChangeSkinId { get; set; }
        /// <summary>
        /// Goes through the SkinId property so OnChangeSkinId fires.
        /// </summary>
        internal void RefreshSkinId(string skinId)
        {
            SkinId = skinId;
        }

        public string SkinId
        {
            get { return m_userBaseData.SkinId; }
            internal set 
            { 
                m_userBaseData.SkinId = value;
                if (OnChangeSkinId != null)
                    OnChangeSkinId(value);
            }
        }

        public OnChangeExp OnChangeExp { get; set; }
        /// <summary>
        /// Total experience. RefreshLevelExp keeps it no higher than DataConfig.Instance.MaxExp and
        /// derives Level and RealExp from it.
        /// </summary>
        internal uint Exp
        {
            get { return m_userBaseData.Exp; }
            set 
            { 
                m_userBaseData.Exp = value; 
                if (OnChangeExp != null)
                    OnChangeExp(value);
            }
        }
        

        //實際的蛇的經驗值
        public uint RealExp
        {
            get { return m_userBaseData.RealExp; }
            set { m_userBaseData.RealExp = value; }
        }

        public OnChangeLevel OnChangeLevel { get; set; }
        public uint Level
        {
            get { return m_userBaseData.Level; }
            set 
            { 
                m_userBaseData.Level = value;
                if (OnChangeLevel!=null)
                    OnChangeLevel(value);
            }
        }

        /// <summary>
        /// Adds experience up to the pool limit, then recomputes level and in-level experience.
        /// With MaxExp 1000 and Exp 950, adding 100 gives 1050, which is stored as 1000.
        /// </summary>
        internal void RefreshLevelExp(uint exp)
        {
            //全部等級滿了，就不處理
            if (Exp >= DataConfig.Instance.MaxExp)
                return;

            uint currentExp = Exp;
            currentExp += exp;

            //如果當前獲取的經驗大於經驗池，那麼就等于經驗池
            if (currentExp >= DataConfig.Instance.MaxExp)
                currentExp = DataConfig.Instance.MaxExp;

            //設置當前經驗
            Exp = currentExp;
            uint level;
            // RealExp is written through the field, so no callback fires for it. OnChangeExp fired
            // just before, when Exp was set.
            DataConfig.GetLevelExp(Exp, out level, out m_userBaseData.RealExp);
            // Level is written only when it differs, so OnChangeLevel fires only on an actual
            // level change.
            if (level != Level)//如果等級變化
                Level = level;
        }

        //當前經驗百分比
        public float Progress
        {
            get 
            {
                ExpTemplate expTemplate = DataConfig.Instance.ExpTemplates[(int)Level - 1]; 
                if (expTemplate.MaxExp == 0)//已经到头了
                    return 1;
                // With RealExp 30 and the level's MaxExp 120, the result is 0.25.
                return ((float)RealExp) / ((float)expTemplate.MaxExp); 
            }
        }

        public uint Sex
        {
            get { return m_userBaseData.Sex; }
            internal set { m_userBaseData.Sex = value; }
        }

        public OnChangeTicket OnChangeTicket { get; set; }
        /// <summary>
        /// Unlike gold and diamonds, the setter is public. Any write fires OnChangeTicket.
        /// </summary>
        public uint Tickets
        {
            get { return m_userBaseData.Ticket; }
            set 
            { 
                m_userBaseData.Ticket = value;
                if (OnChangeTicket != null)
                    OnChangeTicket(value);
            }
        }

        /// <summary>
        /// Subtracting more tickets than held leaves 0, for example 5 minus 8.
        /// </summary>
        internal void RefreshTicketAmount(uint amount, bool isAdd) 
        {
            if (isAdd)
                Tickets += amount;
            else
            {
                if (Tickets > amount)
                    Tickets -= amount;
                else
                    Tickets = 0;
            }
        }

        /// <summary>
        /// Keyed by drop item template id. A key present means at least one unit is held.
        /// </summary>
        public Dictionary<uint, DropItemData> OwnedDropItemData { get; internal set; }

        public SignData OwnedSignData { get; internal set; }

        public HistoryData OwnedHistoryData { get; internal set; }

        public Dictionary<uint, AchievementData> OwnedAchievementData { get; internal set; }

        internal ScData OwnedScData { get; set; }

        internal List<PayData> OwnedPayDatas { get; set; }

        public ClientData OwnedClientData { get; internal set; }

        public OnChangeDropItemId OnChangeDropItemId { get; set; }

        public OnChangeSign OnChangeSign { get; set; }

        public OnChangeSignAccumulate OnChangeSignAccumulate { get; set; }

        public OnChangeClearSignData OnChangeClearSignData { get; set; }

        public OnChangeGetAchievement OnChangeGetAchievement { get; set; }

        public OnChangeTakeRewardAchievement OnChangeTakeRewardAchievement { get; set; }

        public OnChangeFollowerId OnChangeFollowerId { get; set; }

        public OnChangeCancelFollowerId OnChangeCancelFollowerId { get; set; }

        public OnChangeEmailReward OnChangeEmailReward { get; set; }

        public OnChangeEmailRead OnChangeEmailRead { get; set; }

        public OnChangeEmailDelete OnChangeEmailDelete { get; set; }

        /// <summary>
        /// Total points, kept at 0 or above by RefreshPoints. Each write fires OnChangePoints.
        /// </summary>
        public int Points 
        {
            get { return m_userBaseData.Points; }
            internal set 
            { 
                m_userBaseData.Points = value;
                if(OnChangePoints != null)
                    OnChangePoints(value);
            }
        }

        /// <summary>
        /// The three bucket dictionaries must be non-null before RefreshPoints. Old keys are never
        /// removed here, so buckets accumulate over time.
        /// </summary>
        internal Dictionary<string, PointsDayData> OwnedPointsDayData { get; set; }

        internal Dictionary<string, PointsMonthData> OwnedPointsMonthData { get; set; }

        internal Dictionary<int, PointsWeekData> OwnedPointsWeekData { get; set; }

        internal OnChangePoints OnChangePoints { get; set; }

        internal OnChangeDateTimePoints OnChangeDateTimePoints { get; set; }

        /// <summary>
        /// point may be negative. The total, day, month and week counts are each clamped at zero
        /// separately. With Points 10, today's count 3 and point -5, the result is Points 5 and a
        /// day count of 0. OnChangeDateTimePoints fires once at the end with all three period
        /// values.
        /// </summary>
        internal void RefreshPoints(int point)
        {
            //总积分
            int totalPoint = Points + point;
            Points = FMathf.Max(0, totalPoint);

            int dayPoint = 0;
            string time = TimeHelper.ToYMD(DateTime.Now);
            PointsDayData dayData;
            // The first change on a new day creates that day's bucket with Count 0 before the
            // point is applied.
            if (!OwnedPointsDayData.TryGetValue(time, out dayData))
            {
                dayData = new PointsDayData(UserId, time);
                OwnedPointsDayData.Add(time, dayData);
            }

            int dayCount = dayData.Count + point;
            dayData.Count = FMathf.Max(0, dayCount);
            dayPoint = dayData.Count;

            int monthPoint = 0;
            string monthTime = TimeHelper.ToYM(DateTime.Now);
            PointsMonthData monthData;
            if (!OwnedPointsMonthData.TryGetValue(monthTime, out monthData))
            {
                monthData = new PointsMonthData(UserId, monthTime);
                OwnedPointsMonthData.Add(monthTime, monthData);
            }

            int monthCount = monthData.Count + point;
            monthData.Count = FMathf.Max(0, monthCount);
            monthPoint = monthData.Count;

            int weekPoint = 0;
            int weekId = TimeHelper.ToWeekId();
            PointsWeekData weekData;
            if (!OwnedPointsWeekData.TryGetValue(weekId, out weekData))
            {
                weekData = new PointsWeekData(UserId, weekId);
                OwnedPointsWeekData.Add(weekId, weekData);
            }

            int weekCount = weekData.Count + point;
            weekData.Count = FMathf.Max(0, weekCount);
            weekPoint = weekData.Count;

            if (OnChangeDateTimePoints != null)
                OnChangeDateTimePoints(dayPoint, monthPoint, weekPoint);
        }

        /// <summary>
        /// While this is null, RefreshPlayerData skips the change-data count and its callback.
        /// </summary>
        internal FirstActData OwnedFirstActData { get; set; }

        internal OnChangeFirstActChangeData OnChangeFirstActChangeData { get; set; }

        internal OnChangeFirstActPaid OnChangeFirstActPaid { get; set; }
    }
}
