using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using VelroVia;
using Xunit;

// J10, J11, J13, J15: a quick battle on the first star, entered the way the hub's confirm leads
// into it once the loading screen is opaque (InitialShipPanelController, case Loading).
public class BattleTests
{
    /// <summary>Static state of the battle that World's reset leaves: joysticks, buffers, the thrower.</summary>
    private static void ResetBattleStatics()
    {
        const BindingFlags all = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        foreach (Type t in new[] { typeof(JoystickMgr), typeof(BuffMgr), typeof(PlayerThrowBomb), typeof(MainPanel) })
            foreach (FieldInfo f in t.GetFields(all))
            {
                object v = f.GetValue(null);
                if (v is IDictionary) ((IDictionary)v).Clear();
                else if (v is IList) ((IList)v).Clear();
                else if (v is Model.DoubleMap<Transform, Buffor>) f.SetValue(null, new Model.DoubleMap<Transform, Buffor>());
                else if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
            }
    }

    /// <summary>Boots, then opens Main2 and loads the chosen star as the hub's launch does, and lets the teleport finish.</summary>
    private static void StartBattle(DifficultyType difficulty = DifficultyType.Normal)
    {
        ResetBattleStatics();
        Log.Clear();
        UnityEngine.Debug.Sink = (t, m) => { Log.Add(Time.frameCount + " " + t + " " + m + (t == LogType.Error ? Environment.StackTrace : "")); };
        World.Boot();
        // What the Battle scene holds: the main camera, an event system and the tip banner.
        new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>().orthographic = true;
        new GameObject("EventSystem").AddComponent<EventSystem>();
        GameObject tip = new GameObject("TipUI");
        new GameObject("Text").transform.SetParent(tip.transform);
        tip.transform.Find("Text").gameObject.AddComponent<Text>().gameObject.AddComponent<Outline>();
        tip.AddComponent<TipUI>();
        Camera.main.gameObject.AddComponent<CameraFollow>();
        UIMgr.Instance.ShowUI("UiTransition");
        // The star selection's choice (J5): the first-run role goes to battle, Play or Crazy.
        InfoMgr.Instance.InBattle = InfoMgr.Instance.GetAllSaveRoles()[0].OnlyId;
        StarMgr.Instance.Difficulty = difficulty;
        UIMgr.Instance.ShowUI("Main2", () => StarMgr.Instance.LoadStar(InfoMgr.Instance.LastSelectStar));
        Assert.True(World.StepUntil(() => StarMgr.Instance.CurrentStar != null, 120), Logs);
        EventMgr.Instance.DispatchEvent(eEventType.LoadingEnd);
        Assert.True(World.StepUntil(() => Player.Instance.Gaming, 400), "the hero never landed: " + Logs);
    }

    public static System.Collections.Generic.List<string> Log = new System.Collections.Generic.List<string>();
    private static string Logs { get { return string.Join("\n", StandIn.Player.Errors) + "\n" + string.Join("\n", Log.Skip(Math.Max(0, Log.Count - 80))); } }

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
}
