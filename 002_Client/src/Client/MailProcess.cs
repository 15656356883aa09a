/*
 * Runs the mail screen as a game process. The constructor requests all system emails, and when the
 * reply arrives it reuses or creates the MailPanel and fills it. Update returns this process while
 * the stage is Normal and null once the panel's close callback sets End. As the handler for the
 * panel, its list items and the detail panel, the class sends read, take-reward, take-all and
 * delete requests. It changes the panel only on an Ok result and otherwise shows the result code
 * in a message box.
 */
using System;
using System.Linq;
using DevCommon.Message.Email;

namespace Client
{
	class MailProcess : GameProcess, MailPanel.IHandler
	{
		#region model

		enum Stage
		{
			Null,
			Normal,
			End,
		}

		#endregion

		#region properties

		MailProcess.Stage m_stage;
		MailPanel m_mailPanel;
		#endregion

		#region ClientProgress

		public MailProcess(Action<GameProcess> onPop)
			: base(onPop)
		{
			// Stage is Normal from construction on, even before the email reply arrives and the
			// panel exists.
			m_stage = MailProcess.Stage.Normal;
			Main.Instance.User.StartGetAllEmailSystemRequest(new EmailSystemRequestMessage(), (s) =>
				{
					// An existing panel is found and reused before a new one is loaded.
					m_mailPanel = this.Find<MailPanel>() ?? MailPanel.Creat(this.AssetParameter);
					m_mailPanel.Reset(this, new MailPanel.Content{ EmailSystemResultMessage = s});
					m_mailPanel.Show = true;
				});
		}

		public override GameProcess Update()
		{
			switch (m_stage)
			{
			    case MailProcess.Stage.Null:
			    case MailProcess.Stage.End:
					return null;
				case MailProcess.Stage.Normal: 
					return this;
			}
			return null;
		}

		protected override void ManagedObjectRelease()
		{
			base.ManagedObjectRelease();

			// m_mailPanel stays null if the email reply never arrived, hence the check.
			if (m_mailPanel != null) m_mailPanel.Show = false;
		}

        #endregion

        #region MailPanel.IHandler

        void MailPanel.IHandler.OneKeyGet(System.Collections.Generic.List<MailDataItem.Content> contents)
		{
			// An empty list sends no request.
			if (contents.Count < 1) return;

			AllTakenEmailRewardRequestMessage message = new AllTakenEmailRewardRequestMessage();

			// Ids are built in the same order as contents, so the server's per-mail Results can be
			// matched by index.
			message.EmailIds = Array.ConvertAll(contents.ToArray(), c => c.EmailMessage.Id);

			Main.Instance.User.StartAllTakenEmailReward(message, (s) =>
			{
				if (s.R == AllTakenEmailRewardResultMessage.Result.Ok)
				{
					// Only mails whose own result is Ok are removed, e.g. contents A, B, C with
					// Results [Ok, Fail, Ok] removes A and C and leaves B listed.
					m_mailPanel.DeleteMail(contents.Where(c => s.Results[contents.IndexOf(c)] == TakenRewardEmailSystemResultMessage.Result.Ok).ToArray());
				}
				else UIMessageBox.CreateModel(s.R.ToString(), m_mailPanel);
			});
		}

		void MailPanel.IHandler.OnClose()
		{
			m_stage = MailProcess.Stage.End;
		}

		#endregion

		#region MailDataItem.IHandler

		void MailDataItem.IHandler.OnSee(MailDataItem mailDataItem)
		{
		    // A read request is sent only for unread mail, and the detail panel below opens at
		    // once without waiting for the reply.
		    if (!mailDataItem.ContentData.Readed)
            {
                var message = new ReadEmailRequestMessage() { EmailId = mailDataItem.ContentData.EmailMessage.Id };

                Main.Instance.User.StartReadEmailRequest(message, (s) =>
                {
                    if (s.R == ReadEmailResultMessage.Result.Ok)
                    {
                        mailDataItem.ContentData.Readed = true;
                        // Resetting the item with its updated content redraws it as read.
                        mailDataItem.Reset(mailDataItem.ContentData);
                    } 
                });
            }

            m_mailPanel.OnSee(mailDataItem.ContentData);
		}

		#endregion

		#region MailInfoPanel.IHandler

		void MailInfoPanel.IHandler.Get(MailInfoPanel mailInfoPanel)
		{
			var message = new TakenRewardEmailSystemRequestMessage() { EmailId = mailInfoPanel.Content.EmailMessage.Id };
			Main.Instance.User.StartTakenRewardEmailRequest(message, (s) =>
			{
				if (s.R == TakenRewardEmailSystemResultMessage.Result.Ok)
				{
					// The detail panel is hidden before the mail is removed from the list, and
					// this happens only on success.
					mailInfoPanel.Show = false;
					m_mailPanel.DeleteMail(new MailDataItem.Content[] { mailInfoPanel.Content });
				}
				else UIMessageBox.CreateModel(s.R.ToString(), m_mailPanel);
			});

		}

		void MailInfoPanel.IHandler.Del(MailInfoPanel mailInfoPanel)
		{
			var message = new DeleteEmailRequestMessage() { EmailId = mailInfoPanel.Content.EmailMessage.Id };
			Main.Instance.User.StartDeleteEmailRequest(message, (s) =>
			{
				if (s.R == DeleteEmailResultMessage.Result.Ok)
				{
					mailInfoPanel.Show = false;
					m_mailPanel.DeleteMail(new MailDataItem.Content[] { mailInfoPanel.Content });
				}
				else UIMessageBox.CreateModel(s.R.ToString(), m_mailPanel);
			});
		}

		#endregion


	}
}
