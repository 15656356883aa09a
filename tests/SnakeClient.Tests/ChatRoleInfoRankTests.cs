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

/// <summary>
/// Chat, role info and rank from the main status screen of the program (Client.Main), with a second
/// player beside it on the same server stand-in.
/// </summary>
public class ChatRoleInfoRankTests
{

    /// <summary>A second player beside the program: its own Entry.User and UserSc sessions on the same server.</summary>
    sealed class Peer : Entry.User.IHandler, IDisposable
    {
        public readonly Entry.User User;
        public readonly Snake.UserSc.UserSc Sc;

        public Peer(ClientRun run, string account)
        {
            // Register's return value is the handle that the UserSc login below sends as
            // HandlerId; the login request itself carries only the account and channel.
            var handle = run.Server.Register(account, "secret");
            User = new Entry.User(this, "127.0.0.1", "5055", "LoginServer", "PC");
            Sc = new Snake.UserSc.UserSc("127.0.0.1", this);
            // Both connect callbacks increase one counter, so waiting for 2 means both sessions
            // are up, whichever finishes first.
            int links = 0;
            User.Connect("127.0.0.1", "5055", "LoginServer", () => links++);
            Sc.Connect(() => links++);
            // Both sessions must be connected before either login request starts, and the login
            // server's login comes before the UserSc login.
            Pump(run, () => links == 2);
            LoginResultMessage login = null;
            User.LoginModule.StartLoginRequest(new LoginRequestMessage { Account = account, Channel = "PC" }, r => login = r);
            Pump(run, () => login != null);
            LoginScServerResultMessage sc = null;
            Sc.LoginScModule.LoginScLogc.StartRequest(new LoginScServerRequestMessage { Account = account, Channel = "PC", HandlerId = handle }, r => sc = r);
            Pump(run, () => sc != null);
            // The constructor throws through this assert when the UserSc login is refused, so a
            // test never runs with a half-logged-in peer.
            Assert.Equal(LoginScServerResultMessage.Result.Ok, sc.R);
        }

        /// <summary>Steps the program's frames and this player's sessions until done.</summary>
        public void Pump(ClientRun run, Func<bool> done)
        {
            // The lambda returns this rather than a bool because StepUntil stops only on a
            // non-null reference. Each check first processes both of the peer's sessions, so their
            // callbacks run between the client's frames. It times out after 10 seconds of real
            // time.
            run.StepUntil(() => { User.Process(); Sc.Process(); return done() ? this : null; }, 10);
        }

        /// <summary>
        /// Status changes and indulge notices are ignored; the peer implements these handlers only
        /// so its sessions can be built.
        /// </summary>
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
        // GetField with NonPublic|Instance finds only fields declared on the object's own runtime
        // type, not private fields of its base classes. A wrong name gives null and a
        // NullReferenceException, and a wrong T gives an InvalidCastException.
        return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
    }

    static string[] Shown(ChatView view)
    {
        // Each ChatItem contributes both its ContentTxt text and its m_contentTxtRight text, so a
        // message is found on whichever side it shows. Empty texts stay in the array, so callers
        // test with Contains.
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
                // ChatPanel is found only once it is active, which can take frames after the
                // click.
                var chat = run.StepUntil(() => ClientRun.Shown<ChatPanel>());
                var input = Field<InputField>(chat.PublicItem, "m_inputField");
                input.text = "hello 外挂 friends";
                // The change event is raised by hand, as typing would raise it, before the send
                // button is clicked.
                input.onValueChanged.Invoke(input.text);
                chat.PublicItem.OnClickSendMsg();
                // Bob receives chat only while his session is processed, so the wait goes through
                // his Pump and not run.StepUntil alone.
                bob.Pump(run, () => bob.Sc.ChatModule.ChatMessageList.Count > 0);
                var got = bob.Sc.ChatModule.ChatMessageList.Single();
                // The server masks the middle word as "**" and keeps the rest. Single also asserts
                // that exactly one message arrived.
                Assert.Equal("hello ** friends", got.Content);
                Assert.Equal(ChatType.Public, got.ChatType);

                bob.Sc.ChatModule.StartChatRequest(new ChatMessage { ChatType = ChatType.Public, Content = "hi alice" });
                // No assert is needed for the reply: the wait times out unless "hi alice" shows in
                // alice's public chat view.
                bob.Pump(run, () => Shown(chat.PublicItem.ChatView).Contains("hi alice"));
            }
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
                // Both follow requests are started before one pump waits for both answers, so each
                // account follows the other before the private tab is opened.
                alice.StartYouFollowRequest(new DevCommon.Message.Follower.YouFollowerRequestMessage { FollowerId = bob.User.Entry.UserId }, r => a = r);
                bob.User.StartYouFollowRequest(new DevCommon.Message.Follower.YouFollowerRequestMessage { FollowerId = alice.Entry.UserId }, r => b = r);
                bob.Pump(run, () => a != null && b != null);

