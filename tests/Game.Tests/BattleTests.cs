using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using VelroVia;
using Xunit;

// J10, J11, J13, J15 (with J7's collection from Pause): a quick battle on the first star, entered
// the way the hub's confirm leads into it once the loading screen is opaque
// (InitialShipPanelController, case Loading).
public class BattleTests
{
    /// <summary>Boots, then opens Main2 and loads the chosen star as the hub's launch does, and lets the teleport finish.</summary>
    internal static void StartBattle(DifficultyType difficulty = DifficultyType.Normal, StarType star = StarType.Def)
    {
        World.Boot();
        // Another star: unlocked and chosen as the star selection does (J5).
        if (star != StarType.Def)
        {
            InfoMgr.Instance.UnlockStars.Add((int)star);
            InfoMgr.Instance.LastSelectStar = star;
        }
        // What the Battle scene holds: the main camera, an event system and the tip banner.
        Scenes.Cameras();
        Scenes.View("TipUI");
        Camera.main.gameObject.AddComponent<CameraFollow>();
        // Its Start makes the HUD manager (the Battle scene starts with it, before any view).
        World.Step();
        UIMgr.Instance.ShowUI("UiTransition");
        // The loading screen's fades (SceneUp opens it with the scene): the results' Back and Restart go through them.
        UIMgr.Instance.ShowUI("Loading");
        // The star selection's choice (J5): the first-run role goes to battle, Play or Crazy.
        InfoMgr.Instance.InBattle = InfoMgr.Instance.GetAllSaveRoles()[0].OnlyId;
        StarMgr.Instance.Difficulty = difficulty;
        UIMgr.Instance.ShowUI("Main2", () => StarMgr.Instance.LoadStar(InfoMgr.Instance.LastSelectStar));
        Assert.True(World.StepUntil(() => StarMgr.Instance.CurrentStar != null, 120), Logs);
        EventMgr.Instance.DispatchEvent(eEventType.LoadingEnd);
        Assert.True(World.StepUntil(() => Player.Instance.Gaming, 400), "the hero never landed: " + Logs);
    }

    private static string Logs { get { return string.Join("\n", StandIn.Player.Errors); } }

    private static Transform Hero { get { return RoleMgr.Instance.CurrentPlyer; } }

    [Fact]
    public void J10_QuickBattleLoadsTheStarAndMapAndTheHeroMovesWithTheJoystick()
    {
        StartBattle();
        Assert.Empty(StandIn.Player.Errors);
        BaseStar star = StarMgr.Instance.CurrentStar;
        Assert.IsType<FruitStar>(star);
        Assert.IsType<FruitMap1>(star.CurrentMap);
        Assert.Single(star.CurrentMap.EnemyPoints);
        Assert.Same(Hero, CameraFollow.Instance.Target);
        SaveRoleInfo role = InfoMgr.Instance.GetSaveRoleFromOnlyId(InfoMgr.Instance.InBattle);
        Assert.Equal(role.HP, Player.Instance.HP);
        Assert.Equal(role.Nickname, StandIn.Player.FindPath("Main2/Info/name").GetComponent<Text>().text);
        Assert.Equal(role.HP.ToString(), StandIn.Player.FindPath("Main2/Info/hp/Text").GetComponent<Text>().text);
        Assert.Equal(BombMgr.GetNames(role.Bomb), StandIn.Player.FindPath("Main2/Bomb/name").GetComponent<Text>().text);
        Assert.Contains("/" + Singleton<TaskMgr>.Instance.MaxCount, StandIn.Player.FindPath("Main2/show").GetComponent<Text>().text);

        Vector3 start = Hero.position;
        StandIn.Player.SetAxis("Horizontal", 1);
        World.Step(180);
        StandIn.Player.SetAxis("Horizontal", 0);
        Assert.True(Hero.position.x - start.x > 2, "the hero did not walk right: " + Hero.position);
        // The camera follows at its offset.
        World.Step(120);
        Assert.True(Mathf.Abs(Camera.main.transform.position.x - Hero.position.x) < 1.5f);
        Assert.Empty(StandIn.Player.Errors);
    }

    private static BaseBomb ThrowAt(BombType type, Vector3 from, Vector2 dir, TalentData[] talents = null)
    {
        // As an enemy throws (SimpleMove.ThrowBomb): from the pool, by another owner's name.
        BaseBomb bomb = PoolManager.Instance.GetInstance<BaseBomb>(type.ToString());
        bomb.transform.position = from;
        bomb.ThrowBomb(dir, "Role", null, 10, talents, true);
        return bomb;
    }

    private static Move HeroMove { get { return Hero.GetComponent<Move>(); } }

