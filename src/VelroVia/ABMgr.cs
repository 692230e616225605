/*
 * Loads asset bundles by a lowercased path that HashUtil.Get turns into a bundle name with an
 * ".ab" suffix. OnInit must run first. It reads a config file of bundle records, creates a
 * BundleInfo for each one keyed by hash, and then links each to its dependencies. Every load uses
 * a new MobileLoader that shares that table. Async loaders are kept until their callback fires,
 * and Update pumps them and every BundleInfo each frame.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.IO;



namespace VelroVia {
    public class ABMgr:MonoSingleton<ABMgr> {
        /// <summary>
        /// This is set only after the config has been parsed, and CreateLoader throws while it is
        /// false, so no load can run before OnInit.
        /// </summary>
        private bool m_hasInit;
        //中间类现定为“BundleInfo.cs"
        private Dictionary<string, BundleInfo> m_allBundles = new Dictionary<string, BundleInfo>();


        /// <summary>
        /// Pending async loaders, keyed by bundle name; a repeat request for the same name gets the
        /// existing loader instead of a new one.
        /// </summary>
        private Dictionary<string, BaseLoader> m_loaders = new Dictionary<string, BaseLoader>();

        /// <summary>
        /// Names of finished loaders are removed at the start of the next Update, before the
        /// foreach, so m_loaders is never changed while that loop enumerates it.
        /// </summary>
        private List<string> m_removeKey = new List<string>();

        private string m_path;

        void Awake() {
            m_path = ABPathTools.OutPutABPath();
        }

        void Update() {
            while (m_removeKey.Count > 0) {
                m_loaders.Remove(m_removeKey[0]);
                m_removeKey.RemoveAt(0);
            }

            foreach (var loader in m_loaders) {
                loader.Value.Update();  //遍历Update
            }

            foreach (var bundle in m_allBundles) {
                bundle.Value.Update();
            }

        }

        BaseLoader CreateLoader() {
            if (!m_hasInit) {
                throw new Exception("请初始化");

            }
            BaseLoader loader = new MobileLoader();
            loader.OnInit(m_allBundles, m_path);

            return loader;
        }
        public BundleInfo LoadBundleSync(string path) {
            // The path is lowercased before hashing, so any letter case yields the same name. This
            // loader is not stored in m_loaders.
            string abname = HashUtil.Get(path.ToLower()); //加载loader需要小写
            BaseLoader loader = CreateLoader();
            return loader.LoadSync(abname + ".ab");
        }

        public BaseLoader LoadBundleAsync(string path, Action<BundleInfo> handle) {
            string key = path.ToLower();
            string abname = HashUtil.Get(key); //需要加载的ab包的名字
            string realpath = string.Format("{0}{1}", abname, ".ab");

            BaseLoader loader = null;
            // For a pending name an error is logged and the existing loader is returned, and this
            // call's handle is never passed to it.
            bool isLoaderExist = m_loaders.TryGetValue(abname, out loader);
            if (!isLoaderExist) {
                loader = CreateLoader();
                m_loaders.Add(abname, loader);
                loader.LoadAsync(realpath, (BundleInfo info) => {
                    if (!m_removeKey.Contains(abname)) {
                        m_removeKey.Add(abname);  //加载时生命周期外移除
                    }
                    handle(info);
                });
            } else {
                Debug.LogErrorFormat("{0}正在加载中,请勿重复加载", abname);
                loader = m_loaders[abname];
            }

            return loader;
        }

        static readonly object OBJ = new object();
        public void OnInit(string bundlePath) {

            // Repeat calls return at once, so the bundle path from the first call is the one used.
            if (m_hasInit) {
                return;
            }

            if (!string.IsNullOrEmpty(bundlePath)) {
                m_path = bundlePath;
            }
            //读取配置表
            using (StreamReader sr = File.OpenText(string.Format("{0}{1}", m_path, Define.INI_NAME))) {
                ParseConfig(sr);
            }
            m_hasInit = true;
            LogDebug.Log("初始化bundle配置文件完成");
        }

        /// <summary>
        /// Each record reads in order: hash, short name, full path, one skipped line, a dependency
        /// count, that many dependency lines, then a separator line. A null read at the start of a
        /// record ends parsing.
        /// </summary>
        void ParseConfig(StreamReader reader) {
            while (true) {
                string hash = reader.ReadLine();
                if (hash == null) {
                    break;
                }
                string name = reader.ReadLine();
                string cfgpath = reader.ReadLine();
                reader.ReadLine();
                int childamount = int.Parse(reader.ReadLine());
                string[] depens = new string[childamount];
                for (int i = 0; i < childamount; i++) {
                    string deppath = reader.ReadLine();
                    depens[i] = deppath;
                }
                reader.ReadLine(); //隔行读分隔符

                //Item数据获取
                BundleInfoItem item = new BundleInfoItem(name, hash, cfgpath, depens);
                BundleInfo info = PoolMgr.Instance.Get_BundleInfo(item);
                m_allBundles.Add(hash, info);
            }

            //构建引用关系！！！
            foreach (var pair in m_allBundles) {   //遍历目前已经创建出来的所有BundleInfo
                foreach (var dep in pair.Value.Item.dependencies) {  //对每一个BundleInfo，遍历他的依赖
                    pair.Value.AddDependency(m_allBundles[dep]);  //添加该BundleInfo的依赖BundleInfo
                }
            }

        }

    }

    /// <summary>
    /// Holds the shared bundle table and directory. The virtual load methods return nothing until a
    /// subclass overrides them, and IsComplete turns true once Progress reaches 100.
    /// </summary>
    public class BaseLoader {
        protected Dictionary<string, BundleInfo> m_allBundles;
        protected string m_bundlePath;




        public void OnInit(Dictionary<string, BundleInfo> all, string path) {
            m_allBundles = all;
            m_bundlePath = path;
        }

        protected BundleInfo GetBundleInfo(string abname) {
            return m_allBundles[abname];
        }

        public virtual BundleInfo LoadSync(string abName) { return null; }

        public virtual void LoadAsync(string abName, Action<BundleInfo> handle) { }

        public virtual void Update() { }

        public virtual int Progress { get { return 0; } }
        public bool IsComplete { get { return Progress >= 100; } }


        protected AssetBundle LoadFromFile(string path) {
            LogDebug.Log(string.Format("同步加载****{0}", GetABFullName(path)));
            return AssetBundle.LoadFromFile(path);
        }

        protected AssetBundleCreateRequest LoadFromFileAsync(string path) {
            LogDebug.Log(string.Format("异步加载###{0}", GetABFullName(path)));
            return AssetBundle.LoadFromFileAsync(path);
        }


        /// <summary>
        /// Strips the output bundle directory from the path. If the remainder is a table key, it
        /// returns that bundle's full name for the log; otherwise it returns the path unchanged.
        /// </summary>
        protected string GetABFullName(string path) {
            string name = path.Replace(ABPathTools.OutPutABPath(), string.Empty);
            if (m_allBundles.ContainsKey(name)) {
                return m_allBundles[name].Item.fullName;
            }

            return path;
        }


    }


    public class BundleInfoItem {
        public BundleInfoItem(string shortname, string hashname, string fullname, string[] dependens) {
            shortName = shortname;
            hashName = hashname;
            fullName = fullname;
            dependencies = dependens;
        }

        public string shortName {
            get;
            private set;
        }

        public string hashName {
            get;
            private set;
        }

        public string fullName {
            get;
            private set;
        }
        public string[] dependencies {
            get;
            private set;
        }
    }
}
