/*
 * Holds the music and sound mute flags. They are loaded from local storage when the singleton is
 * created, and each setter saves 1 or 0 right away.
 */
using UnityEngine;
using VelroVia;

public class SettingMgr : Singleton<SettingMgr>
{
    private SettingMgr()
    {
        LoadSetting();
    }

    private bool _MusicMute;
    public bool MusicMute
    {
        get { return _MusicMute; }
        set
        {
            _MusicMute = value;
            // Saved as 1 for muted and 0 otherwise, matching the == 1 test in LoadSetting.
            VelroVia.SaveMgr.SaveInt2Local("MusicMute", (value==true)?1:0);
        }
    }

    private bool _SoundMute;

    public bool SoundMute
    {
        get { return _SoundMute; }
        set
        {
            _SoundMute = value;
            VelroVia.SaveMgr.SaveInt2Local("SoundMute", (value == true) ? 1 : 0);
        }
    }

    public void LoadSetting()
    {
        // Any stored value other than 1, including a key never saved, reads as not muted.
        _MusicMute = VelroVia.SaveMgr.GetIntFromLocal("MusicMute")==1;
        _SoundMute = VelroVia.SaveMgr.GetIntFromLocal("SoundMute") ==1;
    }

    public void Save()
    {}
}
