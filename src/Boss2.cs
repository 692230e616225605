using BehaviorDesigner.Runtime;
using VelroVia;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 七彩星的Boss Boss2
/// Runs on its behavior tree between the map's pit points and throws bombs around itself.
/// </summary>
public class Boss2 : BaseBoss, IExplodeEventCallback, IByExplosion
{
    #region 变量

    public ExternalBehaviorTree BT;
    public Vector3 EyePoint = Vector3.zero;
    /// <summary>
    /// 扔出的炸弹
    /// </summary>
    public BombType Bomb = BombType.ViscidityBomb;
    private SharedSkeletonAnim _anim = new SharedSkeletonAnim();
    /// <summary>
    /// 深坑的点位
    /// </summary>
    private SharedTransformList _pitPoints = new SharedTransformList() { Value = new List<Transform>() };
    /// <summary>
    /// 是否初始化，Start之前必须先调用SetMapInfo
    /// </summary>
    private bool _IsInit = false;
    private Collider2D _RoleCollider;

    #endregion

    #region Unity回调

    private void Awake()
    {
        _anim.Value = transform.FindChild("Role").gameObject.AddComponent<Spine.Unity.SkeletonAnimation>();
    }

    protected override void Start()
    {
        // Without SetMapInfo the boss has no points to move between, so it does not start.
        if (_IsInit == false)
        {
            VelroVia.LogDebug.LogError("boss未经过初始化 " + GetType().FullName);
            return;
        }
        base.Start();
        InitBoss(BT);
        SetValue();
        behaviorTree.RestartWhenComplete = true;
        Role = MonoSingleton<InfoMgr>.Instance.GetBossInfo(StarMgr.CurrentStarType);
        // As for Boss1: Normal keeps the base HP, every other difficulty triples it.
        HP = Role.HP * (MonoSingleton<StarMgr>.Instance.Difficulty == DifficultyType.Normal ? 1 : 3);
        Tools.LoadAssetFormRoleInfo(_anim.Value, Role);
        //换回敌人碰撞
        Destroy(GetComponent<Collider2D>());
        _RoleCollider = _anim.Value.GetComponent<Collider2D>();
        _RoleCollider.enabled = true;
    }

    /// <summary>
    /// 为行为树设置变量
    /// </summary>
    private void SetValue()
    {
        behaviorTree.SetVariable("Points", _pitPoints);
        behaviorTree.SetVariable("SkeletonAnim", _anim);
        behaviorTree.SetVariable("Player", new SharedTransform() { Value = MonoSingleton<RoleMgr>.Instance.CurrentPlyer });
        behaviorTree.SetVariable("SelfTransform", new SharedTransform() { Value = transform });
        behaviorTree.SetVariable("SelfGameObject", new SharedGameObject() { Value = gameObject });
        // An empty pit list leaves Target unset; the tree's move then fails instead of throwing here.
        Transform target = _pitPoints.Value.Count > 0 ? _pitPoints.Value[UnityEngine.Random.Range(0, _pitPoints.Value.Count)] : null;
        behaviorTree.SetVariable("Target", new SharedTransform() { Value = target });
    }

    #endregion

    #region 普通方法

    public void SetMapInfo(Transform[] pitPoints)
    {
        _IsInit = true;
        _IsDispose = false;
        _pitPoints.Value = new List<Transform>(pitPoints);
    }

    /// <summary>
    /// 向四周扔炸弹
    /// </summary>
    public void ThrowBomb()
    {
        MonoSingleton<CameraFollow>.Instance.Shake();
        // Four bombs 90 degrees apart from a random start, as Boss1 throws them.
        int startAngle = UnityEngine.Random.Range(0, 90);
        for (int i = 0; i < 4; i++)
        {
            SetBomb(transform.TransformPoint(Tools.Angle4Point(startAngle + i * 90)));
        }
    }

    private void SetBomb(Vector3 target)
    {
        var tempGameObject = MonoSingleton<PoolManager>.Instance.GetInstance(Bomb.ToString());
        tempGameObject.transform.position = transform.position + EyePoint;
        var bomb = tempGameObject.GetComponent<BaseBomb>();
        bomb.ThrowBomb((target - transform.position).normalized, _anim.Value.name, this, Role.Attack);
    }

    #endregion

    #region boss方法

    public void ByExplosion(BaseExplode explode)
    {
        if (IsDead)
        {
            return;
        }
        bool isHead = explode.BombInfo.TriggerWelp == _anim.Value.transform;
        int damage = BombMgr.MathDamage(explode.BombInfo.Damage, 0, isHead, explode.BombInfo.IncreaseCritRate);
        Injured(damage);
        MonoSingleton<HUDMgr>.Instance.ShowNum((-damage).ToString(), transform.position, 0.8f, isHead ? ShowNumType.RoleHead : ShowNumType.RoleBody);
        explode.BackInfo(damage);
    }

    /// <summary>
    /// 受伤
    /// </summary>
    public void Injured(int damage)
    {
        if (IsDead)
        {
            return;
        }
        HP -= damage;
        if (HP <= 0)
        {
            Dead();
        }
    }

    /// <summary>
    /// 死亡
    /// </summary>
    public void Dead()
    {
        _RoleCollider.enabled = false;
        _anim.Value.AnimationState.ClearTracks();
        _anim.Value.AnimationState.SetAnimation(3, "die", false);
        behaviorTree.DisableBehavior();
        OnDeadEvent();
        Umeng.Analytics.Event("event_Boss2Dead");
        InstantiateAwark();
    }

    public void Receive(ExplodeCallBackInfo info)
    {
    }

    #endregion
}
