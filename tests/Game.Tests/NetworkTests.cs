/*
 * Drives NetMgr against TcpListeners on the IPv4 and IPv6 loopback. It covers a failed connect
 * followed by a good one, an outgoing frame checked byte for byte, incoming frames joined and
 * split across writes, and a lost link, both by a close and by a reset. Received messages reach a
 * view's controller through MessageMgr, which the controller joins when its view wakes, alongside
 * a receiver that leaves during dispatch. Connection states and messages must arrive on the test's
 * own thread, the one that calls World.Step. A replaced Debug sink collects unexpected errors, and
 * the finally block restores it and tears everything down.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using VelroVia;
using Xunit;

// J22: network messages, against a loopback listener that the test opens.
public class NetworkTests
{
    /// <summary>
    /// Ping is only sent by the client; the controller listens for Pong and Score, and Once also
    /// listens for Score.
    /// </summary>
    private const ushort Ping = 301, Pong = 302, Score = 303;

    private class NetView : BaseView
    {
        protected override BaseViewController CreateController() { return new NetController(); }
    }

    private class NetController : BaseViewController
    {
        public readonly List<string> Got = new List<string>();
        public bool OnMainThread = true;
        /// <summary>
        /// A field initializer runs on the thread that builds the controller, here the test's
        /// thread; OnMainThread stays true only if every message arrives on it.
        /// </summary>
        public readonly int MainThread = Thread.CurrentThread.ManagedThreadId;
        public override ushort[] MsgIds { get { return new[] { Pong, Score }; } }
        public override void ReceiveMsg(MsgPackage msg)
        {
            OnMainThread &= Thread.CurrentThread.ManagedThreadId == MainThread;
            // Each message is recorded as id:body, e.g. 302:a, so the order of dispatch can be
            // compared as strings.
            Got.Add(msg.ID + ":" + Encoding.UTF8.GetString(msg.Datas));
        }
    }

    /// <summary>Unregisters itself while it handles a Score.</summary>
    private class Once : IMsgReceiver
    {
        public int Got;
        public ushort[] MsgIds { get { return new[] { Score }; } }
        /// <summary>
        /// Removing itself inside ReceiveMsg checks that MessageMgr copes with its receivers
        /// changing mid-dispatch: Got must end at 1 and the controller must still get the same
        /// Score.
        /// </summary>
        public void ReceiveMsg(MsgPackage msg) { Got++; MessageMgr.Instance.UnRegistEvent(this); }
    }

    /// <summary>
    /// Builds the bytes the client is expected to write: a 2-byte 12345, a 4-byte length counting
    /// the 8 header bytes plus the body, the 2-byte id, then the UTF-8 body, all in the machine's
    /// byte order. For Ping with "héllo", é takes two bytes, so the body is 6 bytes and the length
    /// field and the frame are both 14.
    /// </summary>
    private static byte[] Frame(ushort id, string body)
    {
        byte[] b = Encoding.UTF8.GetBytes(body);
        var f = new List<byte>();
        f.AddRange(BitConverter.GetBytes((ushort)12345));
        f.AddRange(BitConverter.GetBytes(8 + b.Length));
        f.AddRange(BitConverter.GetBytes(id));
        f.AddRange(b);
        return f.ToArray();
    }

    /// <summary>
    /// Steps up to 1000 frames, sleeping 5 ms after each frame where the condition fails, which
    /// gives the socket threads about five seconds of wall time.
    /// </summary>
    private static bool Wait(Func<bool> cond)
    {
        return World.StepUntil(() => { if (cond()) return true; Thread.Sleep(5); return false; }, 1000);
    }

    /// <summary>
    /// Binding port 0 makes the system pick a free port; releasing it leaves a port where a connect
    /// finds no listener.
    /// </summary>
    private static int ClosedPort()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    [Fact]
    public void AfterAnErrorTheRetryConnectsOnceAndMessagesAreFramedSentReceivedAndDispatchedOnTheMainThreadAndALostLinkIsAnError()
    {
        World.Start();
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var listener6 = new TcpListener(IPAddress.IPv6Loopback, 0);
        listener6.Start();
        var errors = new List<string>();
        Action<LogType, string> sink = Debug.Sink;
        // Errors starting with the connection-error prefix are expected in this test and left out;
        // any other error is collected, and every message still goes on to the previous sink.
        Debug.Sink = (t, text) => { if (t == LogType.Error && !text.StartsWith("网络连接出错")) errors.Add(text); sink(t, text); };
        try
        {
            // Once is registered for Score ahead of the controller.
            var once = new Once();
            MessageMgr.Instance.RegistEvent(once);
            // The view's controller registers its MsgIds when the view wakes, as the game's views do.
            var go = new GameObject("NetView");
            go.SetActive(false);
            var view = go.AddComponent<NetView>();
            // The view is built inactive so it does not wake before its private viewKey is set;
            // the controller is then looked up under that key.
            typeof(BaseView).GetField("viewKey", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(view, "NetTestView");
            go.SetActive(true);
            var ctrl = (NetController)BaseMgr<ViewControlMgr>.Instance.Get("NetTestView");
            Assert.True(MessageMgr.Instance.HasRegister(Pong, ctrl));

            var states = new List<eNetWrokState>();
            bool statesOnMainThread = true;
            NetMgr.Instance.ConnectStateEvent += s => { states.Add(s); statesOnMainThread &= Thread.CurrentThread.ManagedThreadId == ctrl.MainThread; };
            // No one listens: Error; the retry on the open port connects once.
            NetMgr.Instance.OnInit(new IpData { ip = "127.0.0.1", port = ClosedPort() });
            NetMgr.Instance.OnInit(new IpData { ip = "127.0.0.1", port = ((IPEndPoint)listener.LocalEndpoint).Port });
            // Both states are present right after the two calls, so each OnInit reports its result
            // before it returns.
            Assert.Equal(new[] { eNetWrokState.Error, eNetWrokState.Success }, states);

            using TcpClient server = listener.AcceptTcpClient();
            NetworkStream stream = server.GetStream();
            stream.ReadTimeout = 5000;

            NetMgr.Instance.SendMsg(Ping, "héllo");
            byte[] sent = new byte[14];
            // Read may return fewer bytes than asked for, so the loop continues until all 14 have
            // arrived.
            for (int n = 0; n < sent.Length; ) n += stream.Read(sent, n, sent.Length - n);
            Assert.Equal(Frame(Ping, "héllo"), sent);

            // Two frames in one write, then one frame split across two writes.
            byte[] two = Frame(Pong, "a");
            byte[] both = new byte[two.Length * 2];
            two.CopyTo(both, 0);
            Frame(Score, "b").CopyTo(both, two.Length);
            stream.Write(both, 0, both.Length);
            Assert.True(Wait(() => ctrl.Got.Count == 2));
            byte[] third = Frame(Pong, "ccc");
            // Only 5 bytes are sent, fewer than the 8-byte header, so no message can be parsed yet
            // and the count must stay at 2.
            stream.Write(third, 0, 5);
            stream.Flush();
            Thread.Sleep(50);
            World.Step(3);
            Assert.Equal(2, ctrl.Got.Count);
            stream.Write(third, 5, third.Length - 5);
            Assert.True(Wait(() => ctrl.Got.Count == 3));

            World.Step(10);
            Assert.Equal(new[] { "302:a", "303:b", "302:ccc" }, ctrl.Got);
            Assert.Equal(1, once.Got);
            Assert.True(ctrl.OnMainThread);
            Assert.Empty(errors);
            Assert.Empty(StandIn.Player.Errors);

            // The server closes the link: Error. Then over IPv6, and a reset link: Error.
            server.Close();
            Assert.True(Wait(() => states.Count == 3));
            NetMgr.Instance.OnInit(new IpData { ip = "::1", port = ((IPEndPoint)listener6.LocalEndpoint).Port }, true);
            Assert.Equal(eNetWrokState.Success, states[3]);
            using Socket server6 = listener6.AcceptSocket();
            // A linger time of zero makes Close reset the connection instead of closing it
            // gracefully, testing the second way a link is lost.
            server6.LingerState = new LingerOption(true, 0);
            server6.Close();
            Assert.True(Wait(() => states.Count == 5));
            World.Step(10);
            Assert.Equal(new[] { eNetWrokState.Error, eNetWrokState.Success, eNetWrokState.Error, eNetWrokState.Success, eNetWrokState.Error }, states);
            Assert.True(statesOnMainThread);

            // A destroyed NetMgr hears no later connection.
            NetWorkMgrStop();
            // The handler was added to the destroyed NetMgr, so the count must stay at 5 whatever
            // this connect does.
            NetMgr.Instance.OnInit(new IpData { ip = "127.0.0.1", port = ClosedPort() });
            Assert.Equal(5, states.Count);
        }
        finally
        {
            Debug.Sink = sink;
            NetWorkMgrStop();
            listener.Stop();
            listener6.Stop();
        }
    }

    // NetMgr's OnDestroy is the game's way to close the connection.
    private static void NetWorkMgrStop() { UnityEngine.Object.DestroyImmediate(NetMgr.Instance.gameObject); }
}
