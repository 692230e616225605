/*
 * Debug settings component. Awake copies its inspector values into statics and can jump to the
 * CheckUpdate scene. Start waits one second, initializes asset bundles and info data, then can
 * open one UI.
 */
using System.Collections;
using System.Collections.Generic;
using VelroVia;
using UnityEngine;

public class UITest : MonoBehaviour
{
    public bool IsFirstPlay;
    public static bool FirstPlay = false;

    public bool LoadCheckUpdateScene;

    public bool IsUnlockAllRole;
    public static bool UnlockAllRole = false;

    public bool IsSetEnergySystem;
    public static bool SetEnergySystem = false;

    [Tooltip("精力系统设置，x：当前能量数，y：时间间隔（分钟），z：时间间隔（秒）")]
    public Vector3 EnergySystemSetting = new Vector3(1,1,1);
    public static Vector3 EnergySystemSettingS = new Vector3(1,1,1);

    public GuidePass GuideParts;
    public static GuidePass GuidePartS = GuidePass.Start;

    public bool ShowUI=false;

    public bool Is3Enemy=false;
    public static bool EnemyFor3= false;
    public string ShowUIKey = "Compound";

    void Awake()
    {
        // The inspector's choices are copied to their statics.
        FirstPlay = IsFirstPlay;
        UnlockAllRole = IsUnlockAllRole;
        SetEnergySystem = IsSetEnergySystem;
        EnergySystemSettingS = EnergySystemSetting;
        GuidePartS = GuideParts;
        EnemyFor3 = Is3Enemy;
        if (LoadCheckUpdateScene)
        {
            SceneMgr.Instance.LoadSettingScene("CheckUpdate");
        }
    }

    IEnumerator Start ()
    {
        yield return new WaitForSeconds(1);
        // Asset bundles are initialized before InfoMgr, and without a completion callback.
        ABMgr.Instance.OnInit(null);
        InfoMgr.Instance.Init(() =>
        {
            if (ShowUI)
            {
                // The panel gets an empty role list before the chosen UI is shown, which is
                // Compound by default.
                AccountPanel.Info = new AccountInfo() {RoleList = new List<int>()};
                UIMgr.Instance.ShowUI(ShowUIKey);
            }
        });
    }
}
