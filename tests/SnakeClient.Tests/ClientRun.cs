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
    // One folder a test process, emptied after each run: the client keeps paths under it in statics, as one player process would.
    readonly string m_persistent = Path.Combine(Path.GetTempPath(), "snake-test-" + Process.GetCurrentProcess().Id);

    public ClientRun(string httpDataPath = null)
    {
        TestData.LoadDataConfig();
        Server.Start(5055);
        Http = new HttpServer(httpDataPath ?? Path.Combine(TestData.Root, "Data")) { Log = _ => { } };
        Http.Start(8080);
        Environment.SetEnvironmentVariable("UNITY_DATA_PATH", Path.Combine(TestData.Root, "Data"));
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", m_persistent);
        EngineLoop.Reset();
        // The asset bundles of an earlier run in this process were unloaded with its objects.
        typeof(AssetBundleManager).GetField("s_instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
            .SetValue(null, Activator.CreateInstance(typeof(AssetBundleManager), true));
        Application.logMessageReceived += (condition, stackTrace, type) => { lock (Log) Log.Add(type + ": " + condition); };
        new GameObject("Main").AddComponent<Client.Main>();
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
    /// From the start to the main status screen: an account made on the server, then the login
    /// screen's own process logs in with it.
    /// </summary>
    public MainStatusPanel LogIn(string account)
    {
        var handle = Server.Register(account, "secret");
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
