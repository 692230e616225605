using System.Collections.Generic;
using System.IO;
using StandIn;
using UnityEngine;
using Xunit;

// Issue 5: the plain 2D physics, animation and audio of the engine stand-in.
public class RenderStandInTests
{
    public class Probe : MonoBehaviour
    {
        public static readonly List<string> Heard = new List<string>();
        void OnTriggerEnter2D(Collider2D c) { Heard.Add(name + " TriggerEnter " + c.name); }
        void OnTriggerExit2D(Collider2D c) { Heard.Add(name + " TriggerExit " + c.name); }
        void OnCollisionEnter2D(Collision2D c) { Heard.Add(name + " CollisionEnter " + c.gameObject.name); }
        public void OnAnimEvent() { Heard.Add(name + " OnAnimEvent " + Time.frameCount); }
        public void StarMoveEvent(int index) { Heard.Add("Star " + index); }
    }

    private static void Fresh()
    {
        string dir = Path.Combine(Path.GetTempPath(), "render-standin-tests");
        Directory.CreateDirectory(Path.Combine(dir, "Assets"));
        Player.Init(Path.Combine(dir, "Assets"), Path.Combine(dir, "persistent"));
        Physics2D.gravity = Vector2.zero;
        Probe.Heard.Clear();
    }

    [Fact]
    public void MovingBodyCrossesTriggerAndStopsAtWall()
    {
        Fresh();
        GameObject a = new GameObject("A");
        a.AddComponent<Probe>();
        a.AddComponent<CircleCollider2D>().radius = 0.5f;
        a.transform.position = new Vector3(-3, 0, 0);
        a.AddComponent<Rigidbody2D>().velocity = new Vector2(6, 0);
        GameObject t = new GameObject("T");
        t.AddComponent<Probe>();
        t.AddComponent<BoxCollider2D>().isTrigger = true;
        GameObject w = new GameObject("W");
        w.AddComponent<BoxCollider2D>().size = new Vector2(1, 4);
        w.transform.position = new Vector3(5, 0, 0);

        Player.Step(120);

        Assert.Equal(new[] { "A TriggerEnter T", "T TriggerEnter A", "A TriggerExit T", "T TriggerExit A", "A CollisionEnter W" }, Probe.Heard);
        Assert.Equal(4f, a.transform.position.x, 3);
        Assert.Single(Physics2D.OverlapPointAll(new Vector2(0, 0)));
        Assert.Equal(2, Physics2D.OverlapCircleAll(new Vector2(4.5f, 0), 0.1f).Length);
    }

    [Fact]
    public void AnimatorPlaysStateOfChangedParameterAndSendsItsEventsInUnscaledTime()
    {
        Fresh();
        string json = @"{""name"": ""Panel"", ""components"": [{""type"": ""RenderStandInTests+Probe""},
          {""type"": ""Animator"", ""updateMode"": ""UnscaledTime"",
           ""clips"": [{""name"": ""Show"", ""length"": 0.5, ""events"": [{""time"": 0.5, ""function"": ""OnAnimEvent""}]},
                      {""name"": ""Hide"", ""length"": 0.25, ""events"": [{""time"": 0.25, ""function"": ""OnAnimEvent""}]}],
           ""states"": [{""clip"": ""Show"", ""bool"": ""show"", ""value"": true}, {""clip"": ""Hide"", ""bool"": ""show"", ""value"": false}]}]}";
        GameObject panel = Object.Instantiate(PrefabLoader.Load(json, "Panel", (n, t) => null));
        Animator animator = panel.GetComponent<Animator>();
        Time.timeScale = 0;
        Player.Step(10);
        Assert.Empty(Probe.Heard);
        animator.SetBool("show", true);
        Player.Step(29);
        Assert.Empty(Probe.Heard);
        Player.Step(1);
        Assert.Single(Probe.Heard);
        Assert.True(animator.GetBool("show"));
        animator.SetBool("show", false);
        Player.Step(15);
        Assert.Equal(2, Probe.Heard.Count);
    }

    [Fact]
    public void AnimationStateScrubsBothWaysAndSendsIntArgument()
    {
        Fresh();
        string json = @"{""components"": [{""type"": ""RenderStandInTests+Probe""},
          {""type"": ""Animation"", ""default"": ""StarMove"", ""playAutomatically"": false,
           ""clips"": [{""name"": ""StarMove"", ""length"": 2, ""events"": [{""time"": 0, ""function"": ""StarMoveEvent"", ""int"": 0},
             {""time"": 1, ""function"": ""StarMoveEvent"", ""int"": 1}, {""time"": 2, ""function"": ""StarMoveEvent"", ""int"": 2}]}]}]}";
        GameObject go = Object.Instantiate(PrefabLoader.Load(json, "Stars", (n, t) => null));
        Animation anim = go.GetComponent<Animation>();
        UnityEngine.AnimationState state = anim["StarMove"];
        Assert.Equal(3, state.clip.events.Length);
        Assert.False(anim.isPlaying);
        state.time = 1.1f;
        state.speed = -1;
        anim.Play();
        Player.Step(12);
        Assert.Equal(new[] { "Star 1" }, Probe.Heard);
        state.speed = 0;
        Player.Step(5);
        Assert.True(anim.isPlaying);
        state.speed = 1;
        Player.Step(90);
        Assert.Equal(new[] { "Star 1", "Star 1", "Star 2" }, Probe.Heard);
        Assert.False(anim.isPlaying);
        Assert.Equal(0f, state.time);
    }

    [Fact]
    public void AudioSourceStopsAfterItsClip()
    {
        Fresh();
        GameObject go = new GameObject("Sound");
        AudioSource source = go.AddComponent<AudioSource>();
        source.clip = new AudioClip { name = "S_1" };
        source.Play();
        Assert.True(source.isPlaying);
        source.Pause();
        Assert.False(source.isPlaying);
        source.UnPause();
        Player.Step(61);
        Assert.False(source.isPlaying);
        source.loop = true;
        source.Play();
        Player.Step(200);
        Assert.True(source.isPlaying);
    }
}
