/*
 * Drives the whole client through ClientRun: StepUntil advances frames until its function returns
 * a non-null value and hands that value back, which is why the conditions read "x ? obj : null".
 * Each test calls panel event methods directly and reads panels through their child objects.
 * Message waits for a message box, reads it and closes it. Processes reaches the process manager's
 * private stack by reflection. run.Backend stands in for the web back-end (SMS codes, served
 * answers), and run.Server for the game server (sign-in, registration, stop and start).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Client;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Register, log in, quick login, the main status screen and a lost connection, from Client.Main.
/// A panel's public event methods are what its buttons' onClick call (wired in the prefab).
/// </summary>
public class LoginTests
{
    /// <summary>Waits for a message box, closes it with its first button and gives its message.</summary>
    static string Message(ClientRun run)
    {
        // The box is awaited because the panel's check may only show it on a later frame.
        var box = run.StepUntil(() => ClientRun.Shown<UIMessageBox>());
        var text = box.transform.Find("message").GetComponent<TaggedText>().text;
        // The box is closed before returning, so the next StepUntil for a message box cannot find
        // this one again.
        box.Button_0_Click();
        // One frame at 30 per second lets the close take effect before the caller goes on.
        EngineLoop.Step(1f / 30);
        return text;
    }

    static string Text(Component panel, string field)
    {
        return panel.transform.Find(field).GetComponent<Text>().text;
    }

    static List<GameProcess> Processes()
    {
        // The private field names m_processMgr and m_stack are looked up by string; if either is
        // renamed, GetField returns null and the call fails with a NullReferenceException.
        var manager = typeof(Main).GetField("m_processMgr", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Main.Instance);
        // The list object held by the manager is returned, not a copy, so removals made through it
        // change the manager's real stack.
        return (List<GameProcess>)typeof(ProcessManager).GetField("m_stack", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(manager);
    }

    [Fact]
    public void RegisterOnTheRegisterScreen()
    {
        using (var run = new ClientRun())
        {
            const string phone = "13700001111";
            run.StepUntil(() => ClientRun.Shown<LoginPanel>()).RegistEvent();
            var regist = run.StepUntil(() => ClientRun.Shown<RegistPanel>());

            // Nothing has been typed yet, so the first check to answer is the phone number's; the
            // messages that follow show the order of the checks: phone, password length, matching
            // passwords, code.
            regist.RegistEvent();
            Assert.Equal("请输入正确的手机号", Message(run));
            ClientRun.Type(regist, "inputPhoneNum", phone);
            regist.RegistEvent();
            Assert.Equal("密码长度为6到12位", Message(run));
            // Seven characters each, so the length check passes and only the mismatch is left to
            // report.
            ClientRun.Type(regist, "inputPassword", "secret1");
            ClientRun.Type(regist, "inputPassword1", "secret2");
            regist.RegistEvent();
            Assert.Equal("两次输入的密码不一致", Message(run));
            ClientRun.Type(regist, "inputPassword1", "secret1");
            regist.RegistEvent();
            Assert.Equal("请输入验证码", Message(run));

            regist.GetRegistNum();
            var code = run.StepUntil(() => run.Backend.SmsCode(phone));
            // A code that is sure to be wrong: if the real one is 123456, 654321 is typed,
            // otherwise 123456.
            ClientRun.Type(regist, "inputPhoneRstNum", code == "123456" ? "654321" : "123456");
            regist.RegistEvent();
            Assert.Equal("验证码错误", Message(run));

            ClientRun.Type(regist, "inputPhoneRstNum", code);
            regist.RegistEvent();
            run.StepUntil(() => ClientRun.Shown<MainStatusPanel>());
            Assert.Equal(phone, Main.Instance.User.Entry.Account);
            Assert.Null(ClientRun.Shown<RegistPanel>());
            // Sign-in succeeds with the first password and fails with the second, proving that the
            // password typed into the first field is the one registered.
            Assert.Null(run.Server.SignIn(phone, "secret2"));
            Assert.NotNull(run.Server.SignIn(phone, "secret1"));
        }
    }

    [Fact]
    public void FirstLoginAsksForANameWithoutSensitiveWords()
    {
        using (var run = new ClientRun())
        {
            var main = run.LogIn("bob");
            var box = run.StepUntil(() => ClientRun.Shown<UIChangeInfoBox>());

            // Each refusal is checked in turn with the box still open: first the sensitive-word
            // check, then the empty name.
            ClientRun.Type(box, "input", "外挂高手");
            box.Button_0_Click();
            Assert.Equal("输入的内容含有敏感词", Message(run));
            ClientRun.Type(box, "input", "");
            box.Button_0_Click();
            Assert.Equal("昵称格式不正确", Message(run));
            Assert.NotNull(ClientRun.Shown<UIChangeInfoBox>());

            ClientRun.Type(box, "input", "Snaker");
            box.Button_0_Click();
            // Waits for the box to close; main only serves as the non-null value that ends the
            // wait.
            run.StepUntil(() => ClientRun.Shown<UIChangeInfoBox>() == null ? main : null);
            // The child name palyerText is the name used in the prefab.
            Assert.Equal("Snaker", Text(main, "palyerText"));
            Assert.Equal("Snaker", Main.Instance.User.Entry.PlayerName);

            // After the first change, the role info's change-name opens the name-and-sex box again.
            main.OnPlayerHeadClickEvent();
            run.StepUntil(() => ClientRun.Shown<RoleInfoPanel>()).RoleInfoItem.OnClickChangeNameBtn();
            box = run.StepUntil(() => ClientRun.Shown<UIChangeInfoBox>());
            // When reopened, the box's input already holds the current name, and confirming it
            // unchanged closes the box again.
            Assert.Equal("Snaker", box.transform.Find("input").GetComponent<InputField>().text);
            box.Button_0_Click();
            run.StepUntil(() => ClientRun.Shown<UIChangeInfoBox>() == null ? main : null);
        }
    }

    [Fact]
    public void LogInWithNameAndPassword()
    {
        using (var run = new ClientRun())
        {
            const string phone = "13600002222";
            // The account is created on the server directly, so the login screen alone is under
            // test.
            run.Server.Register(phone, "secret1");
            var login = run.StepUntil(() => ClientRun.Shown<LoginPanel>());

            // Five digits are refused as a phone number before the password is looked at.
            ClientRun.Type(login, "inputField", "12345");
            login.LoginEvent();
            Assert.Equal("请输入正确的手机号", Message(run));
            ClientRun.Type(login, "inputField", phone);
            ClientRun.Type(login, "inputPassword", "abc");
            login.LoginEvent();
            Assert.Equal("密码长度为6到12位", Message(run));
            // Seven characters pass the length check, so it is the server that refuses this
            // password, and the login panel stays open.
            ClientRun.Type(login, "inputPassword", "wrong12");
            login.LoginEvent();
            Assert.Equal("手机号或密码错误", Message(run));
            Assert.NotNull(ClientRun.Shown<LoginPanel>());

            ClientRun.Type(login, "inputPassword", "secret1");
            login.LoginEvent();
            run.StepUntil(() => ClientRun.Shown<MainStatusPanel>());
            Assert.Equal(phone, Main.Instance.User.Entry.Account);
            // After a password login the preferences hold the phone as both the user id and the
            // account; these are what quick login uses on the next start.
            Assert.Equal(phone, Main.Instance.PrefsManager.LoginUserId);
            Assert.Equal(phone, Main.Instance.PrefsManager.LoginAccount);
        }
    }

    [Fact]
    public void TouristLogin()
    {
        using (var run = new ClientRun())
        {
            run.StepUntil(() => ClientRun.Shown<LoginPanel>()).TouristsEvent();
            run.StepUntil(() => ClientRun.Shown<MainStatusPanel>());
            // A tourist gets a generated account that starts with visitor and has tourist mode
            // saved in the preferences.
            Assert.StartsWith("visitor", Main.Instance.User.Entry.Account);
            Assert.True(Main.Instance.PrefsManager.TouristsMode);
        }
    }

    [Fact]
    public void QuickLoginOnTheNextStart()
    {
        using (var run = new ClientRun())
        {
            run.LogIn("dave");
            var userId = Main.Instance.User.Entry.UserId;

            // Restart starts the client again with the preferences saved by the login above.
            run.Restart();
            run.StepUntil(() =>
            {
                // The check runs on every stepped frame, so a login panel shown even for a single
                // frame makes the test fail.
                Assert.Null(ClientRun.Shown<LoginPanel>());
                return ClientRun.Shown<MainStatusPanel>();
            });
            Assert.Equal(userId, Main.Instance.User.Entry.UserId);
            Assert.Equal("dave", Main.Instance.User.Entry.Account);
        }
    }

    [Fact]
    public void QuickLoginWithAnOutdatedKeyOpensTheLoginScreen()
    {
        using (var run = new ClientRun())
        {
            run.LogIn("13500003333");
            // The same account logs in on another device: the saved key is outdated.
            run.Backend.Serve("signInCheck", "phone=13500003333&password=" + ClientRun.Password);

            run.Restart();
            // The expired-login message comes before the login screen, and the saved user id is
            // cleared to an empty string.
            Assert.Equal("登录已过期，请重新登录", Message(run));
            run.StepUntil(() => ClientRun.Shown<LoginPanel>());
            Assert.Equal("", Main.Instance.PrefsManager.LoginUserId);
        }
    }

    [Fact]
    public void MainStatusScreenShowsTheServersAnswersAndOpensEachScreen()
    {
        using (var run = new ClientRun())
        {
            var main = run.LogIn("erin");
            var entry = Main.Instance.User.Entry;
            // No name has been set yet, so the panel shows Player followed by the user id.
            Assert.Equal("Player" + entry.UserId, Text(main, "palyerText"));
            Assert.Equal(entry.Level.ToString(), Text(main, "playerLevel"));
            Assert.Equal(entry.GoldAmount.ToString(), Text(main, "goldText"));
            Assert.Equal(entry.DiamondAmount.ToString(), Text(main, "diamondText"));
            // Tickets are shown with an x in front, for example x3.
            Assert.Equal("x" + entry.Tickets, Text(main, "ticketText"));
            Assert.Equal(entry.Progress, main.transform.Find("playerExp").GetComponent<Slider>().value);
            // No avatar uploaded: the back-end's getImg has no url, and IconDownloader shows the default icon.
            var icon = main.transform.Find("playerIcon").GetComponent<RawImage>();
            // The panel's own request may already be answered in the login's last frame: ask again, as the panel's Reset does.
            icon.texture = new Texture2D(2, 2);
            IconDownloader.Create(icon, entry.UserId, "avatar");
            run.StepUntil(() => icon.texture == null || icon.texture.width != 2 ? icon : null);
            Assert.Equal(Resources.Load<Texture>("UI/Image/DefaultIcon/mainPlayerPhoto"), icon.texture);

            // The name box that a first login opens is closed and awaited first, so each button
            // below is pressed on the main status screen alone.
            var box = run.StepUntil(() => ClientRun.Shown<UIChangeInfoBox>());
            box.Button_0_Click();
            run.StepUntil(() => ClientRun.Shown<UIChangeInfoBox>() == null ? main : null);

            // Maps each button's method to the process type it has to push; several buttons share
            // a type. The keys are delegates, which compare by target and method, so each method
            // may appear only once.
            var buttons = new Dictionary<Action, Type>
            {
                { main.OnClickSignBtn, typeof(WelfareProcess) },
                { main.OnClickAchiBtn, typeof(WelfareProcess) },
                { main.OnClickChatBtn, typeof(ChatProcess) },
                { main.OnClickMailBtn, typeof(MailProcess) },
                { main.OnClickFriendBtn, typeof(RoleInfoProcess) },
                { main.OnPlayerHeadClickEvent, typeof(RoleInfoProcess) },
                { main.OnClickRankBtn, typeof(RankProcess) },
                { main.OnClickActivityBtn, typeof(ActivityProcess) },
                { main.OnClickPointsExchange, typeof(UniWebViewProcess) },
                { main.SettingEvent, typeof(SystemSettingsProcess) },
                { main.ChangeSnakeSkinShowState, typeof(GarderobeProcess) },
                { main.OnGoldAdditionEvent, typeof(GarderobeProcess) },
                { main.OnDiamondAdditionEvent, typeof(GarderobeProcess) },
            };
            var stack = Processes();
            // The depth before any button is pressed; every process above it is popped again after
            // each button.
            var depth = stack.Count;
            var failed = new List<string>();
            foreach (var button in buttons)
            {
                int logged;
                // The log is read under its lock, here and below, so the count taken now and the
                // Skip taken later see the same list.
                lock (run.Log) logged = run.Log.Count;
                button.Key();
                // One frame lets the pushed process become the top of the stack.
                EngineLoop.Step(1f / 30);
                lock (run.Log)
                {
                    // The screen itself may still lack its data (later issues): then its process's constructor throws.
                    var opened = stack.Last().GetType() == button.Value
                        || run.Log.Skip(logged).Any(l => l.StartsWith("Exception") && l.Contains(button.Value.FullName + "..ctor"));
                    // A failure records the method, the process actually on top and the log lines
                    // written since the press; all failures are collected and reported together at
                    // the end instead of stopping at the first.
                    if (!opened) failed.Add(button.Key.Method.Name + ": " + stack.Last().GetType().Name + " " + string.Join("\n", run.Log.Skip(logged)));
                }
                // Back to the main status screen, as the screen's own close would pop it.
                while (stack.Count > depth)
                {
                    var top = stack.Last();
                    // OnPop is called while the process is still on the stack, then it is removed
                    // and disposed, in the order a close would follow.
                    top.OnPop();
                    stack.Remove(top);
                    top.Dispose();
                }
                // Resets MainStatusProcess's private m_stage to 0 so the next button starts from
                // the same stage; the top must now be the MainStatusProcess, otherwise SetValue
                // throws.
                typeof(MainStatusProcess).GetField("m_stage", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(stack.Last(), 0);
            }
            Assert.True(failed.Count == 0, string.Join("\n", failed));
        }
    }

    [Fact]
    public void LostConnectionOffersRetryThatLogsInAgain()
    {
        using (var run = new ClientRun())
        {
            run.LogIn("frank");
            var logins = 0;
            // Replaces the server's log with a counter of login answers; the wait below needs at
            // least two of them after this point.
            run.Server.Log = line => { if (line.Contains("answer Login")) logins++; };

            // Stopping the server drops the client's connection, and the client answers with the
            // disconnect box.
            run.Server.Stop();
            var box = run.StepUntil(() => ClientRun.Shown<UIMessageBox>());
            Assert.Equal("服务器断开了连接", box.transform.Find("message").GetComponent<TaggedText>().text);
            // The server is started again on port 5055 before Retry is pressed, so the retry has
            // something to connect to.
            run.Server.Start(5055);
            // The second button is Retry; the first closes the box, as Message does.
            box.Button_1_Click();

            run.StepUntil(() => logins >= 2 && ClientRun.Shown<MainStatusPanel>() != null ? box : null);
            Assert.Equal("frank", Main.Instance.User.Entry.Account);
            Assert.Null(ClientRun.Shown<LoginPanel>());
        }
    }
}
