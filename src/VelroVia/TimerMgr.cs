/*
 * Runs pooled timers each frame. Update first drains m_removeTimers, releasing each one to the
 * pool. It then walks m_allTimers: finished timers are released and removed, and the rest are
 * advanced with scaled or unscaled frame time, calling Handle when their Update returns true.
 * AddTimer takes a timer from the pool and adds it to the list. A timer goes back to the pool once
 * finished, so a caller holding the returned object should stop using it after that.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace VelroVia
{
    public class TimerMgr : MonoSingleton<TimerMgr>
    {
        /// <summary> 所有需要执行的timer </summary>
        private List<TimerData> m_allTimers = new List<TimerData>();

        /// <summary> 需要移除的等待自杀的timers </summary>
        private List<TimerData> m_removeTimers = new List<TimerData>();

        private void Update()
        {
            #region removed
            // waiting for removed
            lock (m_removeTimers)
            {
                // Walking backwards keeps the indices of the entries not yet visited valid while
                // RemoveAt shrinks the list.
                for (int i = m_removeTimers.Count - 1; i >= 0; i--)
                {
                    // remove from total
                    m_allTimers.Remove(m_removeTimers[i]);
                    // recycle
                    PoolMgr.Instance.Release_TimerData(m_removeTimers[i]);
                    // remove self
                    m_removeTimers.RemoveAt(i);
                }
            }
            #endregion

            #region 遍历执行所有timers
            if (m_allTimers.Count > 0)
            {
                for (int i = 0; i < m_allTimers.Count; i++)
                {
                    // A timer whose last interval fired this frame is released on the next frame's
                    // pass, not straight after its final call.
                    if (m_allTimers[i].IsOver())
                    {
                        //执行完毕的
                        PoolMgr.Instance.Release_TimerData(m_allTimers[i]);
                        m_allTimers.RemoveAt(i);
                        // Stepping back keeps the element that slid into slot i from being
                        // skipped.
                        i--;
                        continue;
                    }

                    //正常运转中
                    bool _toCall = false;

                    // The IsUnscaledTime flag chooses between unscaled time, which ignores
                    // Time.timeScale and runs while the game is paused, and scaled time.
                    if (m_allTimers[i].IsUnscaledTime)
                    {
                        _toCall = m_allTimers[i].Update(Time.unscaledDeltaTime);
                    }
                    else
                    {
                        _toCall = m_allTimers[i].Update(Time.deltaTime);
                    }

                    // A timer with no handle still counts down and finishes, it just calls
                    // nothing.
                    if (_toCall && m_allTimers[i].Handle != null)
                    {
                        // 执行一次?
                        m_allTimers[i].Handle();
                        SceneUp.TimerHandlesCalled++;
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// 添加计时器
        /// </summary>
        /// <param name="intervalMs">运行间隔 ms</param>
        /// <param name="repeatTimes">重复次数</param>
        /// <param name="handle">处理</param>
        /// <param name="isCallEachInterval">每次间隔都执行handle</param>
        /// <param name="isUnscaledTime">是否使用真正的unity时间</param>
        /// <returns></returns>
        public TimerData AddTimer(int intervalMs,
            int repeatTimes,
            Action handle,
            bool isCallEachInterval = false,
            bool isUnscaledTime = true)
        {
            // Unscaled time is the default, so timers keep running at a time scale of 0 unless the
            // caller asks otherwise.
            TimerData _data = PoolMgr.Instance.Get_TimerData(intervalMs, repeatTimes, isCallEachInterval, handle, isUnscaledTime);

            m_allTimers.Add(_data);

            // The counter adds the requested repeat count, not how many calls actually happen.
            SceneUp.TimerRepeatsAdded += repeatTimes;
            return _data;
        }
    }
}
