/*
 * Bootstraps the game. Awake caps the frame rate, and Start initializes asset bundles and shaders,
 * shows the loading UI, starts music and network time polling, and adds camera following. On quit,
 * it reports play time of more than two minutes to Umeng analytics and appends a test log to a
 * file.
 */
using System.Collections.Generic;
using System.IO;
using VelroVia;
using UnityEngine;

public class SceneUp : VelroVia.MonoSingleton<SceneUp> {
    public static int TimerRepeatsAdded;
    public static int TimerHandlesCalled;
    public static System.DateTime StartTime = System.DateTime.Now;

    private void Awake() {
        Application.targetFrameRate = 60;
    }

    private void Start() {
        Up();
        Camera.main.gameObject.AddComponent<CameraFollow>();
        // StartTime is reset here, so play time counts from scene start rather than from class
        // load.
        StartTime = System.DateTime.Now;
    }

    private void Up() {
        MonoSingleton<ABMgr>.Instance.OnInit(ABPathTools.OutPutABPath());
        MonoSingleton<ShaderMgr>.Instance.ParseShader();
        Input.multiTouchEnabled = false;
        MonoSingleton<UIMgr>.Instance.ShowUI("Loading", () => {
            MonoSingleton<EventMgr>.Instance.DispatchEvent(eEventType.LoadingFadeOut, new string[0]);
            MonoSingleton<UIMgr>.Instance.ShowUI("InitialShip", null);
            Singleton<GuideMgr>.Instance.SceneUp();
        });
        MonoSingleton<SoundMgr>.Instance.PlayMusic("clip_mybg", 0ul, 1f, true, true);
        MonoSingleton<UIMgr>.Instance.ShowUI("UiTransition", null);
        MonoSingleton<NetTime>.Instance.StartGet();
        EnergySystemMgr energySystem = MonoSingleton<EnergySystemMgr>.Instance;
    }

    private void OnApplicationQuit() {
        // Minutes are rounded up: 2 min 10 s counts as 3 and is reported, while 1 min 30 s counts
        // as 2 and is not.
        int minutes = Mathf.CeilToInt((float)(System.DateTime.Now - StartTime).TotalMinutes);
        if (minutes > 2) {
            Dictionary<string, string> data = new Dictionary<string, string>();
            data.Add("游戏时长", minutes.ToString());
            Umeng.Analytics.Event("event_GameTime", data);
            LogDebug.Log("游戏时长: " + minutes);
        }
        string line = "-------------------------------";
        // Each quit appends a block framed by separator lines to Log.txt in the persistent data
        // folder.
        using (StreamWriter writer = File.AppendText(Application.persistentDataPath + "/Log.txt")) {
            writer.Write("\n" + line + System.DateTime.Now.ToString() + line + "\n");
            writer.Write(Test.TestText.ToString());
            writer.Write("\n" + line + line + "\n");
            writer.Flush();
        }
    }
}
