using UnityEngine;
using VelroVia;
using Xunit;

// Issue 5 and J11: a pooled bomb's fuse runs out and its explosion finds what is in range through
// Physics2D.OverlapCircleAll; the targets' own ByExplosion runs, the explode animation ends it.
public class ExplosionTests
{
    private static Transform Barrier(string name, float x)
    {
        GameObject go = new GameObject(name);
        go.layer = LayerMask.NameToLayer("Floor");
        go.transform.position = new Vector3(x, 0);
        go.AddComponent<BoxCollider2D>().size = Vector2.one;
        go.AddComponent<BaseSceneItem>().ItemType = SceneItemType.Barrier;
        return go.transform;
    }

    [Fact]
    public void ThrownBombExplodesAndShakesOnlyTheBarrierInRange()
    {
        // Bundles read where the boot scene would have copied them (a second boot in one process
        // would meet the talent tables that the first one filled).
        World.Start();
        MonoSingleton<ABMgr>.Instance.OnInit(ABPathTools.StreamingAssesPath() + "/");
        // allinfos.ini lists no dependencies yet, so the bundles that the pool list's prefabs come
        // from are loaded first, as MobileLoader would load listed dependencies.
        MonoSingleton<ABMgr>.Instance.LoadBundleSync(ABPathTools.PrefabsABPath().TrimEnd('/'));
        MonoSingleton<ABMgr>.Instance.LoadBundleSync(ABPathTools.SkeletondataPath().TrimEnd('/'));
        MonoSingleton<PoolManager>.Instance.InitPool("BombPoolList");

        Transform near = Barrier("Near", 6.5f);
        Transform far = Barrier("Far", -2f);
        // On its way, an object on layer 11 (its index holds the Player layer's bits): no target.
        Barrier("Other", 3f).gameObject.layer = 11;
        // As PlayerThrowBomb throws: from the pool by the bomb type's name.
        GameObject go = MonoSingleton<PoolManager>.Instance.GetInstance(BombType.DizzinessBomb.ToString());
        go.transform.position = Vector3.zero;
        BaseBomb bomb = go.GetComponent<BaseBomb>();
        bomb.ThrowBomb(Vector2.right, "Hero", null, 10, null, false);

        // It flies 5 units (one frame over) and its 2 s fuse runs out there: range 3 reaches 6.5, not -2.
        Assert.True(World.StepUntil(() => !go.activeSelf, 150));
        Assert.InRange(bomb.transform.position.x, 5f, 5.3f);
        Assert.True(ShakeObj.Tf4Tweeners.ContainsKey(near));
        Assert.False(ShakeObj.Tf4Tweeners.ContainsKey(far));
        World.Step(10);
        Assert.NotEqual(Vector3.one, near.localScale);
        Assert.Equal(Vector3.one, far.localScale);

        // The explode animation (0.5 s) completes and puts the explosion back.
        GameObject explode = StandIn.Player.FindPath("BombPoolList/Explode_DizzinessBombPool/Explode_DizzinessBomb");
        Assert.NotNull(explode);
        Assert.True(World.StepUntil(() => !explode.activeSelf, 60));
        Assert.Empty(StandIn.Player.Errors);
    }
}
