/*
 * Runs the welfare screen as a game process. It opens a WelfarePanel, acts as that panel's
 * handler, and answers its tab, close and reward callbacks. Reward clicks send a request through
 * the user object; on an Ok result the item is marked received and redrawn, and any other result
 * is shown in a modal box. Closing the panel sets the stage to End.
 */
using System;
using Snake;
using DevCommon;
using DevCommon.Message.User;

namespace Client
{
    class WelfareProcess : GameProcess, WelfarePanel.IHandler
    {
        public enum WelfareType
        {
            Null,
            Sign,
            Achi
        }

        enum Stage
        {
            Null,
            Normal,
            End,
        }

        /// <summary>
        /// Starts at Normal so Update keeps returning this process until OnClose sets End.
        /// </summary>
        Stage m_stage = Stage.Normal;
        WelfarePanel m_welfarePanel;

        public WelfareProcess(WelfareType welfareType, Action<GameProcess> onPop) : base(onPop)
        {
            // Reuses a panel found by Find when there is one; otherwise creates it from the prefab
            // with this process's asset parameter.
            m_welfarePanel = Find<WelfarePanel>() ?? WelfarePanel.Creat(AssetParameter);
            // Every type other than Sign, Null included, gets achievement content; only Sign gets
            // sign content, which is filled with the user's owned sign data.
            m_welfarePanel.Reset(this, welfareType != WelfareType.Sign ? (WelfarePanel.Content)new AchiItem.Content() : new SignItem.Content()
            {
                OwnedSignData = Main.Instance.User.Entry.OwnedSignData
            } , welfareType);
            m_welfarePanel.Show = true;
        }

        /// <summary>
        /// Returns this process only in the Normal stage; Null, End and any other value give null.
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
                        return this;
                    }
            }
            return null;
        }

        protected override void ManagedObjectRelease()
        {
            base.ManagedObjectRelease();
            if (m_welfarePanel != null)
            {
                // Hides the panel after the base release rather than destroying it.
                m_welfarePanel.Show = false;
            }
        }

        void WelfarePanel.IHandler.OnTabTag(WelfareType welfareType)
        {
            m_welfarePanel.Reset(welfareType != WelfareType.Sign ? (WelfarePanel.Content) new AchiItem.Content() : new SignItem.Content()
            {
                OwnedSignData = Main.Instance.User.Entry.OwnedSignData
            }, welfareType);
        }

        void SignDayItem.IHandler.Receive(SignDayItem signDayItem)
        {
            // On an Ok result the day item is marked received and redrawn with this process as its
            // handler; any other result shows its enum name in a modal box over the panel.
            Main.Instance.User.StartSignRequest(new SignRequestMessgae(), (s) =>
                {
                    if (s.R == SignResultMessgae.Result.Ok)
                    {
                        signDayItem.Data.ReceiveStage = SignDayItem.ReceiveStage.Received;
                        signDayItem.Reset(this, signDayItem.Data);
                    }
                    else
                    {
                        UIMessageBox.CreateModel(s.R.ToString(), m_welfarePanel);
                    }
                });
        }

        void WelfarePanel.IHandler.OnClose()
        {
            m_stage = Stage.End;
        }

        void SignItem.IHandler.ReceiveAccumulate(SignDayItem signDayItem)
        {
            // Sends the item's day count cast to a byte.
            Main.Instance.User.StartSignAccumulateRequest(new SignAccumulateRequestMessgae() { Day=(byte)signDayItem.Data.NumDay }, (s) =>
                {
                    if (s.R == SignAccumulateResultMessgae.Result.Ok)
                    {
                        signDayItem.Data.ReceiveStage = SignDayItem.ReceiveStage.Received;
                        signDayItem.Reset(this, signDayItem.Data);
                    }
                    else
                    {
                        UIMessageBox.CreateModel(s.R.ToString(), m_welfarePanel);
                    }
                });
        }

        void AchiDataItem.IHandler.Receive(AchiDataItem achiDataItem)
        {
            Main.Instance.User.StartTakeRewardAchievementRequest(new TakeRewardAchievementRequestMessage() { AchievementId = achiDataItem.ContentData.achievementTemplate.Id }, (s) =>
            {
                if (s.R == TakeRewardAchievementResultMessage.Result.Ok)
                {
                    achiDataItem.ContentData.ReceiveStage = AchiDataItem.ReceiveStage.Received;
                    // Redraws the item from data that the panel's achievement view rebuilds from
                    // the same content.
                    achiDataItem.Reset(m_welfarePanel.AchiItem.GetAchiData(achiDataItem.ContentData), true);
                }
                else
                {
                    UIMessageBox.CreateModel(s.R.ToString(), m_welfarePanel);
                }
            });
        }
    }
}
