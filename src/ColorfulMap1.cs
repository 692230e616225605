/*
 * Map whose Init records the boss appear point, the hidden "tx" effect object and the pit points
 * under "Boss/pitPoints". On first entry it starts endless shake tweens on every floor lamp, snaps
 * the camera and shows a warning tip. Suspend saves the player position and resume restores it.
 * GenerateBoss spawns a Boss2 at the appear point, hands it the pit points and reveals the effect
 * object.
 */
using UnityEngine;
using DG.Tweening;
using VelroVia;

public class ColorfulMap1 : BaseMap
{
    /// <summary>
    /// 地板上的8盏灯
    /// </summary>
    public Transform[] FloorLamps;

    /// <summary>
    /// 深坑的点位
    /// </summary>
    private Transform[] pitPoints;
    private GameObject bossTx;

    private Vector3 playerSuspendPos = Vector3.zero;
    private Vector3 bossPos = Vector3.zero;

    public override void Init()
    {
        base.Init();

        var boss = transform.FindChild("Boss");
        bossPos = boss.FindChild("appear").position;

        bossTx = boss.FindChild("tx").gameObject;

        //深坑坐标
        var pits = boss.FindChild("pitPoints");
        // Pit points keep the child order of the pitPoints transform, so reordering those children
        // changes the array Boss2 receives.
        pitPoints = new Transform[pits.childCount];
        for (int i = 0; i < pitPoints.Length; i++)
        {
            pitPoints[i] = pits.GetChild(i);
        }
    }

    public override void OnSwichEnter()
    {
        base.OnSwichEnter();

        //灯光一闪一闪，哈哈哈哈
        foreach (var item in FloorLamps)
        {
            // Each tween loops forever (-1). Since OnSwichEnter runs only on a map's first load,
            // one set of tweens is created per load.
            item.DOShakeScale(1f, 0.5f, 10, 90f).SetLoops(-1, LoopType.Incremental);
        }

        SetCamera();

        TipUI.Instance.ShowTip("深渊危险，注意安全！", 4f);
    }

    public override void OnSuspend()
    {
        base.OnSuspend();
        playerSuspendPos = RoleMgr.Instance.CurrentPlyer.position;

        SetCamera();
    }

    public override void OnResume()
    {
        base.OnResume();
        RoleMgr.Instance.CurrentPlyer.position = playerSuspendPos;

        SetCamera();
    }

    /// <summary>
    /// 设置摄像机位置
    /// </summary>
    private void SetCamera()
    {
        CameraFollow.Instance.MainCamera.transform.position = RoleMgr.Instance.CurrentPlyer.position + new Vector3(0, 0, -10f);
    }

    public override BaseBoss GenerateBoss()
    {
        Boss2 boss = LoadMgr.Instance.LoadGameObject("Boss_DaLaBengTa").GetComponent<Boss2>();
        boss.transform.position = bossPos;
        boss.SetMapInfo(pitPoints);

        bossTx.gameObject.SetActive(true);

        return boss;
    }
}
