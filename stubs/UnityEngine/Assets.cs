// Stand-in for Unity's assets (own code): TextAsset, ScriptableObject, Resources and AssetBundle
// over the plain data of DESIGN.md ("Data"). A bundle file lists, one a line, the asset files it
// holds relative to Assets/. Missing art (sprites, textures, clips, materials) is a blank
// placeholder named after its asset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using StandIn;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] m_bytes;

        public TextAsset() : this(string.Empty) { }

        public TextAsset(string text) { m_bytes = Encoding.UTF8.GetBytes(text ?? string.Empty); }

        internal TextAsset(byte[] bytes) { m_bytes = bytes; }

        public string text
        {
            get
            {
                // As Unity does, a UTF-8 byte order mark is not part of the text.
                int skip = m_bytes.Length >= 3 && m_bytes[0] == 0xEF && m_bytes[1] == 0xBB && m_bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_bytes, skip, m_bytes.Length - skip);
            }
        }

        public byte[] bytes { get { return m_bytes; } }

        public override string ToString() { return text; }
    }

    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            return (ScriptableObject)Activator.CreateInstance(type, true);
        }

        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(string className)
        {
            return CreateInstance(PrefabLoader.FindType(className));
        }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type type)
        {
            string key = path.ToLowerInvariant() + "|" + type.FullName;
            Object o;
            if (s_cache.TryGetValue(key, out o) && !Object.IsNull(o)) return o;
            string dir = Path.Combine(Application.dataPath, "Resources", Path.GetDirectoryName(path) ?? string.Empty);
            string stem = Path.GetFileName(path);
            if (!Directory.Exists(dir)) return null;
            string file = Directory.GetFiles(dir).FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), stem, StringComparison.OrdinalIgnoreCase));
            if (file == null) return null;
            o = AssetFiles.Load(file, type, (n, t) => Load(n, t));
            if (o != null) s_cache[key] = o;
            return o;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation op = new AsyncOperation();
            op.Finish();
            return op;
        }

        public static void UnloadAsset(Object asset) { }

        internal static void ClearCache() { s_cache.Clear(); }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        private readonly string m_path;
        private readonly int m_startFrame;
        private AssetBundle m_bundle;
        private bool m_loaded;

        internal AssetBundleCreateRequest(string path)
        {
            m_path = path;
            m_startFrame = Time.frameCount;
        }

        private void Poll()
        {
            if (m_loaded || Time.frameCount <= m_startFrame) return;
            m_loaded = true;
            m_bundle = AssetBundle.LoadFromFile(m_path);
            Finish();
        }

        public new bool isDone { get { Poll(); return m_isDone; } }
        public new float progress { get { Poll(); return m_isDone ? 1f : 0.5f; } }
        public AssetBundle assetBundle { get { Poll(); return m_bundle; } }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        internal Object m_asset;
        public Object asset { get { return m_asset; } }
        public Object[] allAssets { get { return m_asset == null ? new Object[0] : new[] { m_asset }; } }
    }

    public class AssetBundle : Object
    {
        private static readonly Dictionary<string, AssetBundle> s_loaded = new Dictionary<string, AssetBundle>();
        private readonly string m_path;
        private readonly List<string> m_files = new List<string>();
        private readonly Dictionary<string, Object> m_assets = new Dictionary<string, Object>();

        private AssetBundle(string path)
        {
            m_path = path;
            name = Path.GetFileName(path);
        }

        public static AssetBundle LoadFromFile(string path)
        {
            string full = Path.GetFullPath(path);
            if (!File.Exists(full))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            AssetBundle existing;
            if (s_loaded.TryGetValue(full, out existing) && !IsNull(existing))
            {
                Debug.LogError("The AssetBundle '" + path + "' can't be loaded because another AssetBundle with the same files is already loaded.");
                return null;
            }
            AssetBundle ab = new AssetBundle(full);
            foreach (string line in File.ReadAllLines(full))
            {
                string l = line.Trim();
                if (l.Length > 0) ab.m_files.Add(l);
            }
            s_loaded[full] = ab;
            return ab;
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            return new AssetBundleCreateRequest(path);
        }

        public static IEnumerable<AssetBundle> GetAllLoadedAssetBundles()
        {
            return s_loaded.Values.Where(b => !IsNull(b)).ToList();
        }

        public string[] GetAllAssetNames()
        {
            return m_files.Select(f => ("assets/" + f).ToLowerInvariant()).ToArray();
        }

        public bool Contains(string assetName) { return FindFile(assetName, typeof(Object)) != null; }

        /// <summary>The listed file of that name whose kind gives the type; a full path names one file.</summary>
        private string FindFile(string assetName, Type type)
        {
            string n = assetName.Replace('\\', '/');
            string any = null;
            foreach (string f in m_files)
            {
                if (string.Equals("assets/" + f, n, StringComparison.OrdinalIgnoreCase)) return f;
                if (!string.Equals(Path.GetFileNameWithoutExtension(f), n, StringComparison.OrdinalIgnoreCase) &&
                    !string.Equals(Path.GetFileName(f), n, StringComparison.OrdinalIgnoreCase)) continue;
                if (AssetFiles.CanGive(f, type)) return f;
                if (any == null) any = f;
            }
            return type == typeof(Object) ? any : null;
        }

        public Object LoadAsset(string assetName) { return LoadAsset(assetName, typeof(Object)); }

        public T LoadAsset<T>(string assetName) where T : Object { return LoadAsset(assetName, typeof(T)) as T; }

        public Object LoadAsset(string assetName, Type type)
        {
            if (IsNull(this)) throw new InvalidOperationException("The AssetBundle has been unloaded.");
            string file = FindFile(assetName, type);
            if (file == null) return null;
            string key = file.ToLowerInvariant() + "|" + AssetFiles.Kind(file, type);
            Object o;
            if (m_assets.TryGetValue(key, out o) && !IsNull(o)) return AssetFiles.As(o, type);
            o = AssetFiles.Load(Path.Combine(Application.dataPath, file), type, ResolveReference);
            if (o != null) m_assets[key] = o;
            return AssetFiles.As(o, type);
        }

        private Object ResolveReference(string n, Type t)
        {
            Object o = LoadAsset(n, t);
            if (o != null) return o;
            foreach (AssetBundle b in GetAllLoadedAssetBundles())
                if (b != this && b.Contains(n)) return b.LoadAsset(n, t);
            // Art that a prefab names and no file holds is a blank placeholder named after it.
            return AssetFiles.Placeholder(n, t);
        }

        public AssetBundleRequest LoadAssetAsync(string assetName) { return LoadAssetAsync(assetName, typeof(Object)); }

        public AssetBundleRequest LoadAssetAsync<T>(string assetName) { return LoadAssetAsync(assetName, typeof(T)); }

        public AssetBundleRequest LoadAssetAsync(string assetName, Type type)
        {
            AssetBundleRequest r = new AssetBundleRequest { m_asset = LoadAsset(assetName, type) };
            r.Finish();
            return r;
        }

        public Object[] LoadAllAssets() { return LoadAllAssets(typeof(Object)); }

        public T[] LoadAllAssets<T>() where T : Object { return LoadAllAssets(typeof(T)).Cast<T>().ToArray(); }

        public Object[] LoadAllAssets(Type type)
        {
            List<Object> list = new List<Object>();
            foreach (string f in m_files)
            {
                Object o = LoadAsset("assets/" + f, type);
                if (o != null && type.IsInstanceOfType(o)) list.Add(o);
            }
            return list.ToArray();
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
            {
                foreach (Object o in m_assets.Values) if (!IsNull(o)) Player.DestroyNow(o);
            }
            m_assets.Clear();
            s_loaded.Remove(m_path);
            m_destroyed = true;
        }

        public static void UnloadAllAssetBundles(bool unloadAllObjects)
        {
            foreach (AssetBundle b in GetAllLoadedAssetBundles().ToList()) b.Unload(unloadAllObjects);
        }

        internal static void ForgetAll() { s_loaded.Clear(); }
    }
}

