/*
 * Drives the whole client through a ClientRun against its backing server and back-end. Each test
 * builds a ClientRun in a using block, reaches a screen, and calls panel event methods directly.
 * Between steps, StepUntil advances the client until its function returns non-null and hands back
 * that value, so conditions are written as "cond ? x : null". Child finds a panel's parts by
 * transform path, and Press clicks a toggle. Two tests read private fields by reflection to see
 * the client's room cache and ping graph. A second plain Entry.User plays another player and is
 * processed inside the same steps.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// System settings, tips, the ping display and rooms, from Client.Main against the server stand-in.
/// </summary>
public class SettingsTipsPingRoomsTests
{
    /// <summary>
    /// Transform.Find returns null for a path that does not exist, so a wrong path fails here with
    /// a NullReferenceException.
    /// </summary>
    static T Child<T>(Component panel, string name) where T : Component
    {
        return panel.transform.Find(name).GetComponent<T>();
    }

    /// <summary>
    /// Waits until the settings panel is shown and returns it.
    /// </summary>
    static SystemSettingsPanel OpenSettings(ClientRun run, MainStatusPanel main)
    {
        main.SettingEvent();
        return run.StepUntil(() => ClientRun.Shown<SystemSettingsPanel>());
    }

    /// <summary>
    /// Goes through the toggle's click handler rather than setting isOn, so the toggle has to be
    /// active and interactable, as it would for a tap; the default pointer button is the left one.
    /// </summary>
    static void Press(Toggle toggle)
    {
        toggle.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current));
    }

    [Fact]
    public void MusicOffFromTheCloseToggleIsKeptAcrossARestart()
    {
        using (var run = new ClientRun())
        {
            var main = run.LogIn("carol");
            var settings = OpenSettings(run, main);
            var open = Child<Toggle>(settings, "musicGroup/musicOpenBtn");
            Assert.True(open.isOn);
            Assert.True(Client.Main.Instance.AudioManager.AudioOpen);

            // The close toggle shares a group with the open one: pressing it turns the open one off.
            Press(Child<Toggle>(settings, "musicGroup/musicCloseBtn"));
            // Shows the group rule: pressing close switched open off.
            Assert.False(open.isOn);
            Assert.False(Client.Main.Instance.AudioManager.AudioOpen);
            // Back closes the panel; the step waits until no settings panel is shown, returning
            // main only as a non-null result.
            settings.Back();
            run.StepUntil(() => ClientRun.Shown<SystemSettingsPanel>() == null ? main : null);

            // The reopened panel reads its toggles back from the stored setting.
            settings = OpenSettings(run, main);
            Assert.False(Child<Toggle>(settings, "musicGroup/musicOpenBtn").isOn);
            Assert.True(Child<Toggle>(settings, "musicGroup/musicCloseBtn").isOn);

            // Main.Instance can be null while the client restarts, so the step waits for it and
            // returns its AudioManager.
            run.Restart();
            var audio = run.StepUntil(() => Client.Main.Instance != null ? Client.Main.Instance.AudioManager : null);
            Assert.False(audio.AudioOpen);

            // Open pressed alone turns the music back on and the close toggle off.
            settings = OpenSettings(run, run.StepUntil(() => ClientRun.Shown<MainStatusPanel>()));
            Press(Child<Toggle>(settings, "musicGroup/musicOpenBtn"));
            Assert.False(Child<Toggle>(settings, "musicGroup/musicCloseBtn").isOn);
            Assert.True(Client.Main.Instance.AudioManager.AudioOpen);
        }
    }

    [Fact]
    public void LogOutAsksFirstThenGoesBackToTheLoginScreen()
    {
        using (var run = new ClientRun())
        {
            var settings = OpenSettings(run, run.LogIn("dave"));
            // A logged-in session has a stored LoginUserId.
            Assert.NotEmpty(Client.Main.Instance.PrefsManager.LoginUserId);

            // No keeps the session.
            settings.QuitEvent();
            var box = run.StepUntil(() => ClientRun.Shown<UIMessageBox>());
            // Button_0 is the "no" answer here, and Button_1 below is "yes".
            box.Button_0_Click();
            run.StepUntil(() => ClientRun.Shown<UIMessageBox>() == null ? settings : null);
            Assert.NotNull(ClientRun.Shown<SystemSettingsPanel>());
            Assert.NotEmpty(Client.Main.Instance.PrefsManager.LoginUserId);

            // Yes forgets the stored login and goes back to the login screen.
            settings.QuitEvent();
            box = run.StepUntil(() => ClientRun.Shown<UIMessageBox>());
            box.Button_1_Click();
            run.StepUntil(() => ClientRun.Shown<LoginPanel>());
            // The stored user id and key are both cleared.
            Assert.Empty(Client.Main.Instance.PrefsManager.LoginUserId);
            Assert.Empty(Client.Main.Instance.PrefsManager.LoginMcKey);
            Assert.Null(ClientRun.Shown<MainStatusPanel>());
        }
    }

    class Member : Entry.User.IHandler
    {
        void Net.PhotonClient.IHandler.ConnectStatus(ExitGames.Client.Photon.StatusCode statusCode) { }
        void Entry.User.IHandler.OnIndulge(DevCommon.Message.Login.IndulgeMessage indulge) { }
    }

    /// <summary>The members the session's room module knows (its join logic's cache).</summary>
    static uint[] Members(Entry.User user)
    {
        // Reads the private m_joinRoomLogic of the room module. Actors is null before any room
        // exists and is then mapped to an empty array; the ids are sorted so comparisons do not
        // depend on arrival order.
        var join = (PR.Module.Room.JoinRoomLogic)typeof(PR.Module.Room.RoomModule).GetField("m_joinRoomLogic", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(user.RoomModule);
        return join.Actors == null ? new uint[0] : join.Actors.Select(a => a.UserId).OrderBy(i => i).ToArray();
    }

    [Fact]
    public void RoomsCreateJoinLeaveAndTheOtherMemberSeesIt()
    {
        using (var run = new ClientRun())
        {
            run.LogIn("erin");
            var me = Client.Main.Instance.User;
            Func<Func<bool>, object> until = null;
            // The second member: a plain session, as another player's client.
            var other = new Entry.User(new Member(), "127.0.0.1", "5055", "LoginServer", "PC");
            // ClientRun steps only its own client, so each step also processes the second session;
            // the step returns that session as its non-null result.
            until = done => run.StepUntil(() => { other.Process(); return done() ? other : null; }, 10);
            bool linked = false;
            other.Connect("127.0.0.1", "5055", "LoginServer", () => linked = true);
            until(() => linked);
            // The second player is registered after connecting but before the login request.
            run.Server.Register("frank", "secret");
            DevCommon.Message.Login.LoginResultMessage login = null;
            other.LoginModule.StartLoginRequest(new DevCommon.Message.Login.LoginRequestMessage { Account = "frank", Channel = "PC" }, r => login = r);
            until(() => login != null);

            DevCommon.Message.Room.CreatRoomResultMessage created = null;
            me.RoomModule.StartCreatRoomRequest(new DevCommon.Message.Room.CreatRoomRequestMessage(), r => created = r);
            until(() => created != null);
            Assert.Equal(DevCommon.Message.Room.CreatRoomResultMessage.Result.Ok, created.R);
            // The creator is alone in the new room.
            until(() => Members(me).Length == 1);

            DevCommon.Message.Room.JoinRoomResultMessage joined = null;
            other.RoomModule.StartJoinRoomRequest(new DevCommon.Message.Room.JoinRoomRequestMessage { RoomId = created.RoomId }, r => joined = r);
            until(() => joined != null);
            Assert.Equal(DevCommon.Message.Room.JoinRoomResultMessage.Result.Ok, joined.R);
            var both = new[] { me.Entry.UserId, other.Entry.UserId }.OrderBy(i => i).ToArray();
            // The join result already fills the joiner's cache, so it is checked at once. The
            // creator learns of the join only through a later message, hence the wait before its
            // check.
            Assert.Equal(both, Members(other));
            until(() => Members(me).Length == 2);
            Assert.Equal(both, Members(me));

            DevCommon.Message.Room.LeaveRoomResultMessage left = null;
            other.RoomModule.StartLeaveRoomRequest(new DevCommon.Message.Room.LeaveRoomRequestMessage(), r => left = r);
            until(() => left != null);
            // The leave result names the member who left.
            Assert.Equal(other.Entry.UserId, left.UserId);
            until(() => Members(me).Length == 1);
            Assert.Equal(new[] { me.Entry.UserId }, Members(me));
            other.Disconnect();
        }
    }

    [Fact]
    public void BattlePingShowsTheRoundTrip()
    {
        using (var run = new ClientRun())
        {
            run.LogIn("gina").BattleEvent();
            var battle = run.StepUntil(() => ClientRun.Shown<BattlePanel>());
            var ping = Child<Text>(battle, "pingNum");
            // The ping text ends in "ms" once a round trip has been measured.
            run.StepUntil(() => ping.text.EndsWith("ms") ? ping : null);
            // Under 100 on loopback.
            Assert.True(Client.Main.Instance.User.PingLogic.NetDelayTime < 100);
            // The battle camera's ping graph samples the same delay.
            var view = UnityEngine.Object.FindObjectOfType<PingLineView>();
            var sample = typeof(PingLineView).GetField("m_pingStr", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            // m_pingStr stays null until the graph takes its first sample; the string it holds is
            // parsed as a whole number.
            Assert.True(uint.Parse(run.StepUntil(() => (string)sample.GetValue(view))) < 100);
        }
    }

    [Fact]
    public void TipsComeBeforeAPaidBattleUnlessTurnedOff()
    {
        using (var run = new ClientRun())
        {
            var main = run.LogIn("hank");
            // The welcome mail's gold, taken on the mail screen, pays for active 5 (Item mode, 100 gold).
            main.OnClickMailBtn();
            var mail = run.StepUntil(() => ClientRun.Shown<MailPanel>());
            // Collects every mail at once.
            mail.OnClickOneKeyGet();
            // The wait spinner shows until the server answers.
            Assert.NotNull(ClientRun.Shown<UIWaitingPanel>());
            // Gold above zero shows the collected mail has been credited.
            run.StepUntil(() => Client.Main.Instance.User.Entry.GoldAmount > 0 ? mail : null);
            Assert.Null(ClientRun.Shown<UIWaitingPanel>());
            mail.OnClickClose();
            run.StepUntil(() => ClientRun.Shown<MailPanel>() == null ? main : null);

            // Cancel on the cost's confirm box: no tips.
            main.OnGameModeSelectClickEvent(5);
            // Button_0 cancels the cost box.
            run.StepUntil(() => ClientRun.Shown<UIMessageBox>()).Button_0_Click();
            run.StepUntil(() => ClientRun.Shown<UIMessageBox>() == null ? main : null);
            // Five frames of 1/30 s are stepped so that a tips panel opening late would still be
            // caught.
            for (int i = 0; i < 5; i++) EngineLoop.Step(1f / 30);
            Assert.Null(ClientRun.Shown<TipsPanel>());

            // Ok: the mode's tips first, OK on the last slide.
            main.OnGameModeSelectClickEvent(5);
            // Button_1 confirms the cost.
            run.StepUntil(() => ClientRun.Shown<UIMessageBox>()).Button_1_Click();
            var tips = run.StepUntil(() => ClientRun.Shown<TipsPanel>());
            // Item mode's two slides, each with its image.
            var slides = tips.transform.Find("tipsImages").GetComponentsInChildren<Image>();
            // Each slide's override sprite name, or null if it has none.
            Assert.Equal(new[] { "Item0", "Item1" }, slides.Select(i => i.overrideSprite == null ? null : i.overrideSprite.name));
            var ok = tips.transform.Find("okBtn").gameObject;
            // OK stays hidden until the last slide, and one Next reaches the second of the two.
            Assert.False(ok.activeSelf);
            tips.Next();
            Assert.True(ok.activeSelf);
            // "Don't show again" for this mode.
            Child<Toggle>(tips, "toggleBtn").isOn = true;
            // The handler is called directly with the new value.
            tips.OnToggleChange(true);
            tips.Back();
            // Closing the tips goes on to the battle; quit it.
            run.StepUntil(() => ClientRun.Shown<BattlePanel>(), 20).OnQuitButtonClick();
            run.StepUntil(() => ClientRun.Shown<MainStatusPanel>(), 20);
            Assert.Null(ClientRun.Shown<TipsPanel>());

            // Turned off: Ok on the cost goes straight to the battle.
            main.OnGameModeSelectClickEvent(5);
            run.StepUntil(() => ClientRun.Shown<UIMessageBox>()).Button_1_Click();
            // The assertion runs on every step, so tips appearing at any point before the battle
            // fails the test.
            run.StepUntil(() => { Assert.Null(ClientRun.Shown<TipsPanel>()); return ClientRun.Shown<BattlePanel>(); }, 20);
        }
    }

    [Fact]
    public void AnOlderPackageAsksForTheUpdateFirst()
    {
        // The resource server names a newer package than this one.
        var data = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "snake-res-" + Guid.NewGuid().ToString("N"));
        System.IO.Directory.CreateDirectory(System.IO.Path.Combine(data, "ResServer", "Android", "apk"));
        System.IO.File.WriteAllText(System.IO.Path.Combine(data, "ResServer", "Android", "apk", "apkVer.txt"), "9.99");
        try
        {
            using (var run = new ClientRun(data))
            {
                var box = run.StepUntil(() => ClientRun.Shown<UIUpdateMessageBox>());
                Assert.Contains("下载更新包", box.GetComponentsInChildren<Text>().Select(t => t.text));
                // The login screen does not appear while the update prompt is up.
                Assert.Null(ClientRun.Shown<LoginPanel>());
                // The download button asks the platform about the network first.
                box.Button_1_Click();
                // Waits for a log line naming CheckNetWorkSetting.
                run.StepUntil(() => run.Log.FirstOrDefault(l => l.Contains("CheckNetWorkSetting")));
            }
        }
        finally { System.IO.Directory.Delete(data, true); }
    }

    [Fact]
    public void ATouristBindsAPhoneThroughTheRegisterButton()
    {
        using (var run = new ClientRun())
        {
            // TouristsEvent logs in without an account.
            run.StepUntil(() => ClientRun.Shown<LoginPanel>()).TouristsEvent();
            var settings = OpenSettings(run, run.StepUntil(() => ClientRun.Shown<MainStatusPanel>()));
            Assert.True(Client.Main.Instance.PrefsManager.TouristsMode);
            var registBtn = Child<Button>(settings, "registBtn");
            // The register button is visible only in tourist mode; it is checked again after
            // binding.
            Assert.True(registBtn.gameObject.activeSelf);

            settings.RegistEvent();
            var regist = run.StepUntil(() => ClientRun.Shown<RegistPanel>());
            const string phone = "13912345678";
            ClientRun.Type(regist, "inputPhoneNum", phone);
            regist.GetRegistNum();
            // The back-end keeps the code it sent to that number; the step waits until one exists.
            var code = run.StepUntil(() => run.Backend.SmsCode(phone));
            ClientRun.Type(regist, "inputPassword", "secret2");
            ClientRun.Type(regist, "inputPassword1", "secret2");

            // A wrong code is refused: the back-end's status shows, still a tourist.
            ClientRun.Type(regist, "inputPhoneRstNum", code == "111111" ? "222222" : "111111");
            regist.RegistEvent();
            // Dismisses the error box.
            run.StepUntil(() => ClientRun.Shown<UIMessageBox>()).Button_0_Click();
            Assert.True(Client.Main.Instance.PrefsManager.TouristsMode);

            ClientRun.Type(regist, "inputPhoneRstNum", code);
            regist.RegistEvent();
            // On success the register panel closes by itself and tourist mode ends.
            run.StepUntil(() => ClientRun.Shown<RegistPanel>() == null ? regist : null);
            Assert.False(Client.Main.Instance.PrefsManager.TouristsMode);
            Assert.False(registBtn.gameObject.activeSelf);
            // Dismisses the box left after a successful bind.
            run.StepUntil(() => ClientRun.Shown<UIMessageBox>()).Button_0_Click();
        }
    }
}
