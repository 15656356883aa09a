/*
 * Base for each step of the client flow, which ProcessManager keeps on a stack and updates every
 * frame. A subclass's Update returns itself to keep running, another process to push on top, or
 * null to be popped. Popping calls OnPop, which disposes the process, including any AssetParameter
 * it created, and then runs the pop callback so the process below can advance.
 */
using System;
using GameCore;
using UnityEngine;

namespace Client
{

    /// <summary>
    /// 游戏中一切的基础，过程类的积累，过程控制类
    /// </summary>
    abstract class GameProcess : DisponseObj
    {
        /// <summary>
        /// 获取资源请求
        /// </summary>
        public AssetParameter AssetParameter
        {
            // Created on first read, so a process that never reads this property allocates none.
            get
            {
                if (m_assetParameter == null)
                {
                    m_assetParameter = new AssetParameter();
                }

                return m_assetParameter;
            }
            protected set
            {
                m_assetParameter = value;
            }
        }
        private AssetParameter m_assetParameter;

        /// <summary>
        /// 弹出之后的回调
        /// </summary>
        private Action<GameProcess> m_onPop;
        
        public GameProcess(Action<GameProcess> onPop)
        {
            m_onPop = onPop;
        }

        /// <summary>
        /// 更新状态并返回当前应运行的流程
        /// </summary>
        public abstract GameProcess Update();

        /// <summary>
        /// 弹出回掉
        /// </summary>
        public void OnPop()
        {
            // Disposal runs before the callback. Clearing m_onPop afterwards stops a second OnPop
            // from invoking it again.
            Dispose();
            if (m_onPop != null)
            {
                m_onPop(this);
                m_onPop = null;
            }
        }

        protected override void ManagedObjectRelease()
        {
            if (m_assetParameter != null)
            {
                m_assetParameter.Dispose();
            }
        }

        /// <summary>
        /// 查找UI界面
        /// </summary>
        protected T Find<T>() where T : GameUIPanel
        {
            // Passing true makes the search include inactive panels under the UI root.
            return Main.Instance.UIRoot.GetComponentInChildren<T>(true);
        }

    }

}
