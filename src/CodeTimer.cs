/*
 * Times named code sections. Add starts a Stopwatch-backed CodeTimeData under a string key in one
 * shared static dictionary. StopAndGet then stops it, returns the elapsed milliseconds and removes
 * the key, so each Add pairs with one StopAndGet.
 */
using System.Collections.Generic;
using System.Diagnostics;

public static class CodeTimer
{
    private static Dictionary<string,CodeTimeData> datas = new Dictionary<string, CodeTimeData>();
    
    public static CodeTimeData GetTimeData()
    {
        return new CodeTimeData();
    }

    public static CodeTimeData GetAndStartTimeData()
    {
        var d = new CodeTimeData();
        d.Start();
        return d;
    }

    /// <summary>
    /// Calling Add again for a key that is still running stops and drops the old timer, so timing
    /// restarts from zero.
    /// </summary>
    public static void Add(string key)
    {
        if (datas.ContainsKey(key))
        {
            datas[key].Stop();
            datas.Remove(key);
        }
        datas.Add(key, GetAndStartTimeData());
    }

    public static double StopAndGet(string key)
    {
        // A value of -1 marks a key that was never added or was already stopped.
        double elapsedTime = -1;
        if (datas.ContainsKey(key))
        {
            elapsedTime= datas[key].Stop();
            datas.Remove(key);
        }

        return elapsedTime;
    }
    
    public static bool StopAndGet(string key,out double res)
    {
        res = -1;
        if (datas.ContainsKey(key))
        {
            res = datas[key].Stop();
            datas.Remove(key);
            return true;
        }

        return false;
    }
}

public class CodeTimeData
{
    private Stopwatch stopwatch = new Stopwatch();

    public void Start()
    {
        stopwatch.Start();
    }
    /// <summary>
    /// Returns time(ms)
    /// </summary>
    /// <returns></returns>
    public double Stop()
    {
        stopwatch.Stop();
        double elapsedTime = stopwatch.Elapsed.TotalMilliseconds;
        return elapsedTime;
    }
}
