/*
 * Pooled timer state, advanced by TimerMgr every frame. Update turns elapsed seconds into
 * milliseconds, and each full Interval uses up one repeat. It returns true when the callback is
 * due: on every interval, or only on the last one. IsOver and Over let the manager tell when the
 * timer is spent, and Release clears the fields before it goes back to the pool.
 */
using UnityEngine;
using System;

namespace VelroVia
{
    public class TimerData : ICollectable
    {
        /// <summary> 间隔时间 </summary>
        public int Interval { get; private set; }
        /// <summary> 添加的次数 </summary>
        public int RepeateTimes { get; private set; }
        /// <summary> 是否每次执行回调 </summary>
        public bool IsCallEachInterval { get; private set; }
        /// <summary> 回调处理 </summary>
        public Action Handle;
        /// <summary> 是否使用timerScale的时间还是真正的时间 </summary>
        public bool IsUnscaledTime { get; private set; }
        /// <summary> 已经使用过的时间 </summary>
        private float m_currentUsedMs = 0f;

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="intervalMs">间隔 毫秒</param>
        public void OnInit(int intervalMs, int repeatTimes, bool isCallEachInterval, Action handle, bool isUnscaledTime)
        {
            Interval = intervalMs;
            RepeateTimes = repeatTimes;
            IsCallEachInterval = isCallEachInterval;
            Handle = handle;
            // The elapsed counter is not reset here, so a reused timer starts from zero only
            // because Release cleared it.
            IsUnscaledTime = isUnscaledTime;
        }

        /// <summary>
        /// 更新 把Manager的更新方法挪过来
        /// </summary>
        public bool Update(float deltaTime)
        {
            // Seconds are turned into milliseconds so they compare directly with Interval.
            m_currentUsedMs += deltaTime * 1000f;

            // At most one interval is used per call. With Interval 100 and a 250 ms frame, one
            // repeat is used and 150 carries over, so the next call uses another. Example:
            // Interval 100 with 3 repeats returns true once, at 300 ms, or at 100, 200 and 300 ms
            // when IsCallEachInterval is set.
            if (m_currentUsedMs >= Interval)
            {
                RepeateTimes--;
                m_currentUsedMs -= Interval;

                // A repeat count of 0 or less given at start still waits one full interval, and
                // then it fires once.
                if (RepeateTimes <= 0)
                {
                    //执行最后一次的回调
                    return true;
                }

                //每次都执行？
                if (IsCallEachInterval)
                {
                    //每次都执行回调
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 是否被删除或者执行完毕
        /// </summary>
        /// <returns></returns>
        public bool IsOver()
        {
            // True once the repeats are used up or after Over.
            return RepeateTimes <= 0;
        }

        /// <summary>
        /// 结束掉 便于manager中清理
        /// </summary>
        public void Over()
        {
            // Zeroing the repeats makes IsOver true, so TimerMgr releases the timer on its next
            // Update without calling it again.
            RepeateTimes = 0;
        }

        /// <summary>
        /// 释放 回收
        /// </summary>
        public void Release()
        {
            // Clears the state so a pooled object starts fresh, including the elapsed counter that
            // OnInit leaves alone.
            Interval = 0;
            RepeateTimes = 0;
            Handle = null;
            IsCallEachInterval = false;
            IsUnscaledTime = true;
            m_currentUsedMs = 0f;
        }
    }
}
