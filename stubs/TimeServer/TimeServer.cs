// Loopback stand-in for the web time service that src/NetTime.cs polls (it can't be reached from
// here). Not part of any package and named by no code of src/: the host starts it and points the
// service's host name at it through StandIn.Network.HostMap. It answers every GET with the body
// "0=<milliseconds since 1970-01-01 UTC>" from this machine's clock, the form NetTime parses
// (the first ten digits after "0=" are the Unix seconds).
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace StandIn
{
    public static class TimeServer
    {
        private static TcpListener s_listener;
        private static Thread s_thread;

        /// <summary>The port it listens on (127.0.0.1), 0 when stopped.</summary>
        public static int Port { get; private set; }

        /// <summary>The body it answers with now.</summary>
        internal static string Body()
        {
            return "0=" + DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }

        /// <summary>Starts listening on a free loopback port (once) and returns it.</summary>
        public static int Start()
        {
            if (s_listener != null) return Port;
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            s_listener = listener;
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            s_thread = new Thread(() => Serve(listener)) { IsBackground = true, Name = "TimeServer" };
            s_thread.Start();
            return Port;
        }

        public static void Stop()
        {
            TcpListener listener = s_listener;
            s_listener = null;
            Port = 0;
            if (listener != null) listener.Stop();
        }

        private static void Serve(TcpListener listener)
        {
            while (true)
            {
                TcpClient client;
                try { client = listener.AcceptTcpClient(); }
                catch (SocketException) { return; }
                catch (ObjectDisposedException) { return; }
                ThreadPool.QueueUserWorkItem(_ => Answer(client));
            }
        }

        private static void Answer(TcpClient client)
        {
            try
            {
                using (client)
                using (NetworkStream stream = client.GetStream())
                {
                    stream.ReadTimeout = 5000;
                    // Reads the request head (up to the blank line); the path does not matter.
                    byte[] buf = new byte[4096];
                    StringBuilder head = new StringBuilder();
                    while (head.ToString().IndexOf("\r\n\r\n", StringComparison.Ordinal) < 0)
                    {
                        int n = stream.Read(buf, 0, buf.Length);
                        if (n <= 0) break;
                        head.Append(Encoding.ASCII.GetString(buf, 0, n));
                    }
                    byte[] body = Encoding.ASCII.GetBytes(Body());
                    string response = "HTTP/1.1 200 OK\r\nContent-Type: text/plain\r\nContent-Length: " + body.Length +
                                      "\r\nConnection: close\r\n\r\n";
                    byte[] h = Encoding.ASCII.GetBytes(response);
                    stream.Write(h, 0, h.Length);
                    stream.Write(body, 0, body.Length);
                }
            }
            catch (Exception) { }
        }
    }
}
