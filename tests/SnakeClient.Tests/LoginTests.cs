using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Register, log in, quick login, the main status screen and a lost connection, from Client.Main.</summary>
public class LoginTests
{
    /// <summary>Waits for a message box, closes it with its first button and gives its message.</summary>
    static string Message(ClientRun run)
    {
        var box = run.StepUntil(() => ClientRun.Shown<UIMessageBox>());
        var text = box.transform.Find("message").GetComponent<TaggedText>().text;
        box.Button_0_Click();
        EngineLoop.Step(1f / 30);
        return text;
    }

    [Fact]
    public void LogInWithNameAndPassword()
    {
        using (var run = new ClientRun())
        {
            var main = run.LogIn("alice");
            var user = Client.Main.Instance.User;
            Assert.Equal("alice", user.Entry.Account);
            Assert.NotNull(Client.Main.Instance.UserSc.PhotonClient);
            Assert.NotNull(main);
        }
    }
}
