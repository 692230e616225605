/*
 * Brings the asset bundles in the persistent directory in line with a remote list. StartCheck
 * first makes sure a stored info file exists. On a first run it copies the packaged info file and
 * every bundle that file names out of streaming assets. It then runs CompareWithSever, which loads
 * the server and stored info files, diffs them by name and hash in CompareAbName, deletes stale
 * files, downloads new or changed ones and finally writes the server info file over the stored
 * one. Each comparison reports through UPDATE_HANDLE once, false at the first failed load and true
 * at the end, and Progress reads the counters that StartCheck resets and each saved file advances.
 */
using UnityEngine;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System;
using VelroVia;

/// <summary>
/// 检测更新
///     由于需要在loading阶段加资源
///     或者阶段加资源
///     所以这条线的处理比较单独
/// </summary>
public class CheckUpdateMgr : MonoSingleton<CheckUpdateMgr>
{
    // 总文件名
    private string m_infoFileName = Define.INI_NAME;
    // 目标信息文件
    private string m_allinfos;

    // 总个数
    private int m_totalCount = 1;

    /// <summary> 回调 </summary>
    public Action<bool> UPDATE_HANDLE;

    /// <summary> 服务器请求的地址 </summary>
    private string sever_ab_basePath;

    /// <summary> 当前加载数量 </summary>
    private int m_currentLoadCount;

    /// <summary>
    /// Fills m_allinfos, which Copy2PersisPath reads, so this must have run before StartCheck is
    /// started.
    /// </summary>
    private void Awake()
    {
        OnInitPath();
    }

    /// <summary> 初始化路径 </summary>
    private void OnInitPath()
    {
        // 此处不可在Instance里面处理
        // 只能引用一次
        m_allinfos = ABPathTools.StreamingAssesPath() + "/" + m_infoFileName;
    }

    /// <summary> 进度 </summary>
    public int Progress
    {
        get
        {
            // The multiply and divide are integer math, so the result is already whole before
            // FloorToInt: with 3 of 5 done, 300 / 5 gives 60.
            return Mathf.FloorToInt(m_currentLoadCount * 100 / m_totalCount);
        }
    }

    /// <summary>
    /// 启动检查程序
    /// </summary>
    public IEnumerator StartCheck()
    {
        // 重置进度数量
        m_currentLoadCount = 0;
        // Resetting the total to 1 rather than 0 keeps the Progress division defined until
        // CompareWithSever sets the real total.
        m_totalCount = 1;

        //判断是否有总文件
        string _persisIniPath = ABPathTools.PersistentDir() + "/" + m_infoFileName;

        // A missing stored info file is taken as a first run, and the packaged copy and its
        // bundles are copied out before any comparison.
        if (!File.Exists(_persisIniPath))
        {
            yield return StartCoroutine(Copy2PersisPath());
        }

        // With no server address set, the packaged streaming assets stand in as the server to
        // compare against.
        if (string.IsNullOrEmpty(sever_ab_basePath))
        {
            // 资源服务器
            sever_ab_basePath = ABPathTools.StreamingAssesPath();
        }

        // The nested StartCoroutine makes StartCheck finish only after the whole compare, delete
        // and download pass has ended.
        yield return StartCoroutine(CompareWithSever(sever_ab_basePath));
    }

