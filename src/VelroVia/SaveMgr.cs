/*
 * Static helpers for local storage. Integers, floats and strings go to PlayerPrefs, each save
 * deleting the key before setting it; a missing key reads back as 0, 0 or null. Whole objects are
 * written either as binary through BinaryFormatter or as text through JsonUtility. Both loaders
 * return default(T) when the file does not exist.
 */
using UnityEngine;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace VelroVia
{
    /// <summary>
    /// 存储相关
    /// </summary>
    public class SaveMgr
    {
        /// <summary>
        /// 清除之前的key
        /// </summary>
        public static void ResetKey(string key)
        {
            PlayerPrefs.DeleteKey(key);
        }

        #region 整数的存取
        /// <summary>
        /// save local
        /// 可能影响其他项目 所以统一这样
        /// 先清楚本地存储信息 再存储 确保唯一性
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public static void SaveInt2Local(string key, int value)
        {
            ResetKey(key);

            PlayerPrefs.SetInt(key, value);
        }

        /// <summary>
        /// 获得本地信息
        /// </summary>
        public static int GetIntFromLocal(string key)
        {
            // A missing key and a stored 0 read back the same.
            return PlayerPrefs.GetInt(key, 0);
        }

        #endregion

        #region 小数的存取

        /// <summary>
        /// save local
        /// 可能影响其他项目 所以统一这样
        /// 先清楚本地存储信息 再存储 确保唯一性
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public static void SaveFloat2Local(string key, float value)
        {
            ResetKey(key);

            PlayerPrefs.SetFloat(key, value);
        }

        /// <summary>
        /// 获得本地信息
        /// </summary>
        public static float GetFloatFromLocal(string key)
        {
            return PlayerPrefs.GetFloat(key, 0);
        }

        #endregion

        #region 字符串的存取

        /// <summary>
        /// save local
        /// 可能影响其他项目 所以统一这样
        /// 先清楚本地存储信息 再存储 确保唯一性
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public static void SaveStringLocal(string key, string value)
        {
            ResetKey(key);

            PlayerPrefs.SetString(key, value);
        }

        /// <summary>
        /// 获得本地信息
        /// </summary>
        public static string GetStringFromLocal(string key)
        {
            // Returns null for a missing key, not an empty string.
            return PlayerPrefs.GetString(key, null);
        }

        #endregion

        #region 文件存储

        /// <summary>
        /// 持久化到本地 Application.persistentDataPath
        /// </summary>
        /// <typeparam name="T"></typeparam>
        public static void SaveFile<T>(string path, T dataClass)where T : class
        {
            // A null object writes nothing and leaves any existing file as it was.
            if (dataClass == null)
            {
                return;
            }
            BinaryFormatter _bf = new BinaryFormatter();
            // FileMode.Create truncates an existing file, so the new data fully replaces the old.
            using (FileStream _fs = File.Open(path, FileMode.Create))
            {
                _bf.Serialize(_fs, dataClass);
                _fs.Flush();
                _fs.Close();
            }
        }

        /// <summary>
        /// 读取存储文件
        /// </summary>
        public static T LoadFile<T>(string path)
        {
            if (!File.Exists(path))
            {
                return default(T);
            }

            using (FileStream _fs = File.Open(path, FileMode.Open))
            {
                BinaryFormatter _bf = new BinaryFormatter();
                // The cast throws InvalidCastException if the file holds a different type than T.
                T _class =  (T)_bf.Deserialize(_fs);
                _fs.Close();
                return _class;
            }
        }

        #endregion

        #region json保存

        public static void SaveJson<T>(string path,T obj)
        {
            // JsonUtility writes only the fields Unity serialises, meaning public fields and those
            // marked SerializeField.
            string _jsonStr = JsonUtility.ToJson(obj);
            // File.Create replaces an existing file.
            FileStream _fs = File.Create(path);
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(_jsonStr);
            _fs.Write(bytes,0,bytes.Length);
            _fs.Flush();
            _fs.Close();
        }

        public static T LoadJson<T>(string path)
        {
            if (!File.Exists(path))
            {
                return default(T);
            }

            string _jsonStr = File.ReadAllText(path);
            // Any fields missing from the JSON are left at the values a new T would have.
            return JsonUtility.FromJson<T>(_jsonStr);
        }

        #endregion
    }
}