                main.OnClickChatBtn();
                var chat = run.StepUntil(() => ClientRun.Shown<ChatPanel>());
                // Tabs are chosen by the GameObject's name, so a new object named "Private" stands
                // in for the tab.
                chat.OnTagClick(new GameObject("Private"));
                // Friend items can exist before their data arrives; items with null ContentData
                // are skipped until bob's row is filled.
                var friend = run.StepUntil(() => chat.PrivateItem.GetComponentsInChildren<ChatFriendDataItem>().FirstOrDefault(f => f.ContentData != null && f.ContentData.UserMessage.UserId == bob.User.Entry.UserId));
                // Selecting bob's row makes him the target that the private send below uses.
                friend.OnClickChat();
                var input = Field<InputField>(chat.PrivateItem, "m_inputField");
                input.text = "just for you";
                // Unlike the public test, no change event is raised here; the text set on the
                // field is what gets sent.
                chat.PrivateItem.OnClickSendMsg();
                bob.Pump(run, () => bob.Sc.ChatModule.ChatMessageList.Count > 0);
                var got = bob.Sc.ChatModule.ChatMessageList.Single();
                Assert.Equal(ChatType.Private, got.ChatType);
                // The private message carries alice's id as sender, as seen on bob's side.
                Assert.Equal(alice.Entry.UserId, got.UserId);
                Assert.Equal("just for you", got.Content);

