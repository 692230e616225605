/*
 * Keeps its object alive across scene loads. It reports pause, resume and process kill to Umeng
 * analytics from the application lifecycle callbacks.
 */
using UnityEngine;
using Umeng;

public class UmengManager : MonoBehaviour {

    void Awake()
    {
        DontDestroyOnLoad(transform.gameObject);
    }

    void OnApplicationPause(bool isPause)
    {
        if (isPause)   //isPause==true 此时应用挂起是进入后台
        {
               Analytics.onPause();
        }
        else   //isPause==false 此时应用挂起从后台回到前台
        {
               Analytics.onResume();
        }
    }

	void  OnApplicationQuit() {
        Analytics.onKillProcess();
	}
}
