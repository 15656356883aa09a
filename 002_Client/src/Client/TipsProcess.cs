/*
 * Runs a tips panel as a game process. The constructor reuses an existing TipsPanel or creates
 * one, makes itself the panel's handler, shows the panel and fills it for the given active id.
 * Update returns this process until the panel calls OnBack, and returns null after that. Releasing
 * the process hides the panel.
 */
using DevCommon;
using UnityEngine;

namespace Client
{
    class TipsProcess : GameProcess, TipsPanel.IHandler
    {
        private enum Stage
        {
            Normal,
            End,
        }

        private TipsPanel m_tipsPanel;

        private Stage m_stage;

        public TipsProcess(uint activeId, System.Action<GameProcess> onPop)
            : base(onPop)
        {
            m_stage = Stage.Normal;
            m_tipsPanel = Find<TipsPanel>() ?? TipsPanel.Creat(AssetParameter);
            // The handler must be set before Reset. Reset calls OnBack at once when there are no
            // tips to show, and it casts the handler to TipsProcess to load its sprites.
            m_tipsPanel.Initialize(this);
            m_tipsPanel.Show = true;
            m_tipsPanel.Reset(activeId);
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
            if (m_tipsPanel != null)
            {
                m_tipsPanel.Show = false;
            }
        }

        void TipsPanel.IHandler.OnBack()
        {
            m_stage = Stage.End;
        }
    }
}
