/*
 * Tests the client session against a GameServer started in-process on port 5055, using both the
 * game session (Entry.User) and the Sc session (UserSc). The test class is itself the handler both
 * sessions report to, so ConnectStatus stores the latest status code in m_status. Client callbacks
 * fire only while PumpUntil calls Process on each user, so every wait in a test goes through it.
 * Login runs the steps in a fixed order: both connections, then the game login, then the Sc login,
 * each waiting for the one before.
 */
using System;
using System.Diagnostics;
using DevCommon.Message.Login;
using DevCommon.Message.User;
using DevCommon.Sc.Message;
using ExitGames.Client.Photon;
using StubServer;
using Xunit;

/// <summary>The session (Entry.User, UserSc) over PhotonClient against the server stand-in, as Main and LoginProcess join them.</summary>
public class SessionTests : IDisposable, Entry.User.IHandler
{
    /// <summary>
    /// Log gets a lambda that discards every message.
    /// </summary>
    readonly GameServer m_server = new GameServer { Log = _ => { } };
    /// <summary>
    /// Null until the first ConnectStatus call, then the most recent code.
    /// </summary>
    StatusCode? m_status;

    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own server on port 5055,
    /// stopped again in Dispose.
    /// </summary>
    public SessionTests()
    {
        TestData.LoadDataConfig();
        m_server.Start(5055);
    }

    public void Dispose() { m_server.Stop(); }

    void Net.PhotonClient.IHandler.ConnectStatus(StatusCode statusCode) { m_status = statusCode; }
    void Entry.User.IHandler.OnIndulge(IndulgeMessage indulge) { }

    /// <summary>
    /// The condition is checked before each pass, so one that already holds returns at once.
    /// Otherwise each pass processes every user and sleeps 10 ms, and the test fails after 10
    /// seconds. For example, a reply arriving after about 200 ms takes roughly 20 passes.
    /// </summary>
    static void PumpUntil(Func<bool> done, params Module.Logic.UserBase[] users)
    {
        var watch = Stopwatch.StartNew();
        while (!done())
        {
            Assert.True(watch.ElapsedMilliseconds < 10000, "timed out");
            foreach (var u in users) u.Process();
            System.Threading.Thread.Sleep(10);
        }
    }

    /// <summary>Connects both sessions, logs in to the game server, then to the Sc server with the given handle.</summary>
    LoginScServerResultMessage Login(Entry.User user, Snake.UserSc.UserSc userSc, string account, string handle)
    {
        // Each connect callback adds one, so waiting for 2 means both sessions are linked before
        // any login is sent.
        int links = 0;
        user.Connect("127.0.0.1", "5055", "LoginServer", () => links++);
        userSc.Connect(() => links++);
        PumpUntil(() => links == 2, user, userSc);
        LoginResultMessage login = null;
        user.LoginModule.StartLoginRequest(new LoginRequestMessage { Account = account, Channel = "PC" }, r => login = r);
        PumpUntil(() => login != null, user, userSc);
        // The Sc login is tried only after the game login succeeds; its own result is returned
        // unchecked so each caller can assert the outcome it expects.
        Assert.Equal(LoginResultMessage.Result.Ok, login.R);
        LoginScServerResultMessage sc = null;
        // HandlerId carries the handle that Register returned; the wrong-password test passes
        // null.
        userSc.LoginScModule.LoginScLogc.StartRequest(new LoginScServerRequestMessage { Account = account, Channel = "PC", HandlerId = handle }, r => sc = r);
        PumpUntil(() => sc != null, user, userSc);
        return sc;
    }

    [Fact]
    public void RegisterLogInAndReadTheBaseInfo()
    {
        var handle = m_server.Register("alice", "secret");
        var user = new Entry.User(this, "127.0.0.1", "5055", "LoginServer", "PC");
        var userSc = new Snake.UserSc.UserSc("127.0.0.1", this);
        Assert.Equal(LoginScServerResultMessage.Result.Ok, Login(user, userSc, "alice", handle).R);
        // A nonzero UserId shows that the game login filled in the session's entry.
        Assert.NotEqual(0u, user.Entry.UserId);

        UserBaseInfoResultMessage info = null;
        user.StartUserBaseInfoRequest(new UserBaseInfoRequestMessage { UserId = user.Entry.UserId }, r => info = r);
        PumpUntil(() => info != null, user, userSc);
        Assert.Equal(UserBaseInfoResultMessage.Result.Ok, info.R);
        Assert.Equal(0u, info.TotalBattleNum);
        user.Disconnect();
        userSc.Disconnect();
    }

    [Fact]
    public void WrongPasswordIsRefused()
    {
        m_server.Register("bob", "secret");
        // The server refuses the wrong password directly before the same refusal is checked
        // through the client.
        Assert.Null(m_server.SignIn("bob", "wrong"));
        var user = new Entry.User(this, "127.0.0.1", "5055", "LoginServer", "PC");
        var userSc = new Snake.UserSc.UserSc("127.0.0.1", this);
        Assert.Equal(LoginScServerResultMessage.Result.InvalidPassword, Login(user, userSc, "bob", null).R);
        user.Disconnect();
        userSc.Disconnect();
    }

    [Fact]
    public void LostConnectionReportsItsStatus()
    {
        var user = new Entry.User(this, "127.0.0.1", "5055", "LoginServer", "PC");
        bool connected = false;
        user.Connect("127.0.0.1", "5055", "LoginServer", () => connected = true);
        PumpUntil(() => connected, user);
        // The server goes down while the client is still connected; the following pumps deliver
        // the status change. Dispose calls Stop again afterwards.
        m_server.Stop();
        PumpUntil(() => m_status != null, user);
        Assert.Equal(StatusCode.DisconnectByServer, m_status);
        user.Disconnect();
    }
}
