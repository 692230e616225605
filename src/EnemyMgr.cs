/*
 * Runs the enemy side of a level. StartStar groups the star's wild and compound roles by level and
 * schedules one delayed spawn per chosen spawn point. GenerateEnemy plays an appear effect, then
 * places and initialises the enemy. EnemyDead respawns at the freed point until the task total is
 * reached. Current and the point-to-enemy map are the state these steps share, so StartStar must
 * run before any spawn without explicit role info. Reaching the total leads either to GenerateBoss
 * or, for stars without boss info, straight to OnBossDead, which schedules the GameOver event that
 * ReceiveEvent also answers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Spine;
using Spine.Unity;
using UnityEngine;
using VelroVia;
using Model;

/// <summary>
/// 怪物管理器
/// </summary>
public class EnemyMgr : Singleton<EnemyMgr>, IEventListner
{
    #region Fields

    /// <summary>
    /// Links each spawn point to the enemy standing on it, in both directions. Only enemies spawned
    /// with addOnDead are entered, and EnemyDead reads the point back so it can respawn there.
    /// </summary>
    private DoubleMap<Transform, SimpleMove> _Tr4Enemy = new DoubleMap<Transform, SimpleMove>();

    private BaseMap _curMap;
    private GameObject _appear;
    private BaseBoss _curBoss;
    /// <summary>
    /// Pending delayed GameOver dispatch set by OnBossDead, held so ReceiveEvent can stop it if
    /// GameOver arrives by another route first.
    /// </summary>
    private TimerData _overTimer;

    /// <summary>
    /// Roles of the current star grouped by their Level. After StartStar, lvList holds each
    /// distinct level once, sorted ascending, so its first and last entries are the lowest and
    /// highest levels.
    /// </summary>
    private Dictionary<int, List<RoleInfo>> lvRoles = new Dictionary<int, List<RoleInfo>>();
    private List<int> lvList = new List<int>();

    #endregion

    #region property
    /// <summary>
    /// Raised for each registered enemy death, before the respawn and level-end checks run.
    /// </summary>
    public event EnemyDeadEvent OnEnemyDead;
    /// <summary>
    /// Count of enemies alive or already scheduled to spawn; it rises when a spawn timer is set,
    /// not when the enemy appears.
    /// </summary>
    public int Current
    {
        get;
        set;
    }
    #endregion

    #region Methods

    /// <summary>
    /// 开关
    /// </summary>
    /// <param name="map">使用地图</param>
    public void StartStar(BaseMap map)
    {
        _curMap = map;
        Current = 0;
        var starInfo = MonoSingleton<InfoMgr>.Instance.GetStarInfo(map.Type);
        List<int> all = new List<int>();
        all.AddRange(starInfo.WildWhelpID);
        all.AddRange(starInfo.CompoundWhelpID);
        // Rebuilds the level grouping for this star. A role ID listed in both the wild and the
        // compound list is added twice, so it is twice as likely to be picked.
        lvRoles.Clear();
        lvList.Clear();
        foreach (var item in all)
        {
            var roleInfo = MonoSingleton<InfoMgr>.Instance.GetRoleInfo(item);
            if (lvRoles.ContainsKey(roleInfo.Level))
            {
                lvRoles[roleInfo.Level].Add(roleInfo);
            }
            else
            {
                lvList.Add(roleInfo.Level);
                lvRoles.Add(roleInfo.Level,new List<RoleInfo>{roleInfo});
            }
        }
        lvList.Sort();
        //为地图中每个点生成一个怪物
        List<Transform> tfs = new List<Transform>();
        tfs.AddRange(map.EnemyPoints);
        Transform tr;
        // Spawns at most TaskMgr.MaxCount enemies. For example, 5 points with MaxCount 3 gives 3
        // spawns at 3 different random points, because each chosen point is removed from tfs.
        var count = map.EnemyPoints.Length > Singleton<TaskMgr>.Instance.MaxCount ? Singleton<TaskMgr>.Instance.MaxCount : map.EnemyPoints.Length;
        for (int i = 0; i < count; i++)
        {
            tr = tfs[UnityEngine.Random.Range(0, tfs.Count)];
            // A fresh local on each iteration, so each timer callback keeps its own point rather
            // than the shared tr, which ends on the last point picked.
            var spawnPoint = tr;
            MonoSingleton<TimerMgr>.Instance.AddTimer(2000, 1, () => GenerateEnemy(new GenerateEnemyInfo { addOnDead = true, targetPoint = spawnPoint }), false, true);
            Current++;
            tfs.Remove(tr);
        }
    }

    /// <summary>
    /// Spawns one enemy at info.targetPoint once the appear effect finishes. The optional callback
    /// receives the enemy only at that moment, not when this method returns.
    /// </summary>
    public void GenerateEnemy(GenerateEnemyInfo info, Action<SimpleMove> callback = null)
    {
        GameObject go = MonoSingleton<LoadMgr>.Instance.LoadGameObject("Appear");
        var tr = info.targetPoint;
        go.transform.SetParent(tr);
        go.transform.position = tr.position;
        go.GetComponent<Appear>().StartAppear(() =>
        {
            SimpleMove enemy = null;
            enemy = _curMap.InstantiateEnemy();
            enemy.transform.SetParent(tr, false);
            enemy.transform.localPosition = Vector3.zero;
            if (info.info == null)
            {
                // Without explicit role info, the level is the lowest while TaskMgr.Current*2 is
                // below MaxCount and the highest after that. With MaxCount 10, kill counts 0 to 4
                // give the lowest level and 5 onward give the highest.
                var lv = Singleton<TaskMgr>.Instance.Current*2 < Singleton<TaskMgr>.Instance.MaxCount ? lvList[0] : lvList[lvList.Count - 1];
                enemy.InitEnemy(lvRoles[lv][UnityEngine.Random.Range(0, lvRoles[lv].Count)]);
            }
            else
                enemy.InitEnemy(info.info);
            // Only registered enemies reach EnemyDead, so spawns without addOnDead never change
            // Current or cause respawns.
            if (info.addOnDead)
            {
                enemy.OnDead += EnemyDead;
                _Tr4Enemy.Add(tr, enemy);
            }
            if (callback != null)
                callback.Invoke(enemy);
        }, 2);
    }

    /// <summary>
    /// 生成Boss
    /// </summary>
    public void GenerateBoss()
    {
        // Does nothing until TaskMgr.Current has reached MaxCount.
        if (Singleton<TaskMgr>.Instance.Current < Singleton<TaskMgr>.Instance.MaxCount)
            return;
        TipUI.Instance.Clear().ShowTip("Boss即将在地图中心出现，请注意！！！", 2f);
        _curBoss = _curMap.GenerateBoss();
        _curBoss.OnDead += OnBossDead;
        // The boss stays inactive while the camera pans to it and player input is off. Gaming
        // comes back in the camera's callback, and the boss activates when the later timer fires.
        _curBoss.gameObject.SetActive(false);
        MonoSingleton<Player>.Instance.Gaming = false;
        MonoSingleton<CameraFollow>.Instance.LookAtTargetInTime(_curBoss.transform, 5, () => { MonoSingleton<Player>.Instance.Gaming = true; });
        MonoSingleton<EventMgr>.Instance.DispatchEvent(eEventType.BossAppear);
        MonoSingleton<TimerMgr>.Instance.AddTimer(2000, 1, () => { _curBoss.gameObject.SetActive(true); }, false, true);
    }

    /// <summary>
    /// The boss argument is not read, which lets EnemyDead call this with null for stars without a
    /// boss.
    /// </summary>
    private void OnBossDead(BaseBoss boss)
    {
        var starArrCurIndex = MonoSingleton<StarMgr>.Instance.StarIndex.GetValueByKey(StarMgr.CurrentStarType);
        // Finds the current star's place in StarArrange. The clamp stops the last star from
        // stepping past the end, so the last star maps to itself.
        var starArrNextIndex = Mathf.Clamp(starArrCurIndex + 1, 0, SelectStarPanel2.StarArrange.Length - 1);
        var starnext = (int)SelectStarPanel2.StarArrange[starArrNextIndex];
        if (!MonoSingleton<InfoMgr>.Instance.UnlockStars.Contains(starnext))
        {
            // Only the first three slots are unlocked by beating a boss. For example, clearing the
            // star at index 2 leads to index 3, which takes the completion branch instead.
            if (starArrNextIndex < 3)  //前三个
            {
                MonoSingleton<InfoMgr>.Instance.WaitForUnLockStar.Add(SelectStarPanel2.StarArrange[starArrNextIndex]);
                TipUI.Instance.Clear();
                TipUI.Instance.ShowTip("已击毙本关BOSS，解锁下一个星球： " + MonoSingleton<InfoMgr>.Instance.GetStarInfo(SelectStarPanel2.StarArrange[starArrNextIndex]).StarName, 4f);
            }
            else
            {
                // The completion tip shows only while the ShowOverTip key is absent; the key is
                // then saved.
                if (!PlayerPrefs.HasKey("ShowOverTip"))
                {
                    TipUI.Instance.ShowTip("恭喜你通关啦！后续关卡正在努力开发中，如有问题请联系我们\n那么~请继续收集崽崽吧！", 10);
                    SaveMgr.SaveInt2Local("ShowOverTip", 1);
                }
            }
        }
        TipUI.Instance.ShowTip("关卡清理完毕！7秒后返回飞船！", 4f);
        MonoSingleton<EventMgr>.Instance.DispatchEvent(eEventType.BossDead);
        _overTimer = MonoSingleton<TimerMgr>.Instance.AddTimer(7000, 1, () => MonoSingleton<EventMgr>.Instance.DispatchEvent(eEventType.GameOver), false, false);
    }

    protected void EnemyDead(SimpleMove enemy)
    {
        // Unregistered enemies are ignored, which also makes a second death report for the same
        // enemy do nothing.
        if (_Tr4Enemy.ContainsValue(enemy))
        {
            var tf = _Tr4Enemy.GetKeyByValue(enemy);
            _Tr4Enemy.RemoveByValue(enemy);
            Current--;
            if (OnEnemyDead != null)
                OnEnemyDead();
            // TaskMgr.Current is read after OnEnemyDead has been raised. A replacement is
            // scheduled at the freed point only while kills plus alive-or-pending enemies stay
            // below MaxCount. For example, MaxCount 10 with 7 kills and 2 left gives 9, so one
            // more spawns and Current returns to 3.
            if (Singleton<TaskMgr>.Instance.Current + Current < Singleton<TaskMgr>.Instance.MaxCount)
            {
                MonoSingleton<TimerMgr>.Instance.AddTimer(2000, 1, () => GenerateEnemy(new GenerateEnemyInfo() { addOnDead = true, targetPoint = tf }), false, true);
                Current++;
            }
            // Uses equality, so only the death that lands the kill count exactly on MaxCount
            // starts the boss or ends the level.
            if (Singleton<TaskMgr>.Instance.Current == Singleton<TaskMgr>.Instance.MaxCount)
            {
                if (MonoSingleton<InfoMgr>.Instance.GetBossInfo(StarMgr.CurrentStarType) != null)
                {
                    GenerateBoss();
                }
                else//无Boss
                {
                    // Stars with no boss info pay the task award here and end the level through
                    // the same path as a boss kill.
                    MoneyMgr.Instance.Income(Singleton<TaskMgr>.Instance.AwardMoney);
                    MonoSingleton<EventMgr>.Instance.DispatchEvent(eEventType.CatchMoney, "LevelMoney", Singleton<TaskMgr>.Instance.AwardMoney.ToString());
                    OnBossDead(null);
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// Builds a new array on each read; GameOver is the only event this manager receives.
    /// </summary>
    public eEventType[] ListenEvts
    {
        get
        {
            return new eEventType[]
            {
                eEventType.GameOver
            };
        }
    }

    public void ReceiveEvent(eEventType evt, params string[] parms)
    {
        switch (evt)
        {
            case eEventType.GameOver:
                // Stops a pending delayed GameOver so it does not dispatch a second one, then
                // disposes the boss if one was created.
                if (_overTimer != null && !_overTimer.IsOver())
                    _overTimer.Over();
                if (_curBoss != null)
                    _curBoss.Dispose();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Registers with EventMgr at construction, so ReceiveEvent is wired from the moment the
    /// instance exists.
    /// </summary>
    private EnemyMgr()
    {
        _appear = MonoSingleton<LoadMgr>.Instance.LoadGameObject("Appear");
        _appear.SetActive(false);
        MonoSingleton<EventMgr>.Instance.RegistEvent(this);
    }
}
