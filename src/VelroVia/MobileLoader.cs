/*
 * Loads a bundle together with its dependencies from files under m_bundlePath, reading the
 * dependency list from m_allBundles. LoadSync loads the whole list at once. LoadAsync only records
 * the list and handle, and each later Update call advances the list by one step until the handle
 * fires. Both paths share the same list and counters, which Progress turns into a percentage.
 * Bundles already holding an AssetBundle are not reloaded; only their life time is reset.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VelroVia
{
    public class MobileLoader : BaseLoader
    {
        //需要加载的名字
        private List<string> m_needLoad;
        //已经加载的次数
        private float m_hasLoadCount = 0;
        private string m_tempAbName;

        //是否异步加载
        private bool m_asyncLoading;
        private System.Action<BundleInfo> m_handle;

        /// <summary>
        /// Starts at 1 so Progress never divides by zero before a load.
        /// </summary>
        private int m_totalCount = 1;
        private AssetBundleCreateRequest abRq;

        public MobileLoader()
        {
        }

        /// <summary>
        /// 初始化list
        /// </summary>
        private void InitLoadList(string abName)
        {
            m_tempAbName = abName;
            // An unknown name leaves m_needLoad null, so no earlier list is loaded for it, and the
            // count of a new load starts at 0.
            m_needLoad = null;
            m_hasLoadCount = 0;
            if (m_allBundles.ContainsKey(abName))
            {
                // Dependencies come first and the requested bundle last, so the last entry loaded
                // is the one asked for.
                m_needLoad = new List<string>();
                foreach (var item in m_allBundles[abName].Item.dependencies)
                {
                    m_needLoad.Add(item);
                }
                m_needLoad.Add(abName);
                m_totalCount = m_needLoad.Count;
            }
        }

        public override BundleInfo LoadSync(string abName)
        {
            InitLoadList(abName);

            if (m_needLoad != null)
            {
                BundleInfo info = null;
                for (int i = 0; i < m_needLoad.Count; i++)
                {
                    info = GetBundleInfo(m_needLoad[i]);
                    if (m_allBundles[m_needLoad[i]].Bundle == null)
                    {
                        AssetBundle ab = LoadFromFile(string.Format("{0}{1}", m_bundlePath, m_needLoad[i]));
                        info.Bundle = ab;
                    }
                    info.ResetLifeTime();
                    m_hasLoadCount += 1;
                }
                // info belongs to the last entry, the requested bundle itself.
                return info;
            }
            return null;
        }

        public override void LoadAsync(string abName, System.Action<BundleInfo> handle)
        {
            // A LoadAsync made while another is running is ignored, and so is its handle. One for
            // an unknown name loads nothing and leaves the loader free.
            if (!m_asyncLoading)
            {
                m_handle = handle;
                InitLoadList(abName);
                m_asyncLoading = m_needLoad != null;
            }
        }

        public override int Progress
        {
            get
            {
                // The async list empties as loading finishes, so a finished load reports 100.
                // Before any load, or for an unknown name, there is no list and this reports 0.
                if (m_needLoad != null && m_needLoad.Count == 0)
                {
                    return 100;
                }

                // m_hasLoadCount is a float, so the division keeps fractions. With 3 bundles, one
                // done and the next at 0.5 progress, this is 1.5 / 3 * 100 = 50.
                return Mathf.CeilToInt(m_hasLoadCount / m_totalCount * 100);
            }
        }

        /// <summary>
        ///异步加载资源
        /// </summary>
        public override void Update()
        {
            // Each call does one of three things: finish an entry that is already loaded, start
            // one file request, or poll the running request. A list of three already-loaded
            // bundles therefore needs three calls.
            if (m_needLoad == null)
            {
                LogDebug.LogErrorFormat("不存在该assetbundle==>{0}", m_tempAbName);
                return;
            }

            if (!m_asyncLoading || m_needLoad.Count == 0)
            {
                return;
            }

            // A bundle that got loaded meanwhile, for example by LoadSync or as part of another
            // load, needs no file request.
            if (m_allBundles[m_needLoad[0]].Bundle != null)
            {
                BundleInfo info = GetBundleInfo(m_needLoad[0]);
                info.ResetLifeTime();
                m_needLoad.RemoveAt(0);
                m_hasLoadCount += 1;
                if (m_needLoad.Count == 0)
                {
                    m_asyncLoading = false;
                    CallHandle(info);
                }
            }
            else if (abRq == null)
            {
                string name = m_needLoad[0];
                BundleInfo info = GetBundleInfo(name);
                info.state = eBundleState.Loading;
                abRq = LoadFromFileAsync(string.Format("{0}{1}", m_bundlePath, name));
            }
            else if (abRq != null)
            {
                // Progress counts finished entries plus the fraction of the current request.
                int count = m_needLoad == null ? 0 : m_totalCount - m_needLoad.Count;
                m_hasLoadCount = count + abRq.progress;
                if (abRq.isDone)
                {
                    BundleInfo info = GetBundleInfo(m_needLoad[0]);
                    info.Bundle = abRq.assetBundle;
                    info.ResetLifeTime();
                    m_needLoad.RemoveAt(0);
                    abRq = null;
                    if (m_needLoad.Count == 0)
                    {
                        m_asyncLoading = false;
                        CallHandle(info);
                    }
                }
            }
        }

        private void CallHandle(BundleInfo info)
        {
            // The handle is cleared before it runs, so a handler that starts a new LoadAsync keeps
            // the handle it just set.
            var tmp = m_handle;
            m_handle = null;
            if (tmp != null)
            {
                tmp(info);
            }
        }
    }
}
