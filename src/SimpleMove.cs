 /*
  * Controls one enemy. InitEnemy must run first: it loads the role art, sets HP, attack and
  * cooldown by difficulty, builds a patrol/chase/attack state machine, adds random talents, picks
  * a bomb and grants a short invincible buff. Update ticks the current state unless stunned, while
  * FixedUpdate walks a waypoint list that FindPath fills later through SetList and adds a decaying
  * knockback. Hits pass through invincibility, shield, damage reduction and crit before Injured,
  * which either revives once or starts Dead; Dead ends in the plug effect whose "catch" event
  * drops loot and destroys the enemy. Recovery and shield regeneration run through the
  * UpdateTalent delegate that AddTalent and RemoveTalent subscribe.
  */
 using DG.Tweening;
using VelroVia;
using Spine.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SimpleMove : Buffor, IExplodeEventCallback, IByExplosion, IPitStaryIn, ITalentRecover, ITalentRebirth
{
    [HideInInspector]
    public BombType Bomb;
     
    public List<Vector3> Path = new List<Vector3>();
    public uint SearchPerSecond = 5;
    public float AttackCD = 2;
    public float SearchDistance = 16;
    public float AttackDistance = 13;
    public float Speed = 2;
    public Vector3 EyePoint = Vector2.zero;

    public int HP { get; set; }
    public int ATK { get; set; }
    public bool IsDead { get; private set; }
    public RoleInfo EnemyRole { get; private set; }
    public bool OutOfControl { get; private set; }
    /// <summary>
    /// The getter reads y because Move flips the sign of x for facing.
    /// </summary>
    public float Scale
    {
        get { return _scale.y; }
        set
        {
            // Negative values become 1, while zero is accepted.
            if (value < 0)
                value = 1;
            // All axes are set positive, so setting Scale also resets the facing to the unflipped
            // side.
            _scale = new Vector3(value, value, value);
            transform.localScale = _scale;
        }
    }
    public event OnEnemyDeadEvent OnDead;

    [HideInInspector]
    public SkeletonAnimation skeletonAnimation;
    private float moveTimerDelta;
    private Rigidbody2D rigid;
    private float _moveSpeed;

    /// <summary>
    /// Knockback vector set by ByExplosion and decayed toward zero each physics step.
    /// </summary>
    private Vector3 explodeOffset = Vector3.zero;

    private Vector3 ignoreZ = Vector3.zero;
    /// <summary>
    /// Position the body moves toward this physics step; when not walking it tracks the current
    /// position.
    /// </summary>
    private Vector3 tarPos = Vector3.zero;
    private Vector3 _scale = Vector3.one;
    private Vector3 movePoint = Vector3.zero;
     
    private FSMSystem fsm;
    private bool _isInit;
    private bool _invincible;
    private float _waypointDistance;
    private int _reduceDamage;
    private int _leeching;
    private bool _smaller;

    private float _recovetimer;
    private int _recovePerSec;

    public GameObject ShieldObj;
    private float _shieldTimer;

    private float _checkDis = 1;

    public void InitEnemy(RoleInfo role)
    {
        // Zero is raised to 1 and a negative SearchDistance to 0 before any state reads them.
        if (SearchPerSecond == 0)
            SearchPerSecond = 1;
        if (SearchDistance < 0)
            SearchDistance = 0;
        _moveSpeed = Speed;
        EnemyRole = role;
        skeletonAnimation = GameTool.FindChild<SkeletonAnimation>(transform, "Role");
        skeletonAnimation.loop = true;
        Tools.LoadAssetFormRoleInfo(skeletonAnimation, EnemyRole);
        if (!Singleton<GuideMgr>.Instance.Over)
        {
            // A CheckVisible component is added only while the guide is not over.
            skeletonAnimation.gameObject.AddComponent<CheckVisible>();
        }
        rigid = GetComponent<Rigidbody2D>();
        HP = SpawnHp;
        // The cooldown is multiplied in place: 2 stays 2 on Easy and becomes 0.6 on other
        // difficulties.
        AttackCD *= (StarMgr.Instance.Difficulty == DifficultyType.Easy ? 1 : 0.3f);
        ATK = EnemyRole.Attack;
        HUDMgr.Instance.RegisterHpSlider(this);
        InitFSM();

        AddTalent(TalentMgr.GetRandomTalents(role));

        Bomb = BombMgr.GetRandomType();
        // An airflow bomb shortens the attack range to 3.5.
        if (Bomb == BombType.AirflowBomb)
        {
            AttackDistance = 3.5f;
        }
        // The enemy starts invincible; BuffEnter sets the flag and the half-transparent tint.
        buffor.EnterBuff(BuffType.Invincible, 1);
        _isInit = true;
    }

    /// <summary>
    /// Patrol is the start state. Chase moves to Attack on entering range and back to Patrol on
    /// losing the player, and Attack returns to Chase on leaving range.
    /// </summary>
    private void InitFSM()
    {
        fsm = new FSMSystem();

        var _patrol = new EnemyPatrolState(this);
        _patrol.AddTransition(Transition.SawPlayer, StateID.Chase);
        _patrol.AddTransition(Transition.SawSkill, StateID.GoToSkill);

        var _chase = new EnemyChaseState(this);
        _chase.AddTransition(Transition.LostPlayer, StateID.Patrol);
        _chase.AddTransition(Transition.EnterAttackDis, StateID.Attack);
        _chase.AddTransition(Transition.SawSkill, StateID.GoToSkill);

        var _attack = new EnemyAttackState(this);
        _attack.AddTransition(Transition.ExitAttackDis, StateID.Chase);

        fsm.AddState(_patrol);
        fsm.AddState(_chase);
        fsm.AddState(_attack);

        fsm.Start(StateID.Patrol);
    }

    public void FindPath(Vector3 startPosition, Vector3 endPosition)
    {
        // The request is queued, and the resulting waypoints arrive later through SetList.
        MonoSingleton<FindPathMgr>.Instance.InsertInQueue(startPosition, endPosition, SetList);
    }
     
    protected override void Update()
    {
        base.Update();
        // The state machine does not run before InitEnemy or after death, and it is skipped while
        // stunned.
        if (IsDead || !_isInit) return;
        if (!OutOfControl)
        {
            fsm.CurrentState.DoUpdate();   //状态机更新
        }
    }

    private void FixedUpdate()
    {
        if (!_isInit) return;
        if (Path.Count > 0 && !OutOfControl && !IsDead)  //仍处于路径中，且可控，非死亡状态
        {                                                                   
            Move();     
        }
        else
        {
            tarPos = transform.position;
        }
        //计算点与点之间的位移
        explodeOffset = Vector2.Lerp(explodeOffset, Vector2.zero, Time.fixedDeltaTime * 2);
        // With a 0.02 s step the knockback loses 4% each step, and one step's worth of it is added
        // to the target position.
        movePoint = explodeOffset * Time.fixedDeltaTime + tarPos;
        // Movement under 0.01 counts as standing, which switches the animation to idle and skips
        // MovePosition.
        if ((movePoint - transform.position).magnitude > 0.01f)
        {
            skeletonAnimation.AnimationName = "walk";
            rigid.MovePosition(movePoint); 
        }
        else
        {
            skeletonAnimation.AnimationName = "idle"; 
        }
    }

    protected override void BuffEnter(BaseBuff buff)
    {
        switch (buff.Buff)
        {
            case BuffType.Dizziness:
                // A stun stops both the state machine and path following, and plays "hurt" on
                // track 3 until BuffExit clears it.
                OutOfControl = true;
                skeletonAnimation.AnimationState.SetAnimation(3, "hurt", true);
                break;
            case BuffType.SlowDown:
                // Speed drops to 60%, for example from 2 to 1.2, and is restored from Speed on
                // exit.
                _moveSpeed = Speed * 0.6f;
                HUDMgr.Instance.ShowAnimHud("SlowDown", transform, 2);
                break;
            case BuffType.Invincible:
                _invincible = true;
                if (skeletonAnimation.Skeleton != null)
                    skeletonAnimation.Skeleton.SetColor(new Color(1f, 1f, 1f, 0.5f));
                break;
        }
    }
    protected override void BuffUpdate(BaseBuff buff)
    {
        switch (buff.Buff)
        {
            case BuffType.Invincible:
                // PingPong(time * 2, 0.5) makes the alpha swing between 0.5 and 1 in a half-second
                // cycle.
                skeletonAnimation.Skeleton.SetColor(new Color(1f, 1f, 1f, Mathf.PingPong(Time.time * 2, 0.5f) + 0.5f));
                break;
            default:
                break;
        }
    }
    protected override void BuffExit(BaseBuff buff)
    {
        switch (buff.Buff)
        {
            case BuffType.Dizziness:
                OutOfControl = false;
                skeletonAnimation.AnimationState.ClearTrack(3);
                break;
            case BuffType.SlowDown:
                _moveSpeed = Speed;
                break;
            case BuffType.Invincible:
                _invincible = false;
                if (skeletonAnimation.Skeleton != null)
                    skeletonAnimation.Skeleton.SetColor(Color.white);
                break;
        }
    }

    public IEnumerator Dead()
    {
        // IsDead is set before anything else, so Injured, ByExplosion, Update and FixedUpdate stop
        // acting on this enemy right away.
        IsDead = true;
        if (fsm != null)
        {
            fsm.DisPoseFSM();
        }
        skeletonAnimation.AnimationState.SetAnimation(3, "hurt", true);

        HUDMgr.Instance.UnRegisterHpSlider(this);
        if (OnDead != null)
        {
            OnDead(this);
        }
        Umeng.Analytics.Event("event_skill");
        yield return new WaitForSeconds(1);
        // After a one-second wait the plug effect plays here, and its "catch" event drops the
        // loot.
        Singleton<PlugTool>.Instance.ShowPlug(transform.position, AnimationState_Event, null);
    }

    void AnimationState_Event(Spine.TrackEntry trackEntry, Spine.Event e)
    {
        if(e.Data.Name == "catch")
        { 
            //抛技能球 
            float ran = Tools.GetRandom100(); 
            // The roll splits as follows: below 30 a skill item if one is available, below 60 a
            // recovery pickup, otherwise money. Money is between Level and ten times Level,
            // exclusive of the top, so Level 3 gives 3 to 29.
            if (ran < 30)
            {
                SkillItem item;
                if(BombMgr.GetRandomSkillItem(out item))
                {
                    item.transform.position = transform.position;
                    item.Popup();
                }
            }
            else if (ran < 60)
            {
                //给补给
                MonoSingleton<PoolManager>.Instance.GetInstance("RecoverItem2").transform.position = transform.position;
            }
            else
            {
                //begGold
                MoneyItem money = MonoSingleton<PoolManager>.Instance.GetInstance<MoneyItem>("MoneyItem");
                money.AwardMoney = UnityEngine.Random.Range(EnemyRole.Level, EnemyRole.Level * 10);
                money.transform.position = transform.position; 
            }

            // Crazy difficulty adds a second money drop on top of the rolled loot.
            if (StarMgr.Instance.Difficulty == DifficultyType.Crazy)
            {
                MoneyItem money = MonoSingleton<PoolManager>.Instance.GetInstance<MoneyItem>("MoneyItem");
                money.AwardMoney = UnityEngine.Random.Range(EnemyRole.Level, EnemyRole.Level * 10);
                money.transform.position = transform.position;
            }

            Destroy(gameObject);

        }
    }

    public void ByExplosion(BaseExplode explode)
    {
        // A shield absorbs a whole hit, whatever its damage, and is then used up.
        if (IsDead || _invincible) return;
        if (HaveShield)
        {
            ConsumeShield();
            return;
        }
        // The hit is a crit when the explosion's TriggerWelp is this enemy's skeleton transform.
        bool crit = explode.BombInfo.TriggerWelp == skeletonAnimation.transform;
        int damage = BombMgr.MathDamage(explode.BombInfo.Damage,_reduceDamage, crit, explode.BombInfo.IncreaseCritRate); 
        Injured(damage);
        HUDMgr.Instance.ShowNum((-damage).ToString(), transform.position, 0.8f, (crit ? ShowNumType.Crit : ShowNumType.Def));
        explode.BackInfo(damage); //造成伤害信号回调
        // Any hit restarts the shield regeneration timer.
        ReSetTimer();
        // The knockback points away from the blast and is scaled by ExplodeOffset_P.
        explodeOffset = (transform.position - explode.transform.position) * explode.BombInfo.ExplodeOffset_P;
        // Stun durations of 0.01 or less are ignored.
        if (explode.BombInfo.DizzinessTime_P > 0.01f)
        {
            buffor.EnterBuff(BuffType.Dizziness, explode.BombInfo.DizzinessTime_P);
        }
    }

    public void Injured(int damage)
    {
        if (IsDead)
            return;
        // For any non-negative HP, subtracting int.MaxValue cannot overflow, and the clamp stops
        // at 0.
        HP = Mathf.Clamp(HP - damage, 0, int.MaxValue);
        if (HP <= 0)
        {
            // The rebirth talent consumes the death once instead of starting Dead.
            if (CanRebirth)
            {
                Rebirth();
            }
            else
            {
                StartCoroutine(Dead());
            }
        }
    }

    private void Move()
    { 
        // Counts time since a waypoint was last reached; 0.7 s without one clears the path.
        moveTimerDelta += Time.fixedDeltaTime;
        if(Path.Count == 1)
        {
            // The last waypoint is dropped only within 0.2, with no step added, so the enemy walks
            // on until it is that close to the end.
            _checkDis = 0;
        }
        else
        {
            // With speed 2 and a 0.02 s step, a waypoint within 0.24 counts as reached.
            _checkDis = Time.fixedDeltaTime * _moveSpeed;
        }
        _waypointDistance = Vector3.Distance(transform.position, Path[0]); 

        // Several close waypoints can be dropped in one step; when none remain, the method returns
        // before any movement.
        while (_waypointDistance < _checkDis + 0.2f)
        {
            moveTimerDelta = 0; 
            Path.RemoveAt(0);
            if (Path.Count == 0)
                return;
            _waypointDistance = Vector3.Distance(transform.position, Path[0]);
        }
        if (moveTimerDelta >= 0.7f)
        {
            moveTimerDelta = 0;
            Path.Clear();  
        }

        //移动
        if (Path.Count < 1)
            return;
        // The enemy keeps its own z and follows only the waypoint's x and y.
        ignoreZ = new Vector3(Path[0].x, Path[0].y, transform.position.z);
        tarPos = Vector3.MoveTowards(transform.position, ignoreZ, Time.fixedDeltaTime * _moveSpeed);

        // Facing flips only when the horizontal gap is at least 0.3, and moving right gives x =
        // -Scale.
        if(Mathf.Abs(tarPos.x - ignoreZ.x) >= 0.3f)
        {
            _scale.x = ((tarPos.x - ignoreZ.x) < 0 ? -1 : 1) * Scale;
            transform.localScale = _scale;
        }
    }

    protected virtual void SetList(List<Vector3> path)
    { 
        // A null result leaves the current path in place; otherwise the received list replaces it.
        if (path == null) return;
        Path.Clear();
        Path = path; 
    }

    /// <summary>Base role HP, doubled off Easy.</summary>
    private int SpawnHp { get { return EnemyRole.HP * (StarMgr.Instance.Difficulty == DifficultyType.Easy ? 1 : 2); } }

    public void Recover(int rhp)
    {
        HP += rhp;
        // Healing never goes above the spawn HP, twice the base role HP off Easy.
        HP = Mathf.Clamp(HP, 0, SpawnHp);
        // The popup shows the requested amount even when the clamp cut it.
        HUDMgr.Instance.ShowNum("+ " + rhp, transform.position, 1, ShowNumType.Recover);
    }

    public void OnDestroy()
    {
        // The same cleanup as in Dead runs here, so it also happens when the object is destroyed
        // without dying.
        if (fsm != null)
        {
            fsm.DisPoseFSM();
        }
        HUDMgr.Instance.UnRegisterHpSlider(this);
    }

    protected override void AddTalent(TalentType type, int lv)
    {
        switch (type)
        {
            case TalentType.Smaller:
                // The shrink is applied once, no matter how many Smaller talents are added.
                if (!_smaller)
                {
                    _smaller = true;
                    Scale *= TalentMgr.Infos.GetSmaller();
                }
                break;
            case TalentType.ReduceDamage:
                _reduceDamage += TalentMgr.Infos.GetReduceDamage(lv);
                // The reduction sums over levels and stays within 0 to 100.
                _reduceDamage = Mathf.Clamp(_reduceDamage, 0, 100);
                break;
            case TalentType.Leeching:
                _leeching += TalentMgr.Infos.GetLeeching(lv);
                break;
            case TalentType.Recover:
                RecovePerSec += TalentMgr.Infos.GetRecoverRate(lv);
                // The heal per tick is ceil(base HP × rate), so HP 100 at a rate of 0.05 heals 5
                // every three seconds.
                _recovePerSec = Mathf.CeilToInt(EnemyRole.HP * RecovePerSec);
                UpdateTalent += UpdateRecover;
                break;
            case TalentType.Rebirth:
                CanRebirth = true;
                break;
            case TalentType.Shield:
                // ShieldTimer is the regeneration delay; the shield is granted at once and the
                // regeneration check is hooked in.
                ShieldTimer = TalentMgr.Infos.GetShieldTime(lv);
                GetShield();
                UpdateTalent += UpdateShield;
                break;
        }
    }

    protected override void RemoveTalent(TalentType type,int lv)
    {
        switch (type)
        {
            case TalentType.Smaller:
                if (_smaller)
                {
                    _smaller = false;
                    // Dividing by the same factor undoes the shrink from AddTalent.
                    Scale *= 1 / TalentMgr.Infos.GetSmaller();
                }
                break;
            case TalentType.ReduceDamage:
                _reduceDamage -= TalentMgr.Infos.GetReduceDamage(lv);
                _reduceDamage = Mathf.Clamp(_reduceDamage, 0, 100);
                break;
            case TalentType.Leeching:
                _leeching -= TalentMgr.Infos.GetLeeching(lv);
                break;
            case TalentType.Recover:
                // Removing Recover zeroes the whole rate rather than one level's share.
                RecovePerSec = 0;
                _recovePerSec = 0;
                UpdateTalent -= UpdateRecover;
                break;
            case TalentType.Rebirth:
                CanRebirth = false;
                break;
            case TalentType.Shield:
                HaveShield = false;
                ShieldObj.SetActive(HaveShield);
                ShieldTimer = 0;
                UpdateTalent -= UpdateShield;
                break;
        }
    }

    public float RecovePerSec { get; private set; }

    public void UpdateRecover()
    {
        // Healing only ticks while the player is alive and in play, and only while HP is below the
        // spawn value.
        if (MonoSingleton<Player>.Instance.IsDead) return;
        if (!MonoSingleton<Player>.Instance.Gaming) return;

        if (RecovePerSec > 0 && HP < SpawnHp)
        {
            _recovetimer += Time.deltaTime;
            if (_recovetimer > 3f)
            {
                _recovetimer = 0;
                Recover(_recovePerSec);
                HUDMgr.Instance.ShowAnimHud("Recover", transform, 2);
            }
        }
    }

    public bool CanRebirth { get; private set; }
    public void Rebirth()
    {
        CanRebirth = false;
        // Reviving from 0 gives half the base role HP, followed by three units of invincibility.
        Recover(EnemyRole.HP / 2);
        buffor.EnterBuff(BuffType.Invincible, 3);
        HUDMgr.Instance.ShowText("重生", transform.position, ShowTextType.Rebrith, 2);
    }

    public bool HaveShield { get; private set; }
    public float ShieldTimer { get; private set; }
    public void ReSetTimer()
    {
        _shieldTimer = 0;
    }
    public void ConsumeShield()
    {
        HaveShield = false;
        _shieldTimer = 0;
        ShieldObj.SetActive(HaveShield);
    }
    public void GetShield()
    {
        HaveShield = true;
        _shieldTimer = 0;
        ShieldObj.SetActive(HaveShield);
    }
    public void UpdateShield()
    {
        if (MonoSingleton<Player>.Instance.IsDead) return;
        if (!MonoSingleton<Player>.Instance.Gaming) return;
        // The timer runs only while no shield is up, and hits reset it.
        if (HaveShield) return;
        _shieldTimer += Time.deltaTime;
        if (_shieldTimer > ShieldTimer)
        {
            GetShield();
        }
    }

    public void ThrowBomb()
    {
        GameObject obj = MonoSingleton<PoolManager>.Instance.GetInstance(Bomb.ToString());
        obj.transform.position = transform.position + EyePoint;
        BaseBomb bomb = obj.GetComponent<BaseBomb>();
        // The throw direction runs from the bomb to the player's position, both offset by
        // EyePoint, normalized.
        bomb.ThrowBomb((MonoSingleton<RoleMgr>.Instance.CurrentPlyer.position + EyePoint - obj.transform.position).normalized, skeletonAnimation.name, this, ATK, Datas, true);
    }

    public void Receive(ExplodeCallBackInfo info)
    {
        // Unity's overloaded bool check returns early once this component has been destroyed.
        if (!this)
            return;
        if (info.Damages.Count > 0 && _leeching > 0)
        {
            int total = 0;
            foreach (var item in info.Damages)
            {
                total += item;
            }
            // Leech heals a percentage of the total damage plus one: 40 and 30 damage at 10% heal
            // 8.
            Recover((int)(total * _leeching * 0.01f) + 1);
        }
    }

    public void ByPitStaryIn()
    {
        // A pit deals int.MaxValue damage, which still goes through Injured, so a pending rebirth
        // applies.
        if (!IsDead)
            Injured(Int32.MaxValue);
    }
}