namespace StandIn
{
    using UnityEngine;
    using Object = UnityEngine.Object;

    /// <summary>Reads one asset file by its extension (DESIGN.md, "Data").</summary>
    public static class AssetFiles
    {
        /// <summary>Loaders of the other stand-ins by extension (".skel": Spine data).</summary>
        public static readonly Dictionary<string, Func<string, string, Type, Func<string, Type, object>, Object>> Loaders =
            new Dictionary<string, Func<string, string, Type, Func<string, Type, object>, Object>>(StringComparer.OrdinalIgnoreCase);

        private static readonly string[] Images = { ".png", ".jpg", ".jpeg", ".tga", ".psd" };
        private static readonly string[] Sounds = { ".mp3", ".wav", ".ogg" };

        /// <summary>Whether a file of this kind loads as the type (a prefab as any component).</summary>
        internal static bool CanGive(string file, Type type)
        {
            if (type == typeof(Object)) return true;
            string ext = Path.GetExtension(file).ToLowerInvariant();
            if (Loaders.ContainsKey(ext)) return !typeof(GameObject).IsAssignableFrom(type) && !typeof(Component).IsAssignableFrom(type);
            if (Images.Contains(ext)) return type == typeof(Sprite) || typeof(Texture).IsAssignableFrom(type);
            if (Sounds.Contains(ext)) return type == typeof(AudioClip);
            if (ext == ".mat") return type == typeof(Material);
            if (ext == ".shader") return type == typeof(Shader);
            if (ext == ".shadervariants") return type == typeof(ShaderVariantCollection);
            if (ext == ".prefab") return type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) || type.IsInterface;
            if (ext == ".asset") return typeof(ScriptableObject).IsAssignableFrom(type);
            return type == typeof(TextAsset) || typeof(ScriptableObject).IsAssignableFrom(type);
        }

