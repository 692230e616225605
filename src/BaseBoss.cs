/*
 * Shared base for bosses built on Buffor. It holds the boss's role info and an HP value that is
 * clamped at zero, and every HP change is broadcast as a ChangeBossHp event carrying the new value
 * as text. InitBoss starts a behaviour tree from an external asset, and subclasses raise OnDead
 * through OnDeadEvent. InstantiateAwark scatters pooled coins at the boss position, and Dispose
 * stops the tree once and destroys the object after one second.
 */
using VelroVia;
using UnityEngine;

/// <summary>
/// The base boss.
/// </summary>
public class BaseBoss : Buffor
{
    #region 变量

    #endregion

    #region 属性

    /// <summary>
    /// 角色信息
    /// </summary>
    /// <value>
    /// The role.
    /// </value>
    public RoleInfo Role { get; protected set; }

    /// <summary>
    /// Gets or sets the hp.
    /// </summary>
    /// <value>
    /// The hp.
    /// </value>
    private int _hp;

    public int HP
    {
        get
        {
            return _hp;
        }
        set
        {
            // Negative values become 0, so IsDead is true exactly when HP has reached 0.
            _hp = Mathf.Clamp(value, 0, int.MaxValue);
            MonoSingleton<EventMgr>.Instance.DispatchEvent(eEventType.ChangeBossHp, _hp.ToString());
        }
    }

    /// <summary>
    /// Gets a value indicating whether this instance is dead.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is dead; otherwise, <c>false</c>.
    /// </value>
    public bool IsDead
    {
        get
        {
            return HP <= 0;
        }
    }

    #endregion

    #region 事件

    public event OnBossDeadEvent OnDead;
    protected bool _IsDispose;

    #endregion

    #region 方法
    protected BehaviorDesigner.Runtime.BehaviorTree behaviorTree;

    public void InitBoss(BehaviorDesigner.Runtime.ExternalBehaviorTree tree)
    {
        // Adds a new BehaviorTree component on each call, and the reference is kept in
        // behaviorTree for later SetVariable and DisableBehavior calls.
        behaviorTree = gameObject.AddComponent<BehaviorDesigner.Runtime.BehaviorTree>();
        behaviorTree.ExternalBehavior = tree;
        behaviorTree.EnableBehavior();
    }

    protected override void BuffEnter(BaseBuff buff)
    {
    }

    protected override void BuffUpdate(BaseBuff buff)
    {
    }

    protected override void BuffExit(BaseBuff buff)
    {
    }

    protected override void AddTalent(TalentType type, int lv)
    {
    }

    protected override void RemoveTalent(TalentType type, int lv)
    {
    }

    protected virtual void OnDeadEvent()
    {
        if (OnDead != null)
        {
            OnDead( this );
        }
    }

    /// <summary>
    /// 钱币生成
    /// </summary>
    public virtual void InstantiateAwark()
    {
        // Example: 100 money on Crazy becomes 200, giving min 10 and max 30. Each coin then gets
        // 10 to 29, because the integer Random.Range excludes max. The loop stops once the running
        // total reaches the reward, so the last coin can overshoot it.
        int reward = Singleton<TaskMgr>.Instance.AwardMoney;
        if ( MonoSingleton<StarMgr>.Instance.Difficulty == DifficultyType.Crazy )
        {
            reward *= 2;
        }
        int min = Mathf.CeilToInt( reward * 0.05f );
        int max = Mathf.CeilToInt( reward * 0.15f );
        while (reward > 0)
        {
            MoneyItem moneyItem = MonoSingleton<PoolManager>.Instance.GetInstance<MoneyItem>("MoneyItem");
            moneyItem.AwardMoney = Random.Range(min, max);
            reward -= moneyItem.AwardMoney;
            moneyItem.transform.position = this.transform.position;
        }
    }

    public virtual void Dispose()
    {
        if( _IsDispose )
        {
            //已经释放过一次了
            return;
        }
        _IsDispose = true;
        if( behaviorTree != null )
        {
            behaviorTree.DisableBehavior();
        }
        Destroy( gameObject, 1f );
    }

    #endregion
}
