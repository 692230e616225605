using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using VelroVia;
using Xunit;

// J12, J14, J16 on the first star's real battle (BattleTests.StartBattle): enemies through the
// portal, the boss after the task count, the results with Back and Restart.
public class EnemyBossTests
{
    private static string Logs { get { return string.Join("\n", StandIn.Player.Errors); } }
    private static Transform Hero { get { return RoleMgr.Instance.CurrentPlyer; } }
    private static int Kills { get { return Singleton<TaskMgr>.Instance.Current; } }

    private static bool Active(string path)
    {
        GameObject g = StandIn.Player.FindPath(path);
        return g != null && g.activeInHierarchy;
    }

    private static string TextOf(string path) { return StandIn.Player.FindPath(path).GetComponent<Text>().text; }

    private static StateID State(SimpleMove enemy)
    {
        return ((FSMSystem)typeof(SimpleMove).GetField("fsm", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(enemy)).CurrentState.ID;
    }

    private static SimpleMove NextEnemy()
    {
        SimpleMove enemy = null;
        Assert.True(World.StepUntil(() => (enemy = Object.FindObjectsOfType<SimpleMove>().FirstOrDefault(e => !e.IsDead)) != null, 900), "no enemy came: " + Logs);
        return enemy;
    }

    /// <summary>The hero throws at the target (the attack joystick) until it dies; he is kept out of harm.</summary>
    private static void Bomb(Transform target, System.Func<bool> dead)
    {
        Hero.GetComponent<Move>().EnterBuff(BuffType.Invincible, 60);
        for (int i = 0; i < 60 && !dead(); i++)
        {
            Player.Instance.HP = Player.Instance.MaxHp;
            Vector3 d = target.position + new Vector3(0, 1) - Hero.position - PlayerThrowBomb.Instance.Offset;
            StandIn.Player.Drag("Main2/Attack", d.x * 10, d.y * 10);
            World.Step(40);
        }
        Assert.True(dead(), "the hero's bombs did not kill " + target.name + " " + (target.GetComponent<SimpleMove>() != null ? target.GetComponent<SimpleMove>().HP + " " + target.position + " hero " + Hero.position : ""));
    }

    /// <summary>Counts the battle's end events as any listener hears them.</summary>
    private class Ends : IEventListner
    {
        public int GameOver, BossDead;
        public eEventType[] ListenEvts { get { return new[] { eEventType.GameOver, eEventType.BossDead }; } }
        public void ReceiveEvent(eEventType evt, params string[] parms) { if (evt == eEventType.GameOver) GameOver++; else BossDead++; }
    }

    /// <summary>Counts the battle's end events while the pit takes the enemies (a reborn one goes twice) until the task count brings the boss.</summary>
    private static Ends ToTheBoss()
    {
        Ends ends = new Ends();
        EventMgr.Instance.RegistEvent(ends);
        int max = Singleton<TaskMgr>.Instance.MaxCount;
        while (Kills < max)
        {
            SimpleMove enemy = NextEnemy();
            World.Step(70);
            while (!enemy.IsDead) enemy.ByPitStaryIn();
        }
        World.Step();
        return ends;
    }

    private static int LootCount()
    {
        return Object.FindObjectsOfType<BaseItem>().Count(i => i.gameObject.activeInHierarchy && (i is SkillItem || i is Recover1 || i is MoneyItem));
    }

    [Fact]
    public void J12_EnemiesComeThroughThePortalChaseHitTheHeroDieToHisBombsWithLootAndRespawn()
    {
        BattleTests.StartBattle();
        Transform point = StarMgr.Instance.CurrentStar.CurrentMap.EnemyPoints[0];
        Assert.True(World.StepUntil(() => point.GetComponentInChildren<Appear>() != null, 200), "no portal: " + Logs);
        SimpleMove enemy = NextEnemy();
        Assert.Same(point, enemy.transform.parent);
        Assert.Null(point.GetComponentInChildren<Appear>());
        Assert.Contains(enemy.EnemyRole.ID, InfoMgr.Instance.GetStarInfo(StarType.Fruit).WildWhelpID);
        // Far off the hero it patrols; within sight it chases him on the path queue's routes and bombs him.
        World.Step(60);
        Assert.Equal(StateID.Patrol, State(enemy));
        // A route's last waypoint, off the grid's cells, is walked to the end.
        Vector3 to = enemy.transform.position + new Vector3(1, 0.5f);
        enemy.Path = new List<Vector3> { to };
        Assert.True(World.StepUntil(() => enemy.Path.Count == 0, 60));
        Assert.True(Vector2.Distance(enemy.transform.position, to) < 0.2f, "stopped short at " + enemy.transform.position);
        // Healing adds to the doubled HP of a Normal battle.
        int full = enemy.HP;
        enemy.Injured(10);
        enemy.Recover(4);
        Assert.Equal(full - 6, enemy.HP);
        Hero.position = enemy.transform.position + new Vector3(12, 0);
        World.Step(2);
        Assert.Equal(StateID.Chase, State(enemy));
        Assert.True(World.StepUntil(() => State(enemy) == StateID.Attack, 300));
        Assert.True(Vector2.Distance(enemy.transform.position, Hero.position) < 12);
        int hp = Player.Instance.HP;
        Assert.True(World.StepUntil(() => Player.Instance.HP < hp, 300), "the enemy's bombs never hit the hero");

        // The hero's own bombs kill it; it drops its loot and goes, the task counts it, another comes.
        EventMgr.Instance.DispatchEvent(eEventType.CatchBomb, BombType.PengPengBomb.ToString());
        int enemyHp = enemy.HP, loot = LootCount();
        Bomb(enemy.transform, () => enemy.IsDead);
        Assert.True(enemy.HP < enemyHp);
        Assert.Equal(1, Kills);
        Assert.True(World.StepUntil(() => enemy == null, 200));
        Assert.Equal(loot + 1, LootCount());
        SimpleMove next = NextEnemy();
        Assert.NotSame(enemy, next);
        Assert.Same(point, next.transform.parent);

        // A map laid half a cell off the whole units: a route keeps to the cells its ends lie in.
        GameObject laid = new GameObject("PathFinder");
        laid.SetActive(false);
        laid.transform.position = new Vector3(0.5f, 0.5f);
        SweetPathFinder finder = laid.AddComponent<SweetPathFinder>();
        finder.MapID = 9;
        finder.MapStartPosition = new Vector2(-20, -20);
        finder.MapEndPosition = new Vector2(20, 20);
        laid.SetActive(true);
        List<Vector3> route = null;
        FindPathMgr.Instance.FindPath(new Vector3(0.7f, 0.7f), new Vector3(0.7f, 5.7f), r => route = r);
        Assert.All(route, p => Assert.InRange(p.x, 0.2f, 1.2f));
        Assert.Empty(StandIn.Player.Errors);
    }

    [Fact]
    public void J14_TheTaskCountBringsTheBossWhoMovesThrowsSummonsAndDiesThenGameOverAfterSevenSecondsOnce()
    {
        BattleTests.StartBattle(DifficultyType.Easy);
        Ends ends = ToTheBoss();
        Assert.Contains("Boss", TipUI.Instance.GetComponentInChildren<Text>().text);
        Assert.True(Active("Main2/BossSlider"), "no boss bar: " + Logs);
        Assert.True(Active("Main2/redFade"));
        RoleInfo info = InfoMgr.Instance.GetBossInfo(StarType.Fruit);
        Assert.Equal(info.Name, TextOf("Main2/BossSlider/name"));
        Assert.False(Player.Instance.Gaming);
        Boss1 boss = StandIn.Player.AllObjects().Select(g => g.GetComponent<Boss1>()).First(b => b != null);
        Assert.True(World.StepUntil(() => boss.gameObject.activeInHierarchy && Player.Instance.Gaming, 400));
        World.Step(2);
        // Off Normal the boss has three times his HP, and a full bar shows it.
        Assert.Equal(info.HP * 3, boss.HP);
        Assert.Equal(boss.HP + "/" + boss.HP, TextOf("Main2/BossSlider/hpText"));
        Assert.Equal(boss.HP, StandIn.Player.FindPath("Main2/BossSlider/Slider").GetComponent<Slider>().maxValue);
        // Paused while he walks, he stands still.
        Vector3 at = boss.transform.position;
        Assert.True(World.StepUntil(() => boss.transform.position != at, 600));
        StandIn.Player.Click("Main2/Pause_Btn");
        Assert.True(World.StepUntil(() => Active("Pause"), 200));
        at = boss.transform.position;
        World.Step(30);
        Assert.Equal(at, boss.transform.position);
        StandIn.Player.Click("Pause/ReturnBtn");
        Assert.True(World.StepUntil(() => Time.timeScale == 1f, 400));

        // Its tree: walk from the map's boss node to one of its points, throw four sticky bombs, summon.
        Transform node = StarMgr.Instance.CurrentStar.CurrentMap.transform.Find("Boss");
        Assert.True(World.StepUntil(() => Object.FindObjectsOfType<ViscidityBomb>().Count(b => b.gameObject.activeSelf && b.BombManName == "Role") == 4, 600), Logs);
        Assert.Contains(node.Find("points").Cast<Transform>(), p => Vector2.Distance(p.position, boss.transform.position) < 0.5f);
        Assert.True(World.StepUntil(() => Object.FindObjectsOfType<SimpleMove>().Any(e => e.SearchDistance == 99f), 600), "no summon: " + Logs);

        // Near death, the hero's bombs finish it: the next star waits to unlock, the coins fly to
        // him, GameOver comes once, 7 s after.
        boss.Injured(boss.HP - 10);
        Hero.position = boss.transform.position + new Vector3(5, 0);
        World.Step(30);
        int money = MoneyMgr.Instance.Current;
        HashSet<MoneyItem> coins = new HashSet<MoneyItem>();
        System.Action seen = () => coins.UnionWith(Object.FindObjectsOfType<MoneyItem>());
        StandIn.Player.OnLateUpdate += seen;
        Bomb(boss.transform, () => boss.IsDead);
        Assert.Equal(1, ends.BossDead);
        Assert.Contains(StarType.Colorful, InfoMgr.Instance.WaitForUnLockStar);
        Assert.DoesNotContain(Object.FindObjectsOfType<SimpleMove>(), e => !e.IsDead);
        World.Step(360);
        StandIn.Player.OnLateUpdate -= seen;
        Assert.Equal(0, ends.GameOver);
        // Every coin that flew out reached the hero: none was destroyed to make room in the pool.
        Assert.DoesNotContain(coins, c => c == null || c.gameObject.activeSelf);
        Assert.True(MoneyMgr.Instance.Current - money >= Singleton<TaskMgr>.Instance.AwardMoney, "the boss's coins did not reach the hero");
        // A coin the pool hands out again (no attract talent) stays where it falls.
        MoneyItem again = PoolManager.Instance.GetInstance<MoneyItem>("MoneyItem");
        again.transform.position = Hero.position + new Vector3(0, -6);
        World.Step(40);
        Assert.True(Vector2.Distance(again.transform.position, Hero.position) > 3);
        Assert.True(World.StepUntil(() => ends.GameOver > 0, 120));
        World.Step(300);
        Assert.Equal(1, ends.GameOver);
        Assert.True(Active("Account2"));
        Assert.Empty(StandIn.Player.Errors);
    }

    [Theory]
    [InlineData(StarType.Colorful)]
    [InlineData(StarType.Cat)]
    public void J14_TheOtherStarsBossesComeWithTheirMapsBandActOnTheirTreesAndDieToTheHerosBombs(StarType star)
    {
        BattleTests.StartBattle(star: star);
        Assert.Equal(star, StarMgr.CurrentStarType);
        Ends ends = ToTheBoss();
        Assert.True(Active("Main2/BossSlider"), "no boss bar: " + Logs);
        Assert.True(Active("Main2/redFade"));
        // The warning band plays this star's own data.
        Assert.Equal("BossAppear_" + star, StandIn.Player.FindPath("Main2/redFade/bossSke").GetComponent<Spine.Unity.SkeletonGraphic>().skeletonDataAsset.name);
        RoleInfo info = InfoMgr.Instance.GetBossInfo(star);
        Assert.Equal(info.Name, TextOf("Main2/BossSlider/name"));
        BaseBoss boss = StandIn.Player.AllObjects().Select(g => g.GetComponent<BaseBoss>()).First(b => b != null);
        Assert.IsType(star == StarType.Colorful ? typeof(Boss2) : typeof(Boss3), boss);
        Assert.True(World.StepUntil(() => boss.gameObject.activeInHierarchy && Player.Instance.Gaming, 400));
        World.Step(2);
        Assert.Equal(info.HP, boss.HP);

        // On its tree it walks (Boss2 to one of the map's pit points, Boss3 to the hero) and throws four sticky bombs.
        Hero.GetComponent<Move>().EnterBuff(BuffType.Invincible, 60);
        Vector3 from = boss.transform.position;
        Assert.True(World.StepUntil(() => Object.FindObjectsOfType<ViscidityBomb>().Count(b => b.gameObject.activeSelf && b.BombManName == "Role") == 4, 900), Logs);
        Assert.True(Vector2.Distance(from, boss.transform.position) > 1, "the boss did not move");
        if (boss is Boss2)
        {
            Transform pits = StarMgr.Instance.CurrentStar.CurrentMap.transform.Find("Boss/pitPoints");
            Assert.Contains(pits.Cast<Transform>(), p => Vector2.Distance(p.position, boss.transform.position) < 0.5f);
            Assert.True(StarMgr.Instance.CurrentStar.CurrentMap.transform.Find("Boss/tx").gameObject.activeSelf);
        }

        // The hero's bombs finish it: BossDead, the next star queued (the Cat is the last to unlock), GameOver once 7 s after.
        boss.HP = 10;
        Hero.position = boss.transform.position + new Vector3(5, 0);
        World.Step(30);
        EventMgr.Instance.DispatchEvent(eEventType.CatchBomb, BombType.PengPengBomb.ToString());
        int money = MoneyMgr.Instance.Current;
        Bomb(boss.transform, () => boss.IsDead);
        Assert.Equal(1, ends.BossDead);
        if (star == StarType.Colorful) Assert.Contains(StarType.Cat, InfoMgr.Instance.WaitForUnLockStar);
        else Assert.Empty(InfoMgr.Instance.WaitForUnLockStar);
        World.Step(360);
        Assert.Equal(0, ends.GameOver);
        Assert.True(MoneyMgr.Instance.Current - money >= Singleton<TaskMgr>.Instance.AwardMoney, "the boss's coins did not reach the hero");
        Assert.True(World.StepUntil(() => ends.GameOver > 0, 120));
        World.Step(300);
        Assert.Equal(1, ends.GameOver);
        Assert.Empty(StandIn.Player.Errors);
    }

    [Fact]
    public void J16_ResultsShowTheMoneyAndCaughtRolesOnceBackGoesHomeRestartChecksEnergyAndReplays()
    {
        BattleTests.StartBattle(DifficultyType.Easy);
        Ends ends = new Ends();
        EventMgr.Instance.RegistEvent(ends);
        int money = MoneyMgr.Instance.Current;
        MoneyItem coin = PoolManager.Instance.GetInstance<MoneyItem>("MoneyItem");
        coin.AwardMoney = 7;
        coin.transform.position = Hero.position + new Vector3(0, -4);
        World.Step(90);
        coin.transform.position = Hero.position + new Vector3(0, 0.5f);
        Assert.True(World.StepUntil(() => !coin.gameObject.activeSelf, 30));
        // Easy keeps a wild role for every five kills.
        while (Kills < 5)
        {
            SimpleMove enemy = NextEnemy();
            World.Step(70);
            while (!enemy.IsDead) enemy.ByPitStaryIn();
        }
        int roles = InfoMgr.Instance.GetAllSaveRoles().Length;
        // The hero falls into the pit: GameOver, the results.
        Hero.position = new Vector3(-30, -9);
        Assert.True(World.StepUntil(() => Active("Account2"), 900), Logs);
        World.Step(120);
        Assert.Equal(1, ends.GameOver);
        Assert.Equal(0f, Time.timeScale);
        Assert.StartsWith(" 掉落+7", TextOf("Account2/frame/contain/Money/MoneyText"));
        Assert.Equal("+" + (MoneyMgr.Instance.Current - money), TextOf("Account2/frame/contain/Money/num"));
        Assert.Equal(roles + 1, InfoMgr.Instance.GetAllSaveRoles().Length);
        Assert.Equal("奖励崽崽：1", TextOf("Account2/frame/contain/Whelp/Text"));
        SaveRoleInfo caught = InfoMgr.Instance.GetAllSaveRoles().OrderBy(r => r.OnlyId).Last();
        AccountRole shown = Object.FindObjectsOfType<AccountRole>().Single();
        Assert.Equal(caught.Nickname, shown.Name.text);

        // Restart: refused without fuel, then the star replays.
        EnergySystemMgr.Instance.CurrentPower = 0;
        StandIn.Player.Click("Account2/frame/reStartBtn");
        World.Step(30);
        Assert.True(Active("Account2"));
        EnergySystemMgr.Instance.CurrentPower = 3;
        BaseStar played = StarMgr.Instance.CurrentStar;
        StandIn.Player.Click("Account2/frame/reStartBtn");
        Assert.True(World.StepUntil(() => StarMgr.Instance.CurrentStar != played && StarMgr.Instance.CurrentStar != null, 600), Logs);
        Assert.True(World.StepUntil(() => Player.Instance.Gaming && !Player.Instance.IsDead, 600), Logs);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Active("Account2"));
        Assert.Equal(0, Kills);
        Assert.Equal(Player.Instance.MaxHp, Player.Instance.HP);
        Assert.True(Active("Main2"));

        // The second run's results are its own; Back returns to the hub.
        Hero.position = new Vector3(-30, -9);
        Assert.True(World.StepUntil(() => Active("Account2"), 900), Logs);
        World.Step(120);
        Assert.Equal(2, ends.GameOver);
        Assert.False(Active("Account2/frame/contain/Money"));
        Assert.False(Active("Account2/frame/contain/Whelp"));
        StandIn.Player.Click("Account2/frame/backBtn");
        Assert.True(World.StepUntil(() => Active("InitialShip"), 600), Logs);
        World.Step(60);
        Assert.False(Active("Main2"));
        Assert.Null(StarMgr.Instance.CurrentStar);
        Assert.Equal(1f, Time.timeScale);
        Assert.Empty(StandIn.Player.Errors);
    }
}