                bob.Sc.ChatModule.StartChatRequest(new ChatMessage { ChatType = ChatType.Private, Target = alice.Entry.UserId, Content = "thanks" });
                bob.Pump(run, () => Shown(chat.PrivateItem.ChatView).Contains("thanks"));
                Assert.Contains("just for you", Shown(chat.PrivateItem.ChatView));
                // Create is keyed by bob's id and reads the private conversation stored with him.
                // Its contents are alice's line and then bob's reply, in send order.
                var kept = PrivateChatMessageJson.Create((int)bob.User.Entry.UserId).Data.Select(m => m.Content).ToArray();
                Assert.Equal(new[] { "just for you", "thanks" }, kept);
            }
        }
    }

    [Fact]
    public void AnEmptyMessageIsNotSent()
    {
        using (var run = new ClientRun())
        {
            var main = run.LogIn("alice");
            using (var bob = new Peer(run, "bob"))
            {
                main.OnClickChatBtn();
                var chat = run.StepUntil(() => ClientRun.Shown<ChatPanel>());
                // An empty input is sent to check that the click sends nothing.
                Field<InputField>(chat.PublicItem, "m_inputField").text = "";
                chat.PublicItem.OnClickSendMsg();
                // A blank ChatMessage goes straight into the view; the run goes on only if the
                // view copes with it.
                chat.PublicItem.ChatView.EnqueueMessage(new ChatMessage());
                bob.Sc.ChatModule.StartChatRequest(new ChatMessage { ChatType = ChatType.Public, Content = "after" });
                // Bob's "after" reaching alice gives a point by which an earlier send from alice
                // would have shown up too.
                bob.Pump(run, () => Client.Main.Instance.UserSc.ChatModule.ChatMessageList.Count > 0);
                Assert.Equal(new[] { "after" }, Client.Main.Instance.UserSc.ChatModule.ChatMessageList.Select(m => m.Content));
                // Bob's list holds one entry, so nothing from alice's empty send reached him
                // either.
                Assert.Single(bob.Sc.ChatModule.ChatMessageList);
            }
        }
    }

    static Text ItemText(RoleInfoItem item, string name) { return Field<Text>(item, name); }

    [Fact]
    public void OwnAndOtherBaseInfoAndANewName()
    {
        using (var run = new ClientRun())
        {
            var main = run.LogIn("alice");
            using (var bob = new Peer(run, "bob"))
            {
                DevCommon.Message.Follower.YouFollowerResultMessage followed = null;
                // Bob follows alice so that her fans count is 1 and so that he appears in her fans
                // list further down.
                bob.User.StartYouFollowRequest(new DevCommon.Message.Follower.YouFollowerRequestMessage { FollowerId = Client.Main.Instance.User.Entry.UserId }, r => followed = r);
                bob.Pump(run, () => followed != null);

                main.OnPlayerHeadClickEvent();
                var panel = run.StepUntil(() => ClientRun.Shown<RoleInfoPanel>());
                var item = panel.RoleInfoItem;
                // Waits for the fans count to load; Contains("1") accepts any text that has a 1 in
                // it.
                run.StepUntil(() => ItemText(item, "m_fansNum").text.Contains("1") ? item : null, 5);
                Assert.Equal(Client.Main.Instance.User.Entry.PlayerName, ItemText(item, "m_palyerName").text);

                item.OnClickChangeNameBtn();
                var box = run.StepUntil(() => ClientRun.Shown<UIInputBox>(), 5);
                Field<InputField>(box, "m_input").text = "Alicia";
                // Button_1_Click confirms the input box; the new name then has to reach the server
                // and come back to the item.
                box.Button_1_Click();
                run.StepUntil(() => ItemText(item, "m_palyerName").text == "Alicia" ? item : null, 5);
                Assert.Equal("Alicia", Client.Main.Instance.User.Entry.PlayerName);
                // The main status panel's name text follows the rename too, not only the role info
                // item.
                Assert.Equal("Alicia", Field<Text>(main, "m_palyerText").text);

                // Bob's profile, seen from the followers list.
                panel.OnTagClick(new GameObject("Friend"));
                var friends = panel.FriendItem;
                run.StepUntil(() => friends.gameObject.activeInHierarchy ? friends : null, 5);
                // The toggle is switched on before the click, and the tab's name selects the fans
                // list.
                var fans = new GameObject("Fenshi", typeof(Toggle));
                fans.GetComponent<Toggle>().isOn = true;
                friends.OnTagClick(fans);
                // Rows are matched by bob's user id, skipping rows whose data has not arrived yet.
                var fan = run.StepUntil(() => friends.GetComponentsInChildren<FriendDataItem>().FirstOrDefault(f => f.ContentData != null && f.ContentData.UserMessage.UserId == bob.User.Entry.UserId), 5);
                fan.OnClickSee();
                // Seeing a player opens another RoleInfoPanel. The lambda skips alice's own item
                // and waits for an active item with bob's name and an attention count containing
                // 1, from bob's follow of alice.
                run.StepUntil(() => Client.Main.Instance.UIRoot.GetComponentsInChildren<RoleInfoPanel>().Select(p => p.RoleInfoItem).FirstOrDefault(i => i != item && i.gameObject.activeInHierarchy && ItemText(i, "m_palyerName").text == bob.User.Entry.PlayerName && ItemText(i, "m_attentionNum").text.Contains("1")), 5);
            }
        }
    }

    static string[] Row(RankPanelRankingItem row)
    {
        // Texts come back in rank, name, energy order, which is the order the asserts compare
        // against.
        return new[] { "m_rank", "m_name", "m_energy" }.Select(f => Field<Text>(row, f).text).ToArray();
    }

    /// <summary>The rows the rank panel's grid shows, in order, once they are name-ordered as expected.</summary>
    static RankPanel Rows(RankPanel panel, params string[] names)
    {
        // Only active rows count, so rows the grid keeps inactive do not break the comparison.
        // Returning the panel or null lets Rows serve as a StepUntil condition.
        var rows = Field<OptimizedGrid>(panel, "m_optimizedGrid").GetComponentsInChildren<RankPanelRankingItem>().Where(r => r.gameObject.activeSelf).Select(r => Field<Text>(r, "m_name").text);
        return rows.SequenceEqual(names) ? panel : null;
    }

    [Fact]
    public void RankListsWithOnesOwnPlace()
    {
        using (var run = new ClientRun())
        {
            run.Server.Register("carol", "secret");
            // Carol gets 30 points, and her per-day records are cleared, so none of them count as
            // today's.
            run.Server.Alter("carol", e => { e.PlayerName = "Carol"; e.RefreshPoints(30); e.OwnedPointsDayData.Clear(); });
            run.Server.Register("dave", "secret");
            run.Server.Alter("dave", e => { e.PlayerName = "Dave"; e.RefreshPoints(10); });
            var main = run.LogIn("alice");
            // Alice's points are set after login. Totals are Carol 30, Alice 20, Dave 10, which
            // gives the expected order Carol, Alice, Dave with alice second.
            run.Server.Alter("alice", e => { e.PlayerName = "Alice"; e.RefreshPoints(20); });

            main.OnClickRankBtn();
            // The pattern match gives Rows a non-null panel, so the wait lasts until the rows are
            // ordered, not just until the panel shows.
            var panel = run.StepUntil(() => ClientRun.Shown<RankPanel>() is RankPanel p ? Rows(p, "Carol", "Alice", "Dave") : null, 5);
            var mine = Field<RankPanelRankingItem>(panel, "m_myRankingItem");
            Assert.Equal(new[] { "2", Client.Main.Instance.User.Entry.PlayerName, "20" }, Row(mine));

            // The arrows switch between the screen's two lists.
            Func<DevCommon.Message.User.UserExchangePointsRankRequestMessage.Type, RankPanel> shows = t => Field<DevCommon.Message.User.UserExchangePointsRankRequestMessage.Type>(panel, "m_rankType") == t ? panel : null;
            panel.OnRightArrowClick();
            run.StepUntil(() => shows(DevCommon.Message.User.UserExchangePointsRankRequestMessage.Type.Examination), 5);
            panel.OnLeftArrowClick();
            run.StepUntil(() => shows(DevCommon.Message.User.UserExchangePointsRankRequestMessage.Type.ExchangePointsRank), 5);

            // Today's list: Carol's points are all from before today.
            var today = new GameObject("CurrentDay", typeof(Toggle));
            today.GetComponent<Toggle>().isOn = true;
            panel.OnTagClick(today);
            // Only today's points count in this list: Alice 20, Dave 10, Carol 0, so alice moves
            // to place 1 in her own row.
            run.StepUntil(() => Rows(panel, "Alice", "Dave", "Carol"), 5);
            Assert.Equal("1", Row(mine)[0]);

            DevCommon.Message.User.UserPointsRankResultMessage points = null;
            // This request asks for the overall points rank directly, without the panel, and its
            // answer keeps the total order with alice at rank 2.
            Client.Main.Instance.User.StartUserPointsRankRequest(new DevCommon.Message.User.UserPointsRankRequestMessage(), r => points = r);
            run.StepUntil(() => points, 5);
            Assert.Equal(new[] { "Carol", "Alice", "Dave" }, points.PointsRankUsers.Select(u => u.PlayerName));
            Assert.Equal(2u, points.Rank.Rank);

            panel.OnClickCloseBtn();
            run.StepUntil(() => ClientRun.Shown<RankPanel>() == null ? main : null, 5);
            // Errors logged anywhere in the run fail the test, including ones from closing the
            // panel.
            Assert.Empty(run.Log.Where(l => l.StartsWith("Exception") || l.StartsWith("Error")));
        }
    }

    /// <summary>A 1x1 PNG, the image the album hands back.</summary>
    const string Png = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==";

    static object ShowsPng(RawImage image)
    {
        var texture = image.texture as Texture2D;
        // The texture is encoded to PNG again and compared as Base64 with Png. It returns the
        // image or null, to fit StepUntil.
        return texture != null && Convert.ToBase64String(texture.EncodeToPNG()) == Png ? image : null;
    }

    [Fact]
    public void ANewAvatarFromTheAlbumIsSeenByOthers()
    {
        using (var run = new ClientRun())
        {
            uint bob = 0;
            run.Server.Register("bob", ClientRun.Password);
            // Alter is used here only to read bob's user id; bob is registered with Password so
            // that LogIn can sign in as him later.
            run.Server.Alter("bob", e => bob = e.UserId);
            var main = run.LogIn("alice");
            var alice = Client.Main.Instance.User.Entry.UserId;
            main.OnPlayerHeadClickEvent();
            var panel = run.StepUntil(() => ClientRun.Shown<RoleInfoPanel>());
            var item = panel.RoleInfoItem;
            // The avatar change waits until the panel has loaded its info and no image lookup is
            // still running.
            run.StepUntil(() => ItemText(item, "m_fansNum").text.Length > 0 ? item : null, 5);
            run.StepUntil(ImageLookupsAnswered, 5);
            item.OnClickChangeIconBtn();
            // The device's album answers with the picked image.
            Client.Main.Instance.PickImageCallBack_Base64(Png);
            run.StepUntil(() => ShowsPng(Field<RawImage>(item, "m_playerIcon")), 5);
            // The new avatar must show both on the role info item and on the main status panel.
            run.StepUntil(() => ShowsPng(Field<RawImage>(main, "m_playerIcon")), 5);

            // Bob, on another device (no cached images), sees it on his fan's row and in her base info.
            panel.OnClickBackBtn();
            run.StepUntil(() => ClientRun.Shown<RoleInfoPanel>() == null ? main : null, 5);
            DevCommon.Message.Follower.YouFollowerResultMessage followed = null;
            // Alice follows bob, so she is in bob's fans list when he logs in.
            Client.Main.Instance.User.StartYouFollowRequest(new DevCommon.Message.Follower.YouFollowerRequestMessage { FollowerId = bob }, r => followed = r);
            run.StepUntil(() => followed, 5);
            // Waits out image lookups before logging out, so none is answered after its panel is
            // gone.
            run.StepUntil(ImageLookupsAnswered, 5);
            main.SettingEvent();
            run.StepUntil(() => ClientRun.Shown<SystemSettingsPanel>()).QuitEvent();
            // Confirming the quit box returns to the login screen in the same ClientRun.
            run.StepUntil(() => ClientRun.Shown<UIMessageBox>()).Button_1_Click();
            run.StepUntil(() => ClientRun.Shown<LoginPanel>());
            // Deleting the image cache under the persistent data path makes bob's client fetch
            // alice's avatar again instead of reading the copy alice's session left.
            System.IO.Directory.Delete(Application.persistentDataPath + "/ImageCache", true);
            run.LogIn("bob").OnPlayerHeadClickEvent();
            panel = run.StepUntil(() => ClientRun.Shown<RoleInfoPanel>());
            panel.OnTagClick(new GameObject("Friend"));
            // A non-null m_content marks that the friends list has its data.
            var friends = run.StepUntil(() => Field<object>(panel.FriendItem, "m_content") != null ? panel.FriendItem : null, 5);
            var fans = new GameObject("Fenshi", typeof(Toggle));
            fans.GetComponent<Toggle>().isOn = true;
            friends.OnTagClick(fans);
            var fan = run.StepUntil(() => friends.GetComponentsInChildren<FriendDataItem>().FirstOrDefault(f => f.ContentData != null && f.ContentData.UserMessage.UserId == alice), 5);
            // Alice's row in bob's fans list must show the new avatar.
            run.StepUntil(() => ShowsPng(Field<RawImage>(fan, "m_icon")), 5);
            fan.OnClickSee();
            // The role info opened from alice's row must show the avatar as well; bob's own item
            // is skipped.
            run.StepUntil(() => Client.Main.Instance.UIRoot.GetComponentsInChildren<RoleInfoPanel>().Select(p => p.RoleInfoItem)
                .Where(i => i != panel.RoleInfoItem && i.gameObject.activeInHierarchy).Select(i => ShowsPng(Field<RawImage>(i, "m_playerIcon"))).FirstOrDefault(i => i != null), 5);
            Assert.Empty(run.Log.Where(l => l.StartsWith("Exception") || l.StartsWith("Error")));
        }
    }

    /// <summary>
    /// No image lookup (HttpClient's getImg request) waits for its answer any more: one answered
    /// after its panel is gone would set an icon on a destroyed object.
    /// </summary>
    static object ImageLookupsAnswered()
    {
        // Reads the engine's running coroutines through reflection: the static s_running list of
        // UnityEngine.CoroutineScheduler, and each Coroutine's private m_routine.
        var running = (System.Collections.IList)typeof(Coroutine).Assembly.GetType("UnityEngine.CoroutineScheduler")
            .GetField("s_running", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        var routine = typeof(Coroutine).GetField("m_routine", BindingFlags.NonPublic | BindingFlags.Instance);
        // Returns null while any running routine's type name contains GetPicPathRequest; otherwise
        // it returns the non-null list, so StepUntil stops.
        return running.Cast<object>().Any(c => routine.GetValue(c).GetType().Name.Contains("GetPicPathRequest")) ? null : running;
    }

    /// <summary>Clicks a tab of the friends list (a Toggle named after the list) as a user does.</summary>
    static void FriendsTab(FriendItem friends, string name)
    {
        // The toggle is switched on before the click, and the tab's name selects the list.
        var tab = new GameObject(name, typeof(Toggle));
        tab.GetComponent<Toggle>().isOn = true;
        friends.OnTagClick(tab);
    }

    /// <summary>The message box shown with its text, closed with its Ok button.</summary>
    static string Message(ClientRun run)
    {
        // Waits for the box to show, reads its text, then presses Button_0.
        var box = run.StepUntil(() => ClientRun.Shown<UIMessageBox>(), 5);
        var text = Field<TaggedText>(box, "m_message").text;
        box.Button_0_Click();
        // Waits until the box is gone, so a later Message call cannot read the same box again.
        run.StepUntil(() => ClientRun.Shown<UIMessageBox>() == null ? box : null, 5);
        return text;
    }

    [Fact]
    public void FollowBackSearchAndCancelFromTheFriendsList()
    {
        using (var run = new ClientRun())
        {
            run.Server.Register("carol", "secret");
            run.Server.Alter("carol", e => e.PlayerName = "Carol");
            var main = run.LogIn("alice");
            using (var bob = new Peer(run, "bob"))
            {
                var alice = Client.Main.Instance.User.Entry;
                DevCommon.Message.Follower.YouFollowerResultMessage followed = null;
                bob.User.StartYouFollowRequest(new DevCommon.Message.Follower.YouFollowerRequestMessage { FollowerId = alice.UserId }, r => followed = r);
                bob.Pump(run, () => followed != null);

                main.OnPlayerHeadClickEvent();
                var panel = run.StepUntil(() => ClientRun.Shown<RoleInfoPanel>());
                panel.OnTagClick(new GameObject("Friend"));
                var friends = run.StepUntil(() => Field<object>(panel.FriendItem, "m_content") != null ? panel.FriendItem : null, 5);
                FriendsTab(friends, "Fenshi");
                var fan = run.StepUntil(() => friends.GetComponentsInChildren<FriendDataItem>().FirstOrDefault(f => f.ContentData != null && f.ContentData.UserMessage.UserId == bob.User.Entry.UserId), 5);
                // Following back a fan shows a message box with a fixed prefix plus the fan's name
                // and marks the row as a friend.
                fan.OnClickFollow();
                Assert.Equal("已关注" + bob.User.Entry.PlayerName, Message(run));
                Assert.True(fan.ContentData.Friend);

                Field<InputField>(friends, "m_search").text = "Carol";
                // A search by player name follows the player found and shows the same kind of
                // message as following back.
                friends.OnSearchClick();
                Assert.Equal("已关注Carol", Message(run));
                Field<InputField>(friends, "m_search").text = "Nobody";
                friends.OnSearchClick();
                // An unknown name gives a different message and changes nothing on the server.
                Assert.Equal("没有这个玩家", Message(run));
                uint[] follows = null, friendIds = null;
                // Alter is used only to read alice's stored follow and friend ids on the server.
                run.Server.Alter("alice", e => { follows = e.OwnedScData.FollowerDatas.ToArray(); friendIds = e.OwnedScData.FriendDatas.ToArray(); });
                // Alice follows two players, bob and Carol, but only bob is a friend, since Carol
                // does not follow alice.
                Assert.Equal(2, follows.Length);
                Assert.Equal(new[] { bob.User.Entry.UserId }, friendIds);

                // The "Guanzhu" tab lists the players alice follows, where Carol's row can be
                // unfollowed.
                FriendsTab(friends, "Guanzhu");
                var carol = run.StepUntil(() => friends.GetComponentsInChildren<FriendDataItem>().FirstOrDefault(f => f.ContentData != null && f.ContentData.UserMessage.UserName == "Carol"), 5);
                carol.OnClickUnFollow();
                Assert.Equal("已取消关注Carol", Message(run));
                run.Server.Alter("alice", e => follows = e.OwnedScData.FollowerDatas.ToArray());
                Assert.Equal(new[] { bob.User.Entry.UserId }, follows);
                // After the unfollow, Carol's stored fan count drops back to zero.
                run.Server.Alter("carol", e => Assert.Equal(0u, e.OwnedScData.FanCount));
            }
        }
    }
}
