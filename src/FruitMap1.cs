/*
 * Map whose Init finds the "Boss" child and collects its "points" children as patrol points and
 * its "zhaohuan" children as spawn points. Entering the map snaps the camera, releases the
 * camera's position lock and shows a marsh warning. Suspend saves the player position and resume
 * restores it. GenerateBoss spawns a Boss1 at the Boss child and passes it that transform and both
 * point lists.
 */
using UnityEngine;
using System.Collections.Generic;
using VelroVia;

/// <summary>
/// 水果星的1-1地图
/// </summary>
public class FruitMap1 : BaseMap
{
    public Vector3 StartLockPos = Vector2.zero;
    public Vector3 EndLockPos = Vector2.zero;

    private Transform bossPoint;
    private List<Transform> patrolPoints = new List<Transform>();
    private List<Transform> enemyPoints = new List<Transform>();

    private Vector3 playerSuspendPos = Vector3.zero;

    /// <summary>
    /// 当前地图上的BOSS
    /// </summary>
    public Boss1 Boss { get; set; }


    public override void Init()
    {
        base.Init();

        bossPoint = transform.FindChild("Boss");

        var points = bossPoint.FindChild("points");
        // The lists start empty from their field initialisers and are only appended to here, one
        // entry per child, in child order.
        for (int i = 0; i < points.childCount; i++)
        {
            patrolPoints.Add(points.GetChild(i));
        }

        points = bossPoint.FindChild("zhaohuan");
        for (int i = 0; i < points.childCount; i++)
        {
            enemyPoints.Add(points.GetChild(i));
        }
    }

    public override void OnSwichEnter()
    {
        base.OnSwichEnter();

        SetCamera();

        TipUI.Instance.ShowTip("小心沼泽地，以防被减速！", 4f);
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
        // Every camera snap also clears PosLock, so entering, suspending or resuming this map
        // always leaves the camera unlocked.
        CameraFollow.Instance.PosLock = false;
    }

    public override BaseBoss GenerateBoss()
    {
        Boss1 boss = LoadMgr.Instance.LoadGameObject("Boss_BaoLong").GetComponent<Boss1>();
        boss.transform.position = bossPoint.position;
        boss.SetMapInfo(bossPoint, patrolPoints, enemyPoints);

        return boss;
    }
}
