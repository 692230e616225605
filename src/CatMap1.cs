/*
 * Map that saves the player's position when suspended and puts the player back there on resume. It
 * snaps the camera onto the player at every transition and spawns a Boss3 at the position of the
 * "boss" child, which Init records.
 */
using UnityEngine;
using VelroVia;

public class CatMap1 : BaseMap
{
    private Vector3 bossPos;
    private Vector3 playerSuspendPos = Vector3.zero;

    public override void Init()
    {
        base.Init();

        bossPos = transform.FindChild("boss").position;
    }

    public override void OnSwichEnter()
    {
        base.OnSwichEnter();

        SetCamera();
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
        // The -10 z offset puts the camera behind the 2D plane, at the player's x and y.
        CameraFollow.Instance.MainCamera.transform.position = RoleMgr.Instance.CurrentPlyer.position + new Vector3(0, 0, -10f);
    }

    public override BaseBoss GenerateBoss()
    {
        Boss3 boss = LoadMgr.Instance.LoadGameObject("Boss_SanDieGao").GetComponent<Boss3>();
        boss.transform.position = bossPos;

        return boss;
    }
}
