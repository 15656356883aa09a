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
}
