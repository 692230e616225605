/// <summary>
/// 星球类型
/// 数值即星球配置的Key、角色配置的StarType和存档中的解锁星球
/// </summary>
public enum StarType
{
    /// <summary>
    /// 没有星球：LoadStar只卸载当前星球，也是未设置时的值
    /// </summary>
    Def = 0,
    Fruit = 1,
    Colorful = 2,
    Cat = 3,
    Flower = 4,
    Gem = 5,
    Strange = 6,
    Dog = 7,
    Cate = 8,
    ShaMaTe = 9,
}

/// <summary>
/// 炸弹类型
/// 名字即对象池名和图片名，数值即存档中的BombID（0是表的默认值，不是炸弹）
/// </summary>
public enum BombType
{
    AirflowBomb = 1,
    DizzinessBomb = 2,
    ElasticBomb = 3,
    PengPengBomb = 4,
    ViscidityBomb = 5,
}

/// <summary>
/// 天赋类型
/// 数值存于天赋存档字符串和天赋配置的Type_T
/// </summary>
public enum TalentType
{
    /// <summary>
    /// 存档损坏时的无效天赋
    /// </summary>
    NullTalent = 0,
    Smaller = 1,
    ReduceDamage = 2,
    Leeching = 3,
    Recover = 4,
    Rebirth = 5,
    Shield = 6,
    ExplodeRange = 7,
    AttractMoney = 8,
    AdditionalMoney = 9,
    IncreaseCrit = 10,
}

/// <summary>
/// Buff类型，事件参数中按名字解析
/// </summary>
public enum BuffType
{
    Dizziness,
    SlowDown,
    Invincible,
}

/// <summary>
/// 难度
/// </summary>
public enum DifficultyType
{
    Easy,
    Normal,
    Crazy,
}

/// <summary>
/// 状态机的状态ID
/// </summary>
public enum StateID
{
    NullStateID,
    Patrol,
    Chase,
    Attack,
    GoToSkill,
}

/// <summary>
/// 状态机的转换条件
/// </summary>
public enum Transition
{
    NullTransition,
    SawPlayer,
    SawSkill,
    LostPlayer,
    EnterAttackDis,
    ExitAttackDis,
}

/// <summary>
/// 屏幕边缘指示的类型
/// </summary>
public enum PointType
{
    Enemy,
    Prop,
}

/// <summary>
/// 碰撞体类型，碰撞配置中按数值保存
/// </summary>
public enum CollisionType
{
    BoxCollider2D,
    CapsuleCollider2D,
    CircleCollider2D,
    PolygonCollider2D,
}

/// <summary>
/// 场景物体类型
/// </summary>
public enum SceneItemType
{
    Barrier,
    Botany,
}

/// <summary>
/// 拟声词，小写后即对象池名
/// </summary>
public enum MimeticWordType
{
    Ping,
    Pa,
    Sou,
}

/// <summary>
/// 传送点类型
/// </summary>
public enum ExitPointType
{
    /// <summary>
    /// 场景切换
    /// </summary>
    SwitchScene,
    /// <summary>
    /// 地图切换
    /// </summary>
    SwitchMap,
}

/// <summary>
/// 新手引导步骤进入时的事件
/// </summary>
public enum GuideItemEnterEvent
{
    TimeStop,
}

/// <summary>
/// 新手引导步骤退出时的事件
/// </summary>
public enum GuideItemExitEvent
{
    PartOver,
    TimeRecover,
}

/// <summary>
/// 面板类型，面板配置中按名字解析
/// </summary>
public enum UIPanelType
{
    Battle,
}
