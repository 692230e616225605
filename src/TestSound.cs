/*
 * Keyboard test for SoundMgr, run after ABMgr is initialized with the output bundle path. B plays
 * musicName, C plays clipName, P, R and S pause, resume and stop the music, and D disposes
 * everything.
 */
using UnityEngine;
using VelroVia;
public class TestSound:MonoBehaviour {
    public string musicName;

    public string clipName;
    void Start() {
        //音乐的初始化要放在ABMgr之后，因为在初始化SoundPlayerMgr的时候
        //用到了LoadMgr去加载AudioMixer,因此要先等AB包表加载完
        MonoSingleton<ABMgr>.Instance.OnInit(ABPathTools.OutPutABPath());
    }
    void Update() {
        // Only one key is handled per frame, checked in the order shown.
        if (Input.GetKeyDown(KeyCode.B)) {
            MonoSingleton<SoundMgr>.Instance.PlayMusic(musicName, 1ul);
        } else if (Input.GetKeyDown(KeyCode.C)) {
            MonoSingleton<SoundMgr>.Instance.PlayClip(clipName);
        } else if (Input.GetKeyDown(KeyCode.P)) {
            MonoSingleton<SoundMgr>.Instance.Pause(musicName);
        } else if (Input.GetKeyDown(KeyCode.R)) {
            MonoSingleton<SoundMgr>.Instance.Resume(musicName);
        } else if (Input.GetKeyDown(KeyCode.S)) {
            MonoSingleton<SoundMgr>.Instance.Stop(musicName);
        } else if (Input.GetKeyDown(KeyCode.D)) {
            MonoSingleton<SoundMgr>.Instance.DisposeAll();
        }
    }
}
