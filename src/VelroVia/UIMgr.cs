/*
 * Owns the UI hierarchy: it builds one camera and one canvas per window layer, keeps a registry of
 * live views keyed by viewKey, and opens views either at once or through a queue of bundle loads.
 * ShowUI shows a registered view immediately; otherwise it queues a pooled UILoadingData. The
 * LoopLoadUI coroutine loads queued views one at a time, the new view registers itself in
 * BaseView's Awake, and ShowUI is then called for it. Closed views are parked under the hidden
 * layer instead of being destroyed, so reopening them skips loading.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace VelroVia
{
    public class UIMgr : MonoSingleton<UIMgr>
    {

        /// <summary>
        /// 已加载的窗口的缓存， 窗口关闭时需清除缓存
        /// </summary>
        private Dictionary<string, BaseView> m_views = new Dictionary<string, BaseView>();

        /// <summary>
        /// 正在加载中的窗口， 需要加入打开操作队列中
        /// </summary>
        private List<UILoadingData> m_cacheLoading = new List<UILoadingData>();

      private Dictionary<WindowLayer, GameObject> m_allLayers = new Dictionary<WindowLayer, GameObject>();

        private void Awake()
        {

        // Each layer gets its own canvas whose sortingOrder is the enum's numeric value, so layers
        // with higher values draw above lower ones.
        WindowLayer[] valus = { WindowLayer.UIHiden, WindowLayer.Bottom, WindowLayer.Medium, WindowLayer.Top, WindowLayer.TopMost };
            Camera uiCamera = new GameObject().AddComponent<Camera>();
            uiCamera.clearFlags = CameraClearFlags.Depth;
            // The camera renders only the UI layer and clears depth only, drawing over what other
            // cameras rendered; depth 10 puts it after cameras with lower depth.
            uiCamera.cullingMask = 1 << LayerMask.NameToLayer("UI");
            uiCamera.orthographic = true;
            uiCamera.depth = 10;
            uiCamera.name = "UICamera";
            uiCamera.transform.SetParent(this.transform);
            uiCamera.transform.localPosition = Vector3.zero;
            foreach (var item in valus)
            {
                string strKey = item.ToString();
                GameObject root = new GameObject();
                m_allLayers.Add(item, root);
                Canvas canvas = root.AddComponent<Canvas>();
                canvas.renderMode = RenderMode.ScreenSpaceCamera;
                canvas.worldCamera = uiCamera;
                canvas.sortingOrder = (int)item;
                CanvasScaler canvasScaler = root.AddComponent<CanvasScaler>();
                canvasScaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
                canvasScaler.referenceResolution = new Vector2(1920, 1080);
                // Scales against 1920x1080 while matching height only, so UI size follows the
                // screen height.
                canvasScaler.matchWidthOrHeight = 1;
                GraphicRaycaster raycaster = root.AddComponent<GraphicRaycaster>();
                root.name = strKey;
                root.transform.SetParent(this.transform);
                root.transform.localPosition = Vector3.zero;
                // The hidden canvas root goes on the layer named UIHiden rather than UI, the only
                // layer in the camera's mask. Its raycaster is disabled so parked views receive no
                // clicks.
                if (strKey == WindowLayer.UIHiden.ToString())
                {
                    GameTool.SetLayer(root, WindowLayer.UIHiden.ToString());
                    raycaster.enabled = false;
                }
                else
                {
                    GameTool.SetLayer(root, "UI");
                }
            }
        }


        private void Start()
        {
            StartCoroutine(LoopLoadUI());
        }

        IEnumerator LoopLoadUI()
        {
            // One WaitForEndOfFrame instance is reused on every iteration.
            WaitForEndOfFrame _tempWFS = new WaitForEndOfFrame();
            UILoadingData _tempLoad = null;
            BaseView _tempView = null;
            // Runs as long as the singleton exists and works through the queue strictly in order,
            // one request at a time. _tempLoad holds the request in flight, and the head of the
            // queue is removed only after its load callback has set IsComplete.
            while (MonoSingleton<UIMgr>.Instance != null)
            {
                yield return _tempWFS;
                if (m_cacheLoading.Count > 0)
                {
                    if (_tempLoad == null)
                    {
                        _tempLoad = m_cacheLoading[0];
                        LoadUI(_tempLoad.ViewName, (BaseView p) =>
                        {
                            _tempLoad.IsComplete = true;
                            _tempView = p;
                        });
                    }

                    if (_tempLoad.IsComplete)
                    {
                        // The handle is read first so that it survives the request being handed
                        // back to the pool.
                        Action _tempHandle = _tempLoad.Handle;
                        PoolMgr.Instance.Release_UILoad_Data(_tempLoad);
                        _tempLoad = null;
                        m_cacheLoading.RemoveAt(0);
                        if (null != _tempView)
                        {
                            // Shows the view by its own ViewKey, not by the requested name, so the
                            // two need to agree for later ShowUI and CloseUI calls by name to find
                            // it. If the prefab was active when instantiated, the view registered
                            // itself during Awake.
                            ShowUI(_tempView.ViewKey, _tempHandle);
                        }
                    }
                }

            }
        }

        private void LoadUI(string name, System.Action<BaseView> complete)
        {
            // The trailing slash is trimmed because the UI directory itself is the bundle path,
            // with each view a named asset inside it.
            string abpath = ABPathTools.UIABPath().TrimEnd(new char[] { '/' });
            MonoSingleton<ABMgr>.Instance.LoadBundleAsync(abpath, (info) =>
            {
                GameObject ui_Go = info.Instantiate(name);
                // Renamed to the requested name. The callback gets null when the instance has no
                // BaseView, and the coroutine then skips ShowUI.
                ui_Go.name = name;
                complete(ui_Go.GetComponent<BaseView>());
            });
        }

        /// <summary>
        ///  注册界面
        ///  注册的时候，界面已经被加载， 只是被隐藏
        /// </summary>
        /// <param name="view"></param>
        public void RegisterUI(BaseView view)
        {
            // Empty keys and duplicates are logged and ignored; on a duplicate the first
            // registered view keeps the key.
            if (view == null || string.IsNullOrEmpty(view.ViewKey))
            {
                LogDebug.LogFormat("不能注册,viewkey不能为空==>{0}", null == view ? "null" : view.name);
                return;
            }
            if (m_views.ContainsKey(view.ViewKey))
            {
                LogDebug.LogFormat("不能注册,viewkey已存在==>{0}", view.ViewKey);
                return;
            }

            m_views.Add(view.ViewKey, view);
        }

        /// <summary>
        /// 注销界面
        /// </summary>
        /// <param name="viewKey"></param>
        public void UnRegisterUI(string viewKey)
        {
            // A missing key is logged rather than thrown.
            if (!m_views.ContainsKey(viewKey))
            {
                LogDebug.LogFormat("不能移除,不存在该viewkey==>{0}", viewKey);
                return;
            }

            m_views.Remove(viewKey);
        }

        /// <summary>
        /// 注销界面
        /// </summary>    
        /// <param name="view"></param>
        public void UnRegisterUI(BaseView view)
        {
            if (null == view || string.IsNullOrEmpty(view.ViewKey))
            {
                LogDebug.LogFormat("不能移除,viewkey不能为空==>{0}", null == view ? "null" : view.name);
                return;
            }

            UnRegisterUI(view.ViewKey);
        }

        private void SetViewParent(BaseView view, WindowLayer layer)
        {
            RectTransform rectTrans = view.GetComponent<RectTransform>();
            // Makes the view fill its parent: anchors span 0..1 with zero offsets. Scale, local
            // position and rotation are reset because SetParent keeps world values.
            rectTrans.SetParent(m_allLayers[layer].transform);
            rectTrans.anchorMin = Vector2.zero;
            rectTrans.anchorMax = Vector2.one;
            rectTrans.offsetMax = Vector2.zero;
            rectTrans.offsetMin = Vector2.zero;
            rectTrans.pivot = new Vector2(0.5f, 0.5f);
            view.transform.localScale = Vector3.one;
            view.transform.localPosition = Vector3.zero;
            view.transform.localRotation = Quaternion.identity;
        }

        /// <summary>
        ///  显示界面
        /// </summary>
        /// <param name="viewName"></param>
        /// <param name="otherData"></param>
        public void ShowUI(string viewName, Action handle = null)
        {
            // Already registered: the view moves to its own layer, is activated, and the callback
            // runs at once.
            BaseView view = GetView(viewName);
            if (null != view)
            {
                SetViewParent(view, view.layer);
                view.Show();
                if (handle != null)
                    handle();
                return;
            }

            // A second request for a name that is still queued is dropped together with its
            // handle, so only the first caller's callback runs.
            bool isloading = (null != m_cacheLoading.Find(p => { return p != null && p.ViewName == viewName; }));
            if (isloading)
            {
                return;
            }
            // The request record comes from PoolMgr, and LoopLoadUI returns it there once the load
            // completes.
            m_cacheLoading.Add(PoolMgr.Instance.Get_UILoad_Data(viewName, handle));
        }

        /// <summary>
        ///  关闭界面
        /// </summary>
        /// <param name="viewName"></param>
        public void CloseUI(string viewName)
        {
            BaseView view = GetView(viewName);
            if (null != view)
            {
                // The view stays registered and only moves under the hidden canvas, so a later
                // ShowUI reuses it without loading.
                view.Close();
                CollectUI(view);
            }
        }

        /// <summary>
        ///  回收到隐藏节点下
        /// </summary>
        /// <param name="view"></param>
        private void CollectUI(BaseView view)
        {
            SetViewParent(view, WindowLayer.UIHiden);
        }

        private BaseView GetView(string viewName)
        {
            BaseView view = null;
            m_views.TryGetValue(viewName, out view);
            return view;
        }

        /// <summary>
        /// 判断当前这个界面是否存在
        /// </summary>
        /// <param name="view"></param>
        /// <returns></returns>
        public bool ContainView(BaseView view)
        {
            // Null views and empty keys count as absent rather than throwing.
            if (null == view || string.IsNullOrEmpty(view.ViewKey))
            {
                return false;
            }

            return ContainView(view.ViewKey);
        }

        /// <summary>
        /// 是否包含界面
        /// </summary>
        /// <param name="viewName"></param>
        /// <returns></returns>
        public bool ContainView(string viewName)
        {
            return GetView(viewName) != null;
        }
    }
}
