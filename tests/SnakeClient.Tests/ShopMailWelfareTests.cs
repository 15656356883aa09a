/*
 * Tests drive the client from login through the same click handlers the panels' buttons call, then
 * check the client's copy of the user entry against the server's stored entry. Progress only
 * happens inside run.StepUntil, which keeps stepping until its condition returns something
 * non-null and then hands that value back; this is why conditions are written as "test ? value :
 * null". Server state is read through Alter, and private panel fields through reflection. Every
 * test creates its own ClientRun in a using block, logs in a fresh account, and ends by failing on
 * any logged exception.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Garderobe and shop, mail, welfare sign, achievements, activity and pay, from the main status
/// screen through the program's processes and panels against the server stand-in.
/// </summary>
public class ShopMailWelfareTests
{
    /// <summary>
    /// Reads a non-public instance field by reflection and casts it to T. If the name does not
    /// match, GetField returns null and GetValue throws NullReferenceException. A private field
    /// declared on a base class is not found by this lookup.
    /// </summary>
    static T Field<T>(object o, string name)
    {
        return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
    }

    /// <summary>The active widgets of type T under root that a grid or list has filled.</summary>
    static T[] Widgets<T>(Component root, Func<T, object> content) where T : Component
    {
        // GetComponentsInChildren without an argument returns only active objects, including root
        // itself. Cells whose content selector gives null are dropped, so the result holds only
        // cells that carry data.
        return root.GetComponentsInChildren<T>().Where(w => content(w) != null).ToArray();
    }

    static void NoExceptions(ClientRun run)
    {
        // Collects every log line that starts with "Exception". All of them are joined into the
        // failure message, so one failing run shows every exception at once.
        var bad = run.Log.Where(l => l.StartsWith("Exception")).ToList();
        Assert.True(bad.Count == 0, string.Join("\n", bad));
    }

    static T ServerValue<T>(ClientRun run, string account, Func<DevCommon.Snake.User.UserEntry, T> read)
    {
        // Alter is used here only to read. The callback copies the read result into the captured
        // local, so this relies on Alter running the callback before it returns; otherwise
        // default(T) comes back.
        T value = default(T);
        run.Server.Alter(account, e => value = read(e));
        return value;
    }

    [Fact]
    public void MailListReadTakeOneDeleteAndTakeAll()
    {
        using (var run = new ClientRun())
        {
            var main = run.LogIn("mailer");
            // The operator's console lines: to one account, with and without a reward, and to all.
            var console = new System.IO.StringWriter();
            // The last line goes to an account that does not exist, so the console's output must
            // end with the report for that name. The mail to "*" reaches this account as well.
            run.Server.RunConsole(new System.IO.StringReader("mail|mailer|Notice|No reward here.\nmail|mailer|Gift|Some gold.|1|200\nmail|*|Ticket|For all.|3\nmail|nobody|Lost|No one.\n"), console);
            Assert.EndsWith("no account nobody", console.ToString().Trim());
            main.OnClickMailBtn();
            var panel = run.StepUntil(() => ClientRun.Shown<MailPanel>());
            var count = Field<Text>(panel, "m_numText");
            Func<string, MailDataItem> mail = title => Widgets<MailDataItem>(panel, w => w.ContentData).FirstOrDefault(w => w.ContentData.EmailMessage.Title == title);
            // The count is four: the account's Welcome mail plus the three console mails that
            // reached it. The mail sent to the unknown account adds nothing.
            Assert.Equal("4/100", count.text);
            Assert.NotNull(mail("Welcome"));

            // Read: the info panel opens, the server marks it read, the item shows it.
            var welcome = mail("Welcome");
            Assert.False(welcome.ContentData.Readed);
            welcome.OnClickSeeBtn();
            var info = run.StepUntil(() => ClientRun.Shown<MailInfoPanel>());
            // The read flag changes only after the server answers, so the test waits on the item's
            // own data rather than on the info panel opening.
            run.StepUntil(() => welcome.ContentData.Readed ? welcome : null);
            // The server records the read in OwnedReadEmailData, which holds exactly the one mail
            // read so far.
            Assert.Equal(1, ServerValue(run, "mailer", e => e.OwnedReadEmailData.Count));

            // Take the welcome reward.
            info.OnClickGet();
            // Taking a reward removes the mail from the list, so the count drops from 4 to 3 and
            // serves as the signal that the answer arrived.
            run.StepUntil(() => count.text == "3/100" ? count : null);
            Assert.Equal(1000u, Client.Main.Instance.User.Entry.GoldAmount);
            Assert.Equal(1000u, ServerValue(run, "mailer", e => e.GoldAmount));

            // Delete the mail without reward.
            var notice = mail("Notice").ContentData.EmailMessage.Id;
            mail("Notice").OnClickSeeBtn();
            run.StepUntil(() => ClientRun.Shown<MailInfoPanel>());
            // info still refers to the panel first shown, so these steps rely on the same
            // MailInfoPanel object being reused for the next mail.
            info.OnClickDel();
            run.StepUntil(() => count.text == "2/100" ? count : null);
            Assert.Null(mail("Notice"));
            Assert.True(ServerValue(run, "mailer", e => e.OwnedDeleteEmailData.Contains(notice)));

            // A mail with a reward is not deleted.
            mail("Gift").OnClickSeeBtn();
            run.StepUntil(() => ClientRun.Shown<MailInfoPanel>());
            info.OnClickDel();
            var box = run.StepUntil(() => ClientRun.Shown<UIMessageBox>());
            Assert.Equal("有奖励的邮件不能删除", BoxText(box));
            // Dismissing the refusal leaves the list untouched, and the count stays at 2.
            box.Button_0_Click();
            Assert.Equal("2/100", count.text);

            // Take all the rewards left.
            panel.OnClickOneKeyGet();
            // Taking all clears both remaining mails, Gift and Ticket, so the count goes from 2 to
            // 0.
            run.StepUntil(() => count.text == "0/100" ? count : null);
            // 1000 gold from the welcome mail plus 200 from the gift gives 1200.
            Assert.Equal(1200u, ServerValue(run, "mailer", e => e.GoldAmount));
            Assert.Equal(1u, ServerValue(run, "mailer", e => e.Tickets));
            // The server values are already final here, but the client's copy may still lag, so
            // the test steps until it shows 1200 too.
            run.StepUntil(() => Client.Main.Instance.User.Entry.GoldAmount == 1200u ? count : null);
            panel.OnClickClose();
            run.StepUntil(() => ClientRun.Shown<MainStatusPanel>());
            NoExceptions(run);
        }
    }

    /// <summary>Takes the welcome mail's gold through the mail screen.</summary>
    static void TakeWelcomeGold(ClientRun run, MainStatusPanel main)
    {
        // Tests that buy skins need this gold, because a fresh account starts with none: the poor
        // account's server gold stays 0.
        main.OnClickMailBtn();
        var panel = run.StepUntil(() => ClientRun.Shown<MailPanel>());
        panel.OnClickOneKeyGet();
        run.StepUntil(() => Client.Main.Instance.User.Entry.GoldAmount > 0 ? panel : null);
        panel.OnClickClose();
        // Waits until the mail panel is gone, so the caller's next button press happens on the
        // main screen.
        run.StepUntil(() => ClientRun.Shown<MailPanel>() == null ? main : null);
    }

    static GarderobeCommodity Commodity(GarderobePanel panel, string name)
    {
        // Returns the first filled garderobe cell with that commodity name, or null if the current
        // tab lists none.
        return Widgets<GarderobeCommodity>(panel, w => w.ContentData).FirstOrDefault(w => w.ContentData.CommodityName == name);
    }

    /// <summary>The message box a refusal or a question opens, with its text.</summary>
    static string BoxText(UIMessageBox box)
    {
        // m_message is private, so the box text is read through Field.
        return Field<TaggedText>(box, "m_message").text;
    }

    [Fact]
    public void GarderobeListsSkinsBuysWearsAndRemoves()
    {
        using (var run = new ClientRun())
        {
            var main = run.LogIn("dresser");
            // The blue skin costs 500, so this account needs the 1000 welcome gold first.
            TakeWelcomeGold(run, main);
            main.ChangeSnakeSkinShowState();
            var panel = run.StepUntil(() => ClientRun.Shown<GarderobePanel>());
            // The four skins of ShopItemTemplate, none owned.
            Assert.Equal(new[] { "Blue", "Red", "Tiger", "Dragon" }, Widgets<GarderobeCommodity>(panel, w => w.ContentData).Select(w => w.ContentData.CommodityName).ToArray());
            Assert.Equal(0, panel.SkinCount);
            var blue = Commodity(panel, "Blue");
            Assert.Equal(GarderobeCommodity.Status.Buy, blue.ContentData.Status);

            // Buy the blue skin for its 500 gold: confirm, the server takes the gold.
            blue.OnClickBuyBtn();
            // The buy click first asks for confirmation; Button_1 accepts it.
            run.StepUntil(() => ClientRun.Shown<UIMessageBox>()).Button_1_Click();
            // A bought skin's status changes from Buy to Use, and that change is the signal that
            // the server confirmed the purchase.
            run.StepUntil(() => blue.ContentData.Status == GarderobeCommodity.Status.Use ? blue : null);
            Assert.Equal(1, panel.SkinCount);
            // 1000 minus the 500 price leaves 500, on both the client and the server.
            Assert.Equal(500u, Client.Main.Instance.User.Entry.GoldAmount);
            Assert.Equal(500u, ServerValue(run, "dresser", e => e.GoldAmount));
            Assert.True(ServerValue(run, "dresser", e => e.OwnedDropItemData.ContainsKey(12)));

            // Wear it, then take it off.
            blue.OnClickUseBtn();
            // Wearing the skin moves its status to Remove; taking it off returns it to Use.
            run.StepUntil(() => blue.ContentData.Status == GarderobeCommodity.Status.Remove ? blue : null);
            Assert.Equal("1002", ServerValue(run, "dresser", e => e.SkinId));
            Assert.Equal("1002", Client.Main.Instance.User.Entry.SkinId);
            blue.OnClickRemoveBtn();
            run.StepUntil(() => blue.ContentData.Status == GarderobeCommodity.Status.Use ? blue : null);
            // After removal the server keeps no skin id for the account.
            Assert.Null(ServerValue(run, "dresser", e => e.SkinId));

            // The gold tab lists the currency offers.
            panel.OnTagClick(new GameObject("Gold"));
            Assert.NotNull(Commodity(panel, "1000 Gold"));
            panel.OnClickClose();
            run.StepUntil(() => ClientRun.Shown<MainStatusPanel>());
            NoExceptions(run);
        }
    }

    [Fact]
    public void BuyingWithTooLittleGoldIsRefused()
    {
        using (var run = new ClientRun())
        {
            // This account never takes its welcome mail, so it buys with 0 gold.
            var main = run.LogIn("poor");
            main.ChangeSnakeSkinShowState();
            var panel = run.StepUntil(() => ClientRun.Shown<GarderobePanel>());
            var dragon = Commodity(panel, "Dragon");
            dragon.OnClickBuyBtn();
            run.StepUntil(() => ClientRun.Shown<UIMessageBox>()).Button_1_Click();
            // The confirmation box shown first is also a UIMessageBox, so the wait matches on the
            // refusal text to skip it.
            var box = run.StepUntil(() => ClientRun.Shown<UIMessageBox>() is UIMessageBox b && BoxText(b) == "金币不足" ? b : null);
            Assert.Equal(GarderobeCommodity.Status.Buy, dragon.ContentData.Status);
            // A refused purchase changes nothing: the item is not owned and the gold stays 0.
            Assert.False(ServerValue(run, "poor", e => e.OwnedDropItemData.ContainsKey(15)));
            Assert.Equal(0u, ServerValue(run, "poor", e => e.GoldAmount));
            NoExceptions(run);
        }
    }

    /// <summary>An account a test sets up on the server before it logs in (with the harness's password).</summary>
    static void Account(ClientRun run, string account, Action<DevCommon.Snake.User.UserEntry> change)
    {
        // Registering and altering before LogIn means the client receives the changed entry when
        // it logs in.
        run.Server.Register(account, ClientRun.Password);
        run.Server.Alter(account, change);
    }

    static SignDayItem[] Days(WelfarePanel panel)
    {
        // Only sign-day cells with Data set count as days.
        return Widgets<SignDayItem>(panel, d => d.Data);
    }

    [Fact]
    public void WelfareSignsToday()
    {
        using (var run = new ClientRun())
        {
            var main = run.LogIn("signer");
            main.OnClickSignBtn();
            var panel = run.StepUntil(() => ClientRun.Shown<WelfarePanel>());
            // Single fails if there are zero or several unsigned days, so a fresh account must
            // offer exactly one, day 1.
            var today = Days(panel).Single(d => d.Data.ReceiveStage == SignDayItem.ReceiveStage.UnReceived);
            Assert.Equal(1, today.Data.NumDay);
            today.OnClickReceiveBtn();
            run.StepUntil(() => today.Data.ReceiveStage == SignDayItem.ReceiveStage.Received ? today : null);
            Assert.Equal(1, ServerValue(run, "signer", e => (int)e.OwnedSignData.OnlineDay));
            // The account starts with no gold, so its gold equals the signed day's Num.
            Assert.Equal(today.Data.Num, ServerValue(run, "signer", e => e.GoldAmount));
            Assert.Equal(1, Client.Main.Instance.User.Entry.OwnedSignData.OnlineDay);

            // Back on the screen later the same day: nothing left to sign.
            panel.OnClickClose();
            // Waits until the panel is closed before reopening it, so the reopened panel is built
            // from the updated entry.
            run.StepUntil(() => ClientRun.Shown<WelfarePanel>() == null ? main : null);
            main.OnClickSignBtn();
            panel = run.StepUntil(() => ClientRun.Shown<WelfarePanel>());
            Assert.DoesNotContain(Days(panel), d => d.Data.ReceiveStage == SignDayItem.ReceiveStage.UnReceived);
            NoExceptions(run);
        }
    }

    [Fact]
    public void SigningTwiceTheSameDayIsRefused()
    {
        using (var run = new ClientRun())
        {
            var main = run.LogIn("twice");
            // The account signs today elsewhere (another device) after this client logged in.
            run.Server.Alter("twice", e => { e.OwnedSignData.OnlineDay = 1; e.OwnedSignData.LastTakenDateTime = DateTime.Now.Date; });
            main.OnClickSignBtn();
            var panel = run.StepUntil(() => ClientRun.Shown<WelfarePanel>());
            var today = Days(panel).Single(d => d.Data.ReceiveStage == SignDayItem.ReceiveStage.UnReceived);
            today.OnClickReceiveBtn();
            // The server refuses the second sign. The client must keep the day unsigned, and the
            // server must keep OnlineDay at 1 and gold at 0.
            run.StepUntil(() => ClientRun.Shown<UIMessageBox>() is UIMessageBox b && BoxText(b) == "已经领取过了" ? b : null);
            Assert.Equal(SignDayItem.ReceiveStage.UnReceived, today.Data.ReceiveStage);
            Assert.Equal(1, ServerValue(run, "twice", e => (int)e.OwnedSignData.OnlineDay));
            Assert.Equal(0u, ServerValue(run, "twice", e => e.GoldAmount));
            NoExceptions(run);
        }
    }

    [Fact]
    public void WelfareTakesTheAccumulatedSignReward()
    {
        using (var run = new ClientRun())
        {
            // Seven days signed this month, the last today.
            Account(run, "loyal", e => { e.OwnedSignData.OnlineDay = 7; e.OwnedSignData.LastTakenDateTime = DateTime.Now.Date; });
            // The account was prepared with seven signed days, the last one today.
            var main = run.LogIn("loyal");
            main.OnClickSignBtn();
            var panel = run.StepUntil(() => ClientRun.Shown<WelfarePanel>());
            var sign = panel.GetComponentInChildren<SignItem>();
            // m_accumulateOneDay is the cell for the seven-day accumulated reward.
            var seventh = Field<SignDayItem>(sign, "m_accumulateOneDay");
            Assert.Equal(7, seventh.Data.NumDay);
            Assert.Equal(SignDayItem.ReceiveStage.UnReceived, seventh.Data.ReceiveStage);
            sign.OnClickReceiveBtnOne();
            run.StepUntil(() => seventh.Data.ReceiveStage == SignDayItem.ReceiveStage.Received ? seventh : null);
            // The taken accumulated reward is stored on the server as the day count 7 in
            // AccumulateDays.
            Assert.Contains((byte)7, ServerValue(run, "loyal", e => e.OwnedSignData.AccumulateDays.ToArray()));
            // The small pack: 100 gold and 5 diamonds.
            Assert.Equal(100u, ServerValue(run, "loyal", e => e.GoldAmount));
            // 5 diamonds on the server, with the gold also shown on the client.
            Assert.Equal(5u, ServerValue(run, "loyal", e => e.DiamondAmount));
            Assert.Equal(100u, Client.Main.Instance.User.Entry.GoldAmount);
            NoExceptions(run);
        }
    }

    [Fact]
    public void AchievementsListedAndAReachedOneRewarded()
    {
        using (var run = new ClientRun())
        {
            // One battle played, set before login, is enough to reach the first achievement.
            Account(run, "veteran", e => e.OwnedHistoryData.TotalBattleNum = 1);
            var main = run.LogIn("veteran");
            // The login data already flags that an achievement reward is waiting.
            Assert.True(Client.Main.Instance.User.Entry.OwnedClientData.IsAchieveReward);
            main.OnClickAchiBtn();
            var panel = run.StepUntil(() => ClientRun.Shown<WelfarePanel>());
            var achi = panel.AchiItem;
            // One row for each category, the reached one first.
            var rows = run.StepUntil(() => Widgets<AchiDataItem>(achi, a => a.ContentData) is AchiDataItem[] r && r.Length == 5 ? r : null);
            var rookie = rows[0];
            Assert.Equal("Rookie", rookie.ContentData.achievementTemplate.Name);
            Assert.Equal(AchiDataItem.ReceiveStage.UnReceived, rookie.ContentData.ReceiveStage);
            // Every row after the first is not yet reachable.
            Assert.All(rows.Skip(1), r => Assert.Equal(AchiDataItem.ReceiveStage.DoNotReceive, r.ContentData.ReceiveStage));

            rookie.OnClickReceiveBtn();
            // The wait is on the client's copy of the achievement, and the server's copy is
            // checked afterwards.
            run.StepUntil(() => Client.Main.Instance.User.Entry.OwnedAchievementData[101].TakenReward ? rookie : null);
            Assert.True(ServerValue(run, "veteran", e => e.OwnedAchievementData[101].TakenReward));
            Assert.Equal(100u, ServerValue(run, "veteran", e => e.GoldAmount));
            // The row moves on to the category's next achievement.
            run.StepUntil(() => rookie.ContentData.achievementTemplate.Name == "Regular" ? rookie : null);
            NoExceptions(run);
        }
    }

    [Fact]
    public void ActivityOpensAndGoesToTheBattle()
    {
        using (var run = new ClientRun())
        {
            // A concurrent queue lets the server's log callback add lines while the test reads
            // them.
            var log = new System.Collections.Concurrent.ConcurrentQueue<string>();
            run.Server.Log = log.Enqueue;
            var main = run.LogIn("active");
            main.OnClickActivityBtn();
            var panel = run.StepUntil(() => ClientRun.Shown<ActivityPanel>());
            panel.OnClickClose();
            // The panel is closed and reopened to check that it can be shown a second time.
            run.StepUntil(() => ClientRun.Shown<ActivityPanel>() == null ? main : null);
            main.OnClickActivityBtn();
            panel = run.StepUntil(() => ClientRun.Shown<ActivityPanel>());
            // Go takes the first active (free): the main screen connects to the battle server.
            panel.OnClickGo();
            // StepUntil returns the first server log line naming the connect-result message, or
            // keeps stepping while there is none.
            run.StepUntil(() => log.FirstOrDefault(l => l.Contains("ConnectBattleServerResultMessage")));
            NoExceptions(run);
        }
    }

    [Fact]
    public void WebSignPageOpensAndCloses()
    {
        using (var run = new ClientRun())
        {
            var main = run.LogIn("webber");
            main.OnClickPointsExchange();
            var panel = run.StepUntil(() => ClientRun.Shown<UniWebViewPanel>());
            // The client logs the URL it opens in the web view, and the test takes it from there.
            var url = run.StepUntil(() => run.Log.FirstOrDefault(l => l.Contains("goSignIn?userId=")));
            Assert.Contains("http://127.0.0.1:8080/point/goSignIn", url);
            Assert.Contains("nickName=" + Client.Main.Instance.User.Entry.PlayerName, url);
            // The back-end's page: the player's name and points for the login key, a refusal for another.
            url = url.Substring(url.IndexOf("http://", StringComparison.Ordinal));
            // UTF-8 decoding keeps the player's name intact for the comparison with the page.
            using (var web = new System.Net.WebClient { Encoding = System.Text.Encoding.UTF8 })
            {
                var page = web.DownloadString(url);
                Assert.Contains(Client.Main.Instance.User.Entry.PlayerName + "</h1><p>Points: 0</p>", page);
                // Changing mcKey makes the key no longer match the login, and the page answers
                // with a refusal.
                Assert.Contains("refused", web.DownloadString(url.Replace("mcKey=", "mcKey=x")));
            }
            panel.QuitEvent();
            run.StepUntil(() => ClientRun.Shown<UniWebViewPanel>() == null ? main : null);
            NoExceptions(run);
        }
    }

    [Fact]
    public void PayReachesTheServerAndTheNativePayAnswersUnpaid()
    {
        using (var run = new ClientRun())
        {
            var main = run.LogIn("payer");
            // The diamond button opens the garderobe on its offers, where "60 Diamonds" is a Pay
            // item.
            main.OnDiamondAdditionEvent();
            var panel = run.StepUntil(() => ClientRun.Shown<GarderobePanel>());
            var diamonds = Commodity(panel, "60 Diamonds");
            Assert.Equal(GarderobeCommodity.Status.Pay, diamonds.ContentData.Status);
            diamonds.OnClickPayBtn();
            var box = run.StepUntil(() => ClientRun.Shown<UIPayBox>());
            // The price is shown with ￥ and two decimals, for example 6 becomes "￥6.00".
            Assert.Equal("￥" + diamonds.ContentData.PayMoney.ToString("0.00"), Field<Text>(box, "m_money").text);
            // The WeChat toggle is private, so it is switched on through Field before confirming.
            Field<Toggle>(box, "m_weChat").isOn = true;
            box.Button_0_Click();
            // The server makes the order, Main.OpenPay hands it to the native pay, which answers unpaid.
            run.StepUntil(() => run.Log.FirstOrDefault(l => l.Contains("openPay(WX token") && l.Contains("unpaid")));
            // An empty callback is reported as a failed payment.
            Client.Main.Instance.OnPayCallback("");
            run.StepUntil(() => run.Log.FirstOrDefault(l => l.Contains("payResult : Fail")));

            // The in-app pay (the iOS branch) goes the same way.
            Client.Main.Instance.StartInAppPay(1);
            // The count covers both openPay calls, the earlier WeChat one and this in-app one, so
            // it waits for exactly two.
            run.StepUntil(() => run.Log.Count(l => l.Contains("openPay(") && l.Contains("unpaid")) == 2 ? "" : null);

            // A receipt the native side might hand back is checked by the server, which can't verify it.
            Client.Main.Instance.OnPayCallback("receipt");
            run.StepUntil(() => ClientRun.Shown<UIMessageBox>() is UIMessageBox b && BoxText(b) == "无法验证收据" ? b : null);
            // A receipt that is not verified adds no diamonds on either side.
            Assert.Equal(0u, Client.Main.Instance.User.Entry.DiamondAmount);
            Assert.Equal(0u, ServerValue(run, "payer", e => e.DiamondAmount));
            NoExceptions(run);
        }
    }
}