    [Fact]
    public void J11_TheAttackJoystickAimsAndThrowsWithACooldownAndThreeBullets()
    {
        StartBattle();
        PlayerThrowBomb thrower = PlayerThrowBomb.Instance;
        Assert.Equal(3, thrower.BulletQuantity);
        // The first-run role's bomb is random; a flying one, as a swap pickup gives it.
        EventMgr.Instance.DispatchEvent(eEventType.CatchBomb, BombType.ElasticBomb.ToString());
        World.Step(40);
        StandIn.Player.Drag("Main2/Attack", 100, 0);
        Assert.Equal(2, thrower.BulletQuantity);
        BaseBomb bomb = UnityEngine.Object.FindObjectsOfType<BaseBomb>().Single(b => b.BombManName == "Player");
        Assert.Equal(BombMgr.CurrentBomb, bomb.CurrentType());
        float x = bomb.transform.position.x;
        World.Step(5);
        Assert.True(bomb.transform.position.x > x, "the bomb does not fly along the aim");
        // Within the cooldown a second release throws nothing.
        StandIn.Player.Drag("Main2/Attack", 0, 100);
        Assert.Equal(2, thrower.BulletQuantity);
        // The charge refills the bullets, at most three.
        World.Step(300);
        Assert.Equal(3, thrower.BulletQuantity);
        Assert.Empty(StandIn.Player.Errors);
    }

    [Fact]
    public void J11_CrazyChargesAndThrowsWhileAiming()
    {
        StartBattle(DifficultyType.Crazy);
        EventMgr.Instance.DispatchEvent(eEventType.CatchBomb, BombType.ElasticBomb.ToString());
        World.Step(60);
        int before = UnityEngine.Object.FindObjectsOfType<BaseBomb>().Count(b => b.BombManName == "Player");
        // Holding the aim slows the hero and throws each time the charge is full.
        StandIn.Player.PointerDown("Main2/Attack");
        StandIn.Player.Drag("Main2/Attack", 60, 60, 60, 1);
        Assert.True(UnityEngine.Object.FindObjectsOfType<BaseBomb>().Count(b => b.BombManName == "Player") > before);
        Assert.Empty(StandIn.Player.Errors);
    }

    [Fact]
    public void J11_EachBombFollowsItsRuleAndExplodesFromThePool()
    {
        StartBattle();
        Vector3 h = Hero.position + new Vector3(0, 0.5f);
        int hp = Player.Instance.HP;

        // PengPeng stops on contact and goes off at once; the blast hurts and stuns the hero.
        BaseBomb peng = ThrowAt(BombType.PengPengBomb, h + new Vector3(3, 0), Vector2.left);
        Assert.True(World.StepUntil(() => !peng.gameObject.activeSelf, 40), Logs);
        // It stopped on the hero's own body, the skeleton: a crit (1.5 times the damage).
        Assert.Same(HeroMove.Anim.transform, peng.TriggerWelp);
        Assert.Equal(hp - BombMgr.MathDamage(10, 0, true, 0), Player.Instance.HP);
        Assert.True(HeroMove.Buffs.ContainsKey(BuffType.Dizziness) && HeroMove.Buffs.ContainsKey(BuffType.Invincible));
        Assert.True(HeroMove.OutOfControl);
        Assert.True(World.StepUntil(() => !HeroMove.Buffs.ContainsKey(BuffType.Invincible), 200));

        // Dizziness stops on the hero and goes off half a second later.
        BaseBomb dizzy = ThrowAt(BombType.DizzinessBomb, h + new Vector3(3, 0), Vector2.left);
        World.Step(30);
        Assert.True(dizzy.gameObject.activeSelf);
        Vector3 stopped = dizzy.transform.position;
        World.Step(5);
        Assert.Equal(stopped, dizzy.transform.position);
        Assert.True(World.StepUntil(() => !dizzy.gameObject.activeSelf, 40));
        Assert.True(HeroMove.Buffs.ContainsKey(BuffType.Dizziness));
        Assert.True(World.StepUntil(() => !HeroMove.Buffs.ContainsKey(BuffType.Invincible), 200));

        // Viscidity sticks to the hero and goes with him.
        BaseBomb sticky = ThrowAt(BombType.ViscidityBomb, h + new Vector3(3, 0), Vector2.left);
        Assert.True(World.StepUntil(() => sticky.transform.parent == HeroMove.Anim.transform, 40));
        Assert.True(World.StepUntil(() => !sticky.gameObject.activeSelf, 60));

        // Elastic bounces back off a wall at 60% of its speed.
        BaseBomb elastic = ThrowAt(BombType.ElasticBomb, new Vector3(-38, 0), Vector2.left);
        World.Step(45);
        float ex = elastic.transform.position.x;
        World.Step(5);
        Assert.True(elastic.transform.position.x > ex, "the elastic bomb did not bounce");
        Assert.Equal(elastic.FlightSpeedEnemy * 0.6f, elastic.FlightSpeed_P, 3);

        // Airflow goes off in the hero's hand and turns another owner's bomb back to him.
        World.Step(120);
        BaseBomb incoming = ThrowAt(BombType.DizzinessBomb, Hero.position + PlayerThrowBomb.Instance.Offset + new Vector3(2, 0), Vector2.left);
        EventMgr.Instance.DispatchEvent(eEventType.CatchBomb, BombType.AirflowBomb.ToString());
        Assert.Equal(BombType.AirflowBomb, PlayerThrowBomb.Instance.Bomb);
        StandIn.Player.Drag("Main2/Attack", 100, 0);
        Assert.Equal("Player", incoming.BombManName);

        // Talents: a wider blast and crits; the pooled bomb thrown again without talents has neither.
        BaseBomb big = ThrowAt(BombType.ElasticBomb, h + new Vector3(0, 20), Vector2.up, new[] { new TalentData(TalentType.ExplodeRange, 1), new TalentData(TalentType.IncreaseCrit, 1) });
        Assert.True(big.ExplodeRange_P > big.ExplodeRange);
        Assert.True(BombMgr.MathDamage(100, 0, true, big.IncreaseCritRate) > 150);
        Assert.True(World.StepUntil(() => !big.gameObject.activeSelf, 150));
        Assert.Same(big, ThrowAt(BombType.ElasticBomb, h + new Vector3(0, 20), Vector2.up));
        Assert.Equal(0f, big.IncreaseCritRate);
        Assert.Equal(1f, big.TalentExplodeRangeRate);
        Assert.Empty(StandIn.Player.Errors);
    }

