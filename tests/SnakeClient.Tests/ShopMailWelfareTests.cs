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
    static T Field<T>(object o, string name)
    {
        return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
    }

    /// <summary>The active widgets of type T under root that a grid or list has filled.</summary>
    static T[] Widgets<T>(Component root, Func<T, object> content) where T : Component
    {
        return root.GetComponentsInChildren<T>().Where(w => content(w) != null).ToArray();
    }

    static void NoExceptions(ClientRun run)
    {
        var bad = run.Log.Where(l => l.StartsWith("Exception")).ToList();
        Assert.True(bad.Count == 0, string.Join("\n", bad));
    }

    static T ServerValue<T>(ClientRun run, string account, Func<DevCommon.Snake.User.UserEntry, T> read)
    {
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
            run.Server.SendMail("mailer", "Notice", "No reward here.", 0, 0);
            run.Server.SendMail("mailer", "Gift", "Some gold.", 1, 200);
            main.OnClickMailBtn();
            var panel = run.StepUntil(() => ClientRun.Shown<MailPanel>());
            var count = Field<Text>(panel, "m_numText");
            Func<string, MailDataItem> mail = title => Widgets<MailDataItem>(panel, w => w.ContentData).FirstOrDefault(w => w.ContentData.EmailMessage.Title == title);
            Assert.Equal("3/100", count.text);
            Assert.NotNull(mail("Welcome"));

            // Read: the info panel opens, the server marks it read, the item shows it.
            var welcome = mail("Welcome");
            Assert.False(welcome.ContentData.Readed);
            welcome.OnClickSeeBtn();
            var info = run.StepUntil(() => ClientRun.Shown<MailInfoPanel>());
            run.StepUntil(() => welcome.ContentData.Readed ? welcome : null);
            Assert.Equal(1, ServerValue(run, "mailer", e => e.OwnedReadEmailData.Count));

            // Take the welcome reward.
            info.OnClickGet();
            run.StepUntil(() => count.text == "2/100" ? count : null);
            Assert.Equal(1000u, Client.Main.Instance.User.Entry.GoldAmount);
            Assert.Equal(1000u, ServerValue(run, "mailer", e => e.GoldAmount));

            // Delete the mail without reward.
            var notice = mail("Notice").ContentData.EmailMessage.Id;
            mail("Notice").OnClickSeeBtn();
            run.StepUntil(() => ClientRun.Shown<MailInfoPanel>());
            info.OnClickDel();
            run.StepUntil(() => count.text == "1/100" ? count : null);
            Assert.Null(mail("Notice"));
            Assert.True(ServerValue(run, "mailer", e => e.OwnedDeleteEmailData.Contains(notice)));

            // Take all the rewards left.
            panel.OnClickOneKeyGet();
            run.StepUntil(() => count.text == "0/100" ? count : null);
            Assert.Equal(1200u, ServerValue(run, "mailer", e => e.GoldAmount));
            run.StepUntil(() => Client.Main.Instance.User.Entry.GoldAmount == 1200u ? count : null);
            panel.OnClickClose();
            run.StepUntil(() => ClientRun.Shown<MainStatusPanel>());
            NoExceptions(run);
        }
    }

    /// <summary>Takes the welcome mail's gold through the mail screen.</summary>
    static void TakeWelcomeGold(ClientRun run, MainStatusPanel main)
    {
        main.OnClickMailBtn();
        var panel = run.StepUntil(() => ClientRun.Shown<MailPanel>());
        panel.OnClickOneKeyGet();
        run.StepUntil(() => Client.Main.Instance.User.Entry.GoldAmount > 0 ? panel : null);
        panel.OnClickClose();
        run.StepUntil(() => ClientRun.Shown<MailPanel>() == null ? main : null);
    }

    static GarderobeCommodity Commodity(GarderobePanel panel, string name)
    {
        return Widgets<GarderobeCommodity>(panel, w => w.ContentData).FirstOrDefault(w => w.ContentData.CommodityName == name);
    }

    /// <summary>The message box a refusal or a question opens, with its text.</summary>
    static string BoxText(UIMessageBox box)
    {
        return Field<TaggedText>(box, "m_message").text;
    }

    [Fact]
    public void GarderobeListsSkinsBuysWearsAndRemoves()
    {
        using (var run = new ClientRun())
        {
            var main = run.LogIn("dresser");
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
            run.StepUntil(() => ClientRun.Shown<UIMessageBox>()).Button_1_Click();
            run.StepUntil(() => blue.ContentData.Status == GarderobeCommodity.Status.Use ? blue : null);
            Assert.Equal(1, panel.SkinCount);
            Assert.Equal(500u, Client.Main.Instance.User.Entry.GoldAmount);
            Assert.Equal(500u, ServerValue(run, "dresser", e => e.GoldAmount));
            Assert.True(ServerValue(run, "dresser", e => e.OwnedDropItemData.ContainsKey(12)));

            // Wear it, then take it off.
            blue.OnClickUseBtn();
            run.StepUntil(() => blue.ContentData.Status == GarderobeCommodity.Status.Remove ? blue : null);
            Assert.Equal("1002", ServerValue(run, "dresser", e => e.SkinId));
            Assert.Equal("1002", Client.Main.Instance.User.Entry.SkinId);
            blue.OnClickRemoveBtn();
            run.StepUntil(() => blue.ContentData.Status == GarderobeCommodity.Status.Use ? blue : null);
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
            var main = run.LogIn("poor");
            main.ChangeSnakeSkinShowState();
            var panel = run.StepUntil(() => ClientRun.Shown<GarderobePanel>());
            var dragon = Commodity(panel, "Dragon");
            dragon.OnClickBuyBtn();
            run.StepUntil(() => ClientRun.Shown<UIMessageBox>()).Button_1_Click();
            var box = run.StepUntil(() => ClientRun.Shown<UIMessageBox>() is UIMessageBox b && BoxText(b) == "金币不足" ? b : null);
            Assert.Equal(GarderobeCommodity.Status.Buy, dragon.ContentData.Status);
            Assert.False(ServerValue(run, "poor", e => e.OwnedDropItemData.ContainsKey(15)));
            Assert.Equal(0u, ServerValue(run, "poor", e => e.GoldAmount));
            NoExceptions(run);
        }
    }
}
