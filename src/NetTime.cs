/*
 * Keeps a network time. After StartGet, LoopUpdate runs the GetHongKongTime coroutine, which
 * downloads a remote time page and retries every half second until it succeeds; then it waits one
 * second and repeats until the object is destroyed. Each success updates CurrentNetTime and
 * Connecting, whose setters raise OnNetTimeChange and OnConnectStateChange. A blocking overload
 * returns the same time through an out parameter.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using VelroVia;
using UnityEngine;

public class NetTime : VelroVia.MonoSingleton<NetTime> {
    private bool _connecting;
    /// <summary>
    /// Holds the local clock until the first successful fetch.
    /// </summary>
    private DateTime _currentTime = DateTime.Now;
    private bool _loopUpdate = true;
    private float _checkTime = 0.5f;
    private float _loopTime = 1f;

    public event Action<bool> OnConnectStateChange;
    public event Action<DateTime> OnNetTimeChange;

    public bool Connecting {
        get { return _connecting; }
        protected set {
            _connecting = value;
            if (OnConnectStateChange != null) {
                OnConnectStateChange(_connecting);
            }
        }
    }

    public DateTime CurrentNetTime {
        get { return _currentTime; }
        protected set {
            _currentTime = value;
            if (OnNetTimeChange != null) {
                OnNetTimeChange(_currentTime);
            }
        }
    }

    public override void OnInit() {
        base.OnInit();
        CurrentNetTime = DateTime.Now;
    }

    public void StartGet() {
        StartCoroutine(LoopUpdate());
    }

    private IEnumerator LoopUpdate() {
        while (_loopUpdate) {
            yield return GetHongKongTime();
            yield return new WaitForSecondsRealtime(_loopTime);
        }
    }

    public IEnumerator GetHongKongTime() {
        bool done = false;
        while (!done) {
            WWW www = new WWW("http://www.hko.gov.hk/cgi-bin/gts/time5a.pr?a=2");
            yield return www;
            // A failed request sets Connecting to false and loops again; only a success ends the
            // retry loop.
            if (www.error == null) {
                done = true;
                CurrentNetTime = GetNowTime(www.text);
                Connecting = true;
            } else {
                Connecting = false;
            }
            www.Dispose();
            yield return new WaitForSecondsRealtime(_checkTime);
        }
    }

    /// <summary>
    /// Blocks the calling thread during the request. On any exception it logs the error, returns
    /// false and gives a fixed fallback date.
    /// </summary>
    public bool GetHongKongTime(out DateTime dt) {
        WebRequest request = null;
        WebResponse response = null;
        try {
            request = WebRequest.Create("http://www.hko.gov.hk/cgi-bin/gts/time5a.pr?a=2");
            response = request.GetResponse();
            string html = string.Empty;
            using (Stream stream = response.GetResponseStream()) {
                using (StreamReader reader = new StreamReader(stream, Encoding.UTF8)) {
                    html = reader.ReadToEnd();
                }
            }
            dt = GetNowTime(html);
            return true;
        } catch (Exception e) {
            LogDebug.Log("获取网络时间错误： " + e.Message);
            dt = DateTime.Parse("2011-1-1");
            return false;
        } finally {
            // Closing the response and aborting the request run whether the call succeeded or
            // failed.
            if (response != null) {
                response.Close();
            }
            if (request != null) {
                request.Abort();
            }
        }
    }

    private DateTime GetNowTime(string html) {
        // Takes the first ten digits after "0=" as whole seconds and drops the rest, so a
        // thirteen-digit value keeps only its first ten digits.
        Regex regex = new Regex("0=(?<timestamp>\\d{10})\\d+");
        Match match = regex.Match(html);
        if (match.Success) {
            return GetTime(match.Groups["timestamp"].Value);
        }
        // Without a match, the local clock is returned instead.
        return DateTime.Now;
    }

    private DateTime GetTime(string timeStamp) {
        // The epoch is converted to local time, so the result is local rather than UTC.
        DateTime start = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
        // Appending seven zeros turns seconds into ticks, since one second is ten million ticks.
        long ticks = long.Parse(timeStamp + "0000000");
        TimeSpan span = new TimeSpan(ticks);
        return start.Add(span);
    }

    private void OnDestroy() {
        _loopUpdate = false;
    }
}