    [Fact]
    public void J13_CoinsHealItemsBombSwapMarshPitAndTalents()
    {
        StartBattle();
        // A coin dropped on the hero (as a dying enemy drops one) is picked up: wallet, HUD count.
        int money = MoneyMgr.Instance.Current;
        MoneyItem coin = PoolManager.Instance.GetInstance<MoneyItem>("MoneyItem");
        coin.AwardMoney = 7;
        coin.transform.position = Hero.position + new Vector3(0, -4);
        // It pops out, grows in, settles; then the hero stands on it.
        World.Step(90);
        Assert.True(coin.gameObject.activeSelf);
        coin.transform.position = Hero.position + new Vector3(0, 0.5f);
        Assert.True(World.StepUntil(() => !coin.gameObject.activeSelf, 30), Logs);
        Assert.Equal(money + 7, MoneyMgr.Instance.Current);

        // The map's heal item (Recover) heals half the max HP when the hurt hero walks onto it.
        HeroMove.Injured(60);
        int hurt = Player.Instance.HP;
        StandIn.Player.SetAxis("Vertical", 1);
        Assert.True(World.StepUntil(() => Player.Instance.HP > hurt, 400), "the hero never reached the heal item at " + Hero.position);
        StandIn.Player.SetAxis("Vertical", 0);
        Assert.Equal(Mathf.Min(Player.Instance.MaxHp, hurt + Mathf.CeilToInt(Player.Instance.MaxHp * 0.5f)), Player.Instance.HP);
        // An enemy's heal drop (Recover1) too.
        HeroMove.Injured(60);
        hurt = Player.Instance.HP;
        GameObject drop = PoolManager.Instance.GetInstance("RecoverItem2");
        drop.transform.position = Hero.position;
        Assert.True(World.StepUntil(() => !drop.activeSelf, 30));
        Assert.True(Player.Instance.HP > hurt);

        // The bomb-swap pickup gives its bomb and takes the hero's.
        BombType had = BombMgr.CurrentBomb;
        SkillItem skill;
        Assert.True(BombMgr.GetRandomSkillItem(out skill));
        BombType offered = skill.Bomb;
        // At the hero's feet (his body, not his skeleton's hit box).
        skill.transform.position = Hero.position + new Vector3(0, -0.45f);
        Assert.True(World.StepUntil(() => BombMgr.CurrentBomb == offered, 30));
        Assert.Equal(offered, PlayerThrowBomb.Instance.Bomb);
        Assert.Equal(had, skill.Bomb);
        // Its icon still pulses from its own size to 4 (one tween, not one more a swap).
        Transform icon = skill.transform.Find("icon");
        float least = 4;
        for (int i = 0; i < 60; i++, World.Step()) least = Mathf.Min(least, icon.localScale.x);
        Assert.True(least < 1.1f, "the icon pulses from " + least);

        // The marsh slows; a bomb that falls into the pit is gone.
        Hero.position = new Vector3(-37, 0);
        World.Step(3);
        Assert.True(HeroMove.Buffs.ContainsKey(BuffType.SlowDown));
        BaseBomb lost = ThrowAt(BombType.ElasticBomb, new Vector3(-30, -6), Vector2.down);
        Assert.True(World.StepUntil(() => !lost.gameObject.activeSelf, 40));
        Assert.True(lost.ExplodeTime_P > 0.7f, "the bomb exploded instead of falling");

        // Talents on the hero: a shield that takes a whole blast, rebirth; then a smaller hero.
        SaveRoleInfo role = InfoMgr.Instance.GetSaveRoleFromOnlyId(InfoMgr.Instance.InBattle);
        PropertyInfo talents = typeof(SaveRoleInfo).GetProperty("TalentDatas");
        talents.SetValue(role, new[] { new TalentData(TalentType.Shield, 1), new TalentData(TalentType.Rebirth, 1) });
        TalentMgr.ChangeTalent(role);
        Assert.True(HeroMove.HaveShield && HeroMove.ShieldObj.activeSelf);
        Assert.True(HeroMove.CanRebirth);
        int hp = Player.Instance.HP;
        BaseBomb shielded = ThrowAt(BombType.PengPengBomb, Hero.position + new Vector3(3, 1), Vector2.left);
        Assert.True(World.StepUntil(() => !shielded.gameObject.activeSelf, 40));
        Assert.Equal(hp, Player.Instance.HP);
        Assert.False(HeroMove.HaveShield);
        talents.SetValue(role, new[] { new TalentData(TalentType.Smaller, 1) });
        TalentMgr.ChangeTalent(role);
        Assert.True(Mathf.Abs(Hero.localScale.y) < 1);
        Assert.False(HeroMove.CanRebirth);
        // A missing talent compares equal to null.
        TalentData none = null;
        Assert.True(none == null);
        Assert.Empty(StandIn.Player.Errors);
    }

