/*
 * Keeps a static registry of Buffor components, held both as a list and as a two-way map from each
 * Buffor's transform. Callers can then ask whether the object at a transform has a given buff
 * type. Buffor.Start registers itself, and unregistering removes the entry from both collections.
 */
using System.Collections.Generic;
using UnityEngine;
using VelroVia;
using Model;
public static class BuffMgr
{
    private static List<Buffor> buffors = new List<Buffor>();

    private static DoubleMap<Transform, Buffor> bufforMapTransform = new DoubleMap<Transform, Buffor>();

    /// <summary>
    /// 注册Buffor
    /// </summary>
    /// <param name="buffor">Buffor对象</param>
    public static void RegisterBuffor(Buffor buffor)
    {
        // A duplicate registration is logged and ignored, which keeps the list and the map in
        // step.
        if (buffors.Contains(buffor))
        {
            LogDebug.Log("注册的Buffor已在列表中");
            return;
        }
        buffors.Add(buffor);
        bufforMapTransform.Add(buffor.transform, buffor);
    }

    /// <summary>
    /// 反注册Buffor
    /// </summary>
    /// <param name="buffor"></param>
    public static void UnRegisterBuffor(Buffor buffor)
    {
        if (!buffors.Contains(buffor))
        {
            LogDebug.Log("列表中不存在想要撤销注册的Buffor");
            return;
        }
        buffors.Remove(buffor);
        bufforMapTransform.RemoveByValue(buffor);
    }

    public static bool CheckBufforHaveBuff(Transform trans, BuffType type)
    {
        // A transform that was never registered gives false.
        if (bufforMapTransform.ContainsKey(trans))
        {
            return bufforMapTransform.GetValueByKey(trans).Buffs.ContainsKey(type);
        }
        return false;
    }
}
