/*
 * Handles the login request and its reply. It copies profile data from each accepted reply into a
 * write-only handler supplied at construction, or clears that data when the reply is rejected.
 * LoginModule passes itself as the handler.
 */
using DevCommon.Message;
using DevCommon.Message.Login;
using DevCommon.Net;
using Entry;
using Module.Logic;
using System.Collections.Generic;
using System.Linq;

namespace Module.Login
{
	/// <summary>
	/// 与Auth connection
	/// like Client->Auth
	/// </summary>
	public class LoginLogic : NetLogic<User, LoginRequestMessage, LoginResultMessage>
	{
		/// <summary>
		/// Every member is set-only, so LoginLogic only pushes values and never reads state back.
		/// </summary>
		internal interface IHandler
		{
			string Channel { set; }
			uint UserId { set; }
			string PlayerName { set; }
			uint GoldAmount { set; }
			uint DiamondAmount { set; }
			uint TicketAmount { set; }
			List<LoginResultMessage.OwnedDropItemMessage> OwnedDropItemListMessage { set; }
			string SkinId { set; }
			uint RealExp { set; }
			uint Level { set; }
			uint Sex { set; }
			List<uint> Follower { set; }
			LoginResultMessage.SignMessage OwnedSignMessage { set; }
			int Points { set; }
			List<uint> UnreadPrivateChatList { set; }
			int ChangePlayerDataCount { set; }
			bool UnreadEmail { set; }
			bool IsAchieveReward { set; }
		}

		LoginLogic.IHandler m_handler;

		internal LoginLogic(User user, LoginLogic.IHandler handler) : base(user)
		{
			m_handler = handler;
		}

		/// <summary>
		/// Runs for matched replies and for broadcasts with id 0, always before any callback.
		/// </summary>
		protected override void SetCacheData(LoginResultMessage result)
		{
			// AccountNotExist is handled like Success, so the profile is filled from the reply in
			// that case too, and so is Battling: re-entering the battle registers with the user id.
			if (result.R == LoginResultMessage.Result.Ok || result.R == LoginResultMessage.Result.InvalidAccount || result.R == LoginResultMessage.Result.Battling)
			{
				m_handler.Channel = result.Request.Channel;
				m_handler.UserId = result.UserId;
				m_handler.PlayerName = result.PlayerName;
				m_handler.GoldAmount = result.GoldAmount;
				m_handler.DiamondAmount = result.DiamondAmount;
				m_handler.TicketAmount = result.TicketAmount;
				m_handler.OwnedDropItemListMessage = result.OwnedDropItemListMessage;
				m_handler.SkinId = result.SkinId;
				m_handler.OwnedSignMessage = result.OwnedSignMessage;
				m_handler.RealExp = result.RealExp;
				m_handler.Level = result.Level;
				m_handler.Sex = result.Sex;
				// Copies the follower array into a new list. A null array yields null, which
				// LoginModule turns into an empty list.
				m_handler.Follower = result.Follower == null ? null : result.Follower.ToList<uint>();
				m_handler.Points = result.Points;
				// Keeps only the UserId of each unread private message; for example, messages from
				// users 5 and 9 give [5, 9].
				m_handler.UnreadPrivateChatList = result.UnreadPrivateMessgaes == null ? null : result.UnreadPrivateMessgaes.Select(s => s.UserId).ToList();
				m_handler.ChangePlayerDataCount = result.ChangePlayerDataCount;
				m_handler.UnreadEmail = result.UnreadEmail;
				m_handler.IsAchieveReward = result.IsAchieveReward;
			}
			else
			{
				// This branch leaves SkinId and OwnedSignMessage at their previous values and
				// clears every other field.
				m_handler.Channel = null;
				m_handler.UserId = 0;
				m_handler.PlayerName = null;
				m_handler.GoldAmount = 0;
				m_handler.DiamondAmount = 0;
				m_handler.TicketAmount = 0;
				m_handler.OwnedDropItemListMessage = null;
				m_handler.RealExp = 0;
				m_handler.Level = 0;
				m_handler.Sex = 0;
				m_handler.Follower = null;
				m_handler.Points = 0;
				m_handler.UnreadPrivateChatList = null;
				m_handler.ChangePlayerDataCount = 0;
				m_handler.UnreadEmail = false;
				m_handler.IsAchieveReward = false;
			}
		}

		protected override OperationCode SetOperationCode()
		{
			return OperationCode.Login;
		}

		/// <summary>
		/// Broadcast logins only update the cache through SetCacheData.
		/// </summary>
		protected override void OnReceiveBroadcastMsg(LoginResultMessage result)
		{
		}
	}
}
