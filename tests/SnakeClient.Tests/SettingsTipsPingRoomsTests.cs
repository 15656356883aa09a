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
    static T Child<T>(Component panel, string name) where T : Component
    {
        return panel.transform.Find(name).GetComponent<T>();
    }

    static SystemSettingsPanel OpenSettings(ClientRun run, MainStatusPanel main)
    {
        main.SettingEvent();
        return run.StepUntil(() => ClientRun.Shown<SystemSettingsPanel>());
    }

    [Fact]
    public void MusicOffIsKeptAcrossARestart()
    {
        using (var run = new ClientRun())
        {
            var main = run.LogIn("carol");
            var settings = OpenSettings(run, main);
            var open = Child<Toggle>(settings, "musicOpenBtn");
            Assert.True(open.isOn);
            Assert.True(Client.Main.Instance.AudioManager.AudioOpen);

            // The close toggle shares a group with the open one: picking it turns the open one off.
            Child<Toggle>(settings, "musicCloseBtn").isOn = true;
            open.isOn = false;
            Assert.False(Client.Main.Instance.AudioManager.AudioOpen);
            settings.Back();
            run.StepUntil(() => ClientRun.Shown<SystemSettingsPanel>() == null ? main : null);

            settings = OpenSettings(run, main);
            Assert.False(Child<Toggle>(settings, "musicOpenBtn").isOn);
            Assert.True(Child<Toggle>(settings, "musicCloseBtn").isOn);

            run.Restart();
            var audio = run.StepUntil(() => Client.Main.Instance != null ? Client.Main.Instance.AudioManager : null);
            Assert.False(audio.AudioOpen);
        }
    }

    [Fact]
    public void LogOutAsksFirstThenGoesBackToTheLoginScreen()
    {
        using (var run = new ClientRun())
        {
            var settings = OpenSettings(run, run.LogIn("dave"));
            Assert.NotEmpty(Client.Main.Instance.PrefsManager.LoginUserId);

            // No keeps the session.
            settings.QuitEvent();
            var box = run.StepUntil(() => ClientRun.Shown<UIMessageBox>());
            box.Button_0_Click();
            run.StepUntil(() => ClientRun.Shown<UIMessageBox>() == null ? settings : null);
            Assert.NotNull(ClientRun.Shown<SystemSettingsPanel>());
            Assert.NotEmpty(Client.Main.Instance.PrefsManager.LoginUserId);

            // Yes forgets the stored login and goes back to the login screen.
            settings.QuitEvent();
            box = run.StepUntil(() => ClientRun.Shown<UIMessageBox>());
            box.Button_1_Click();
            run.StepUntil(() => ClientRun.Shown<LoginPanel>());
            Assert.Empty(Client.Main.Instance.PrefsManager.LoginUserId);
            Assert.Empty(Client.Main.Instance.PrefsManager.LoginMcKey);
            Assert.Null(ClientRun.Shown<MainStatusPanel>());
        }
    }
}