    /// <summary>
    /// 对比资源信息
    /// </summary>
    private IEnumerator CompareWithSever(string severUrl)
    {
        string _severContent = null;
        string _localContent = null;
        string _persisPath = ABPathTools.PersistentDataPath();
        string _persisDir = ABPathTools.PersistentDir();

        // 加载服务器端的文件
        WWW _www = new WWW(severUrl + "/" + m_infoFileName);
        // Yielding the request suspends the coroutine until the load has finished or failed.
        yield return _www;
        // A failed load of either info file reports false and stops before anything is deleted or
        // downloaded.
        if (!string.IsNullOrEmpty(_www.error))
        {
            LogDebug.LogErrorFormat("加载服务器总文件出错==>{0}", _www.error);
            if (UPDATE_HANDLE != null)
            {
                UPDATE_HANDLE(false);
            }
            yield break;
        }
        _severContent = _www.text;
        _www.Dispose();

        // 加载本地存储的文件
        _www = new WWW(_persisPath + "/" + m_infoFileName);
        yield return _www;

        if (!string.IsNullOrEmpty(_www.error))
        {
            LogDebug.LogErrorFormat("加载本地总文件出错==>{0}", _www.error);
            if (UPDATE_HANDLE != null)
            {
                UPDATE_HANDLE(false);
            }
            yield break;
        }
        _localContent = _www.text;
        _www.Dispose();

        // 对比两个文件
        List<string> _deleteList = null;
        List<string> _downLoadList = null;
        // Changed files land in both lists: the old copy is deleted first and the new one is
        // downloaded under the same name below.
        CompareAbName(_severContent, _localContent, out _deleteList, out _downLoadList);

        // 执行删除
        for (int i = 0; i < _deleteList.Count; i++)
        {
            string _abPath = _persisDir + "/" + _deleteList[i];
            // A name whose full path resolves outside the persistent directory, such as one
            // climbing out with "..", is logged and skipped here, while the same case in the
            // download loop aborts the whole update.
            if (!IsInsideDir(_persisDir, _abPath))
            {
                LogDebug.LogErrorFormat("文件路径不在持久化目录内==>{0}", _deleteList[i]);
                continue;
            }
            if (File.Exists(_abPath))
            {
                File.Delete(_abPath);
            }
        }

        // 进度总数量
        m_totalCount = _downLoadList.Count + 1;

        // 下载需要更新覆盖的文件
        for (int i = 0; i < _downLoadList.Count; i++)
        {
            // The +1 in m_totalCount counts the final info-file write. With 4 downloads the total
            // is 5, each saved file adds 20 to Progress, and it reaches 100 only once the info
            // file is stored.
            if (!IsInsideDir(_persisDir, _persisDir + "/" + _downLoadList[i]))
            {
                LogDebug.LogErrorFormat("文件路径不在持久化目录内==>{0}", _downLoadList[i]);
                if (UPDATE_HANDLE != null)
                {
                    UPDATE_HANDLE(false);
                }
                yield break;
            }

            // Each file is fetched from the same base address as the info file, under its listed
            // name.
            _www = new WWW(severUrl + "/" + _downLoadList[i]);
            yield return _www;

            if (!string.IsNullOrEmpty(_www.error))
            {
                LogDebug.LogErrorFormat("下载更新文件出错==>{0}==>{1}", _www.error, _downLoadList[i]);
                if (UPDATE_HANDLE != null)
                {
                    UPDATE_HANDLE(false);
                }
                yield break;
            }

            // 存储
            byte[] _datas = _www.bytes;
            _www.Dispose();
            // File.Create replaces any existing file, so a changed bundle is overwritten in place.
            SaveFile(_persisDir + "/" + _downLoadList[i], _datas);
            m_currentLoadCount++;
        }

        // 下载完成后 把总文件把新数据覆盖本地
        byte[] _infoFileBytes = System.Text.Encoding.UTF8.GetBytes(_severContent);
        // The info file is written only after every download succeeded. If any step fails earlier,
        // the stored info file keeps its old content and the next run compares against it again.
        SaveFile(_persisDir + "/" + m_infoFileName, _infoFileBytes);
        m_currentLoadCount++;

        if (UPDATE_HANDLE != null)
        {
            UPDATE_HANDLE(true);
        }
    }

    /// <summary>
    /// 根据总文件对比
    ///     得到文件差异结果
    /// </summary>
    private void CompareAbName(string severContent,
        string localContent,
        out List<string> deletes,
        out List<string> newers)
    {
        // Worked example: server a,b,c with hashes 1,2,3 and local a,b,d with hashes 1,9,4 give
        // deletes b,d and newers b,c. Here b changed, c is new and d is gone from the server.
        deletes = new List<string>();
        newers = new List<string>();

        // 解析服务端
        List<string> _severNames = ParseConfig(severContent);
        // 解析本地
        List<string> _localNames = ParseConfig(localContent);

        // 解析hash
        List<string> _severHash = ParseConfigHash(severContent);
        List<string> _localHash = ParseConfigHash(localContent);

        int _localIndex = 0;
        // 循环服务端
        for (int i = 0; i < _severNames.Count; i++)
        {
            if (_localNames.Contains(_severNames[i]))
            {
                // IndexOf finds the first match, so if a name appears twice locally, only its
                // first hash is compared.
                _localIndex = _localNames.IndexOf(_severNames[i]);
                // Indexing hashes by the name's position works only because ParseConfigHash walks
                // the same entries in the same order as ParseConfig.
                if (_severHash[i] != _localHash[_localIndex])
                {
                    deletes.Add(_localNames[_localIndex]);
                    newers.Add(_severNames[i]);
                }
            }
            else
            {
                newers.Add(_severNames[i]);
            }
        }

        // 循环本地
        for (int i = 0; i < _localNames.Count; i++)
        {
            if (!_severNames.Contains(_localNames[i]))
            {
                deletes.Add(_localNames[i]);
            }
        }
    }

