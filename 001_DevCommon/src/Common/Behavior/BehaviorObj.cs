/*
 * Runs simple coroutines stepped by explicit time deltas. StartCoroutine queues an enumerator, and
 * each UpdateCoroutine call advances every queued one by at most one step, dropping those that
 * finish. Invoke wraps a delayed callback in such a coroutine. InvokeRepeating wraps a delayed
 * callback that then repeats endlessly.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using GameCore;

namespace DevCommon.Common.Behavior
{

    public class BehaviorObj : DisponseObj
    {

        protected class WaitForSeconds
        {

            private uint m_seconds = 0;

            private uint m_startTime = 0;

            public WaitForSeconds(uint s)
            {

                m_seconds = s;
                m_startTime = 0;
            }

            /// <summary>
            /// Checks before adding, so it reports done one call after the total reaches the wait:
            /// a wait of 100 with delta 40 returns true on the fourth call, and a wait of 0 returns
            /// true at once.
            /// </summary>
            public bool Update(uint deltaTime)
            {

                if (m_startTime >= m_seconds)
                    return true;

                m_startTime += deltaTime;
                return false;
            }
        }

        private List<IEnumerator> m_updateList = new List<IEnumerator>();

        public void StartCoroutine(IEnumerator coroutine)
        {

            m_updateList.Add(coroutine);
        }

        protected internal void UpdateCoroutine(uint deltaTime)
        {


            for (int i = 0; i < m_updateList.Count; ++i)
            {

                var itor = m_updateList[i];
                // A null Current means the coroutine is new or yielded null, so it is advanced
                // immediately. Any non-null yield must be a WaitForSeconds for the cast below.
                if (itor.Current == null)
                {
                    if (!itor.MoveNext())
                    {
                        m_updateList.RemoveAt(i);
                        --i;
                        continue;
                    }
                }

                while (itor.Current != null)
                {

                    var ws = (WaitForSeconds)itor.Current;
                    if (ws.Update(deltaTime))
                    {
                        if (!itor.MoveNext())
                        {

                            m_updateList.RemoveAt(i);
                            --i;
                            break;
                        }
                    }

                    // Always exits after one pass, so a wait yielded right after another finishes
                    // starts counting on the next call.
                    break;
                }

            }
        }

        public void Invoke(Action method, uint time)
        {
            StartCoroutine(StartInvoke(method, time));
        }

        private IEnumerator StartInvoke(Action method, uint time)
        {
            yield return new WaitForSeconds(time);

            method();
        }

        public void InvokeRepeating(Action method, uint time, uint repeatRate)
        {
            StartCoroutine(StartInvokeRepeating(method, time, repeatRate));
        }

        private IEnumerator StartInvokeRepeating(Action method, uint time, uint repeatRate)
        {
            yield return new WaitForSeconds(time);

            method();

            while (true)
            {
                yield return new WaitForSeconds(repeatRate);
                method();
            }
        }
    }
}
