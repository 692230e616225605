/*
 * Parses UTF-8 text held as bytes, line by line, into dictionaries: INI-style sections of
 * key=value pairs, or CSV rows keyed by their first cell, with or without a header row.
 * ConfigReader keeps one read offset over its buffer, so each Read call continues where the
 * previous one stopped, and a reader serves one parse. Configuration parses Config.txt once, in
 * its static constructor, and serves its sections through static lookups that return a fallback
 * text, null or 0 for a missing entry rather than throwing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace VelroVia
{
    public class ConfigReader
    {
        private byte[] mBuffer;
        private int mOffset;

        public ConfigReader(byte[] bytes)
        {
            mBuffer = bytes;
        }

        public ConfigReader(TextAsset asset)
        {
            mBuffer = asset.bytes;
        }

        /// <summary>
        /// True while bytes remain after the offset; a null buffer never reads.
        /// </summary>
        public bool canRead
        {
            get
            {
                return (mBuffer != null && mOffset < mBuffer.Length);
            }
        }

        private static string ReadLine(byte[] buffer, int start, int count)
        {
            return Encoding.UTF8.GetString(buffer, start, count);
        }

        /// <summary>
        /// 读一行
        /// </summary>
        /// <returns></returns>
        public string ReadLine()
        {
            // Leading bytes below 32 (CR, LF, tab and other control codes) are skipped first, so
            // blank lines and leading tabs vanish. The scan then stops after the first CR or LF,
            // or runs one past the end, and either way end - mOffset - 1 is the text length
            // without the break. For "ab\ncd" the first call returns "ab" and sets the offset to
            // 3; the second returns "cd" and the offset becomes 6. Returns null once only control
            // bytes remain.
            int max = mBuffer.Length;

            while (mOffset < max && mBuffer[mOffset] < 32) ++mOffset;
            int end = mOffset;

            if (end < max)
            {
                for (; ; )
                {
                    if (end >= max)
                    {
                        ++end;
                        break;
                    }
                    int c = mBuffer[end++];
                    if (c == '\n' || c == '\r') break;
                }

                string line = ReadLine(mBuffer, mOffset, end - mOffset - 1);
                mOffset = end;
                return line;
            }

            mOffset = max;
            return null;
        }


        /// <summary>
        /// Read the dictionary values, assuming that the previous line was a section.
        /// </summary>
        public Dictionary<string, Dictionary<string, string>> ReadDictionary()
        {
            // Pairs met before any [section] line go under "Config". A section line takes the text
            // between "[" and the first "]", and a repeated section merges into the existing one.
            // Other lines split at the first "=" only, so values may contain "=". Lines without
            // "=" are dropped, and key and value are trimmed.
            Dictionary<string, Dictionary<string, string>> dictionary = new Dictionary<string, Dictionary<string, string>>();

            char[] separator = new char[] { '=' };
            string section = "Config";

            while (this.canRead)
            {
                string line = ReadLine();
                if (line == null) break;

                //配置是一个以*打头的非key-value的配置信息
                //比如在英语版本中，比较长且不须翻译的配置信息
                //直接过滤掉
                if (line.StartsWith("*")) continue;

                if (line.StartsWith("["))
                {
                    int end = line.IndexOf("]");
                    section = line.Substring(1, end - 1);

                    if (!dictionary.ContainsKey(section))
                    {
                        dictionary.Add(section, new Dictionary<string, string>());
                    }
                }
                else
                {
                    string[] pair = line.Split(separator, 2);
                    if (pair.Length == 2)
                    {
                        string key = pair[0].Trim();
                        string val = pair[1].Trim();

                        if (!dictionary.ContainsKey(section))
                        {
                            dictionary.Add(section, new Dictionary<string, string>());
                        }
                        // Keys must be unique within a section, as Dictionary.Add throws on a
                        // repeat.
                        dictionary[section].Add(key, val);
                    }
                }
            }
            return dictionary;
        }

        /// <summary>
        /// 读csv文件
        /// </summary>
        /// <param name="splitChar"> 分隔符 </param>
        /// <param name="startLine"> 头行所在的行,1表示第一行。默认1</param>
        /// <returns></returns>
        public Dictionary<string, Dictionary<string, string>> ReadCsvWithHeadLine(char splitChar = ',', int startLine = 1)
        {
            // startLine counts only lines that survive the skips, so blank lines and "*" lines
            // don't count. The header row gives the column names. Each later row becomes a map
            // from column name to cell, stored under its first cell, which also stays in the map
            // under the first column's name. With header "tag,English" and row "ok,Fine", the
            // result is ["ok"] = {tag: ok, English: Fine}.
            Dictionary<string, Dictionary<string, string>> dictionary = new Dictionary<string, Dictionary<string, string>>();
            char[] separator = new char[] { splitChar };

            //对应某一行的text
            string line_str_txt = string.Empty;

            //头行文本内容
            string[] head_line_str_txt = null;

            //头行行数
            int head_line_index = 0;


            while (this.canRead)
            {
                line_str_txt = this.ReadLine();
                if (line_str_txt == null) break;

                //配置是一个以*打头的的注释说明
                //我们这里将过滤掉
                if (line_str_txt.StartsWith("*")) continue;

                ++head_line_index;
                if (head_line_index < startLine) continue;

                //当前段落是头行，保存
                if (head_line_index == startLine)
                {
                    head_line_str_txt = line_str_txt.Split(separator);
                }
                else
                {
                    string[] line_values = line_str_txt.Split(separator);
                    //只支持一张表中有个对应的id
                    string key = line_values[0];

                    Dictionary<string, string> value = new Dictionary<string, string>();
                    for (var i = 0; i < head_line_str_txt.Length; i++)
                    {
                        // Cells are read by header width, so each row needs at least as many cells
                        // as the header; extra cells are ignored.
                        value.Add(head_line_str_txt[i], line_values[i]);
                    }
                    // First cells must be unique across rows, as Dictionary.Add throws on a
                    // repeat.
                    dictionary.Add(key, value);
                }
            }
            return dictionary;
        }

        /// <summary>
        /// 读csv文件
        /// </summary>
        /// <param name="splitChar"> 分隔符 </param>
        /// <param name="startLine"> 开始读取的行,1表示表的第一行。默认1</param>
        /// <returns></returns>
        public Dictionary<string, List<string>> ReadCsvNoHeadLine(char splitChar = ',', int startLine = 1)
        {
            // Every row from startLine on is stored whole, first cell included at index 0, under
            // that first cell. With no header, startLine only skips leading rows.
            Dictionary<string, List<string>> dictionary = new Dictionary<string, List<string>>();
            char[] separator = new char[] { splitChar };

            //对应某一行的text
            string line_str_txt = string.Empty;
            int head_line_index = 0;
            while (this.canRead)
            {
                line_str_txt = this.ReadLine();
                if (line_str_txt == null) break;
                //配置是一个以*打头的的注释说明
                //我们这里将过滤掉
                if (line_str_txt.StartsWith("*")) continue;

                head_line_index += 1;
                if (head_line_index < startLine) continue;

                //文件的第一列是每个段落的key，和正常文件一样
                // Empty cells are kept, so each value stays at its column's index.
                string[] line_values = line_str_txt.Split(separator);
                string key = line_values[0];

                List<string> value = new List<string>();
                for (var i = 0; i < line_values.Length; i++)
                {
                    value.Add(line_values[i]);
                }
                dictionary.Add(key, value);
            }
            return dictionary;
        }
    }


    public class Configuration : MonoSingleton<Configuration>
    {
        /// <summary>
        /// Shared by all callers; filled once by the static constructor before any static member is
        /// used.
        /// </summary>
        protected static Dictionary<string, Dictionary<string, string>> mDictionary;

        static Configuration()
        {
            mDictionary = new Dictionary<string, Dictionary<string, string>>();
            // Config.txt is read from the device's persistent data folder, not from a bundle, so
            // it must be there before this type is first used.
            string configPath = Application.persistentDataPath + "/Config.txt";
            byte[] bytes = System.IO.File.ReadAllBytes(configPath);
            ConfigReader reader = new ConfigReader(bytes);
            mDictionary = reader.ReadDictionary();
        }

        public static string Get(string mainKey, string subKey)
        {
            if (mDictionary.ContainsKey(mainKey) && mDictionary[mainKey].ContainsKey(subKey))
            {
                return mDictionary[mainKey][subKey];
            }
            // A missing section or key returns "mainKey.subKey" as text, so this never returns
            // null. GetInt therefore gives 0 for a missing key.
            return mainKey + "." + subKey;
        }

        public static Dictionary<string, string> Get(string mainKey)
        {
            if (mDictionary.ContainsKey(mainKey))
            {
                return mDictionary[mainKey];
            }
            // Unlike the two-key Get, a missing section gives null here.
            return null;
        }

        public static int GetInt(string mainKey, string subKey)
        {
            int val;
            // A failed parse leaves 0.
            int.TryParse(Get(mainKey, subKey), out val);
            return val;
        }

        public static float GetFloat(string mainKey, string subKey)
        {
            float val;
            // Config.txt writes decimals with a dot, whatever the device's language.
            float.TryParse(Get(mainKey, subKey), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out val);
            return val;
        }

        /// <summary>
        /// Counts the keys in a section; 0 when the section is missing.
        /// </summary>
        public static int GetChildCount(string mainKey)
        {
            if (mDictionary.ContainsKey(mainKey))
            {
                return mDictionary[mainKey].Count;
            }
            return 0;
        }
        /// <summary>
        /// Strips one leading quote, then a trailing ";" together with the character before it,
        /// then one trailing quote. '"abc";' becomes 'abc";' and then 'abc', and '"abc"' becomes
        /// 'abc'. The "mainKey.subKey" fallback passes through unchanged.
        /// </summary>
        public static string GetContent(string mainKey, string subKey)
        {
            string value = Get(mainKey, subKey);
            if (value.StartsWith("\""))
            {
                value = value.Substring(1, value.Length - 1);
            }

            if (value.EndsWith(";"))
            {
                value = value.Substring(0, value.Length - 2);
            }
            if (value.EndsWith("\""))
            {
                value = value.Substring(0, value.Length - 1);
            }
            return value;
        }
    }
}
