/*
 * Tracks stamina that is spent one point per play and regained one point per interval of elapsed
 * time, saving both the amount and the last counted time locally. OnInit loads the saved values
 * and hooks MathEnergy to network time changes. MathEnergy credits the seconds elapsed since the
 * saved time, which includes time passed while the app was closed. Consume and the CurrentPower
 * setter keep the saved values current.
 */
using System;
using UnityEngine;
using VelroVia;

/// <summary>
/// 体力管理器
/// </summary>
public class EnergySystemMgr : MonoSingleton<EnergySystemMgr>
{

   
    /// 体力恢复时间间隔
    public int IntervalInSec;

    private uint _currentPower;//当前体力
    private uint _increaseBySec;//秒 
    private uint _increaseByMin;//分
    private double _amount;//计时器长度

    private DateTime _lastDateTime;

    public EnergySystemMgr()
    {

    }

    /// 当前体力
    public uint CurrentPower
    {
        get { return _currentPower; }
        set
        {
            // Every write clamps to the range 0 to MaxPower and saves immediately, so AddPower at
            // 15 leaves 15.
            _currentPower = (uint)Mathf.Clamp(value, 0, MaxPower);
            SaveMgr.SaveInt2Local("CurrentPower", (int)_currentPower);
        }
    }

    /// 能恢复到的最大体力
    public uint MaxPower
    {
        get;
        private set;
    }

    /// 恢复十五点还剩下的时间秒数
    public uint SurplusSec
    {
        get;
        private set;
    }

    public override void OnInit()
    {
        base.OnInit();

        MaxPower = 15;
        // On a first run the defaults are full stamina and the current time. The interval works
        // out to 6 minutes, or 360 seconds.
        _lastDateTime = PlayerPrefs.HasKey("EnergyTime")?DateTime.FromBinary(Int64.Parse(SaveMgr.GetStringFromLocal("EnergyTime"))):DateTime.Now;
        _currentPower = (uint)(PlayerPrefs.HasKey("CurrentPower") ? SaveMgr.GetIntFromLocal("CurrentPower") : (int) MaxPower);
        _increaseByMin = 6;
        _increaseBySec = 0;
        IntervalInSec = (int) _increaseByMin*60 + (int) _increaseBySec;

        NetTime.Instance.OnNetTimeChange += MathEnergy;
        // Keeps the interval at 1 or more, because MathEnergy divides by it.
        IntervalInSec = Mathf.Clamp(IntervalInSec,1,Int32.MaxValue);
    }

    public bool Consume()
    {
        // Refuses while network time is not connected, so each spend is stamped with network time.
        if (!NetTime.Instance.Connecting || CurrentPower<1)
        {
            return false;
        }
        CurrentPower -= 1;
        if (CurrentPower == 0)
        {
            Umeng.Analytics.Event("event_EnergyOver");
        }
        // Restarts counting from this spend. Calling MathEnergy with the same time adds nothing
        // but refreshes SurplusSec: with no banked seconds, spending from 15 gives 14 and a
        // SurplusSec of 360.
        _lastDateTime = NetTime.Instance.CurrentNetTime;
        MathEnergy(_lastDateTime);
        SaveMgr.SaveStringLocal("EnergyTime", _lastDateTime.ToBinary().ToString());
        return true;
    }

    public void AddPower()
    {
        CurrentPower += 1;
    }

    /*
     * 体力获得公式为    amount+=nowTime-lastTime*one
     * if amount>IntervalInSec    体力++  
     * */
    private void MathEnergy(DateTime current)
    {
        if (CurrentPower >= MaxPower)
        {
            _amount = 0;
            SurplusSec = 0;
            return;
        }
        TimeSpan span = current - _lastDateTime;

        // Banked seconds carry over between calls. For example, with a 360-second interval, 10
        // stamina and 800 banked, p is 2, stamina becomes 12, 80 seconds stay banked, and
        // SurplusSec is 3*360-80=1000.
        _amount += span.TotalSeconds;

        // Strictly greater, so exactly one banked interval does not yet add a point.
        if (_amount > IntervalInSec)
        {
            if (_amount > MaxPower*IntervalInSec)
            {
                CurrentPower = MaxPower;
                _amount = 0;
            }
            else
            {
                uint p = (uint) (_amount/IntervalInSec);
                if (CurrentPower + p >= MaxPower)
                {
                    CurrentPower = MaxPower;
                    _amount = 0;
                }
                else
                {
                    CurrentPower += p;
                    _amount -= IntervalInSec*p;
                }
            }
            // The time the stamina was counted up to (the banked seconds not yet spent), so the
            // next start counts only what came after.
            SaveMgr.SaveStringLocal("EnergyTime", current.AddSeconds(-_amount).ToBinary().ToString());
        }

        _lastDateTime = current;
        SurplusSec = (uint) (((MaxPower - CurrentPower)*IntervalInSec) - _amount);
    }
}
