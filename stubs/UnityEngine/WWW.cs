// Stand-in for Unity's WWW (own code): plain paths and file:// URLs read the file a frame later;
// http(s) makes a real request, with host names first looked up in StandIn.Network.HostMap (the
// host points services that can't be reached from here at loopback stand-ins). error is set on
// failure, as Unity does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        private readonly string m_url;
        private readonly int m_startFrame;
        private Task<byte[]> m_request;
        private byte[] m_bytes;
        private string m_error;
        private bool m_done;

        public WWW(string url)
        {
            m_url = url;
            m_startFrame = Time.frameCount;
            if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                m_request = StandIn.Network.Get(url);
        }

        private void Poll()
        {
            if (m_done) return;
            if (m_request != null)
            {
                if (!m_request.IsCompleted) return;
                m_done = true;
                if (m_request.IsFaulted) m_error = m_request.Exception.GetBaseException().Message;
                else m_bytes = m_request.Result;
                return;
            }
            if (Time.frameCount <= m_startFrame) return;
            m_done = true;
            string path = m_url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? m_url.Substring(7) : m_url;
            try { m_bytes = File.ReadAllBytes(path); }
            catch (Exception e) { m_error = "Couldn't open file " + path + ": " + e.Message; }
        }

        public string url { get { return m_url; } }
        public bool isDone { get { Poll(); return m_done; } }
        public float progress { get { Poll(); return m_done ? 1f : 0f; } }
        public string error { get { Poll(); return m_error; } }

        public byte[] bytes
        {
            get
            {
                Poll();
                if (!m_done) throw new InvalidOperationException("WWW is not finished downloading yet");
                return m_bytes ?? new byte[0];
            }
        }

        public string text
        {
            get
            {
                byte[] b = bytes;
                int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(b, skip, b.Length - skip);
            }
        }

        public void Dispose() { }
    }
}

namespace StandIn
{
    /// <summary>The host's name map: requests to a mapped host go to the given loopback address.</summary>
    public static class Network
    {
        public static readonly Dictionary<string, string> HostMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        private static readonly HttpClient s_client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        public static string MapUrl(string url)
        {
            Uri u = new Uri(url);
            string target;
            if (!HostMap.TryGetValue(u.Host, out target)) return url;
            return "http://" + target + u.PathAndQuery;
        }

        internal static async Task<byte[]> Get(string url)
        {
            HttpResponseMessage r = await s_client.GetAsync(MapUrl(url)).ConfigureAwait(false);
            r.EnsureSuccessStatusCode();
            return await r.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
        }
    }
}
