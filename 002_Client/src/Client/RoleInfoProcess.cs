/*
 * Runs the player profile screen as a game process: it creates a RoleInfoPanel, acts as handler
 * for the panel and all its sub-items, and answers tab clicks with user, follow or picture
 * requests whose replies return through RoleInfoPanel.Reset. A private stage drives Update, which
 * returns this process while the profile shows, a nested RoleInfoProcess or ChatProcess while one
 * is open, and null after Back. Each nested process gets an onPop callback that resets the stage
 * to Normal and drops the reference. Name changes, follows and avatar uploads go through
 * Main.Instance services and report failures in message boxes on the panel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DevCommon.Message.User;
using Client;
using Common;
using UnityEngine;

namespace Client
{
    internal class RoleInfoProcess : GameProcess, RoleInfoPanel.IHandler
    {
        /// <summary>
        /// Tab identifiers; RoleInfoPanel matches these names against tag button object names, so
        /// renaming a member breaks tag lookup and parsing.
        /// </summary>
        public enum InfoType
        {
            Null = 0,
            Info = 1,
            Achi = 2,
            Avatar = 3,
            Friend = 4,
            Pic = 5
        }

        /// <summary>
        /// Describes whose profile is shown. PlayerId stays null unless set; RoleInfoPanel.Reset
        /// shows only the Info tab when it has a value and both the Info and Friend tabs when it is
        /// null. Level is 1 when not given.
        /// </summary>
        public class OtherPlayerData
        {
            public uint? PlayerId;
            public string Name;
            public uint Sex;
            public uint Level = 1;
        }

        /// <summary>
        /// Drives Update: Normal shows this panel, See and Chat hand control to a nested process,
        /// and End (set by Back) or Null ends this process.
        /// </summary>
        private enum Stage
        {
            Null = 0,
            Normal = 1,
            See = 2,
            Chat = 3,
            End = 4
        }

        private Stage m_stage;
        private RoleInfoPanel m_roleInfoPanel;

        /// <summary>
        /// Private chat opened from a friend entry; set by Chat and cleared by its own onPop
        /// callback.
        /// </summary>
        private ChatProcess m_chatProcess;
        /// <summary>
        /// Nested profile opened from a friend entry through See; null except while that child is
        /// open.
        /// </summary>
        private RoleInfoProcess m_roleInfoProcess;
        private OtherPlayerData m_otherPlayerData;
        /// <summary>
        /// Maximum length passed to the name-only input box used in UpdateName.
        /// </summary>
        const int MaxNewNameLengthV = 14;
        /// <summary>
        /// The panel is created and wired to this process before OnTabTag runs, because the request
        /// callbacks and the Pic branch call m_roleInfoPanel.Reset. The default tab is Info, which
        /// starts a base info request for the given player.
        /// </summary>
        public RoleInfoProcess(OtherPlayerData otherPlayerData, Action<GameProcess> onPop, InfoType infoType = InfoType.Info) : base(onPop)
        {
            m_otherPlayerData = otherPlayerData;
            m_stage = Stage.Normal;
            m_roleInfoPanel = RoleInfoPanel.Creat(AssetParameter);
            m_roleInfoPanel.Initialize(this);
            OnTabTag(infoType);
        }

        #region Update

        /// <summary>
        /// Also keeps panel visibility in step with the stage: Normal reactivates the panel that
        /// See hid, while Chat leaves the panel active beneath the chat process.
        /// </summary>
        public override GameProcess Update()
        {
            switch (m_stage)
            {
                case Stage.Null:
                case Stage.End:
                    {
                        return null;
                    }
                case Stage.Normal:
                    {
                        if (!m_roleInfoPanel.gameObject.activeSelf)
                        {
                            m_roleInfoPanel.gameObject.SetActive(true);
                        }
                        return this;
                    }
                case Stage.See:
                    {
                        if (m_roleInfoPanel.gameObject.activeSelf)
                        {
                            m_roleInfoPanel.gameObject.SetActive(false);
                        }
                        // Returns the nested profile so it runs in place of this one; its onPop
                        // callback sets the stage back to Normal.
                        return m_roleInfoProcess;
                    }
                case Stage.Chat:
                    {
                        return m_chatProcess;
                    }
                default:
                    {
                        return null;
                    }
            }
        }
        #endregion

        #region Release
        /// <summary>
        /// Destroys only this process's own panel; the nested chat and profile processes are only
        /// dereferenced here.
        /// </summary>
        protected override void ManagedObjectRelease()
        {
            base.ManagedObjectRelease();
            if (m_roleInfoPanel != null)
            {
                UnityEngine.Object.Destroy(m_roleInfoPanel.gameObject);
            }
            m_chatProcess = null;
            m_roleInfoProcess = null;
        }

        #endregion
        #region Events
        /// <summary>
        /// Starts the work for the chosen tab; the panel switches only when a reply arrives (or at
        /// once for Pic), so Achi and Avatar leave the current view unchanged. Example: clicking
        /// the Friend tag sends a follow info request and, on reply, shows the friend lists.
        /// </summary>
        public void OnTabTag(InfoType infoType)
        {
            switch (infoType)
            {
                case InfoType.Null:
                case InfoType.Info:
                    // UserId is the nullable PlayerId, passed through as it is.
                    Main.Instance.User.StartUserBaseInfoRequest(new DevCommon.Message.User.UserBaseInfoRequestMessage() { UserId = m_otherPlayerData.PlayerId }, (s) =>
                    {
                        m_roleInfoPanel.Reset(m_otherPlayerData, new RoleInfoItem.Content() { UserBaseInfoResultMessage = s });
                    });
                    break;
                case InfoType.Achi:
                    break;
                case InfoType.Avatar:
                    break;
                case InfoType.Friend:
                    Main.Instance.User.StartFollowInfoRequest(new DevCommon.Message.Follower.FollowInfoRequestMessage(), s =>
                    {

                        // The Fan, Follow and Friend arrays may be null in the reply; each null
                        // one becomes an empty list, so FriendItem always receives three non-null
                        // lists.
                        m_roleInfoPanel.Reset(m_otherPlayerData, new FriendItem.Content() { Fan = s.Fan == null ? new List<DevCommon.Message.Follower.FollowInfoResultMessage.UserMessgae>() : s.Fan.ToList(), Follow = s.Follow == null ? new List<DevCommon.Message.Follower.FollowInfoResultMessage.UserMessgae>() : s.Follow.ToList(), Friend = s.Friend == null ? new List<DevCommon.Message.Follower.FollowInfoResultMessage.UserMessgae>() : s.Friend.ToList() });
                    }
                        );
                    break;
                case InfoType.Pic:
                    // Pic sends no request; it shows an empty image list straight away.
                    m_roleInfoPanel.Reset(m_otherPlayerData, new PicItem.Content() { SmailImage = new List<Texture2D>() });
                    break;
                default:
                    break;
            }
        }

        void RoleInfoPanel.IHandler.Back()
        {
            m_stage = Stage.End;
        }

        /// <summary>
        /// Chooses the dialog by ChangePlayerDataCount: when it equals 1 the combined name and sex
        /// dialog opens with the current name and Sex != 0 as its flag; otherwise a name-only input
        /// box capped at MaxNewNameLengthV characters opens. Each dialog calls back into the
        /// matching UpdateNameResult overload.
        /// </summary>
        void RoleInfoItem.IHandler.UpdateName()
        {
            if (Main.Instance.User.Entry.OwnedClientData.ChangePlayerDataCount == 1)
            {
                UIChangeInfoBox.CreateModel(Main.Instance.User.Entry.PlayerName, Main.Instance.User.Entry.Sex != 0, UIChangeInfoBox.Style.OkCancel, UpdateNameResult, m_roleInfoPanel);

            }
            else
            {
                UIInputBox.CreateModel(Main.Instance.LocalizationSet.StringTable["ChangeName.Title"], Main.Instance.LocalizationSet.StringTable["ChangeName.Name"], Main.Instance.User.Entry.PlayerName, Main.Instance.LocalizationSet.StringTable["ChangeName.InputNewName"], MaxNewNameLengthV, UIInputBox.Style.OkCancel, UpdateNameResult, m_roleInfoPanel);
            }
        }

        /// <summary>
        /// Result of the name and sex dialog. Cancel just closes it; Ok sends the new name with sex
        /// encoded as 1 for true and 0 for false. On an Ok reply the role item refreshes its name
        /// and the dialog closes; on any other result a message box shows the result name and the
        /// dialog stays open for another try.
        /// </summary>
        void UpdateNameResult(UIChangeInfoBox.Button button, string newName,bool newSex, Action closeAct)
        {
            if (button != UIChangeInfoBox.Button.Ok)
            {
                closeAct();
                return;
            }
            bool result = false;
            Main.Instance.User.StartChangeNameRequest(new ChangeUserDataRequestMessgae() { Name = newName, Sex = (uint)(newSex ? 1 : 0) }, s =>
            {
                result = s.R == ChangeUserDataResultMessgae.Result.Ok;
                if (result)
                {
                    m_roleInfoPanel.RoleInfoItem.UpdateNewName();
                    closeAct();
                }
                else
                {
                    UIMessageBox.CreateModel(s.R.ToString(), m_roleInfoPanel);
                }
            });
        }

        /// <summary>
        /// Name-only variant: sends the player's current Sex unchanged and otherwise behaves like
        /// the overload above.
        /// </summary>
        void UpdateNameResult(UIInputBox.Button button, string newName, Action closeAct)
        {
            if (button != UIInputBox.Button.Ok)
            {
                closeAct();
                return;
            }
            bool result = false;
            Main.Instance.User.StartChangeNameRequest(new ChangeUserDataRequestMessgae() { Name = newName, Sex = Main.Instance.User.Entry.Sex }, s =>
            {
                result = s.R == ChangeUserDataResultMessgae.Result.Ok;
                if (result)
                {
                    m_roleInfoPanel.RoleInfoItem.UpdateNewName();
                    closeAct();
                }
                else
                {
                    UIMessageBox.CreateModel(s.R.ToString(), m_roleInfoPanel);
                }
            });
        }
        #region FriendDataItem.IHandler
        /// <summary>
        /// Opens a private chat with the chosen user; Update returns the chat process until its
        /// onPop sets the stage back to Normal.
        /// </summary>
        void FriendDataItem.IHandler.Chat(DevCommon.Message.Follower.FollowInfoResultMessage.UserMessgae userInfo)
        {
            m_stage = Stage.Chat;
            m_chatProcess = new ChatProcess(DevCommon.Message.Chat.ChatType.Private, userInfo, AssetParameter, s =>
            {
                m_stage = Stage.Normal;
                m_chatProcess = null;
            });
        }

        /// <summary>
        /// Opens a nested profile built from the friend entry; because PlayerId is set, that
        /// profile shows only its Info tab. Update hides this panel while the child runs.
        /// </summary>
        void FriendDataItem.IHandler.See(DevCommon.Message.Follower.FollowInfoResultMessage.UserMessgae userInfo)
        {
            m_stage = Stage.See;
            m_roleInfoProcess = new RoleInfoProcess(new OtherPlayerData() { Name = userInfo.UserName, Level = userInfo.Level, PlayerId = userInfo.UserId, Sex = userInfo.Sex }, s =>
            {
                m_stage = Stage.Normal;
                m_roleInfoProcess = null;
            }, InfoType.Info);
        }

        /// <summary>
        /// Follows the entry's user on behalf of the current user. HaveFollower counts as success
        /// just like Ok, so following someone already followed still marks the entry as followed,
        /// refreshes the friend list and the entry, and shows the success message.
        /// </summary>
        void FriendDataItem.IHandler.Follow(FriendDataItem friendDataItem)
        {
            Main.Instance.User.StartYouFollowRequest(new DevCommon.Message.Follower.YouFollowerRequestMessage() { FollowerId = friendDataItem.ContentData.UserMessage.UserId, UserId = Main.Instance.User.Entry.UserId }, s =>
            {
                if (s.R != DevCommon.Message.Follower.YouFollowerResultMessage.Result.Ok
                    && s.R != DevCommon.Message.Follower.YouFollowerResultMessage.Result.HaveFollower)
                {
                    UIMessageBox.CreateModel(s.R.ToString(), m_roleInfoPanel);
                    return;
                }
                friendDataItem.ContentData.Follow = true;
                m_roleInfoPanel.FriendItem.UpdateFriendDataItemContents(friendDataItem.ContentData.UserMessage);
                friendDataItem.Reset(friendDataItem.ContentData);
                UIMessageBox.CreateModel(Main.Instance.LocalizationSet.StringTable["RoleInfoPanel.SearchFriend"], string.Format(Main.Instance.LocalizationSet.StringTable["RoleInfoPanel.SearchFriendSuccess"], friendDataItem.ContentData.UserMessage.UserName), m_roleInfoPanel);
            });
        }
        #endregion
        #region FriendItem.IHandler
        /// <summary>
        /// Follows a user looked up by name; on Ok or HaveFollower the reply's target fields are
        /// built into a list entry and passed to the friend list's UpdateFriendDataItemContents.
        /// </summary>
        void FriendItem.IHandler.SearchFriend(string name)
        {
            Main.Instance.User.StartYouFollowRequest(new DevCommon.Message.Follower.YouFollowerRequestMessage() { FollowerName = name }, s =>
            {
                if (s.R != DevCommon.Message.Follower.YouFollowerResultMessage.Result.Ok
                    && s.R != DevCommon.Message.Follower.YouFollowerResultMessage.Result.HaveFollower)
                {
                    UIMessageBox.CreateModel(s.R.ToString(), m_roleInfoPanel);
                    return;
                }
                var item = new DevCommon.Message.Follower.FollowInfoResultMessage.UserMessgae() { UserId = s.TargetUserId, UserName = s.TargetName, Level = s.Level, Sex = s.Sex };
                m_roleInfoPanel.FriendItem.UpdateFriendDataItemContents(item);
                UIMessageBox.CreateModel(Main.Instance.LocalizationSet.StringTable["RoleInfoPanel.SearchFriend"], string.Format(Main.Instance.LocalizationSet.StringTable["RoleInfoPanel.SearchFriendSuccess"], s.TargetName), m_roleInfoPanel);
            });
        }

        /// <summary>
        /// Unlike Follow, only Ok counts as success; the success message is shown before the entry
        /// is marked as unfollowed in the friend list.
        /// </summary>
        void FriendDataItem.IHandler.UnFollow(FriendDataItem friendDataItem)
        {
            Main.Instance.User.StartCancelFollow(new DevCommon.Message.Follower.CancelFollowRequestMessage() { FollowerId = friendDataItem.ContentData.UserMessage.UserId }, s =>
            {
                if (s.R != DevCommon.Message.Follower.CancelFollowResultMessage.Result.Ok)
                {
                    UIMessageBox.CreateModel(s.R.ToString(), m_roleInfoPanel);
                    return;
                }
                UIMessageBox.CreateModel(Main.Instance.LocalizationSet.StringTable["RoleInfoPanel.CancelFollow"], string.Format(Main.Instance.LocalizationSet.StringTable["RoleInfoPanel.CancelFollowSuccess"], friendDataItem.ContentData.UserMessage.UserName), m_roleInfoPanel);
                m_roleInfoPanel.FriendItem.UpdateFriendDataItemContentsUnFollow(friendDataItem.ContentData.UserMessage);
            });
        }
        #endregion
        /// <summary>
        /// Opens the device album and treats the returned string as base64 image data: it is
        /// decoded here for the local texture and uploaded unchanged as the avatar. A waiting panel
        /// covers the upload and is hidden on both the error and the success path.
        /// </summary>
        public void UpImage()
        {
            Main.OpenAlbum(filePath =>
                           {
                               var bytes = Convert.FromBase64String(filePath);
                               UIWaitingPanel.Creat();
                               Main.Instance.HttpClient.UploadPicAvatarBase64(filePath, "avatar", error =>
                                                                             {
                                                                                 UIWaitingPanel.Hide();
                                                                                 Debug.LogError(error);
                                                                             }, result =>
                                                                             {
                                                                                 UIWaitingPanel.Hide();
                                                                                 var picResult = JsonUtility.FromJson<HttpClient.HttpImgResult>(result);
                                                                                 // Status "0" means success; any other status is
                                                                                 // shown through a message key built from PIC. plus
                                                                                 // the status.
                                                                                 if (picResult.status != "0")
                                                                                 {
                                                                                     UIMessageBox.CreateModel("PIC." + picResult.status, m_roleInfoPanel);
                                                                                     return;
                                                                                 }
                                                                                 // 300x300 is only a starting size; LoadImage
                                                                                 // replaces it with the decoded image's own size.
                                                                                 var texture = new Texture2D(300, 300);
                                                                                 texture.LoadImage(bytes);
                                                                                 // The image is re-encoded as PNG and written to the
                                                                                 // cache directory under the hash code of the
                                                                                 // returned URL, then both the profile icon and the
                                                                                 // main status panel icon are updated with it.
                                                                                 var cacheBytes = texture.EncodeToPNG();

                                                                                 if (!Directory.Exists(CacheTextureLoader.CachePath))
                                                                                 {
                                                                                     Directory.CreateDirectory(CacheTextureLoader.CachePath);
                                                                                 }

                                                                                 File.WriteAllBytes(CacheTextureLoader.CachePath + picResult.data.url.GetHashCode(), cacheBytes);
                                                                                 m_roleInfoPanel.RoleInfoItem.ResetIconImage(texture);
                                                                                 MainStatusPanel.Instance.ResetPlayerIcon(texture);
                                                                             });
                           });
        }

        #endregion
    }
}
