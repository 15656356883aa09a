/*
 * Runs a login and writes its results into User.Entry. LoginModule implements LoginLogic.IHandler
 * itself and hands itself to its LoginLogic, so each field that LoginLogic sets lands in the
 * matching User.Entry property. A local check through User.Entry.StartLoginRequest runs before any
 * network request.
 */
using DevCommon.Message.Login;
using DevCommon.Net;
using Entry;
using Module.Logic;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Module.Login
{
	public class LoginModule : ModuleLogic<User>, LoginLogic.IHandler
	{
		LoginLogic m_loginLogic;

		public LoginModule(User user) : base(user)
		{
			m_loginLogic = new LoginLogic(user, this);
		}

		internal void OnExecuteLoginResultMessage(LoginResultMessage loginResultMessage)
		{
			m_loginLogic.OnExecuteResultMessage(loginResultMessage);
		}

		/// <summary>
		/// 開放給外部的方法
		/// </summary>
		/// <param name="executeResultMessage"></param>
		public void StartLoginRequest(LoginRequestMessage request, Action<LoginResultMessage> executeResultMessage)
		{
			// Local pre-check: any result other than Ok goes back to the caller at once with the
			// request attached, and nothing is sent. executeResultMessage must be non-null on that
			// path.
			var sahookResut = User.Entry.StartLoginRequest(request);
			if (sahookResut.R != LoginResultMessage.Result.Ok)
			{
				sahookResut.SetRequest(request);
				executeResultMessage.Invoke(sahookResut);
				return;
			}
			// On Ok, the request goes out with a tracked id, and the callback fires when the
			// matching reply arrives.
			m_loginLogic.StartRequest(request, executeResultMessage);
		}

		#region Property

		public LoginLogic LoginLogic
		{
			get
			{
				return m_loginLogic;
			}
		}

		uint LoginLogic.IHandler.UserId
		{
			set
			{
				User.Entry.UserId = value;
			}
		}

		string LoginLogic.IHandler.PlayerName
		{
			set
			{
				User.Entry.PlayerName = value;
			}
		}

		uint LoginLogic.IHandler.GoldAmount
		{
			set
			{
				User.Entry.GoldAmount = value;
			}
		}

		uint LoginLogic.IHandler.DiamondAmount
		{
			set
			{
				User.Entry.DiamondAmount = value;
			}
		}

		List<LoginResultMessage.OwnedDropItemMessage> LoginLogic.IHandler.OwnedDropItemListMessage
		{
			set
			{
				// Keyed by ItemId, so two items with the same ItemId make ToDictionary throw. Null
				// or empty input gives an empty dictionary rather than null.
				if (value != null && value.Count > 0)
				{
					User.Entry.OwnedDropItemData = value.ToDictionary(k => k.ItemId, v => new DevCommon.Snake.User.UserEntry.DropItemData { Amount = v.Amount, Id = v.ItemId, IsEquip = v.IsEqual });
				}
				else
					User.Entry.OwnedDropItemData = new Dictionary<uint, DevCommon.Snake.User.UserEntry.DropItemData>();
			}
		}

		string LoginLogic.IHandler.SkinId
		{
			set
			{
				User.Entry.SkinId = value;
			}
		}

		string LoginLogic.IHandler.Channel
		{
			set
			{
				User.Entry.Channel = value;
			}
		}

		LoginResultMessage.SignMessage LoginLogic.IHandler.OwnedSignMessage
		{
			set
			{
				// A missing sign message becomes a default SignData, and a null AccumulateDays
				// becomes an empty list, so this setter never leaves them null.
				if (value == null)
				{
					User.Entry.OwnedSignData = new DevCommon.Snake.User.UserEntry.SignData();
				}
				else
				{
					User.Entry.OwnedSignData = new DevCommon.Snake.User.UserEntry.SignData()
					{
						AccumulateDays = value.AccumulateDays == null ? new List<byte>() : value.AccumulateDays,
						LastTakenDateTime = DevCommon.Common.TimeHelper.TimeHelper.ToDT(value.LastTakenDateTime),
						OnlineDay = value.OnlineDays
					};
				}
			}
		}

		uint LoginLogic.IHandler.RealExp
		{
			set
			{
				// m_user and User refer to the same field, so these setters write to the same
				// Entry as the ones above.
				m_user.Entry.RealExp = value;
			}
		}

		uint LoginLogic.IHandler.Level
		{
			set
			{
				m_user.Entry.Level = value;
			}
		}

		uint LoginLogic.IHandler.Sex
		{
			set
			{
				m_user.Entry.Sex = value;
			}
		}

		List<uint> LoginLogic.IHandler.Follower
		{
			set
			{
				// Null becomes an empty list, unlike UnreadPrivateChatList below, which stores
				// null as given.
				if (value == null)
					m_user.Entry.OwnedClientData.FollowerId = new List<uint>();
				else
					m_user.Entry.OwnedClientData.FollowerId = value;
			}
		}

		int LoginLogic.IHandler.Points
		{
			set
			{
				m_user.Entry.Points = value;
			}
		}

		List<uint> LoginLogic.IHandler.UnreadPrivateChatList
		{
			set
			{
				m_user.Entry.OwnedClientData.UnreadPrivateChatList = value;
			}
		}

		int LoginLogic.IHandler.ChangePlayerDataCount
		{
			set
			{
				m_user.Entry.OwnedClientData.ChangePlayerDataCount = value;
			}
		}

		bool LoginLogic.IHandler.UnreadEmail
		{
			set
			{
				m_user.Entry.OwnedClientData.UnreadEmail = value;
			}
		}

		bool LoginLogic.IHandler.IsAchieveReward
		{
			set
			{
				m_user.Entry.OwnedClientData.IsAchieveReward = value;
			}
		}

		uint LoginLogic.IHandler.TicketAmount
		{
			set
			{
				m_user.Entry.Tickets = value;
			}
		}

		#endregion Property
	}
}
