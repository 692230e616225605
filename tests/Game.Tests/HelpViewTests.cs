using UnityEngine;
using VelroVia;
using Xunit;

// Issue 4 and J9: a view prefab loaded through UIMgr.ShowUI from the UI bundle (J25) takes a click
// through the event system; Help's Return closes it behind the transition view.
public class HelpViewTests
{
    [Fact]
    public void HelpOpensFromItsBundleAndReturnClosesItBehindTheTransition()
    {
        // Bundles read where the boot scene would have copied them (a second boot in one process
        // would meet the talent tables that the first one filled).
        World.Start();
        MonoSingleton<ABMgr>.Instance.OnInit(ABPathTools.StreamingAssesPath() + "/");

        // As the battle scene readies the transition view, and Settings opens Help.
        MonoSingleton<UIMgr>.Instance.ShowUI("UiTransition");
        MonoSingleton<UIMgr>.Instance.ShowUI("Help");
        Assert.True(World.StepUntil(() => StandIn.Player.FindPath("_UIMgr/Top/Help/Return") != null, 300));
        GameObject help = StandIn.Player.FindPath("_UIMgr/Top/Help");

        StandIn.Player.Click("Help/Return");
        // The press tween plays back, then the iris closes (about 0.2 s) and Help is put away
        // under the hidden layer at the fade.
        Assert.True(World.StepUntil(() => !help.activeSelf, 120));
        Assert.Equal("UIHiden", help.transform.parent.name);
        Assert.True(MonoSingleton<UIMgr>.Instance.ContainView("Help"));
        Assert.NotNull(StandIn.Player.FindPath("_SoundMgr/S_1"));
        Assert.Empty(StandIn.Player.Errors);
    }
}
