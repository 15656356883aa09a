/*
 * Runs the client flow as a stack of GameProcess objects, where only the top one is updated.
 * Update keeps asking the top process what to run. Within one call it pushes returned processes
 * and pops finished ones, until a process returns itself. Reset clears the stack and starts again
 * from a RootProcess at the given stage.
 */
using System.Collections.Generic;
using GameCore;
using UnityEngine;

namespace Client
{
    /// <summary>
    /// 过程控制类
    /// </summary>
    class ProcessManager : GameCore.DisponseObj
    {
        /// <summary>
        /// 流程栈
        /// </summary>
        private List<GameProcess> m_stack = new List<GameProcess>();

        public ProcessManager()
        {

        }

        /// <summary>
        /// 创建游戏流程
        /// </summary>
        public GameProcess CreatRootProcess()
        {
            // The list is replaced outright, so processes in the previous list are neither
            // disposed nor popped.
            m_stack = new List<GameProcess>();

            GameProcess gameProcess = null;
            // 创建流程入口类
            gameProcess = new RootProcess(RootProcess.Stage.Indulge, null);

            // 创建流程入口类成功之后-压入堆栈
            Push(gameProcess);

            return gameProcess;
        }

        public bool Update()
        {
            if (m_stack.Count == 0)
            {
                return false;
            }

            // Example: the root returns a new IndulgeProcess, which is pushed and updated in the
            // same pass; if it returns itself, the loop ends with true. When a top process returns
            // null, its OnPop runs, it is removed, and the process below it is updated at once.
            while (true)
            {
                GameProcess first = m_stack[m_stack.Count - 1];
                // 获取top slot 
                GameProcess second = first.Update();
                if (second == null)
                {
                    first.OnPop();

                    // 从栈弹出
                    m_stack.Remove(first);

                    if (m_stack.Count == 0)
                    {
                        return false;
                    }
                }
                else if (first != second)
                {
                    Push(second); // 压入新流程（继续更新新流程）

                }
                else
                {
                    return true;  // 当前流程继续运行
                }
            }
        }

        public void Push(GameProcess process)
        {
            m_stack.Add(process);
        }

        public GameProcess First
        {
            get
            {
                return m_stack[m_stack.Count - 1];
            }
        }

        public void Clear()
        {
            // Incrementing and decrementing together keep i at 0, so each pass disposes and
            // removes the front item until the list is empty. Dispose is called directly, so pop
            // callbacks do not run.
            for (int i = 0; i < m_stack.Count; i++, i--)
            {
                m_stack[i].Dispose();
                m_stack.RemoveAt(i);
            }
        }

        public void Reset(RootProcess.Stage stage)
        {
            Clear();
            Push(new RootProcess(stage, null));
        }
    }
}
