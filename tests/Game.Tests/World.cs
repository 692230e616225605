using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using VelroVia;
using Xunit;

/// <summary>
/// Starts the engine stand-in on the project's own Assets with a fresh persistent folder and the
/// host's scene builder, as the host does, and as a new process sees the game: its static state
/// (static classes, Singleton / BaseMgr / MonoSingleton instances) back at its initial values. The
/// boot's managers are meant to start once a process (TalentMgr.Init, BombMgr.Init and
/// CompoundMgr.Init add keys), so every test starts from here.
/// </summary>
public static class World
{
    public static string Persistent { get; private set; }

    public static void Start(string scene = null, string persistent = null, string assets = null)
    {
        ResetStatics();
        Persistent = persistent ?? Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Scenes.Start(assets ?? Scenes.FindAssets(), Persistent, scene);
    }

    /// <summary>Runs the boot scene until InfoMgr's callback asks for the title scene.</summary>
    public static void Boot(string persistent = null)
    {
        Start("CheckUpdate", persistent);
        Assert.True(StepUntil(() => SceneManager.GetActiveScene().name != "CheckUpdate", 600), "the boot never left CheckUpdate: " + string.Join("\n", StandIn.Player.Errors));
    }

    /// <summary>Boots and, as a player, waits out the title's guard and taps start until the Battle scene loads.</summary>
    public static void ToBattleScene(string persistent = null)
    {
        Start("CheckUpdate", persistent);
        Assert.True(StepUntil(() => StandIn.Player.FindPath("StartScene/StartBtn") != null, 900), string.Join("\n", StandIn.Player.Errors));
        Step(70);
        StandIn.Player.Click("StartScene/StartBtn");
        Assert.True(StepUntil(() => SceneManager.GetActiveScene().name == "Battle", 300));
    }

    /// <summary>Whether a finger on the object's centre touches the view first (the topmost raycast target there is inside it).</summary>
    public static bool OnTop(string path, string view)
    {
        UnityEngine.Vector3 p = StandIn.Player.FindPath(path).transform.position;
        List<RaycastResult> hits = new List<RaycastResult>();
        EventSystem.current.RaycastAll(new PointerEventData(EventSystem.current) { position = new UnityEngine.Vector2(p.x, p.y) }, hits);
        return hits.Count > 0 && hits[0].gameObject.transform.IsChildOf(StandIn.Player.FindPath(view).transform);
    }

    /// <summary>Runs frames of 1/60 s.</summary>
    public static void Step(int frames = 1) { StandIn.Player.Step(frames); }

    public static bool StepUntil(Func<bool> condition, int maxFrames = 3000) { return StandIn.Player.StepUntil(condition, maxFrames); }

    /// <summary>Static classes whose state the boot, the battle (joysticks, buffers, the thrower) and the hub's screens build.</summary>
    private static readonly Type[] StaticState = { typeof(TalentMgr), typeof(BombMgr), typeof(StarMgr), typeof(HpSliderUi),
        typeof(DialogBoxPanel), typeof(ShowRoleInfoPanelController), typeof(BaseDragRole),
        typeof(JoystickMgr), typeof(BuffMgr), typeof(PlayerThrowBomb), typeof(MainPanel) };

    private static void ResetStatics()
    {
        const BindingFlags all = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        Assembly game = typeof(InfoMgr).Assembly;
        foreach (Type t in StaticState)
            foreach (FieldInfo f in t.GetFields(all))
            {
                // Their initializers ran once: collections are emptied, plain values and events reset.
                object v = f.GetValue(null);
                if (v is IDictionary) ((IDictionary)v).Clear();
                else if (v is IList && !((IList)v).IsFixedSize) ((IList)v).Clear();
                else if (v is Model.DoubleMap<UnityEngine.Transform, Buffor>) ((Model.DoubleMap<UnityEngine.Transform, Buffor>)v).Clear();
                else if (!f.IsLiteral && !f.IsInitOnly && (f.FieldType.IsValueType || f.FieldType.IsArray || typeof(Delegate).IsAssignableFrom(f.FieldType)))
                    f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
            }
        // The singleton bases closed over each game type hold its instance.
        foreach (Type t in game.GetTypes())
            for (Type b = t.BaseType; b != null; b = b.BaseType)
                if (b.IsGenericType && b.Assembly == game && !b.ContainsGenericParameters) Clear(b, all);
        // Singletons of their own.
        foreach (Type t in new[] { typeof(MoneyMgr), typeof(UIManager) })
            t.GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
    }

    private static void Clear(Type t, BindingFlags all)
    {
        foreach (FieldInfo f in t.GetFields(all))
            if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
    }
}
