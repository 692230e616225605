/*
 * Tracks one loaded AssetBundle and unloads it once nothing holds on to it. ResetLifeTime marks
 * the bundle ready and records the time on its first call. Update, called repeatedly, unloads the
 * bundle once it is ready, at least minlifeTime seconds have passed, no bundle in m_depend is
 * ready, and every weakly held user object is gone. Users are registered through Retain, either
 * directly or via Instantiate and LoadSprite. Unloading resets the state and fires
 * UnloadBundleHandle, which is cleared before it is invoked.
 */
namespace VelroVia
{
    using System.Collections.Generic;
    using System;
    using UnityEngine.Events;
    using UnityEngine;

    public class BundleInfo : ICollectable, IDisposable {
        public eBundleState state;
        public AssetBundle Bundle { get; set; }
        public BundleInfoItem Item { get; private set; }
        private bool m_isready = false;
        /// <summary>
        /// Time.time when the bundle became ready; minlifeTime counts from here, and later
        /// ResetLifeTime calls leave it unchanged until an unload clears readiness.
        /// </summary>
        private float m_readTime;
        private int minlifeTime = 5;
        /// <summary>
        /// Weak references, so tracking users here does not keep them alive; dead entries are
        /// pruned in UpdateReference.
        /// </summary>
        private List<WeakReference> m_reference = new List<WeakReference>();
        /// <summary>
        /// Bundles that called AddDependency with this one as target; while any of them is ready,
        /// this bundle stays loaded.
        /// </summary>
        private List<BundleInfo> m_depend = new List<BundleInfo>();
        public UnityEvent UnloadBundleHandle;

        public void OnInit(BundleInfoItem item) {
            Item = item;
        }

        private void Unload() {
            LogDebug.LogFormat("{0} 自动卸载", Item.shortName);
            m_isready = false;
            m_readTime = 0;
            state = eBundleState.None;
            if (Bundle != null) {
                // Passing true also destroys assets already loaded from the bundle.
                Bundle.Unload(true);
            }
            // The handler is detached before it is invoked, so each subscription fires only once
            // and must be attached again after a reload.
            UnityEvent ue = UnloadBundleHandle;
            UnloadBundleHandle = null;
            if (ue != null) {
                ue.Invoke();
            }
        }

        public void Release() {
            Unload();
            Bundle = null;
            Item = null;
            m_reference.Clear();
        }

        public bool IsReady {
            get { return m_isready; }
        }

        public void ResetLifeTime() {
            if (!m_isready) {
                m_readTime = Time.time;
            }

            m_isready = true;
            state = eBundleState.None;
        }

        public void Update() {
            if (IsUnUsed) {
                Unload();
            }
        }

        private bool IsUnUsed {
            get {
                return m_isready && GetRefBundles() <= 0
                    && Time.time - m_readTime >= minlifeTime
                    && UpdateReference() <= 0;
            }
        }

        private int GetRefBundles() {
            int num = 0;
            for (int i = 0; i < m_depend.Count; i++) {
                 // While this bundle is Loading, every entry counts regardless of its readiness.
                 if (m_depend[i].IsReady || state == eBundleState.Loading) {
                    num++;
                }
            }
            return num;
        }

        private int UpdateReference() {
            for (int i = m_reference.Count - 1; i >= 0; i--) {
                // Unity's overloaded == treats destroyed objects as null, so this drops destroyed
                // users as well as collected ones.
                var o = m_reference[i].Target as UnityEngine.Object;
                if (o == null) {
                    m_reference[i].Target = null;
                    m_reference.RemoveAt(i);
                }              
            }
            return m_reference.Count;
        }

        public void AddDependency(BundleInfo target) {
            // Adds this bundle to the target's list, so the target stays loaded while this one is
            // ready.
            target.m_depend.Add(this);
        }

        public void Retain(UnityEngine.Object user) {
            if (user == null) {
                UnityEngine.Debug.LogErrorFormat("{0}引用者不能为空", Item.fullName);
                return;
            }
            for (int i = 0; i < m_reference.Count; i++) {
                // An already registered user is ignored, so each user appears at most once.
                if (user.Equals(m_reference[i].Target)) {
                    return;
                }
            }
            WeakReference weakre = new WeakReference(user);
            m_reference.Add(weakre);
        }

        public void UnRetain(UnityEngine.Object user) {
            if (null == user) {
                return;
            }
            for (int i = 0; i < m_reference.Count; i++) {
                if (user.Equals(m_reference[i].Target)) {
                    // Only the first match is removed, which is enough because Retain never adds
                    // duplicates.
                    m_reference.RemoveAt(i);
                    return;
                }
            }
        }

        private T LoadAsset<T>(string assetName) where T : UnityEngine.Object {
            if (Bundle == null) {
                return null;
            }
            return Bundle.LoadAsset<T>(assetName);
        }
        
        public UnityEngine.GameObject Instantiate(string assetName) {
            UnityEngine.Object prefab = LoadAsset<UnityEngine.Object>(assetName);
            if (prefab == null) {
                return null;
            }
            UnityEngine.GameObject clone = UnityEngine.GameObject.Instantiate(prefab) as UnityEngine.GameObject;
            if (clone != null) {
                // The clone, not the prefab, is tracked, so the bundle stays loaded until the
                // instance is destroyed.
                Retain(clone);
            }
            return clone;
        }

        public UnityEngine.Sprite LoadSprite(UnityEngine.GameObject user, string assetName) {
            UnityEngine.Sprite sp = LoadAsset<UnityEngine.Sprite>(assetName);
            if (null != sp) {
                Retain(user);
            }
            return sp;
        }

        public void Dispose()
        {
            Release();
        }
    }
}
