/*
 * Holds a language table parsed from a CSV text asset with a header row. Text is looked up by row
 * tag and language column.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VelroVia
{
    public class NationalMgr : MonoSingleton<NationalMgr>
    {
        private static Dictionary<string, Dictionary<string, string>> LANGUAGE_INTERNATIONAL = new Dictionary<string, Dictionary<string, string>>();

        /// <summary>
        /// Static, so only the first StartReadConfig(TextAsset) parses; later calls return at once,
        /// even with another asset.
        /// </summary>
        private static bool Has_Inint = false;



        public NationalMgr()
        {
        }

        public void StartReadConfig(string abName, string assetName)
        {
        }

        public void StartReadConfig(TextAsset ta)
        {
            if (Has_Inint)
            {
                return;
            }

            LANGUAGE_INTERNATIONAL.Clear();
            string content = ta.text;
            Parse(System.Text.Encoding.UTF8.GetBytes(content));
        }

        private void Parse(byte[] content)
        {
            ConfigReader reader = new ConfigReader(content);
            //以tag为头行
            LANGUAGE_INTERNATIONAL = reader.ReadCsvWithHeadLine(',', 1);
            Has_Inint = true;

            LogDebug.Log("语言包解析完成");
        }

        public string Get(string tag, eLanguageType language)
        {
            string content = null;
            Dictionary<string, string> dic = null;
            LANGUAGE_INTERNATIONAL.TryGetValue(tag, out dic);
            if (dic != null)
            {
                // The column name is the enum member's name, so the header must spell each
                // language exactly as eLanguageType does. A missing tag or column returns null.
                LANGUAGE_INTERNATIONAL[tag].TryGetValue(language.ToString(), out content);
            }
            return content;
        }
    }
}
