using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using StubServer;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The program as the start command runs it: the server stand-in (game servers and HTTP) on this
/// machine, then Client.Main on a GameObject, stepped through the engine stand-in's frame loop.
/// </summary>
sealed class ClientRun : IDisposable
{
    public readonly GameServer Server = new GameServer { Log = _ => { } };
    public readonly HttpServer Http;
    public readonly HttpBackend Backend;
    /// <summary>The password LogIn's accounts are made with.</summary>
    public const string Password = "secret1";
    public readonly List<string> Log = new List<string>();
    // One folder a test process, emptied after each run: the client keeps paths under it in statics, as one player process would.
    readonly string m_persistent = Path.Combine(Path.GetTempPath(), "snake-test-" + Process.GetCurrentProcess().Id);

    public ClientRun(string httpDataPath = null)
    {
        TestData.LoadDataConfig();
        Server.Start(5055);
        Backend = new HttpBackend(Server) { Log = _ => { } };
        Http = new HttpServer(httpDataPath ?? Path.Combine(TestData.Root, "Data")) { Log = _ => { }, Backend = Backend };
        Http.Start(8080);
        Environment.SetEnvironmentVariable("UNITY_DATA_PATH", Path.Combine(TestData.Root, "Data"));
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", m_persistent);
        Application.logMessageReceived += (condition, stackTrace, type) => { lock (Log) Log.Add(type + ": " + condition + (type == LogType.Exception ? stackTrace : "")); };
        Restart();
    }

    /// <summary>Quits the client and starts Client.Main again on the same persistent data (the servers keep running).</summary>
    public void Restart()
    {
        Disconnect();
        EngineLoop.Reset();
        // Each start is a new process for the client: its asset tables start empty.
        typeof(AssetBundleManager).GetField("s_instance", BindingFlags.NonPublic | BindingFlags.Static)
            .SetValue(null, Activator.CreateInstance(typeof(AssetBundleManager), true));
        typeof(AssetBundleManager).GetField("s_assetBundleEntry", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        // So do the shared panels that the client keeps in statics.
        foreach (var t in new[] { typeof(MainStatusPanel), typeof(UIWaitingPanel), typeof(UITipsMessage), typeof(UIBattleTipsMessage), typeof(BattleGameObjectPool) })
            t.GetField("s_instance", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static).SetValue(null, null);
        typeof(GarderobeCommodity).GetField("UsingGarderobeCommodity", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static).SetValue(null, null);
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
    /// From the start to the main status screen: an account made on the server (its phone, the
    /// account itself when it is a phone number, with Password), typed into the login screen,
    /// whose login button is pressed.
    /// </summary>
    public MainStatusPanel LogIn(string account)
    {
        var phone = ValueHelper.IsHandset(account) ? account : "139" + ((uint)account.GetHashCode() % 100000000).ToString("D8");
        Server.Register(account, Password);
        Backend.AddPhone(phone, account);
        var panel = StepUntil(() => Shown<LoginPanel>());
        Type(panel, "inputField", phone);
        Type(panel, "inputPassword", Password);
        panel.LoginEvent();
        return StepUntil(() => Shown<MainStatusPanel>());
    }

    /// <summary>Types text into the InputField placeholder of a panel's field (named without "m_"), as a user ends editing.</summary>
    public static InputField Type(Component panel, string field, string text)
    {
        var input = panel.transform.Find(field).GetComponent<InputField>();
        input.text = text;
        input.onEndEdit.Invoke(text);
        return input;
    }

    /// <summary>The active panel of type T, or null.</summary>
    public static T Shown<T>() where T : Component
    {
        var panel = UnityEngine.Object.FindObjectOfType<T>();
        return panel != null && panel.gameObject.activeInHierarchy ? panel : null;
    }

    void Disconnect()
    {
        var main = Client.Main.Instance;
        if (main != null && main.User != null) main.User.Disconnect();
        if (main != null && main.UserSc != null) main.UserSc.Disconnect();
    }

    public void Dispose()
    {
        Disconnect();
        EngineLoop.Reset();
        // The process ends here: sessions made later in it have no program to show their waits.
        Entry.User.s_onServerWaitCallback = null;
        Server.Stop();
        Http.Stop();
        try { Directory.Delete(m_persistent, true); } catch (IOException) { }
    }
}
