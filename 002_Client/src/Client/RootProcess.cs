/*
 * Drives the top-level stages of the client flow by returning a child process, which the manager
 * pushes above this one. The callbacks passed to the IndulgeProcess and ResourceProcess
 * constructors advance m_stage. After they run, the next Update returns the child for the
 * following stage: Indulge, then Resource, then QuickLogin.
 */
using System;

namespace Client
{
    /// <summary>
    /// 根控制器
    /// </summary>
    class RootProcess : GameProcess
    {
        public enum Stage
        {
            /// <summary>
            /// 沉迷系统
            /// </summary>
            Indulge,

            /// <summary>
            /// 资源下载阶段
            /// </summary>
            Resource,

            /// <summary>
            /// 快速注册登入
            /// </summary>
            QuickLogin,

            /// <summary>
            /// 登录
            /// </summary>
            Login,

            /// <summary>
            /// 选择服务器
            /// </summary>
            SelectServer
        }

        /// <summary>
        /// The constructor always overwrites this starting value.
        /// </summary>
        private Stage m_stage = Stage.Login;

        public RootProcess(Stage stage, Action<GameProcess> onPop)
            : base(onPop)
        {
            m_stage = stage;
        }

        public override GameProcess Update()
        {
            switch (m_stage)
            {
                case Stage.Indulge:
                    return new IndulgeProcess(s => { m_stage = Stage.Resource; });
                case Stage.Resource:
                    // 返回资源下载流程，完成后进入快速登录阶段
                    return new ResourceProcess(s => { m_stage = Stage.QuickLogin; });
                case Stage.QuickLogin:
                    // No callback here changes m_stage, so whenever this process is back on top it
                    // returns another LoginProcess.
                    return new LoginProcess(true);
                case Stage.Login:
                    return new LoginProcess(false);
                case Stage.SelectServer:
                    // SelectServer returns this, which keeps the root on top with nothing pushed.
                    break;
                default:
                    throw new ArgumentNullException("unknown Stage: " + m_stage);
            }

            return this;
        }
    }

}
