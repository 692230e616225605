/*
 * Holds the logic behind SelectStarPanel2: the selected star, the checks before a launch, and
 * where closing the panel leads. A launch runs OnClickStart, a confirm dialog and an energy
 * Consume, then the view's ClosePanel, whose animation ends in OnAnimEvent. OnAnimEvent reads
 * _isGoToStar to either close the UI or move to the "InitialShip" screen. SetView stores the
 * controller in the static Instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelroVia;


public class SelectStarPanel2Controller : BaseViewController
{
    /// <summary>
    /// Set by SetView to the controller last given a view.
    /// </summary>
    public static SelectStarPanel2Controller Instance;
    public StarType CurrentSelect;
    public Dictionary<int, SelectBattleRole> AllRoles = new Dictionary<int, SelectBattleRole>();
    private string _energyStr = "是否消耗一格({0}/{1})飞船能量飞往 {2}";
    /// <summary>
    /// Set true only after energy is consumed and false by OnClickReturn; OnAnimEvent uses it to
    /// pick the exit.
    /// </summary>
    private bool _isGoToStar = false;

    public SelectStarPanel2 MyView
    {
        get { return View as SelectStarPanel2; }
    }
    public override void SetView(BaseView view)
    {
        base.SetView(view);
        Instance = this;
    }
    /// <summary>
    /// Checks run in order: star unlocked, a role in battle, network connected, at least one unit
    /// of power; the first failure shows a tip and returns.
    /// </summary>
    public void OnClickStart()
    {
        if (!MonoSingleton<InfoMgr>.Instance.UnlockStars.Contains((int)CurrentSelect))
        {
            TipUI.Instance.ShowTip("目前该星球尚未解锁！", 2);
            return;
        }
        if (MonoSingleton<InfoMgr>.Instance.InBattle < 0)
        {
            TipUI.Instance.ShowTip("请选择出战角色才能出发！", 2);
            return;
        }
        if (!MonoSingleton<NetTime>.Instance.Connecting)
        {
            TipUI.Instance.ShowTip("无法连接到网络！请检查网络后再出战！", 2);
            return;
        }
        if (MonoSingleton<EnergySystemMgr>.Instance.CurrentPower < 1)
        {
            TipUI.Instance.ShowTip("当前飞船能量不足一格！", 2);
            return;
        }
        //添加飞船燃料消耗逻辑
        DialogBoxMgr.ShowBox(string.Format(_energyStr, MonoSingleton<EnergySystemMgr>.Instance.CurrentPower, MonoSingleton<EnergySystemMgr>.Instance.MaxPower, MonoSingleton<InfoMgr>.Instance.GetStarInfo(CurrentSelect).StarName), (click) =>
        {
            if (click)
            {
                // If Consume returns false, the dialog closes and nothing else happens.
                if (MonoSingleton<EnergySystemMgr>.Instance.Consume())
                {
                    _isGoToStar = true;
                    MyView.ClosePanel();
                    MonoSingleton<EventMgr>.Instance.DispatchEvent(eEventType.GoToStar);
                }
            }
        }, "是", "否");
    }
    public void OnAnimEvent()
    {
        // Travelling closes only this UI; returning plays a transition, then opens "InitialShip"
        // and closes this UI.
        if (_isGoToStar)
            MonoSingleton<UIMgr>.Instance.CloseUI(MyView.ViewKey);
        else
        {
            UiTransitionMgr.Play(() =>
            {
                MonoSingleton<UIMgr>.Instance.ShowUI("InitialShip", null);
                MonoSingleton<UIMgr>.Instance.CloseUI(MyView.ViewKey);
            });
        }
    }
    public void GoToFeedUI()
    {
        // ClosePanel is passed to ShowUI as its callback.
        MonoSingleton<UIMgr>.Instance.ShowUI("FeedC", MyView.ClosePanel);

    }
    public void OnClickReturn()
    {
        _isGoToStar = false;
        MyView.ClosePanel();
    }

    /// <summary>
    /// Logs and returns null when the star has no config entry.
    /// </summary>
    public StarInfo GetStarInfo(StarType star)
    {
        StarInfo info = MonoSingleton<InfoMgr>.Instance.GetStarInfo(star);
        if (info == null)
        {
            LogDebug.LogError("获取星球配置信息出错，传入的星球Star: " + star + "不存在于配置表(starInfoDict)中");
            return null;
        }
        return info;
    }
    public void OnSwitchStar(StarType star)
    {
        CurrentSelect = star;
        MyView.UpdateStarInfo(MonoSingleton<InfoMgr>.Instance.GetStarInfo(star), MonoSingleton<InfoMgr>.Instance.GetAllRoleInfosFromStar(star));
    }
    public void ShowAllBattleRole()
    {
        int OnlyId = MonoSingleton<InfoMgr>.Instance.InBattle;
        // Only a positive id loads a saved role; otherwise the battle slot is emptied.
        MyView.ShowBattleRole(OnlyId > 0 ? MonoSingleton<InfoMgr>.Instance.GetSaveRoleFromOnlyId(OnlyId) : null);
        List<SaveRoleInfo> saveRoles = new List<SaveRoleInfo>(MonoSingleton<InfoMgr>.Instance.GetAllSaveRoles());
        // The ids go to the grid in the order SaveRoleInfo's own comparison gives.
        saveRoles.Sort();
        List<int> playRoleIds = new List<int>();
        foreach (var v in saveRoles)
            playRoleIds.Add(v.OnlyId);
        MyView.UpdateGroupV(playRoleIds);
    }
    /// <summary>
    /// Returns stayIn. A drop inside fills the slot unless IsCurrentDragRole is set; a drop outside
    /// empties the slot only when IsCurrentDragRole is set.
    /// </summary>
    public bool AddShowBattleRole(bool stayIn, SelectBattleRole role)
    {
        if (stayIn)
        {
            if (MyView.IsCurrentDragRole)
                return true;
            else
            {
                MyView.ShowBattleRole(role.Role);
                MyView.UpdateShowRole();
                return true;
            }
        }
        else
        {
            if (MyView.IsCurrentDragRole)
                MyView.ShowBattleRole(null);
            MyView.UpdateShowRole();
            return false;
        }
    }
}
