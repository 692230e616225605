using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using VelroVia;
using Xunit;

// J26: PoolManager's pools from a pool list in a bundle, and PoolMgr's object pools reused by
// TimerMgr, MessageMgr and UIMgr.
public class PoolTests
{
    private const string ListBundle = "assets/art/ab/prefabs/testpools";

    public class PoolView : BaseView
    {
        protected override BaseViewController CreateController() { return null; }
    }

    private class Receiver : IMsgReceiver
    {
        public readonly List<string> Got = new List<string>();
        public ushort[] MsgIds { get { return new ushort[] { 9 }; } }
        public void ReceiveMsg(MsgPackage msg) { Got.Add(Encoding.UTF8.GetString(msg.Datas)); }
    }

    /// <summary>A copy of Assets with a pool list bundle of its own (prefabs/TestPools: the list and
    /// its Ball prefab) and two small views in the UI bundle.</summary>
    private static string Assets()
    {
        string[] files = { "Art/ab/prefabs/TestPools/Ball.prefab", "Art/ab/prefabs/TestPools/TestPools.asset" };
        string[] views = { "Art/ab/prefabs/ui/PoolViewA.prefab", "Art/ab/prefabs/ui/PoolViewB.prefab" };
        string assets = BundleTests.CopyAssets(lines =>
        {
            string name = HashUtil.Get(ListBundle) + ".ab";
            lines.InsertRange(lines.Count - 1, new[] { name, "testpools", ListBundle, "0", "0", "#" });
        });
        Directory.CreateDirectory(Path.Combine(assets, "Art/ab/prefabs/TestPools"));
        File.WriteAllText(Path.Combine(assets, files[0]), "{\"name\": \"Ball\", \"components\": []}");
        File.WriteAllText(Path.Combine(assets, files[1]),
            "{\"type\": \"GameObjectPoolList\", \"poolList\": [{\"prefab\": \"asset:Ball\", \"maxAmount\": 2}]}");
        string sa = Path.Combine(assets, "StreamingAssets");
        File.WriteAllText(Path.Combine(sa, HashUtil.Get(ListBundle) + ".ab"), string.Join("\n", files) + "\n");
        foreach (string v in views)
        {
            string key = Path.GetFileNameWithoutExtension(v);
            File.WriteAllText(Path.Combine(assets, v), "{\"name\": \"" + key + "\", \"components\": [{\"type\": \"RectTransform\"}, " +
                "{\"type\": \"PoolTests+PoolView\", \"viewKey\": \"" + key + "\"}]}");
            File.AppendAllText(Path.Combine(sa, HashUtil.Get("assets/art/ab/prefabs/ui") + ".ab"), v + "\n");
        }
        return assets;
    }

    [Fact]
    public void PoolManagerBuildsPoolsFromTheirListReusesAndDisposesThem()
    {
        BundleTests.StartChecked(Assets());
        PoolManager pools = MonoSingleton<PoolManager>.Instance;
        pools.InitPool("TestPools");
        Transform ballPool = GameObject.Find("TestPools").transform.Find("BallPool");
        Assert.Equal(1, ballPool.childCount);
        Assert.False(ballPool.GetChild(0).gameObject.activeSelf);

        // The hidden first instance is handed out, then a new one; past maxAmount the oldest goes.
        GameObject a = pools.GetInstance("Ball");
        Assert.Same(ballPool.GetChild(0).gameObject, a);
        Assert.True(a.activeSelf);
        GameObject b = pools.GetInstance("Ball");
        Assert.NotSame(a, b);
        b.SetActive(false);
        Assert.Same(b, pools.GetInstance("Ball"));
        GameObject c = pools.GetInstance<Transform>("Ball").gameObject;
        World.Step(1);
        Assert.True(a == null);
        Assert.Equal(new[] { b, c }, new[] { ballPool.GetChild(0).gameObject, ballPool.GetChild(1).gameObject });
        Assert.Null(pools.GetInstance("Nothing"));

        // The pools' parent keeps the list's bundle loaded until the pools are disposed.
        World.Step(6 * 60);
        Assert.True(BundleInfoLoaded());
        pools.DisposePool("TestPools");
        World.Step(2);
        Assert.True(b == null && c == null);
        Assert.Null(GameObject.Find("TestPools"));
        Assert.Null(pools.GetInstance("Ball"));
        Assert.False(BundleInfoLoaded());
        Assert.Empty(StandIn.Player.Errors);
    }

    private static bool BundleInfoLoaded()
    {
        string file = HashUtil.Get(ListBundle) + ".ab";
        foreach (AssetBundle ab in AssetBundle.GetAllLoadedAssetBundles()) if (ab.name == file) return true;
        return false;
    }

    [Fact]
    public void PoolMgrReusesTimerDataMessagesAndUILoadingData()
    {
        BundleTests.StartChecked(Assets());

        // A finished timer's data is handed to the next timer, which starts afresh.
        int first = 0, second = 0;
        TimerData t1 = MonoSingleton<TimerMgr>.Instance.AddTimer(100, 1, () => first++);
        World.Step(8);
        Assert.Equal(1, first);
        TimerData t2 = MonoSingleton<TimerMgr>.Instance.AddTimer(100, 1, () => second++);
        Assert.Same(t1, t2);
        World.Step(5);
        Assert.Equal(0, second);
        World.Step(1);
        Assert.Equal(1, second);

        // A package that MessageMgr has dispatched is handed out again for the next message.
        Receiver r = new Receiver();
        MessageMgr.Instance.RegistEvent(r);
        MsgPackage p1 = PoolMgr.Instance.Get_MsgPackage(9, Encoding.UTF8.GetBytes("one"));
        MessageMgr.Instance.ReceiveMsg(p1);
        MsgPackage p2 = PoolMgr.Instance.Get_MsgPackage(9, Encoding.UTF8.GetBytes("two"));
        Assert.Same(p1, p2);
        MessageMgr.Instance.ReceiveMsg(p2);
        Assert.Equal(new[] { "one", "two" }, r.Got);
        MessageMgr.Instance.UnRegistEvent(r);

        // UIMgr queues each view request as pooled loading data; the second request reuses the
        // first one's and still waits for its own view.
        var shown = new List<string>();
        MonoSingleton<UIMgr>.Instance.ShowUI("PoolViewA", () => shown.Add("A"));
        Assert.True(World.StepUntil(() => shown.Count == 1, 30));
        MonoSingleton<UIMgr>.Instance.ShowUI("PoolViewB", () => shown.Add("B"));
        Assert.True(World.StepUntil(() => shown.Count == 2, 30));
        Assert.Equal(new[] { "A", "B" }, shown);
        Assert.True(GameObject.Find("PoolViewB").activeInHierarchy);
        Assert.Empty(StandIn.Player.Errors);
    }
}
