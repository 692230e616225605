using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using VelroVia;
using Xunit;

// Issue 6 through the game's code: DOTween's yoyo and callbacks on ButtonClickAnim (J10's buttons),
// Spine's Complete ending the enemy spawn portal (Appear, as EnemyMgr.GenerateEnemy uses it).
public class TweenSpineTests
{
    [Fact]
    public void AnimatedButtonPulsesAndRunsItsListenerWhenThePressHasPlayedBack()
    {
        World.Start();
        GameObject canvas = new GameObject("Canvas");
        canvas.AddComponent<RectTransform>();
        canvas.AddComponent<Canvas>();
        GameObject go = new GameObject("Go");
        go.AddComponent<RectTransform>();
        go.transform.SetParent(canvas.transform, false);
        int calls = 0;
        go.AddComponent<Button>().AddAnimListener(() => calls++, ButtonClickAnim.ButtonIdleAnimType.Normal1, ButtonClickAnim.ButtonClickAnimType.Normal, 0);
        Assert.NotNull(go.GetComponent<UnityEngine.EventSystems.EventTrigger>());

        // The idle pulse: 0.75 s out to (1.07, 0.98), 0.75 s back, forever.
        World.Step(45);
        Assert.InRange(go.transform.localScale.x, 1.06f, 1.071f);
        Assert.InRange(go.transform.localScale.y, 0.979f, 0.99f);
        World.Step(45);
        Assert.InRange(go.transform.localScale.x, 0.999f, 1.01f);
        World.Step(45);
        Assert.True(go.transform.localScale.x > 1.06f);

        // Press: squashes to 0.8 in 0.1 s; the listener waits until the release has played it back.
        StandIn.Player.PointerDown("Canvas/Go");
        World.Step(6);
        Assert.InRange(go.transform.localScale.x, 0.79f, 0.81f);
        StandIn.Player.PointerUp(null);
        Assert.Equal(0, calls);
        World.Step(3);
        Assert.Equal(0, calls);
        Assert.True(World.StepUntil(() => calls == 1, 10));

        // The click tween is kept, so a second press restarts it and runs the listener again.
        StandIn.Player.Click("Canvas/Go");
        Assert.True(World.StepUntil(() => calls == 2, 10));
        World.Step(30);
        Assert.Equal(2, calls);

        // A later call on the button, which has its ButtonClickAnim now, sets the new listener.
        int later = 0;
        go.GetComponent<Button>().AddAnimListener(() => later++, ButtonClickAnim.ButtonIdleAnimType.Normal1, ButtonClickAnim.ButtonClickAnimType.Normal, 0);
        StandIn.Player.Click("Canvas/Go");
        Assert.True(World.StepUntil(() => later == 1, 10));
        Assert.Equal(2, calls);
        Assert.Empty(StandIn.Player.Errors);
    }

    [Fact]
    public void SpawnPortalWaitsItsDelayAndEndsOnTheSpineComplete()
    {
        // The boot scene copies the bundles and reads their table, then moves on to the title.
        World.Start("CheckUpdate");
        Assert.True(World.StepUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "StartScene", 600));
        GameObject go = MonoSingleton<LoadMgr>.Instance.LoadGameObject("Appear");
        int calls = 0;
        go.GetComponent<Appear>().StartAppear(() => calls++, 2);
        SkeletonAnimation anim = go.transform.Find("appear").GetComponent<SkeletonAnimation>();

        World.Step(110);
        Assert.False(anim.gameObject.activeSelf);
        World.Step(40);
        Assert.True(anim.gameObject.activeSelf);
        Assert.Equal("chuansong2", anim.AnimationName);
        Assert.Equal(0, calls);

        Assert.True(World.StepUntil(() => calls > 0, 40));
        World.Step(2);
        Assert.Equal(1, calls);
        Assert.True(go == null);
        Assert.Empty(StandIn.Player.Errors);
    }
}
