/*
 * Plays music and sound effects from prefabs carrying a SoundData component, which are loaded by
 * name from asset bundles and then cached. Each loaded clip is stored by name in m_clips and also
 * in _allClips under its Music or Sound type. The type buckets let each mute switch reach only its
 * own kind, so AddClip, RemoveSound and DisposeAll change both maps together. Effects play as
 * overlapping one-shots scaled by the static SoundVolume, while music goes through the private
 * PlayMusic, which applies pause, loop, delay and forced replay. ABPathTools builds bundle
 * directory paths from a ProjConfigObj loaded once from Resources.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// 音乐与音效
/// </summary>
namespace VelroVia
{
  public class SoundMgr : MonoSingleton<SoundMgr>
  {
    /// <summary>
    /// Global effect volume, clamped to 0..1 on set; PlayClip multiplies by it, but music does not.
    /// </summary>
    private static float _soundVolume = 0.8f;
    public static float SoundVolume
    {
      get { return _soundVolume; }
      set { _soundVolume = Mathf.Clamp(value, 0, 1f); }
    }

    public SoundMgr()
    {
      // Both type buckets are created up front, so lookups of _allClips for Music or Sound always
      // find a dictionary.
      m_clips = new Dictionary<string, SoundData>();
      var dic = new Dictionary<SoundType, Dictionary<string, SoundData>>();
      dic.Add(SoundType.Music, new Dictionary<string, SoundData>());
      dic.Add(SoundType.Sound, new Dictionary<string, SoundData>());
      _allClips = dic;
    }

    /// <summary>
    /// 是否已经存在此声音
    /// </summary>
    /// <param name="clipName"></param>
    /// <returns></returns>
    bool IsContainClip(string clipName)
    {
      // The lock is reentrant, so AddClip can call this while it already holds the lock.
      lock (m_clips)
      {
        if (m_clips.ContainsKey(clipName))
        {
          return true;
        }
        return false;
      }
    }

    /// <summary>
    /// 获取缓存的音效
    /// </summary>
    /// <param name="clipName"></param>
    /// <returns></returns>
    SoundData GetAudioSource(string clipName)
    {
      if (IsContainClip(clipName))
      {
        return m_clips[clipName];
      }
      return null;
    }

    /// <summary>
    /// 添加音效
    /// </summary>
    /// <param name="clipName"></param>
    /// <param name="asource"></param>
    void AddClip(string clipName, SoundData data, SoundType type)
    {
      lock (m_clips)
      {
        // Registering clears any pause flag and parents the sound object under the manager.
        data.IsPause = false;
        data.transform.SetParent(this.transform);
        // An existing name is overwritten rather than rejected, for example when two loads of the
        // same clip both finish.
        if (IsContainClip(clipName))
        {
          m_clips[clipName] = data;
          _allClips[type][clipName] = data;
        }
        else
        {
          m_clips.Add(clipName, data);
          _allClips[type].Add(clipName, data);
        }
      }
    }

    /// <summary>
    /// 播放声音(同样的声音可以重叠)
    /// </summary>
    /// <param name="clipName"></param>
    /// <param name="volume"></param>
    public void PlayClip(string clipName, float volume = 1.0f)
    {
      SoundData source = null;
      // The requested volume is scaled by SoundVolume, so 0.5 at the default 0.8 plays at 0.4.
      volume *= SoundVolume;
      if (IsContainClip(clipName))
      {
        source = m_clips[clipName];
        source.volume = volume;
        // PlayOneShot lets repeated calls overlap on the same AudioSource instead of restarting
        // it.
        source.audio.PlayOneShot(source.audio.clip, source.volume);
        return;
      }

      // Not cached yet: the clip loads asynchronously, then is registered in the Sound bucket with
      // the current SoundMute before playing. Each call made before the load finishes starts its
      // own load.
      LoadSound(clipName, (sd) =>
      {
        if (sd != null)
        {
          sd.volume = volume;
          sd.Mute = SoundMute;
          //添加进来一份
          AddClip(clipName, sd, SoundType.Sound);
          sd.audio.PlayOneShot(sd.audio.clip, sd.volume);
        }
        else
        {
          LogDebug.LogErrorFormat("没有此音效={0}", clipName);
        }
      });
    }



    /// <summary>
    /// 播放背景音乐
    /// </summary>
    /// <param name="clipName"></param>
    /// <param name="withStart">立即开始播放</param>
    /// <param name="isForce">立即播放此声音</param>
    /// <param name="isloop"></param>
    public void PlayMusic(string clipName, ulong delay = 0, float volume = 1.0f, bool isloop = false, bool forceReplay = false)
    {
      // A cached entry has its loop, delay, volume and force settings overwritten by this call's
      // arguments; the volume is not scaled by SoundVolume.
      if (IsContainClip(clipName))
      {
        SoundData source = m_clips[clipName];
        source.isForceReplay = forceReplay;
        source.isLoop = isloop;
        source.delay = delay;
        source.volume = volume;
        PlayMusic(clipName, source);
        return;
      }

      LoadSound(clipName, (sd) =>
       {
         if (sd != null)
         {
           sd.isLoop = isloop;
           sd.isForceReplay = forceReplay;
           sd.delay = delay;
           sd.volume = volume;
           sd.Mute = MusicMute;
           //添加进来一份
           AddClip(clipName, sd, SoundType.Music);
           PlayMusic(clipName, sd);
         }
         else
         {
           LogDebug.LogErrorFormat("没有此音效={0}", clipName);
         }
       });
    }

    /// <summary>
    /// Loads the bundle at the sounds directory plus the name and instantiates the asset of that
    /// name. The callback gets null when nothing is instantiated or the object has no SoundData.
    /// </summary>
    void LoadSound(string soundAbName, System.Action<SoundData> action)
    {
      string prepath = ABPathTools.SoundsABPath();
      MonoSingleton<ABMgr>.Instance.LoadBundleAsync(prepath + soundAbName, _info =>
     {
       GameObject sound_Go = _info.Instantiate(soundAbName);
       SoundData sourceData = null;
       if (sound_Go != null)
       {
         sourceData = sound_Go.GetComponent<SoundData>();
       }
       if (action != null)
       {
         action(sourceData);
       }

     });
    }

    /// <summary>
    /// 播放背景音乐
    /// </summary>
    /// <param name="clipName"></param>
    /// <param name="asource"></param>
    void PlayMusic(string clipName, SoundData asource)
    {
      if (null == asource)
        return;

      // Without force, a clip that is already playing is left alone and a paused one resumes where
      // it stopped. With force it restarts whatever its state.
      bool isForce = asource.isForceReplay;
      asource.audio.volume = asource.volume;
      asource.audio.loop = asource.isLoop;
      if (!isForce)
      {
        if (!asource.IsPlaying)
        {
          if (!asource.IsPause)
          {
            // The delay is in seconds here as in the forced branch.
            asource.audio.PlayDelayed(asource.delay);
          }
          else
          {
            Resume(clipName);
          }
        }
      }
      else
      {
        asource.audio.PlayDelayed(asource.delay);
        asource.audio.PlayScheduled(AudioSettings.dspTime + asource.delay);
      }
    }

    /// <summary>
    /// 停止
    /// </summary>
    /// <param name="clipName"></param>
    public void Stop(string clipName)
    {
      // The entry is removed from both maps and disposed, so the next play loads it again.
      var source = GetAudioSource(clipName);
      if (null != source)
      {
        RemoveSound(clipName);
        source.Dispose();
      }
    }

    public void Pause(string clipName)
    {
      var source = GetAudioSource(clipName);
      if (null != source)
      {
        // IsPause makes the non-forced PlayMusic resume this clip instead of starting it over.
        source.IsPause = true;
        source.audio.Pause();
      }
    }
    public void Resume(string clipName)
    {
      var source = GetAudioSource(clipName);
      if (null != source)
      {
        source.IsPause = false;
        source.audio.UnPause();
      }
    }

    public void DisposeAll()
    {
      // Type buckets are only cleared; each SoundData is disposed once, through m_clips.
      foreach (var item in _allClips)
      {
        item.Value.Clear();
      }
      foreach (var item in m_clips)
      {
        item.Value.Dispose();
      }
      m_clips.Clear();
    }

    void RemoveSound(string clipName)
    {
      // The name is removed from whichever type bucket holds it and then from m_clips, keeping the
      // two maps aligned.
      if (m_clips.ContainsKey(clipName))
      {
        foreach (var item in _allClips.Values)
        {
          if (item.ContainsKey(clipName))
          {
            item.Remove(clipName);
          }
        }
        m_clips.Remove(clipName);
      }
    }

    public bool MusicMute
    {
      get
      {
        return _musicMute;
      }
      set
      {
        // Applies the flag to every loaded music entry and saves it in SettingMgr; clips loaded
        // later read it through the getter.
        _musicMute = value;
        foreach (var item in _allClips[SoundType.Music].Values)
        {
          item.Mute = _musicMute;
        }
        Singleton<SettingMgr>.Instance.MusicMute = _musicMute;
      }
    }

    public bool SoundMute
    {
      get
      {
        return _soundMute;
      }
      set
      {
        _soundMute = value;
        foreach (var item in _allClips[SoundType.Sound].Values)
        {
          item.Mute = _soundMute;
        }
        Singleton<SettingMgr>.Instance.SoundMute = _soundMute;
      }
    }

    public void Init()
    {
      // Reads the saved flags into the fields without touching clips already loaded; clips loaded
      // before this call used the default false.
      _musicMute = Singleton<SettingMgr>.Instance.MusicMute;
      _soundMute = Singleton<SettingMgr>.Instance.SoundMute;
    }
    #region
    private Dictionary<string, SoundData> m_clips;
    private bool _musicMute = false;
    private bool _soundMute = false;
    private Dictionary<SoundType, Dictionary<string, SoundData>> _allClips;

    #endregion
  }

  public class ABPathTools
  {
    /// <summary>
    /// Cached after the first Resources.Load that finds the asset; while none is found it stays
    /// null and each call tries again.
    /// </summary>
    private static ProjConfigObj m_projConfig = null;

    #region 从编辑器获取资源

    public static ProjConfigObj GetProjConfig()
    {
      if (m_projConfig != null)
      {
        return m_projConfig;
      }
      m_projConfig = Resources.Load<ProjConfigObj>("projconfig");
      return m_projConfig;
    }

    public static string BaseABPath()
    {
      ProjConfigObj projConfig = GetProjConfig();
      // Each config-based helper except ShadersAB appends a trailing slash, so a bundle name can
      // be concatenated directly.
      return projConfig.baseDir + "/";
    }

    public static string EditorOutPutABPath()
    {
      ProjConfigObj projConfig = GetProjConfig();
      return projConfig.editorABDir + "/";
    }

    public static string OutPutABPath()
    {
      return PersistentDir() + "/";
    }

    public static string SkeletondataPath()
    {
      // Fixed path, not read from the config.
      return "assets/art/ab/skeletondata/";
    }
    #endregion

    #region 相对ab资源名
    public static string SoundsABPath()
    {
      ProjConfigObj projConfig = GetProjConfig();
      return projConfig.soundsDir + "/";
    }

    public static string ConfigsPath()
    {
      ProjConfigObj projConfig = GetProjConfig();
      return projConfig.configsDir + "/";
    }

    public static string UIABPath()
    {
      ProjConfigObj projConfig = GetProjConfig();
      return projConfig.uiprefabDir + "/";
    }

    public static string PrefabsABPath()
    {
      ProjConfigObj projConfig = GetProjConfig();
      return projConfig.prefabsDir + "/";
    }

    public static string ShadersAB()
    {
      ProjConfigObj projConfig = GetProjConfig();
      // Unlike the other helpers, this one appends no trailing slash.
      return projConfig.shaderDir;
    }
    #endregion
    /// <summary>
    /// 只能在top目录下新创建AB文件夹的时候才加载到
    /// </summary>
    /// <returns></returns>
    public static string StreamingAssesPath()
    {
      return Application.streamingAssetsPath;
    }

    public static string PersistentDataPath()
    {
      return "file://" + Application.persistentDataPath;
    }

    /// <summary>
    /// dynamic
    /// android：根目录->Android->data->your.pake.name->file->
    /// 目录理解：getPackageResourcePath()
    /// </summary>
    /// <returns></returns>
    public static string PersistentDir()
    {
      return Application.persistentDataPath;
    }

  }

}
