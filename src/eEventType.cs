/// <summary>
/// 事件类型，由EventMgr分发
/// </summary>
public enum eEventType
{
    //测试
    Test1,
    Test2,
    Test3,

    //加载
    Loading,
    LoadingStart,
    LoadingEnd,
    LoadingFadeOut,
    LoadingFadeInAOut,

    //游戏流程
    GoToStar,
    SwitchingMap,
    ChangeGamingState,
    ShowPauseNum,
    GameOver,
    RoleDead,

    //战斗
    BossAppear,
    BossDead,
    ChangeBossHp,
    ShowBlood,
    CatchBomb,
    CatchMoney,
    CatchWhelp,
    EnterBuff4Player,
    RemoveBuff4Player,

    //新手引导
    PartOver,
    SeeEnemy,
    BeInjured,
    AwareRole,
    CompoundSuccess,

    //界面
    UpdateShowNote,
}
