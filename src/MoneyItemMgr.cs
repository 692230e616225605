/*
 * Keeps a duplicate-free list of active coins and, when a boss dies, makes every listed coin home
 * in on the player. The private constructor registers with EventMgr when the singleton instance is
 * first created.
 */
using UnityEngine;
using System.Collections.Generic;
using VelroVia;

/// <summary>
/// 管理场景中的所有金币
/// </summary>
public class MoneyItemMgr : Singleton<MoneyItemMgr>, IEventListner
{
    private List<MoneyItem> items = new List<MoneyItem>();

    private MoneyItemMgr()
    {
        EventMgr.Instance.RegistEvent(this);
    }

    public void RegisterItem(MoneyItem item)
    {
        if (!items.Contains(item))
            items.Add(item);
    }

    public void UnRegisterItem(MoneyItem item)
    {
        if (items.Contains(item))
            items.Remove(item);
    }

    public void CollectAllMoneyItem()
    {
        // Coins whose objects were destroyed compare equal to null and are skipped. SeePlayer does
        // not unregister anything, so the list is cleared afterward.
        foreach (var item in items)
        {
            if (null == item)
                continue;

            item.SeePlayer();
        }

        items.Clear();
    }

    public eEventType[] ListenEvts
    {
        get
        {
            return new eEventType[] { eEventType.BossDead };
        }
    }

    public void ReceiveEvent(eEventType evt, params string[] parms)
    {
        switch (evt)
        {
            case eEventType.BossDead:
                // The collection is handed to TimerMgr rather than run immediately; all other
                // events are ignored.
                TimerMgr.Instance.AddTimer(2000, 1, CollectAllMoneyItem, false, true);
                break;

            default:
                break;
        }
    }
}
