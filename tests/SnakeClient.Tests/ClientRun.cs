using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using StubServer;
using UnityEngine;

/// <summary>
/// The program as the start command runs it: the server stand-in (game servers and HTTP) on this
/// machine, then Client.Main on a GameObject, stepped through the engine stand-in's frame loop.
/// </summary>
sealed class ClientRun : IDisposable
{
    public readonly GameServer Server = new GameServer { Log = _ => { } };
    public readonly HttpServer Http;
    public readonly List<string> Log = new List<string>();
    readonly string m_persistent = Path.Combine(Path.GetTempPath(), "snake-test-" + Guid.NewGuid().ToString("N"));

    public ClientRun(string httpDataPath = null)
    {
        FreshStatics();
        TestData.LoadDataConfig();
        Server.Start(5055);
        Http = new HttpServer(httpDataPath ?? Path.Combine(TestData.Root, "Data")) { Log = _ => { } };
        Http.Start(8080);
        Environment.SetEnvironmentVariable("UNITY_DATA_PATH", Path.Combine(TestData.Root, "Data"));
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", m_persistent);
        EngineLoop.Reset();
        Application.logMessageReceived += (condition, stackTrace, type) => { lock (Log) Log.Add(type + ": " + condition); };
        new GameObject("Main").AddComponent<Client.Main>();
    }

    /// <summary>
    /// Each start of the player begins with fresh statics: the client's static state left by an
    /// earlier run in this process (the asset bundle table, the shared panels) goes back to new.
    /// </summary>
    static void FreshStatics()
    {
        const System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public;
        typeof(AssetBundleManager).GetField("s_instance", flags).SetValue(null, Activator.CreateInstance(typeof(AssetBundleManager), true));
        typeof(AssetBundleManager).GetField("s_assetBundleEntry", flags).SetValue(null, null);
        foreach (var t in new[] { typeof(MainStatusPanel), typeof(UIWaitingPanel), typeof(UITipsMessage), typeof(UIBattleTipsMessage), typeof(BattleGameObjectPool) })
            t.GetField("s_instance", flags).SetValue(null, null);
        typeof(GarderobeCommodity).GetField("UsingGarderobeCommodity", flags).SetValue(null, null);
    }

    /// <summary>Steps frames of 1/30 s until found gives a value; fails after maxSeconds of real time.</summary>
    public T StepUntil<T>(Func<T> found, int maxSeconds = 30) where T : class
    {
        var watch = Stopwatch.StartNew();
        T result;
        while ((result = found()) == null)
        {
            if (watch.Elapsed.TotalSeconds > maxSeconds)
                throw new TimeoutException("not reached; log:\n" + string.Join("\n", Log));
            EngineLoop.Step(1f / 30);
            System.Threading.Thread.Sleep(1);
        }
        return result;
    }

    /// <summary>
    /// From the start to the main status screen: an account made on the server (or one a test made
    /// with the password "secret"), then the login screen's own process logs in with it.
    /// </summary>
    public MainStatusPanel LogIn(string account)
    {
        var handle = Server.Register(account, "secret") ?? Server.SignIn(account, "secret");
        var panel = StepUntil(() => Shown<LoginPanel>());
        StepUntil(() => Client.Main.Instance.User.PhotonClient != null && Client.Main.Instance.UserSc.PhotonClient != null ? panel : null);
        var process = (Client.LoginProcess)typeof(LoginPanel).GetField("m_handler", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(panel);
        System.Threading.Thread.Sleep(200);
        EngineLoop.Step(1f / 30);
        process.OnLogin(account, handle, null);
        return StepUntil(() => Shown<MainStatusPanel>());
    }

    /// <summary>The active panel of type T, or null.</summary>
    public static T Shown<T>() where T : Component
    {
        var panel = UnityEngine.Object.FindObjectOfType<T>();
        return panel != null && panel.gameObject.activeInHierarchy ? panel : null;
    }

    public void Dispose()
    {
        var main = Client.Main.Instance;
        if (main != null && main.User != null) main.User.Disconnect();
        if (main != null && main.UserSc != null) main.UserSc.Disconnect();
        EngineLoop.Reset();
        Server.Stop();
        Http.Stop();
        try { Directory.Delete(m_persistent, true); } catch (IOException) { }
    }
}
