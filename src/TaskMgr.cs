/*
 * Tracks the kill count for the current star level. The private constructor subscribes to EnemyMgr
 * deaths and to the BossDead event, so both work from the singleton's first use. StartTask resets
 * the counters from the star info and reports the level start to Umeng analytics. TaskOver, on
 * Easy only, awards wild whelp roles from kills plus a chance of a boss whelp, and dispatches
 * CatchWhelp per new role id and then AwareRole. It then reports the level as finished or failed
 * by whether the boss died.
 */
using VelroVia;
using System.Collections.Generic;
using UnityEngine;
using Model;
/// <summary>
/// 任务管理器
/// </summary>
public class TaskMgr : Singleton<TaskMgr>, IEventListner
{

    private TaskMgr()
    {
        // The subscription is made once, here, so every later enemy death counts toward Current.
        Singleton<EnemyMgr>.Instance.OnEnemyDead += OnEnemyDead;

        EventMgr.Instance.RegistEvent(this);
    }

    /// <summary>
    /// 最大数
    /// </summary>
    public int MaxCount { get; private set; }
    /// <summary>
    /// 当前击杀数
    /// </summary>
    public int Current { get; private set; }
    /// <summary>
    /// 奖励金额
    /// </summary>
    public int AwardMoney { get; private set; }
    /// <summary>
    /// 任务数更改事件
    /// </summary>
    public event System.Action OnTaskChange;
    /// <summary>
    /// 是否击杀Boss
    /// </summary>
    private bool _wipeOutBoss;
    /// <summary>
    /// 怪物死亡
    /// </summary>
    public void OnEnemyDead()
    {
        Current++;
        //触发事件
        if (OnTaskChange != null)
        {
            OnTaskChange();
        }
    }
    /// <summary>
    /// 开始任务
    /// </summary>
    public void StartTask(StarType star)
    {
        Current = 0;
        // Both values come from StarMgr.CurrentStarType.
        MaxCount = InfoMgr.Instance.GetStarInfo(StarMgr.CurrentStarType).EnemyNum;
        _wipeOutBoss = false;
        AwardMoney = InfoMgr.Instance.GetStarInfo(StarMgr.CurrentStarType).AwardMoney;
        if (OnTaskChange != null)
        {
            OnTaskChange();
        }
        // The key is "star_difficulty", built the same way as in TaskOver so start and end reports
        // match.
        Umeng.GA.StartLevel(string.Format("{0}_{1}", StarMgr.CurrentStarType, StarMgr.Instance.Difficulty));
    }
    /// <summary>
    /// 任务结束
    /// </summary>
    public void TaskOver()
    {
        //只有简单模式才会存野生雏虫
        if (StarMgr.Instance.Difficulty == DifficultyType.Easy)
        {
            //奖励角色
            int[] cats = AwarkRole();
            // AwarkRole runs only on Easy, and it resets Current to 0.
            if (cats.Length > 0)
            {
                foreach (var item in cats)
                {
                    EventMgr.Instance.DispatchEvent(eEventType.CatchWhelp, item.ToString());
                }
                EventMgr.Instance.DispatchEvent(eEventType.AwareRole);
            }
        }
        string mapLevel = string.Format("{0}_{1}", StarMgr.CurrentStarType, StarMgr.Instance.Difficulty);
        if (_wipeOutBoss)
        {
            Umeng.GA.FinishLevel(mapLevel);
            LogDebug.Log("通关： " + mapLevel);
        }
        else
        {
            Umeng.GA.FailLevel(mapLevel);
            LogDebug.Log("未通关： " + mapLevel);
        }
    }

    /// <summary>
    /// 奖励角色
    /// </summary>
    /// <returns>被捕捉的野生雏虫唯一ID组</returns>
    private int[] AwarkRole()
    {
        List<SaveRoleInfo> gotCats = new List<SaveRoleInfo>();
        //最终得到的保存后的角色对象
        SaveRoleInfo item = null;
        //对于每个星球的可得奖励的数量
        int awardSize = 5;
        // Kills needed per whelp: Fruit 5, Colorful 7, Cat 10, any other star 5.
        switch (StarMgr.CurrentStarType)
        {
            case StarType.Fruit:
                awardSize = 5;
                break;
            case StarType.Colorful:
                awardSize = 7;
                break;
            case StarType.Cat:
                awardSize = 10;
                break;
        }
        //根据击杀怪物查看得到野生雏虫的数量
        int lenght = this.Current / awardSize;
        // Integer division, so 23 kills on Colorful give 23 / 7 = 3 whelps, and fewer than
        // awardSize give none.
        if (lenght != 0)
        {
            StarInfo starInfo = InfoMgr.Instance.GetStarInfo(StarMgr.CurrentStarType);
            for (int i = 0; i < lenght; i++)
            {
                // Each whelp draws its role id at random, so repeats are possible. Talents come
                // from the role's star and catch type, and the bomb is random.
                int roleId = starInfo.WildWhelpID[Random.Range(0, starInfo.WildWhelpID.Count)];
                SaveRoleToDbInfo role = new SaveRoleToDbInfo()
                {
                    Nickname = InfoMgr.Instance.GetRoleInfo(roleId).Name,
                    RoleId = roleId,
                    TalentDatas = Tools.SerializeTalent(TalentMgr.GetRandomTalents(InfoMgr.Instance.GetRoleInfo(roleId))),
                    BombId = (int)BombMgr.GetRandomType()
                };
                // Only roles that AddSaveRole accepts are counted and returned.
                if (InfoMgr.Instance.AddSaveRole(role, out item))
                {
                    gotCats.Add(item);
                }
            }
        }
        //击杀boss后概率获得boss雏虫
        if (_wipeOutBoss && Tools.GetRandom100() < 25)
        {
            // Reached only when the boss died and GetRandom100 returned less than 25; a star
            // without a boss whelp awards nothing here.
            if (InfoMgr.Instance.GetBossWelpInfo(StarMgr.CurrentStarType) != null)
            {
                RoleInfo bossWelp = InfoMgr.Instance.GetBossWelpInfo(StarMgr.CurrentStarType);
                SaveRoleToDbInfo role = new SaveRoleToDbInfo()
                {
                    Nickname = bossWelp.Name,
                    RoleId = bossWelp.ID,
                    TalentDatas = Tools.SerializeTalent(TalentMgr.GetRandomTalents(bossWelp)),
                    BombId = (int)BombMgr.GetRandomType()
                };
                if (InfoMgr.Instance.AddSaveRole(role, out item))
                {
                    gotCats.Add(item);
                }
            }
        }
        // Clears the kill count after awarding; on other difficulties it is not cleared here.
        Current = 0;

        List<int> ids = new List<int>();

        foreach (SaveRoleInfo gotCat in gotCats)
        {
            ids.Add(gotCat.OnlyId);
        }
        return ids.ToArray();
    }


    public eEventType[] ListenEvts
    {
        get
        {
            // BossDead is the only event listened for.
            return new eEventType[] { eEventType.BossDead };
        }
    }

    public void ReceiveEvent(eEventType evt, params string[] parms)
    {
        switch (evt)
        {
            case eEventType.BossDead:
                // The flag stays set until the next StartTask clears it.
                _wipeOutBoss = true;
                break;
        }
    }
}
