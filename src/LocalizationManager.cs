/*
 * Loads one language's key=value text file from Resources into two lookups and answers key queries
 * from them. Init must run before GetValue, because the dictionaries are created only there.
 * Calling Init again rebuilds them for the new language. The key's suffix decides where it goes:
 * _t keys are texts and _i keys are image names, both when loading and when looking up.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 本地化系统的管理类
/// </summary>
public class LocalizationManager {
    public enum Languages {
        China,
        English,
    }

    private static LocalizationManager _instance;
    /// <summary>
    /// The instance is created on first access and reused after that.
    /// </summary>
    public static LocalizationManager Instance {
        get {
            if (_instance == null) {
                _instance = new LocalizationManager();
            }
            return _instance;
        }
    }

    public Languages Language { get; private set; }

    /// <summary>
    /// 语言文本文件的路径
    /// </summary>
    private const string China = "Localization/China";
    private const string English = "Localization/English";

    /// <summary>
    /// 储存文本的字典
    /// </summary>
    private Dictionary<string, string> dict_text;

    /// <summary>
    /// 储存图片集
    /// </summary>
    private Dictionary<string, string> dict_image;

    /// <summary>
    /// 初始化
    /// </summary>
    /// <param name="language"></param>
    public void Init(Languages language) {
        Language = language;
        string filePath = string.Empty;
        switch (Language) {
            case Languages.China:
                filePath = China;
                break;
            case Languages.English:
                filePath = English;
                break;
            // Any other enum value falls back to the Chinese file.
            default:
                filePath = China;
                break;
        }

        dict_text = new Dictionary<string, string>();
        dict_image = new Dictionary<string, string>();

        //获取语言ID对应的语言文本对象
        var file = Resources.Load<TextAsset>(filePath);
        //多行数据以换行符分开
        string[] lines = file.text.Split('\n');

        // For example, the line title_t=Hello stores Hello under title_t in dict_text. A key with
        // neither suffix is skipped, and a key already present makes Add throw.
        for (int i = 0; i < lines.Length; i++) {
            //空行判断
            if (string.IsNullOrEmpty(lines[i])) continue;
            //对一行的字符串进行拆分
            string[] kv = lines[i].Split('=');
            if (kv[0].EndsWith("_t")) {
                dict_text.Add(kv[0], kv[1]);
            }
            else if (kv[0].EndsWith("_i")) {
                dict_image.Add(kv[0], kv[1]);
            }
        }
    }

    /// <summary>
    /// 取得语言值
    /// </summary>
    /// <param name="key">keyの値（キーの値を入れる）</param>
    /// <returns></returns>
    public string GetValue(string key) {
        // This stays empty for a key with neither suffix. TryGetValue sets it to null when a
        // suffixed key is not found.
        string _value = string.Empty;

        //取得得えたい値によって切り分ける
        if (key.EndsWith("_t")) {
            //语言值文本
            dict_text.TryGetValue(key, out _value);
        }
        else if (key.EndsWith("_i")) {
            //语言值图片名称
            dict_image.TryGetValue(key, out _value);
        }

        return _value;
    }
}
