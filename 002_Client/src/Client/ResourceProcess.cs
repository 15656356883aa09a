/*
 * Runs the startup update sequence Apk, Ver, Init, End by returning a new child process from
 * Update for each stage. Each child's completion callback moves m_stage forward, and its progress
 * callback updates the shared loading panel. Version checking maps onto 0–0.5 of the bar and
 * initialization onto 0.5–1. In End the process returns null only once the panel's shown progress
 * reaches 1, and release destroys the panel.
 */
using UnityEngine;

namespace Client
{
    // 更新资源流程
    internal class ResourceProcess : GameProcess
    {
        private LoadingPanel m_loadingPanel;
        /// <summary>
        /// A single content object is reused for every panel update.
        /// </summary>
        private LoadingPanel.Content m_loadingPanelContent = new LoadingPanel.Content();
        private float m_progress;
        /// <summary>
        /// A format string with a {0} slot, set as each stage starts so that SetContent sends the
        /// current stage's text.
        /// </summary>
        private string m_stateText;
        private Stage m_stage;

        public ResourceProcess(System.Action<GameProcess> onPop)
            : base(onPop)
        {
            m_loadingPanel = LoadingPanel.Creat(AssetParameter);
            m_stage = Stage.Apk;
        }

        public override GameProcess Update()
        {
            switch (m_stage)
            {
                case Stage.Apk:
                    m_stateText = "更新安装包 {0}%";
                    return new ApkVersionProcess(
                        s =>
                        {
                            m_stage = Stage.Ver;
                        },
                        s =>
                        {
                            // The apk stage passes its content straight to the panel instead of
                            // going through Progress.
                            m_loadingPanel.Reset(s);
                        }
                    );
                case Stage.Ver:
                    m_stateText = "更新资源  {0}%";
                    return new ResourceVerProcess(
                        s =>
                        {
                            Progress = 0.5f;
                            m_stage = Stage.Init;
                        },
                        s =>
                        {
                            // Version progress is halved into the first half of the bar: a child
                            // progress of 0.6 shows as 0.3.
                            Progress = 0.5f*s.Progress;
                        }
                    );
                case Stage.Init:
                    m_stateText = "初始化资源  {0}%";
                    return new ResourceInitProcess(
                        s =>
                        {
                            Progress = 1;
                            m_stage = Stage.End;
                        },
                        s => { Progress = 0.5f + 0.5f*s; }
                    );
                case Stage.End:
                    m_stateText = "更新完成  {0}%";
                    // Waits for the panel's own CurrentProgress, not m_progress, before ending.
                    if (m_loadingPanel.CurrentProgress >= 1.0f)
                    {
                        return null;
                    }
                    return this;
                default:
                    throw new System.ArgumentNullException("unknown Stage: " + m_stage);
            }
        }

        private float Progress
        {
            get { return m_progress; }
            // Every assignment pushes the value and the current stage text to the panel.
            set
            {
                m_progress = value;
                SetContent();
            }
        }

        private void SetContent()
        {
            m_loadingPanelContent.Progress = m_progress;
            m_loadingPanelContent.Text = m_stateText;
            m_loadingPanel.Reset(m_loadingPanelContent);
        }

        protected override void ManagedObjectRelease()
        {
            base.ManagedObjectRelease();
            if (m_loadingPanel != null)
            {
                // The panel is created by this process, so its GameObject is destroyed here.
                Object.Destroy(m_loadingPanel.gameObject);
            }
        }

        private enum Stage
        {
            Apk,
            Ver,
            Init,
            End,
        }
    }
}