    private static GameObject PauseFade { get { return StandIn.Player.FindPath("Main2").transform.Find("PauseFade").gameObject; } }

    [Fact]
    public void J15_PauseStopsTimeAndReturnCountsDownAndResumes()
    {
        StartBattle();
        StandIn.Player.Click("Main2/Pause_Btn");
        Assert.Equal(0f, Time.timeScale);
        Assert.True(World.StepUntil(() => StandIn.Player.FindPath("Pause") != null && StandIn.Player.FindPath("Pause").activeInHierarchy, 200), Logs);
        Vector3 at = Hero.position;
        StandIn.Player.SetAxis("Horizontal", 1);
        World.Step(60);
        StandIn.Player.SetAxis("Horizontal", 0);
        Assert.Equal(at, Hero.position);

        bool music = SoundMgr.Instance.MusicMute, sound = SoundMgr.Instance.SoundMute;
        StandIn.Player.Click("Pause/music");
        StandIn.Player.Click("Pause/sound");
        World.Step(30);
        Assert.Equal(!music, SoundMgr.Instance.MusicMute);
        Assert.Equal(!sound, SoundMgr.Instance.SoundMute);

        // The collection opens above the pause view, and its Return comes back to it.
        StandIn.Player.Click("Pause/IllustrationsBtn");
        Assert.True(World.StepUntil(() => StandIn.Player.FindPath("Illustrations/ReturnBtn") != null, 300), Logs);
        World.Step(30);
        Assert.True(World.OnTop("Illustrations/ReturnBtn", "Illustrations"));
        StandIn.Player.Click("Illustrations/ReturnBtn");
        Assert.True(World.StepUntil(() => StandIn.Player.FindPath("Illustrations") == null, 120), Logs);
        Assert.True(World.StepUntil(() => World.OnTop("Pause/ReturnBtn", "Pause"), 120));

        StandIn.Player.Click("Pause/ReturnBtn");
        Assert.True(World.StepUntil(() => PauseFade.activeInHierarchy, 200), Logs);
        Assert.Equal("3", PauseFade.GetComponentInChildren<Text>(true).text);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(World.StepUntil(() => Time.timeScale == 1f, 240));
        Assert.False(StandIn.Player.AllObjects().Single(g => g.GetComponent<PausePanel>() != null).activeInHierarchy);
        Assert.False(PauseFade.activeInHierarchy);
        Assert.Empty(StandIn.Player.Errors);
    }
}
