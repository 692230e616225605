/// <summary>
/// 敌人死亡
/// </summary>
public delegate void OnEnemyDeadEvent(SimpleMove enemy);

/// <summary>
/// Boss死亡
/// </summary>
public delegate void OnBossDeadEvent(BaseBoss boss);

/// <summary>
/// EnemyMgr中一个被记录的敌人死亡
/// </summary>
public delegate void EnemyDeadEvent();

/// <summary>
/// 天赋改变
/// </summary>
public delegate void OnChangeTalentEvent(TalentData[] datas);

/// <summary>
/// 血量改变
/// </summary>
public delegate void OnChangeHpEvent(int hp);

/// <summary>
/// 炸弹改变
/// </summary>
public delegate void OnChangeBombEvent(BombType bomb);

/// <summary>
/// 子弹数改变：当前数量，最大数量
/// </summary>
public delegate void OnBulletChangeEvent(int quantity, int max);

/// <summary>
/// 对话框的选择：是为true
/// </summary>
public delegate void OnDialogBoxEvent(bool click);

/// <summary>
/// 结算界面关闭：是否重新开始
/// </summary>
public delegate void AccountPanelClose(bool isRestart);
