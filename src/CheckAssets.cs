/*
 * Sets up analytics and logs the app version and device identifier, then runs the resource update
 * check as a coroutine. On success it initializes the asset bundle, sound and info managers, and
 * loads the start scene only once info loading has finished. On failure it only logs.
 */
using VelroVia;
using UnityEngine;
using Umeng;

public class CheckAssets : MonoBehaviour
{
    void Start()
    {
        Analytics.StartWithAppKeyAndChannelId("YOUR_UMENG_APP_KEY", "App Store");
        Analytics.SetLogEnabled(true);

        string logStr = "Version: " + Application.version;
        LogDebug.Log(logStr);

        logStr = "SystemInfo.deviceUniqueIdentifier: " + SystemInfo.deviceUniqueIdentifier;
        LogDebug.Log(logStr);
        LogDebug.Log("开始更新资源！");

        // The handler is attached before StartCoroutine because a coroutine runs up to its first
        // yield at once, so an early result would otherwise be missed.
        MonoSingleton<CheckUpdateMgr>.Instance.UPDATE_HANDLE += (bool isOk) =>
        {
            if (isOk)
            {
                LogDebug.Log("更新资源成功！");
                MonoSingleton<ABMgr>.Instance.OnInit(null);
                MonoSingleton<SoundMgr>.Instance.Init();
                MonoSingleton<InfoMgr>.Instance.Init(() =>
                {
                    MonoSingleton<SceneMgr>.Instance.LoadSettingScene("StartScene");
                });
            }
            else
            {
                LogDebug.Log("更新资源失败！");
            }
        };

        StartCoroutine(MonoSingleton<CheckUpdateMgr>.Instance.StartCheck());
    }
}
