/*
 * Subscribes a handler that logs success or failure from the boolean result, then starts the
 * update check as a coroutine. CheckUpdateMgr's Progress is logged every frame while it is below
 * 100.
 */
using UnityEngine;
using VelroVia;
using System;
public class TestCheck:MonoBehaviour {

    // Use this for initialization
    void Start() {
        MonoSingleton<CheckUpdateMgr>.Instance.UPDATE_HANDLE += (bool isOk) => {
            if (isOk) {
                LogDebug.Log("更新完成");
            } else {
                LogDebug.Log("更新失败");
            }
        };
        StartCoroutine(MonoSingleton<CheckUpdateMgr>.Instance.StartCheck());
    }

    // Update is called once per frame
    void Update() {
        if (MonoSingleton<CheckUpdateMgr>.Instance.Progress < 100) {
            LogDebug.LogFormat("更新进度:{0}", MonoSingleton<CheckUpdateMgr>.Instance.Progress);

        }

    }
}