    /// <summary>
    /// 拷贝本地的总文件和所有ab包到持久化路径
    /// </summary>
    IEnumerator Copy2PersisPath()
    {
        // 加载总文件拿到every ab names
        WWW _www = new WWW(m_allinfos);
        // The packaged info file is read from streaming assets through WWW, which also serves
        // paths inside an Android package.
        yield return _www;
        string _content = _www.text;
        List<string> _abNames = ParseConfig(_content);
        // The info file itself is copied along with the bundles, which lets the File.Exists test
        // in StartCheck pass on later runs.
        _abNames.Add(m_infoFileName);

        // 加载每个ab文件
        yield return StartCoroutine(CopyToPersisPath(_abNames));
        LogDebug.Log("拷贝完成");
    }

    /// <summary>
    /// 解析每一个ab配置的总文件
    /// The format that acords with the unity3d build ab file
    /// </summary>
    /// <param name="content">.manifest content.</param>
    private List<string> ParseConfig(string content)
    {
        // Lines are split only on "\r\n" and blank lines are dropped. Each entry takes six lines
        // plus as many more as the number on its fifth line, with the name on its first. Example:
        // an entry at 0 with count 2 moves i to 2, and the loop's +6 lands on 8, the next entry's
        // name.
        string[] _lines = content.Split(new string[] { "\r\n" }, System.StringSplitOptions.RemoveEmptyEntries);
        List<string> _abNames = new List<string>();

        for (int i = 0; i < _lines.Length; i += 6)
        {
            _abNames.Add(_lines[i]);
            // 偏移一个值
            int _dependCount = int.Parse(_lines[i + 4]);
            i += _dependCount;
        }

        return _abNames;
    }

    /// <summary>
    /// 解析每个ab配置总文件的hash
    /// 与ParseConfig相呼应
    /// </summary>
    /// <param name="content"></param>
    /// <returns></returns>
    private List<string> ParseConfigHash(string content)
    {
        string[] _lines = content.Split(new string[] { "\r\n" }, System.StringSplitOptions.RemoveEmptyEntries);
        List<string> _abNames = new List<string>();

        // Starts on the fourth line of the first entry and reads the count from the line right
        // after the hash. The stride matches ParseConfig: with count 2, i goes 3 → 5 → 11, the
        // next entry's hash line.
        for (int i = 3; i < _lines.Length; i += 6)
        {
            _abNames.Add(_lines[i]);
            // 偏移一个值
            int _dependCount = int.Parse(_lines[i + 1]);
            i += _dependCount;
        }

        return _abNames;
    }

    /// <summary>
    /// 拷贝到持久化路径
    /// </summary>
    /// <param name="abNames"></param>
    private IEnumerator CopyToPersisPath(List<string> abNames)
    {
        string _streamingPatth = ABPathTools.StreamingAssesPath();
        string _persisDir = ABPathTools.PersistentDir();
        for (int i = 0; i < abNames.Count; i++)
        {
            string _path = _streamingPatth + "/" + abNames[i];
            WWW _www = new WWW(_path);
            yield return _www;

            // A bundle that fails to load is skipped without any log, so it is simply absent from
            // the persistent directory.
            if (_www.isDone && string.IsNullOrEmpty(_www.error))
            {
                string _target = _persisDir + "/" + abNames[i];
                if (IsInsideDir(_persisDir, _target))
                {
                    SaveFile(_target, _www.bytes);
                }
                else
                {
                    LogDebug.LogErrorFormat("文件路径不在持久化目录内==>{0}", abNames[i]);
                }
            }
            // Disposed on every pass, whether or not the load succeeded.
            _www.Dispose();
        }
    }

    /// <summary>
    /// 判断路径是否位于目录之内
    /// </summary>
    private bool IsInsideDir(string dir, string path)
    {
        // The root is normalised to end in exactly one separator, so with root "/data/ab" a path
        // "/data/abc/x" does not count as inside. The comparison is ordinal and therefore
        // case-sensitive.
        string _root = Path.GetFullPath(dir + "/").TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        string _full = Path.GetFullPath(path);
        return _full.StartsWith(_root, StringComparison.Ordinal);
    }

    /// <summary>
    /// 把data存储成文件
    /// </summary>
    /// <param name="path">文件路径</param>
    /// <param name="datas">data了</param>
    private void SaveFile(string path, byte[] datas)
    {
        // File.Create does not create missing folders, so a name containing a subfolder needs that
        // folder to exist already.
        FileStream _fs = File.Create(path, datas.Length);
        try
        {
            _fs.Write(datas, 0, datas.Length);
            _fs.Flush();
        }
        finally
        {
            _fs.Close();
            _fs.Dispose();
        }
    }
}
