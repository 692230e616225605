/*
 * Tracks one run's earnings and caught roles from game events, and on game over freezes time and
 * opens the account panel. The panel's close callback sets one of two wait flags, and the next
 * Loading event reads them to either reload the last star or return to initial ship selection.
 * ShowLogic creates accountInfo, so it must run before any CatchMoney or CatchWhelp event. The
 * restart path calls ShowLogic again, which gives each run fresh totals.
 */
using UnityEngine;
using VelroVia;

/// <summary>
/// 主界面视图控制器
/// </summary>
public class MainPanelController : BaseViewController
{
    /// <summary>
    /// Set in SetView, so it refers to the controller that most recently received a view.
    /// </summary>
    public static MainPanelController Instance;
    // 本局信息
    AccountInfo accountInfo;
    // 等待重新载入选择面板
    bool waitForLoadInitialShip = false;
    // 等待重启
    bool waitForReStart = false;

    /// <summary>
    /// 获取视图
    /// </summary>
    public override void SetView(BaseView view)
    {
        base.SetView(view);
        Instance = this;
    }

    /// <summary>
    /// 获取换算后的视图
    /// </summary>
    public MainPanel MyView
    {
        get
        {
            // Null when the attached view is not a MainPanel.
            return View as MainPanel;
        }
    }

    /// <summary>
    /// 显示界面后的逻辑
    /// </summary>
    public void ShowLogic()
    {
        // 更新显示的血量
        this.MyView.UpdateShowBattleFromInfo();
        // A new AccountInfo per run discards the previous run's money and role totals.
        this.accountInfo = new AccountInfo()
        {
            RoleList = new System.Collections.Generic.List<int>()
        };
        // Syncs the pause button with the player's current Gaming flag.
        this.MyView.ChangePauseBtn(MonoSingleton<Player>.Instance.Gaming);
    }

