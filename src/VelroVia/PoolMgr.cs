/*
 * Shared pools for reusable objects. Each Get_ method takes an object from its pool and calls its
 * OnInit with the arguments given, and each Release_ method hands the object back. Only the
 * MsgPackage pool is locked: NetWorkMgr takes packages from it inside its receive callback on a
 * socket thread. The other pools are used without locking.
 */
using System;
using VelroVia;

namespace VelroVia
{
    /// <summary>
    /// 对象池管理
    /// </summary>
    public class PoolMgr
    {
        private static PoolMgr m_instance = null;
        /// <summary>
        /// Created on first access, not at load.
        /// </summary>
        public static PoolMgr Instance
        {
            get
            {
                if (m_instance == null)
                {
                    m_instance = new PoolMgr();
                }
                return m_instance;
            }
        }

        /// <summary> ab info ojb pool </summary>
        public ObjectPool<BundleInfo> stack_bundleinfos = new ObjectPool<BundleInfo>();

        /// <summary> msgpackage解析 pool </summary>
        private ObjectPool<MsgPackage> stack_msgPackes = new ObjectPool<MsgPackage>();

        /// <summary> UILoadingData ojb pool </summary>
        ObjectPool<UILoadingData> stack_loadUIData = new ObjectPool<UILoadingData>();

        /// <summary> Timerdata ojb pool </summary>
        ObjectPool<TimerData> stack_timerData = new ObjectPool<TimerData>();

        #region BundleInfo

        public BundleInfo Get_BundleInfo(BundleInfoItem item)
        {
            // The pooled object keeps whatever state it was released with until OnInit below
            // overwrites it.
            BundleInfo _info = stack_bundleinfos.Get();
            _info.OnInit(item);
            return _info;
        }

        public void Release_BundleInfo(BundleInfo info)
        {
            stack_bundleinfos.Release(info);
        }

        #endregion

        #region  MsgPackage 取出 散出一个消息包

        public MsgPackage Get_MsgPackage(ushort id, byte[] bytes)
        {
            // 消息包在socket线程取出 在主线程散回 加锁
            MsgPackage _msgPackage;
            // The lock covers only the pool access. OnInit then runs on the taken package, which
            // no other thread holds.
            lock (stack_msgPackes) _msgPackage = stack_msgPackes.Get();
            _msgPackage.OnInit(id, bytes);
            return _msgPackage;
        }

        public void Release_MsgPackage(MsgPackage msgP)
        {
            lock (stack_msgPackes) stack_msgPackes.Release(msgP);
        }

        #endregion

        #region  UILoadingData 取出 散出一个消息包

        public UILoadingData Get_UILoad_Data(string vieName, Action handle)
        {
            // Same take-then-initialise pattern as the other pools, without a lock.
            UILoadingData _uiLoadData = stack_loadUIData.Get();
            _uiLoadData.OnInit(vieName, handle);
            return _uiLoadData;
        }

        public void Release_UILoad_Data(UILoadingData uiLoad)
        {
            stack_loadUIData.Release(uiLoad);
        }

        #endregion

        #region  TimerData 取出 散出一个消息包

        public TimerData Get_TimerData(int intervalMs, int repeatTimes, bool isCallEachInterval, Action handle, bool isUnscaledTime)
        {
            // Values passed here are stored by TimerData.OnInit, which leaves its elapsed-time
            // counter unchanged.
            TimerData _data = stack_timerData.Get();
            _data.OnInit(intervalMs, repeatTimes, isCallEachInterval, handle, isUnscaledTime);
            return _data;
        }

        public void Release_TimerData(TimerData timerData)
        {
            stack_timerData.Release(timerData);
        }

        #endregion
    }
}
