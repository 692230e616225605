/*
 * Manages the player object in the battle scene: OnInit loads the player root and bomb thrower
 * hidden, InitPlayerSkin shows them with the role from InfoMgr.InBattle, and HideRole hides them.
 * Switching roles plays a teleport sequence, and Player.Instance.Gaming is set to true only once
 * that sequence finishes. On death, a slowed zoom-in and a plug animation run, then GameOver is
 * dispatched. The manager also listens for GameOver so it can cut that sequence short.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using VelroVia;
using DG.Tweening;
using Spine;

/// <summary>
/// 战斗场景的幼崽管理类
/// </summary>
public class RoleMgr : MonoSingleton<RoleMgr>,IEventListner
{
    public SaveRoleInfo CurrentRoleInfo { get; private set; }
    //动画
    private SkeletonAnimation _BattleskeletonAnim;
    private SkeletonAnimation _ChangeRoleAnim;
    /// <summary>
    /// 当前战斗场景的幼崽
    /// </summary>
    public Transform CurrentPlyer { get { return _BattlePlayer.transform ; } }
    //物体
    private GameObject _BattlePlayer;
    private GameObject _ThrowBomb;

    //第一次没有收集的角色
    SaveRoleInfo _lastInfo;

    public override void OnInit()
    {
        base.OnInit();

        _BattlePlayer = LoadMgr.Instance.LoadGameObject("PlayerRoot");
        // The SkeletonAnimation is added to the Player child at runtime. It gets its skeleton
        // asset only later, in AppearRole.
        _BattleskeletonAnim = _BattlePlayer.transform.FindChild("Player").gameObject.AddComponent<SkeletonAnimation>();
        _ChangeRoleAnim = GameTool.FindChild<SkeletonAnimation>(_BattlePlayer.transform, "appear");
        _BattleskeletonAnim.loop = true;

        // Stays hidden until InitPlayerSkin, which needs InfoMgr to have a role in battle.
        _BattlePlayer.SetActive(false);

        _ThrowBomb = LoadMgr.Instance.LoadGameObject("ThrowBomb");
        // The bomb thrower targets the skeleton's transform, so it follows the animated body
        // rather than the root.
        _ThrowBomb.GetComponent<PlayerThrowBomb>().SetTar(_BattleskeletonAnim.transform);
        _ThrowBomb.SetActive(false);


        // Registers for the events listed in ListenEvts, which is only GameOver.
        EventMgr.Instance.RegistEvent(this);
    }

    public void ChangPlayerSkin(SaveRoleInfo info)
    {
        // The teleport plays only when Player accepts the change. CurrentRoleInfo is updated
        // either way.
        if (Player.Instance.ChangeRoleInfo(info))
        {
            // Stored for the tween's start callback, which runs after a delay and loads this
            // role's assets.
            _lastInfo = info;
            AppearRole();
        }
        CurrentRoleInfo = info;
    }

    private void AppearRole()
    {
        _ChangeRoleAnim.gameObject.SetActive(true);
        // The portal loops its opening animation until the drop finishes.
        _ChangeRoleAnim.state.SetAnimation(0, "chuansong1", true);

        // Turning the current skeleton transparent hides the old skin during the 0.5 s delay.
        if(_BattleskeletonAnim.skeleton != null)
            _BattleskeletonAnim.skeleton.SetColor(Color.clear);
        _BattleskeletonAnim.transform.localPosition = new Vector3(0, 5.5f, 0);

        // After a 0.5 s delay, the body drops from y 5.5 to y 0 over 2 s. When the move starts,
        // the skeleton is reset, loaded with the new role's asset and made visible.
        Tweener t = _BattleskeletonAnim.transform.DOLocalMoveY(0, 2, false).SetDelay(0.5f);
        t.OnStart(() => 
        {
            _BattleskeletonAnim.skeletonDataAsset = null;
            _BattleskeletonAnim.Initialize(true);
            Tools.LoadAssetFormRoleInfo(_BattleskeletonAnim, _lastInfo.Info);
            _BattleskeletonAnim.skeleton.SetColor(Color.white);
        });
        t.OnComplete(() =>
        {
            // The closing animation plays once. Only after it completes is the portal hidden, the
            // HP bar registered and control handed back with Gaming set to true.
            _ChangeRoleAnim.state.SetAnimation(0, "chuansong2", false).Complete += (TrackEntry entry) =>
            {
                _ChangeRoleAnim.gameObject.SetActive(false);
                HUDMgr.Instance.RegisterHpSlider(Player.Instance);
                Player.Instance.Gaming = true;
            };
        });
    }


    public void InitPlayerSkin()
    {
        _BattlePlayer.SetActive(true);
        // InBattle must name an owned role, because GetSaveRoleFromOnlyId throws for an unknown id
        // or -1.
        SaveRoleInfo selectInfo = InfoMgr.Instance.GetSaveRoleFromOnlyId(InfoMgr.Instance.InBattle);
        ChangPlayerSkin(selectInfo);
        // Talents are applied after the skin change starts, using the same saved role.
        TalentMgr.ChangeTalent(selectInfo);
        _ThrowBomb.SetActive(true);
        HUDMgr.Instance.ShowNum("+0", RoleMgr.Instance.CurrentPlyer.position, 0.5f, ShowNumType.Hide);
        HUDMgr.Instance.ShowAnimHud("Recover", RoleMgr.Instance.CurrentPlyer);
    }
    /// <summary>
    /// 隐藏幼崽
    /// </summary>
    public void HideRole()
    {
        _BattlePlayer.SetActive(false);
        _ThrowBomb.SetActive(false);
    }

    Coroutine deadCameraCoroutine;
    bool showingDeadCamera = false;
    public void ShowDeadCamera()
    {
        deadCameraCoroutine = StartCoroutine(DeadCamera());
    }
    private IEnumerator DeadCamera()
    {
        showingDeadCamera = true;
        Player.Instance.Gaming = false;
        // Half speed also halves Time.deltaTime, which slows the zoom below.
        Time.timeScale = 0.5f;
        // The size jumps to 7 and then eases toward 3 by deltaTime each frame. The loop stops once
        // it reaches 4, so the remaining gap shrinks from 4 to 1.
        CameraFollow.Instance.MainCamera.orthographicSize = 7;
        bool zooming = true;
        while (zooming)
        {
            CameraFollow.Instance.MainCamera.orthographicSize = Mathf.Lerp(CameraFollow.Instance.MainCamera.orthographicSize, 3, Time.deltaTime);
            HUDMgr.Instance.UpdateCameraSize();
            if (CameraFollow.Instance.MainCamera.orthographicSize <= 4)
                zooming = false;
            yield return null;
        }
        bool plugDone = false;
        // The first callback hides the player during the plug animation, and the second marks it
        // finished.
        PlugTool.Instance.ShowPlug(CurrentPlyer.position, (_, __) =>
        {
            HideRole();
        }, () =>
        {
            plugDone = true;
        });
        yield return new WaitUntil(() => { return plugDone; });
        // Time scale and camera are restored before GameOver is dispatched.
        Time.timeScale = 1;
        CameraFollow.Instance.OnValidate();
        // Cleared before dispatching, so this object's own GameOver does not hit the stop branch
        // in ReceiveEvent.
        showingDeadCamera = false;
        EventMgr.Instance.DispatchEvent(eEventType.GameOver);
    }

    public eEventType[] ListenEvts
    {
        get
        {
            // Builds a new array on each read.
            return new eEventType[] { eEventType.GameOver };
        }
    }

    public void ReceiveEvent(eEventType evt, params string[] parms)
    {
        switch (evt)
        {
            case eEventType.GameOver:
                // A GameOver sent by others during the death camera stops it; the results it opens
                // set the time scale.
                if (showingDeadCamera)
                {
                    // Clearing the flag first lets a later GameOver pass through without trying to
                    // stop the coroutine again.
                    showingDeadCamera = false;
                    if (deadCameraCoroutine != null)
                        StopCoroutine(deadCameraCoroutine);
                    // Same camera reset the coroutine does when it finishes normally.
                    CameraFollow.Instance.OnValidate();
                }
                break;
        }
    }
}
