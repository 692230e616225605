/*
 * Turns asset names into loaded objects by asking ABMgr for the bundle whose path ABPathTools
 * builds, then instantiating or loading the named asset from it. Most prefabs live in a bundle
 * named after the asset, UI prefabs share one "uiprefabs" bundle, and skeleton data and configs
 * each sit in one shared bundle. UI sprites are reached through holder objects carrying
 * SpriteData. Each holder is instantiated once, parented under this singleton and cached by name
 * in m_assets until DisposeGo.
 */
using VelroVia;
using Spine.Unity;
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace VelroVia
{
    public class LoadMgr : MonoSingleton<LoadMgr>
    {
        /// <summary>
        /// Holder objects keyed by the part of a sprite name before '@'. Both sprite loaders fill
        /// it, and DisposeGo empties it.
        /// </summary>
        private Dictionary<string, GameObject> m_assets = new Dictionary<string, GameObject>();

        public LoadMgr()
        {

        }

        /// <summary>
        /// 释放Go
        /// </summary>
        public void DisposeGo(string assetName)
        {
            // An unknown name leaves go null, so nothing is destroyed. A later sprite request for
            // a disposed name builds a new holder.
            GameObject go = null;
            m_assets.TryGetValue(assetName, out go);
            m_assets.Remove(assetName);

            if (null != go)
            {
                GameObject.Destroy(go);
            }
           
        }

        public Sprite LoadUISpriteSync(string assetName)
        {
            // assetName must have the form "holder@sprite"; for example, "icons@coin" gives holder
            // "icons" and sprite "coin".
            string[] paths = assetName.Split('@');
            string abName = paths[0];
            string spaName = paths[1];

            if (m_assets.ContainsKey(abName))
            {
                GameObject go = m_assets[abName];
                SpriteData spd = go.GetComponent<SpriteData>();
                return spd.GetSprite(spaName);
            }
            
            // The synchronous path loads the UI bundle root itself, with the trailing '/' trimmed,
            // and instantiates the holder from it by name.
            String uiPath = ABPathTools.UIABPath().TrimEnd('/');
            BundleInfo bundleInfo = ABMgr.Instance.LoadBundleSync(uiPath);
            GameObject holder = bundleInfo.Instantiate(abName);
            holder.transform.SetParent(transform);
            holder.name = abName;

            m_assets.Add(abName, holder);

            SpriteData data = holder.GetComponent<SpriteData>();
            return data.GetSprite(spaName);
        }

        public void LoadUISpriteAsync(string assetName, Action<Sprite> handle)
        {
            string[] paths = assetName.Split('@');
            string _abName = paths[0];
            string _assetName = paths[1];

            if (m_assets.ContainsKey(_abName))
            {
                GameObject go = m_assets[_abName];
                SpriteData spd = go.GetComponent<SpriteData>();
                Sprite spaData = spd.GetSprite(_assetName);

                handle(spaData);
                return;
            }
            
            // The asynchronous path instead asks for a bundle named UIABPath() plus the holder
            // name.
            String uiPath = ABPathTools.UIABPath() + _abName;
            ABMgr.Instance.LoadBundleAsync(uiPath, (info) =>
            {
                // A holder loaded meanwhile (by LoadUISpriteSync) is used rather than a second one.
                GameObject go = m_assets.ContainsKey(_abName) ? m_assets[_abName] : info.Instantiate(_abName);
                go.transform.SetParent(transform);
                go.name = _abName;
                // Uses indexer assignment rather than Add, since a holder may already be cached
                // under this name.
                m_assets[_abName] = go;

                SpriteData spd = go.GetComponent<SpriteData>();
                Sprite spaData = spd.GetSprite(_assetName);
                handle(spaData);
            });
        }

        public void LoadScene(string abName, string assetName)
        {
        }

        public GameObject LoadStarScenes(string assetName)
        {
            // Scene prefabs sit under "Scenes/" in the prefab bundles, each bundle named after its
            // asset.
            return ABMgr.Instance.LoadBundleSync(ABPathTools.PrefabsABPath() + "Scenes/" + assetName).Instantiate(assetName);
        }

        public GameObject LoadGameObject(string assetName)
        {
            return ABMgr.Instance.LoadBundleSync(ABPathTools.PrefabsABPath() + assetName).Instantiate(assetName);
        }

        public T LoadGameObject<T>(string assetName)
        {
            GameObject obj = LoadGameObject(assetName);
            return obj.GetComponent<T>();
        }

        public void LoadGameObjectAsync(string assetName, Action<GameObject> handle)
        {
            // With a null handle the bundle still loads, but nothing is instantiated.
            ABMgr.Instance.LoadBundleAsync(ABPathTools.PrefabsABPath() + assetName, (info) => {
                if (handle != null)
                {
                    handle(info.Instantiate(assetName));
                }
            });
        }

        /// <summary>
        /// 加载Ui资源
        /// </summary>
        public GameObject LoadUiGameObject(string assetName)
        {
            // All UI prefabs come from the single "uiprefabs" bundle, whatever their name.
            return ABMgr.Instance.LoadBundleSync(ABPathTools.PrefabsABPath() + "uiprefabs").
                Instantiate(assetName);
        }

        public T LoadUiGameObject<T>(string assetName)
        {
            GameObject obj = ABMgr.Instance.LoadBundleSync(ABPathTools.PrefabsABPath() + "uiprefabs")
                .Instantiate(assetName);
            return obj.GetComponent<T>();
        }

        public void LoadUiGameObjectAsync<T>(string assetName, Action<T> handle)
        {
            ABMgr.Instance.LoadBundleAsync(ABPathTools.PrefabsABPath() + "uiprefabs", (info) =>
            {
                if (handle != null)
                {
                    handle(info.Instantiate(assetName).GetComponent<T>());
                }
            });
        }

        /// <summary>
        /// 加载可编程对象
        /// </summary>
        /// <param name="assetName"> assetName </param>
        public ScriptableObject LoadScriptableObject(string assetName, out BundleInfo bundleInfo)
        {
            // The BundleInfo is handed back so the caller holds the bundle the object came from.
            bundleInfo = ABMgr.Instance.LoadBundleSync(ABPathTools.PrefabsABPath() + assetName);
            return bundleInfo.Bundle.LoadAsset(assetName) as ScriptableObject;
        }

        public T LoadJson<T>(string assetName, out BundleInfo bundleInfo, bool delEnd = true)
        {
            bundleInfo = ABMgr.Instance.LoadBundleSync(ABPathTools.GetProjConfig().configsDir);
            TextAsset ta = bundleInfo.Bundle.LoadAsset<TextAsset>(assetName);

            string dataStr = ta.text;
            // Drops everything up to and including the first ':', and drops the last character,
            // unwrapping a one-field object. '{"d":{"a":1}}' has ':' at 4, so Substring(5, 7)
            // yields '{"a":1}'.
            if (delEnd)
            {
                int dot = dataStr.IndexOf(':');
                dataStr = dataStr.Substring(dot + 1, dataStr.Length - dot - 2);
            }
            return JsonUtility.FromJson<T>(dataStr);
        }

        #region Skeleton

        public Spine.Unity.SkeletonDataAsset LoadSkeletonDataAsset(string assetName, out BundleInfo bundleInfo)
        {
            bundleInfo = ABMgr.Instance.LoadBundleSync(ABPathTools.SkeletondataPath().TrimEnd('/'));
            return bundleInfo.Bundle.LoadAsset<Spine.Unity.SkeletonDataAsset>(assetName);
        }

        /// <summary>
        /// 加载骨骼动画数据
        /// </summary>
        /// <param name="assetName"> 加载资源名字,后缀名需指定 </param>
        public void LoadSkeletonDataAssetAsync(string assetName, Action<Spine.Unity.SkeletonDataAsset, BundleInfo> handle)
        {
            SkeletonDataAsset sda = null;
            // All skeleton data shares one bundle, and the asset name must include its extension.
            // The handle gets both the asset and its BundleInfo.
            ABMgr.Instance.LoadBundleAsync(ABPathTools.SkeletondataPath().TrimEnd('/'), (info) =>
            {
                sda = info.Bundle.LoadAsset<Spine.Unity.SkeletonDataAsset>(assetName);
                if (handle != null)
                {
                    handle(sda, info);
                }
            });
        }

        #endregion
    }
}
