using System;
using System.Threading;
using VelroVia;
using Xunit;

// J18's clock: NetTime polls the web time service (the host's loopback stand-in answers for it).
public class NetTimeTests
{
    private const string Service = "www.hko.gov.hk";

    // The request is real, so frames are stepped with a little wall time between them.
    private static bool StepUntil(Func<bool> cond, int maxFrames = 600)
    {
        for (int i = 0; i < maxFrames && !cond(); i++)
        {
            World.Step(1);
            Thread.Sleep(5);
        }
        return cond();
    }

    [Fact]
    public void NetTimeConnectsWithTheServiceTime()
    {
        World.Start();
        NetTime nt = MonoSingleton<NetTime>.Instance;
        bool? state = null;
        nt.OnConnectStateChange += c => state = c;
        nt.StartGet();
        Assert.True(StepUntil(() => state != null));
        Assert.True(nt.Connecting);
        Assert.InRange((nt.CurrentNetTime - DateTime.Now).TotalSeconds, -5, 5);
        Assert.Empty(StandIn.Player.Errors);
    }

    [Fact]
    public void NetTimeReportsOfflineKeepsItsTimeAndRetriesUntilTheServiceAnswers()
    {
        World.Start();
        StandIn.TimeServer.Stop();
        NetTime nt = MonoSingleton<NetTime>.Instance;
        DateTime before = nt.CurrentNetTime;
        int offline = 0;
        nt.OnConnectStateChange += c => { if (!c) offline++; };
        nt.StartGet();
        Assert.True(StepUntil(() => offline >= 2));
        Assert.False(nt.Connecting);
        Assert.Equal(before, nt.CurrentNetTime);

        // The service comes back (as the host starts it): the next retry connects.
        StandIn.Network.HostMap[Service] = "127.0.0.1:" + StandIn.TimeServer.Start();
        Assert.True(StepUntil(() => nt.Connecting));
        Assert.Empty(StandIn.Player.Errors);
    }
}
