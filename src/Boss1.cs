/*
 * Runs one boss through a behaviour tree. SetMapInfo must supply the boss, patrol and summon
 * points before Start; otherwise Start logs an error and returns without starting anything. Start
 * builds the tree, hands it shared variables, loads role data, scales HP by difficulty and moves
 * collision to the skeleton child. The tree's skills spawn tracked summons and throw bombs.
 * Explosion damage flows through ByExplosion and Injured into Dead, which pays out coins and,
 * through DisposePre, stops the tree and kills the tracked summons.
 */
using BehaviorDesigner.Runtime;
using VelroVia;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 饥饿吞食者 Boss1
/// </summary>
public class Boss1 : BaseBoss,IExplodeEventCallback,IByExplosion
{
    #region 变量

    public ExternalBehaviorTree BT;
    private SharedSkeletonAnim _anim = new SharedSkeletonAnim();
    public Vector3 EyePoint = Vector3.zero;
    /// <summary>
    /// 被召唤的幼崽们
    /// </summary>
    private SharedGameObjectList _ZhaoHuan = new SharedGameObjectList() { Value = new List<GameObject>() };
    private SharedTransform _bossPoint = new SharedTransform();
    private SharedTransformList _patrolPoints = new SharedTransformList();
    private List<Transform> _zhaoHuanPoints = new List<Transform>();
    /// <summary>
    /// 是否初始化，在启动游戏流程Start之前必须要调用步骤InitGate去初始化才能正确的启动boss1
    /// </summary>
    private bool _IsInit = false;
    private Collider2D _RoleCollider;
    private bool _IsDisposePre = false;

    #endregion

    #region Unity回调

    private void Awake()
    {
        // Awake runs before Start, so the shared animation variable already points at the skeleton
        // when SetValue hands it to the tree.
        _anim.Value = transform.FindChild( "Role" ).gameObject.AddComponent<Spine.Unity.SkeletonAnimation>();
    }

    protected override void Start()
    {
        if( _IsInit == false )
        {
            VelroVia.LogDebug.LogError( "boss未经过初始化 " + GetType().FullName );
            return;
        }
        base.Start();
        InitBoss( BT );
        SetValue();
        behaviorTree.RestartWhenComplete = true;
        Role = MonoSingleton<InfoMgr>.Instance.GetBossInfo( StarMgr.CurrentStarType );
        // Normal difficulty keeps the role HP and any other difficulty triples it, so 500 becomes
        // 1500.
        HP = Role.HP * ( MonoSingleton<StarMgr>.Instance.Difficulty == DifficultyType.Normal ? 1 : 3 );
        Tools.LoadAssetFormRoleInfo( _anim.Value, Role );
        //换回敌人碰撞
        Destroy( GetComponent<Collider2D>() );
        _RoleCollider = _anim.Value.GetComponent<Collider2D>();
        _RoleCollider.enabled = true;
    }

    /// <summary>
    /// 为行为树设置变量
    /// </summary>
    private void SetValue()
    {
        behaviorTree.SetVariable( "Points", _patrolPoints );
        behaviorTree.SetVariable( "OriginalPos", _bossPoint );
        behaviorTree.SetVariable( "SkeletonAnim", _anim );
        behaviorTree.SetVariable( "ZhaoHuan", _ZhaoHuan );
        behaviorTree.SetVariable( "Player", new SharedTransform() { Value = MonoSingleton<RoleMgr>.Instance.CurrentPlyer } );
        behaviorTree.SetVariable( "SelfTransform", new SharedTransform() { Value = transform } );
        behaviorTree.SetVariable( "SelfGameObject", new SharedGameObject() { Value = gameObject } );
        // The first target is a random patrol point, so SetMapInfo must have supplied at least one
        // point for this index to be valid.
        behaviorTree.SetVariable( "Target", new SharedTransform() { Value = _patrolPoints.Value[UnityEngine.Random.Range( 0, _patrolPoints.Value.Count )] } );
    }

    #endregion

    #region 普通方法

    public void SetMapInfo( Transform bossPoint, List<Transform> points, List<Transform> zhaoHuanPoints )
    {
        // Also resets both dispose flags, so an instance that was disposed can be set up again.
        _IsInit = true;
        _IsDispose = false;
        _IsDisposePre = false;
        _bossPoint.Value = bossPoint;
        _patrolPoints.Value = points;
        _zhaoHuanPoints = zhaoHuanPoints;
    }

    /// <summary>
    /// 召唤技能
    /// </summary>
    public void Skill_ZhaoHuan()
    {
        if( IsDead )
        {
            //即将死亡，不生成敌兵
            return;
        }
        foreach( var point in _zhaoHuanPoints )
        {
            // The callback can run after the boss has died, and in that case the spawned enemy is
            // killed at once instead of being tracked.
            Singleton<EnemyMgr>.Instance.GenerateEnemy( new GenerateEnemyInfo() { addOnDead = false, targetPoint = point }, ( enemy ) =>
            {
                if( IsDead )
                {
                    //boss已经死亡
                    enemy.Injured( 99999 );
                    return;
                }
                //增大搜寻距离
                enemy.SearchDistance = 99f;
                _ZhaoHuan.Value.Add( enemy.gameObject );
                enemy.OnDead += EnemyOnOnDead;
            } );
        }
    }