    // 点击本局信息
    public void OnClickShowAccountBtn()
    {
        // 添加天赋奖励
        int state;
        // The talent only applies when GetTalentState returns true, and its out value selects the
        // rate.
        if (TalentMgr.GetTalentState(TalentType.AdditionalMoney, out state))
        {
            int total = this.accountInfo.CatchMoney + this.accountInfo.LevelMoney;
            // With 100 caught plus level money and a rate of 0.2, this adds 20 + 1 = 21 to the
            // additional money already gathered from events.
            this.accountInfo.AddtionalMoney +=(int)(total * TalentMgr.Infos.GetAdditionalMoneyRate(state)) + 1;
            // The whole additional amount, including event-added money, is paid out through
            // MoneyMgr.
            if(this.accountInfo.AddtionalMoney>0) MoneyMgr.Instance.Income(this.accountInfo.AddtionalMoney);
        }
        // Game time stays frozen until a Loading event with a wait flag set restores it to 1.
        Time.timeScale = 0;
        AccountPanel.Info = this.accountInfo;
        // Runs when the account panel closes, and isRestart decides whether the next load replays
        // the run or returns to ship selection.
        AccountPanel.OnAccountPanelClose = (isRestart) =>
        {
            // 是否重新开始
            if (isRestart)
            {
                this.waitForLoadInitialShip = false;
                this.waitForReStart = true;
            }
            else
            {
                MainPanel.Returnning = true;
                this.waitForLoadInitialShip = true;
                this.waitForReStart = false;
            }
            // The fade is dispatched before BombMgr.GameOver, and the flags set above are read
            // when a Loading event arrives.
            EventMgr.Instance.DispatchEvent(eEventType.LoadingFadeInAOut);
            BombMgr.GameOver();
        };
        UIMgr.Instance.ShowUI("Account2");
    }
    /// <summary>
    /// RoleDead is subscribed here but ReceiveEvent does nothing for it.
    /// </summary>
    public override eEventType[] ListenEvts
    {
        get
        {
            return new eEventType[]{ 
            eEventType.Loading,
            eEventType.RoleDead,
            eEventType.CatchMoney,
            eEventType.CatchWhelp,
            eEventType.GameOver,
            eEventType.CatchBomb,
            eEventType.ShowBlood,
            eEventType.BossAppear,
            eEventType.ChangeBossHp,
            eEventType.ChangeGamingState,
            eEventType.ShowPauseNum,
            };
        }
    }
    public override void ReceiveEvent(eEventType evt, params string[] parms)
    {
        switch (evt)
        {
            // A Loading event with neither flag set changes nothing.
            case eEventType.Loading:
                if (waitForLoadInitialShip)
                {
                    waitForLoadInitialShip = false;
                    // "Main2" is closed only from the callback once "InitialShip" has been shown.
                    UIMgr.Instance.ShowUI("InitialShip", () =>
                    {
                        UIMgr.Instance.CloseUI("Main2");
                    });
                    MonoSingleton<StarMgr>.Instance.LoadStar(StarType.Def);
                    Input.multiTouchEnabled = false;
                    Time.timeScale = 1;
                }
                else if (waitForReStart)
                {
                    waitForReStart = false;
                    // Replays the last selected star, and ShowLogic resets the account info and
                    // pause button.
                    StarMgr.Instance.LoadStar(InfoMgr.Instance.LastSelectStar);
                    this.ShowLogic();
                    Time.timeScale = 1;
                }
                break;
            case eEventType.RoleDead:
                break;
            case eEventType.CatchMoney:
                // parms[0] names the bucket and parms[1] the amount; unknown bucket names are
                // ignored, and missing or unparsable parms leave totals unchanged.
                try
                {
                    switch (parms[0])
                    {
                        case "LevelMoney":
                            this.accountInfo.LevelMoney += int.Parse(parms[1]);
                            break;
                        case "AddtionalMoney":
                            this.accountInfo.AddtionalMoney += int.Parse(parms[1]);
                            break;
                        case "CatchMoney":
                            this.accountInfo.CatchMoney += int.Parse(parms[1]);
                            break;
                    }
                }
                catch (System.Exception)
                {

                }
                break;
            case eEventType.CatchWhelp:
                // parms[0] is the caught role's id, parsed to int and kept in order of catching.
                this.accountInfo.RoleList.Add(int.Parse(parms[0]));
                break;
            // Stops the task, hides the boss bar and player HP slider, and marks the player as not
            // gaming before opening the account panel.
            case eEventType.GameOver:
                Singleton<TaskMgr>.Instance.TaskOver();
                MyView.CloseBossSlider();
                HUDMgr.Instance.UnRegisterHpSlider(Player.Instance);
                Player.Instance.Gaming = false;
                this.OnClickShowAccountBtn();
                break;
            case eEventType.ShowBlood:
                MyView.ShowBlood();
                break;
            case eEventType.BossAppear:
                MyView.ShowBossSlider(InfoMgr.Instance.GetBossInfo(StarMgr.CurrentStarType));
                // The cordon coroutine runs on the view with a 3-second argument for the current
                // star.
                MyView.StartCoroutine(MyView.ShowBossCordon(3f, StarMgr.CurrentStarType));
                break;
            case eEventType.ChangeBossHp:
                // On a parse failure the error is logged and the boss bar keeps its previous
                // value.
                int boosHp = 0;
                try
                {
                    boosHp = int.Parse(parms[0]);
                }
                catch (System.Exception e)
                {
                    LogDebug.LogError("更新boss血量失败，int.Parse(parms[0])错误 " + e.Message);
                    break;
                }
                MyView.ChangeBossHp(boosHp);
                break;
            case eEventType.ChangeGamingState:
                // parms[0] must be a bool string such as "True" or "False".
                MyView.ChangePauseBtn(bool.Parse(parms[0]));
                break;
            case eEventType.ShowPauseNum:
                MyView.ShowPauseNum();
                break;
            case eEventType.CatchBomb:
                // Switches to the named bomb type, then shows that bomb's info tip.
                BombType type = Tools.EnumParse<BombType>(parms[0]);
                BombMgr.Change(type);
                MyView.ShowBombTip(BombMgr.GetBombInfo(type));
                break;
        }
    }
}