        internal static string Kind(string file, Type requested)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            if (Images.Contains(ext)) return typeof(Texture).IsAssignableFrom(requested) ? "texture" : "sprite";
            return ext;
        }

        /// <summary>A loaded prefab asked for as one of its components gives that component.</summary>
        internal static Object As(Object o, Type type)
        {
            if (o == null) return null;
            if (type.IsInstanceOfType(o)) return o;
            GameObject go = o as GameObject;
            if (go != null && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
            return type == typeof(Object) ? o : null;
        }

        public static Object Load(string path, Type requested, Func<string, Type, object> reference)
        {
            string ext = Path.GetExtension(path).ToLowerInvariant();
            string name = Path.GetFileNameWithoutExtension(path);
            Func<string, string, Type, Func<string, Type, object>, Object> loader;
            if (Loaders.TryGetValue(ext, out loader)) return Named(loader(path, name, requested, reference), name);
            if (Images.Contains(ext))
            {
                Texture2D tex = new Texture2D(2, 2) { name = name };
                if (typeof(Texture).IsAssignableFrom(requested)) return tex;
                return Named(Sprite.Create(tex, new Rect(0, 0, 2, 2), new Vector2(0.5f, 0.5f)), name);
            }
            if (Sounds.Contains(ext)) return Named(AudioClip.Placeholder(name), name);
            if (ext == ".mat") return Named(new Material((Shader)null), name);
            if (ext == ".shader") return Named(new Shader(), name);
            if (ext == ".shadervariants") return Named(new ShaderVariantCollection(), name);
            if (!File.Exists(path)) { Debug.LogError("Missing asset file " + path); return null; }
            if (ext == ".prefab")
            {
                GameObject go = PrefabLoader.Load(File.ReadAllText(path), name, (n, t) => (Object)reference(n, t));
                return go;
            }
            if (ext == ".asset" || (ext == ".json" && typeof(ScriptableObject).IsAssignableFrom(requested)))
            {
                JsonObject data = JsonNode.Parse(File.ReadAllText(path)).AsObject();
                Type type = data.ContainsKey("type") ? PrefabLoader.FindType(data["type"].GetValue<string>()) : requested;
                Object so = (Object)Activator.CreateInstance(type, true);
                DataValues.Fill(so, data, (n, t) => reference(n != null && n.StartsWith("asset:") ? n.Substring(6) : n, t));
                return Named(so, name);
            }
            return Named(new TextAsset(File.ReadAllBytes(path)), name);
        }

        /// <summary>A blank sprite, texture, clip, material or shader named after the asset; null for other types.</summary>
        public static Object Placeholder(string name, Type type)
        {
            if (type == typeof(Sprite)) return Load(name + ".png", type, null);
            if (typeof(Texture).IsAssignableFrom(type)) return Load(name + ".png", type, null);
            if (type == typeof(AudioClip)) return Load(name + ".wav", type, null);
            if (type == typeof(Material)) return Load(name + ".mat", type, null);
            if (type == typeof(Shader)) return Load(name + ".shader", type, null);
            return null;
        }

        private static Object Named(Object o, string name)
        {
            if (o != null) o.name = name;
            return o;
        }
    }
}
