using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using VelroVia;
using Xunit;
using Xunit.Abstractions;

public class EnemyBossTests
{
    private readonly ITestOutputHelper _out;
    public EnemyBossTests(ITestOutputHelper o) { _out = o; }
    private static string Logs { get { return string.Join("\n", StandIn.Player.Errors); } }
    private static Transform Hero { get { return RoleMgr.Instance.CurrentPlyer; } }

    [Fact]
    public void Explore()
    {
        BattleTests.StartBattle();
        int money0 = MoneyMgr.Instance.Current;
        for (int k = 0; k < 10; k++)
        {
            SimpleMove enemy = null;
            bool ok = World.StepUntil(() => (enemy = UnityEngine.Object.FindObjectsOfType<SimpleMove>().FirstOrDefault(e => !e.IsDead)) != null, 900);
            _out.WriteLine(k + " spawned " + ok + " task " + Singleton<TaskMgr>.Instance.Current + " " + Logs);
            if (!ok) return;
            World.Step(70);
            while (!enemy.IsDead) enemy.Injured(int.MaxValue);
        }
        World.Step(200);
        _out.WriteLine("boss " + (UnityEngine.Object.FindObjectOfType<Boss1>() != null) + " task " + Singleton<TaskMgr>.Instance.Current + " " + Logs);
        Boss1 boss = null;
        bool b = World.StepUntil(() => (boss = UnityEngine.Object.FindObjectOfType<Boss1>()) != null && boss.gameObject.activeInHierarchy, 600);
        _out.WriteLine("boss active " + b + " hp " + (boss != null ? boss.HP : -1) + " bossbar " + StandIn.Player.FindPath("Main2/BossSlider").activeInHierarchy + " " + Logs);
        for (int i = 0; i < 20; i++)
        {
            Player.Instance.HP = Player.Instance.MaxHp;
            World.Step(60);
            _out.WriteLine("boss at " + boss.transform.position + " hp " + boss.HP + " minions " + UnityEngine.Object.FindObjectsOfType<SimpleMove>().Length + " bombs " + UnityEngine.Object.FindObjectsOfType<BaseBomb>().Count(x => x.gameObject.activeSelf));
        }
        boss.Injured(boss.HP - 10);
        Hero.position = boss.transform.position + new Vector3(5, 0);
        World.Step(60);
        for (int i = 0; i < 20 && !boss.IsDead; i++)
        {
            Player.Instance.HP = Player.Instance.MaxHp;
            Vector3 d = boss.transform.position + new Vector3(0, 1) - Hero.position;
            StandIn.Player.Drag("Main2/Attack", d.x * 10, d.y * 10);
            World.Step(40);
        }
        _out.WriteLine("boss dead " + boss.IsDead + " unlock " + string.Join(",", InfoMgr.Instance.WaitForUnLockStar) + " money " + money0 + "->" + MoneyMgr.Instance.Current + " " + Logs);
        int frames = 0;
        World.StepUntil(() => { frames++; return StandIn.Player.FindPath("Account2") != null && StandIn.Player.FindPath("Account2").activeInHierarchy; }, 900);
        _out.WriteLine("account after " + frames + " money " + MoneyMgr.Instance.Current + " " + Logs);
        World.Step(120);
        _out.WriteLine(StandIn.Player.Screen());
    }
}