    private void EnemyOnOnDead( SimpleMove simpleMove )
    {
        if( _ZhaoHuan.Value.Contains( simpleMove.gameObject ) )
        {
            _ZhaoHuan.Value.Remove( simpleMove.gameObject );
        }
    }

    /// <summary>
    /// 扔粘性炸弹
    /// </summary>
    public void ThrowBomb()
    {
        MonoSingleton<CameraFollow>.Instance.Shake();
        // Bombs go out 90 degrees apart from a random start below 90; a start of 30 gives 30, 120,
        // 210 and 300.
        int startAngle = UnityEngine.Random.Range( 0, 90 );
        for( int i = 0 ; i < 4 ; i++ )
        {
            SetBomb( transform.TransformPoint( Tools.Angle4Point( startAngle + i * 90 ) ) );
        }
    }

    private void SetBomb( Vector3 target )
    {
        var bombObject = MonoSingleton<PoolManager>.Instance.GetInstance( BombType.ViscidityBomb.ToString() );
        bombObject.transform.position = transform.position + EyePoint;
        var bomb = bombObject.GetComponent<BaseBomb>();
        // The direction is the unit vector from the boss to the computed point. The bomb also
        // receives the skeleton's name, this boss and the role attack value.
        bomb.ThrowBomb( (target - transform.position).normalized,_anim.Value.name,this,Role.Attack );
    }

    #endregion

    protected override void Update()
    {
        base.Update();
        // Pressing J removes and destroys the oldest tracked summon.
        if( Input.GetKeyDown( KeyCode.J ) && _ZhaoHuan.Value.Count > 0 )
        {
            var go = _ZhaoHuan.Value[0];
            _ZhaoHuan.Value.RemoveAt( 0 );
            Destroy( go );
            Debug.Log( "杀死了一个幼崽" );
        }
    }

    #region boss方法

    public void ByExplosion( BaseExplode explode )
    {
        if( IsDead )
        {
            return;
        }
        // A hit counts as a head hit when the bomb's TriggerWelp is the skeleton transform, and
        // both MathDamage and the HUD number style use this.
        bool isHead = explode.BombInfo.TriggerWelp == _anim.Value.transform;
        int damage = BombMgr.MathDamage( explode.BombInfo.Damage, 0, isHead, explode.BombInfo.IncreaseCritRate );
        Injured( damage );
        MonoSingleton<HUDMgr>.Instance.ShowNum( (-damage).ToString(), transform.position, 0.8f, isHead ? ShowNumType.RoleHead : ShowNumType.RoleBody );
        explode.BackInfo( damage );
    }

    /// <summary>
    /// 受伤
    /// </summary>
    /// <param name="damage"></param>
    public void Injured( int damage )
    {
        if( IsDead )
        {
            return;
        }
        HP -= damage;
        if( HP <= 0 )
        {
            HP = 0;
            // Dead runs once, because later calls to Injured return early while IsDead is true.
            Dead();
        }
    }

    /// <summary>
    /// 死亡
    /// </summary>
    public void Dead()
    {
        // Disabling the hit collider stops later explosions from registering before the die
        // animation plays alone on track 3.
        _RoleCollider.enabled = false;
        _anim.Value.AnimationState.ClearTracks();
        _anim.Value.AnimationState.SetAnimation( 3, "die", false );
        OnDeadEvent();
        Umeng.Analytics.Event( "event_Boss1Dead" );
        InstantiateAwark();
        DisposePre();
    }

    public void Receive( ExplodeCallBackInfo info )
    {
    }

    public void DisposePre()
    {
        if( _IsDisposePre )
        {
            return;
        }
        _IsDisposePre = true;
        behaviorTree.DisableBehavior();
        int tries = 0;
        // Each pass injures the first summon, and the loop only advances when that enemy's death
        // runs EnemyOnOnDead and removes it. It gives up with an error after 101 passes, and Clear
        // then empties the list.
        while( _ZhaoHuan.Value.Count > 0 )
        {
            _ZhaoHuan.Value[0].SendMessage( "Injured", 999 );
            tries++;
            if( tries > 100 )
            {
                VelroVia.LogDebug.LogError( "while循环次数超限" );
                break;
            }
        }
        _ZhaoHuan.Value.Clear();
    }

    public override void Dispose()
    {
        if( _IsDispose )
        {
            //已经释放过一次了
            return;
        }
        // The tree is stopped inside DisposePre, so the summons are also cleared before the
        // delayed destroy.
        DisposePre();
        _IsDispose = true;
        Destroy( gameObject, 1f );
    }

    #endregion

}
