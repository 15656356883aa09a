using System;
using System.Linq;
using System.Reflection;
using DevCommon.Message.Chat;
using DevCommon.Message.Login;
using DevCommon.Sc.Message;
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ChatRoleInfoRankTests
{
    static readonly System.Collections.Generic.HashSet<string> s_seen = new System.Collections.Generic.HashSet<string>();
    public ChatRoleInfoRankTests()
    {
        Application.logMessageReceived += (c, st, t) => { if (t == LogType.Exception && s_seen.Add(c)) Console.WriteLine("TRACE " + c + "\n" + st); };
    }

    /// <summary>A second player beside the program: its own Entry.User and UserSc sessions on the same server.</summary>
    sealed class Peer : Entry.User.IHandler, IDisposable
    {
        public readonly Entry.User User;
        public readonly Snake.UserSc.UserSc Sc;

        public Peer(ClientRun run, string account)
        {
            var handle = run.Server.Register(account, "secret");
            User = new Entry.User(this, "127.0.0.1", "5055", "LoginServer", "PC");
            Sc = new Snake.UserSc.UserSc("127.0.0.1", this);
            int links = 0;
            User.Connect("127.0.0.1", "5055", "LoginServer", () => links++);
            Sc.Connect(() => links++);
            Pump(run, () => links == 2);
            LoginResultMessage login = null;
            User.LoginModule.StartLoginRequest(new LoginRequestMessage { Account = account, Channel = "PC" }, r => login = r);
            Pump(run, () => login != null);
            LoginScServerResultMessage sc = null;
            Sc.LoginScModule.LoginScLogc.StartRequest(new LoginScServerRequestMessage { Account = account, Channel = "PC", HandlerId = handle }, r => sc = r);
            Pump(run, () => sc != null);
            Assert.Equal(LoginScServerResultMessage.Result.Ok, sc.R);
        }

        /// <summary>Steps the program's frames and this player's sessions until done.</summary>
        public void Pump(ClientRun run, Func<bool> done)
        {
            run.StepUntil(() => { User.Process(); Sc.Process(); return done() ? this : null; }, 10);
        }

        void Net.PhotonClient.IHandler.ConnectStatus(StatusCode statusCode) { }
        void Entry.User.IHandler.OnIndulge(IndulgeMessage indulge) { }

        public void Dispose()
        {
            User.Disconnect();
            Sc.Disconnect();
        }
    }

    static T Field<T>(object o, string name)
    {
        return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
    }

    static string[] Shown(ChatView view)
    {
        return view.GetComponentsInChildren<ChatItem>().SelectMany(i => new[] { i.ContentTxt.text, Field<Text>(i, "m_contentTxtRight").text }).ToArray();
    }

    [Fact]
    public void PublicMessagesReachTheOtherPlayers()
    {
        using (var run = new ClientRun())
        {
            var main = run.LogIn("alice");
            using (var bob = new Peer(run, "bob"))
            {
                main.OnClickChatBtn();
                var chat = run.StepUntil(() => ClientRun.Shown<ChatPanel>());
                var input = Field<InputField>(chat.PublicItem, "m_inputField");
                input.text = "hello 外挂 friends";
                input.onValueChanged.Invoke(input.text);
                chat.PublicItem.OnClickSendMsg();
                bob.Pump(run, () => bob.Sc.ChatModule.ChatMessageList.Count > 0);
                var got = bob.Sc.ChatModule.ChatMessageList.Single();
                Assert.Equal("hello ** friends", got.Content);
                Assert.Equal(ChatType.Public, got.ChatType);

                bob.Sc.ChatModule.StartChatRequest(new ChatMessage { ChatType = ChatType.Public, Content = "hi alice" });
                bob.Pump(run, () => Shown(chat.PublicItem.ChatView).Contains("hi alice"));
                Console.WriteLine(string.Join("|", Shown(chat.PublicItem.ChatView)));
            }
            Console.WriteLine(string.Join("\n", run.Log));
        }
    }

    [Fact]
    public void PrivateMessagesToAFriend()
    {
        using (var run = new ClientRun())
        {
            var main = run.LogIn("alice");
            using (var bob = new Peer(run, "bob"))
            {
                var alice = Client.Main.Instance.User;
                DevCommon.Message.Follower.YouFollowerResultMessage a = null, b = null;
                alice.StartYouFollowRequest(new DevCommon.Message.Follower.YouFollowerRequestMessage { FollowerId = bob.User.Entry.UserId }, r => a = r);
                bob.User.StartYouFollowRequest(new DevCommon.Message.Follower.YouFollowerRequestMessage { FollowerId = alice.Entry.UserId }, r => b = r);
                bob.Pump(run, () => a != null && b != null);

                main.OnClickChatBtn();
                var chat = run.StepUntil(() => ClientRun.Shown<ChatPanel>());
                chat.OnTagClick(new GameObject("Private"));
                var friend = run.StepUntil(() => chat.PrivateItem.GetComponentsInChildren<ChatFriendDataItem>().FirstOrDefault(f => f.ContentData != null && f.ContentData.UserMessage.UserId == bob.User.Entry.UserId));
                friend.OnClickChat();
                var input = Field<InputField>(chat.PrivateItem, "m_inputField");
                input.text = "just for you";
                chat.PrivateItem.OnClickSendMsg();
                bob.Pump(run, () => bob.Sc.ChatModule.ChatMessageList.Count > 0);
                var got = bob.Sc.ChatModule.ChatMessageList.Single();
                Assert.Equal(ChatType.Private, got.ChatType);
                Assert.Equal(alice.Entry.UserId, got.UserId);
                Assert.Equal("just for you", got.Content);

                bob.Sc.ChatModule.StartChatRequest(new ChatMessage { ChatType = ChatType.Private, Target = alice.Entry.UserId, Content = "thanks" });
                bob.Pump(run, () => Shown(chat.PrivateItem.ChatView).Contains("thanks"));
                Assert.Contains("just for you", Shown(chat.PrivateItem.ChatView));
                var kept = PrivateChatMessageJson.Create((int)bob.User.Entry.UserId).Data.Select(m => m.Content).ToArray();
                Assert.Equal(new[] { "just for you", "thanks" }, kept);
            }
            Console.WriteLine(string.Join("\n", run.Log));
        }
    }
}
