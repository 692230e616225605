using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Spine.Unity;
using UnityEngine;
using VelroVia;
using Xunit;

// J25: bundles through ABMgr, MobileLoader and BundleInfo, LoadMgr's loaders and ShaderMgr, on the
// bundles that CheckUpdateMgr copies to the persistent folder.
public class BundleTests
{
    private const string Ui = "assets/art/ab/prefabs/ui", Role = "assets/art/ab/prefabs/ui/alt_role",
        Skel = "assets/art/ab/skeletondata", Shaders = "assets/art/ab/shaders";

    private static bool Loaded(string path)
    {
        string file = HashUtil.Get(path) + ".ab";
        return AssetBundle.GetAllLoadedAssetBundles().Any(b => b.name == file);
    }

    /// <summary>Copies the bundles to the persistent folder and reads their table, as CheckAssets
    /// does (without the rest of the start, which may run once a process).</summary>
    internal static void StartChecked(string assets = null)
    {
        if (assets == null) World.Start();
        else Scenes.Start(assets, Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N")), null);
        // Bundles that earlier worlds of this process left loaded are not this world's.
        AssetBundle.UnloadAllAssetBundles(false);
        bool done = false;
        CheckUpdateMgr check = MonoSingleton<CheckUpdateMgr>.Instance;
        check.UPDATE_HANDLE += ok => { Assert.True(ok); MonoSingleton<ABMgr>.Instance.OnInit(null); done = true; };
        check.StartCoroutine(check.StartCheck());
        Assert.True(World.StepUntil(() => done, 600));
    }

    /// <summary>A temp copy of Assets; edit changes the lines of its bundle table.</summary>
    internal static string CopyAssets(Action<List<string>> edit)
    {
        string from = Scenes.FindAssets();
        string assets = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"), "Assets");
        foreach (string f in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
        {
            string to = Path.Combine(assets, Path.GetRelativePath(from, f));
            Directory.CreateDirectory(Path.GetDirectoryName(to));
            File.Copy(f, to);
        }
        string ini = Path.Combine(assets, "StreamingAssets", "allinfos.ini");
        List<string> lines = File.ReadAllText(ini).Split("\r\n").ToList();
        edit(lines);
        File.WriteAllText(ini, string.Join("\r\n", lines));
        return assets;
    }

    [Fact]
    public void LoadersLoadSyncAndAsyncAndIdleBundlesUnloadUnlessRetained()
    {
        StartChecked();
        // A sync load overtakes an async one of the same holder, which then gets that holder.
        Sprite third = null;
        LoadMgr.Instance.LoadUISpriteAsync("alt_role@3.png", sp => third = sp);
        Sprite role = LoadMgr.Instance.LoadUISpriteSync("alt_role@2.png");
        Assert.Equal("2.png", role.name);
        Assert.True(Loaded(Ui));

        SkeletonDataAsset whelp = null;
        LoadMgr.Instance.LoadSkeletonDataAssetAsync("Whelp1_SkeletonData", (d, info) => whelp = d);
        Assert.False(Loaded(Skel));
        Assert.True(World.StepUntil(() => whelp != null && third != null, 10));
        Assert.Equal("3.png", third.name);

        MonoSingleton<ShaderMgr>.Instance.ParseShader();
        Assert.True(World.StepUntil(() => Loaded(Shaders), 10));
        BundleInfo shaders = ABMgr.Instance.LoadBundleSync(Shaders);
        World.Step(1);
        Assert.True(shaders.Bundle.LoadAllAssets<ShaderVariantCollection>().Single().isWarmedUp);

        // Nothing keeps the Spine bundle: it unloads five seconds after it was ready. The sprite
        // holder keeps the UI bundle and ShaderMgr keeps the shaders.
        World.Step(4 * 60);
        Assert.True(Loaded(Skel));
        World.Step(2 * 60);
        Assert.False(Loaded(Skel));
        Assert.True(Loaded(Ui) && Loaded(Shaders));

        shaders.UnRetain(MonoSingleton<ShaderMgr>.Instance);
        LoadMgr.Instance.DisposeGo("alt_role");
        World.Step(2);
        Assert.False(Loaded(Shaders));
        Assert.False(Loaded(Ui));
        Assert.Empty(StandIn.Player.Errors);
        // A bundle that is not in the table loads nothing and is never complete.
        Assert.False(ABMgr.Instance.LoadBundleAsync("assets/art/ab/none", info => { }).IsComplete);
    }

    [Fact]
    public void DependenciesLoadFirstAndStayWhileTheirDependentIsLoaded()
    {
        // A copy of Assets whose table gives the UI bundle and the alt_role bundle a dependency on
        // the Spine bundle.
        string assets = CopyAssets(lines =>
        {
            foreach (string path in new[] { Ui, Role })
            {
                int at = lines.IndexOf(path) + 2;
                lines[at] = "1";
                lines.Insert(at + 1, HashUtil.Get(Skel) + ".ab");
            }
        });
        StartChecked(assets);

        Sprite got = null;
        var order = new List<string>();
        LoadMgr.Instance.LoadUISpriteAsync("alt_role@3.png", sp => got = sp);
        World.StepUntil(() =>
        {
            foreach (string p in new[] { Skel, Role }) if (Loaded(p) && !order.Contains(p)) order.Add(p);
            return got != null;
        }, 20);
        Assert.Equal("3.png", got.name);
        Assert.Equal(new[] { Skel, Role }, order);

        // The holder keeps alt_role, and alt_role keeps its dependency past its idle time.
        World.Step(6 * 60);
        Assert.True(Loaded(Skel));
        LoadMgr.Instance.DisposeGo("alt_role");
        World.Step(3);
        Assert.False(Loaded(Role) || Loaded(Skel));

        LoadMgr.Instance.LoadUISpriteSync("alt_star@1.png");
        Assert.True(Loaded(Ui) && Loaded(Skel));
        Assert.Empty(StandIn.Player.Errors);
    }
}
