/*
 * Runs the sign-in web page as a game process that stays active until the page's panel reports
 * that it has quit. The constructor reuses an existing panel or creates one, registers itself as
 * that panel's handler, builds the URL from config and saved login values, and opens it. Update
 * returns this process while the stage is Normal and null once OnQuit has set End.
 * ManagedObjectRelease destroys the panel's GameObject.
 */
using System;
using UnityEngine;

namespace Client
{
    internal class UniWebViewProcess : GameProcess, UniWebViewPanel.IHandler
    {
        private enum Stage
        {
            Normal,
            End
        }

        private UniWebViewPanel m_uniWebViewPanel;


        /// <summary>
        /// Changed only by OnQuit, from Normal to End.
        /// </summary>
        private Stage m_stage;

        public UniWebViewProcess(Action<GameProcess> onPop)
            : base(onPop)
        {
            m_stage = Stage.Normal;

            // Find comes first so an existing panel is reused instead of a second one being
            // created.
            m_uniWebViewPanel = Find<UniWebViewPanel>() ?? UniWebViewPanel.Creat(AssetParameter);
            m_uniWebViewPanel.Initialize(this);

            // The URL is the backstage API base followed by goSignIn, with user id, key and player
            // name as query parameters.
            string url = string.Format("{0}goSignIn?userId={1}&mcKey={2}&nickName={3}", Main.Instance.GameConfig.HttpBackstageUrlPointAPI, Main.Instance.PrefsManager.LoginUserId, Main.Instance.PrefsManager.LoginMcKey, Main.Instance.User.Entry.PlayerName);
            m_uniWebViewPanel.Reset(url);

        }

        public override GameProcess Update()
        {
            switch (m_stage)
            {
                case Stage.Normal:
                    return this;

                case Stage.End:
                    return null;

                default:
                    throw new System.ArgumentNullException("unknown Stage: " + m_stage);
            }
        }

        protected override void ManagedObjectRelease()
        {
            base.ManagedObjectRelease();

            if (m_uniWebViewPanel != null)
            {
                UnityEngine.Object.Destroy(m_uniWebViewPanel.gameObject);
            }
        }

        void UniWebViewPanel.IHandler.OnQuit()
        {
            m_stage = Stage.End;
        }
    }
}
