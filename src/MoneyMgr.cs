/*
 * Lazily created singleton holding the coin balance. Every change goes through the Current setter,
 * which saves the value under "Money", and then through UpdateDisplay, which pushes it to every
 * registered MoneyUI.
 */
using System.Collections.Generic;
using UnityEngine;

public class MoneyMgr
{
    private static MoneyMgr _instance;

    public static MoneyMgr Instance
    {
        get
        {
            if (_instance == null)
                _instance = new MoneyMgr();
            return _instance;
        }
    }

    private int _current;

    public int Current
    {
        get { return _current; }
        set
        {
            _current = value;
            VelroVia.SaveMgr.SaveInt2Local("Money", _current);
        }
    }

    private List<MoneyUI> RegisterTexts = new List<MoneyUI>();
    private MoneyMgr()
    {
        // Restores the saved balance on first access and, through the setter, saves it again.
        Current = VelroVia.SaveMgr.GetIntFromLocal("Money");
    }
    public bool Income(int num)
    {
        Current += num;
        UpdateDisplay();
        return true;
    }
    public bool SpendMoney(int num)
    {
        // SpendMoney never takes the balance below zero. For example, with 30 coins, spending 50
        // returns false and leaves 30. Income has no upper check.
        if (Current >= num)
        {
            Current -= num;
            UpdateDisplay();
            return true;
        }
        else
        {
            return false;
        }
    }

    public bool Trim(int num)
    {
        // Trim sets an absolute balance instead of adding to it; Init uses it to give a new player
        // 50.
        Current = num;
        UpdateDisplay();
        return true;
    }

    public void RegisterText(MoneyUI t)
    {
        if (t != null)
            RegisterTexts.Add(t);
    }

    public void UnRegisterText(MoneyUI t)
    {
        if (t != null && RegisterTexts.Contains(t))
        {
            RegisterTexts.Remove(t);
        }
    }

    public void UpdateDisplay()
    {
        foreach (var txt in RegisterTexts)
        {
            txt.UpdateTo(Current);
        }
    }
}
