/*
 * Abstract base for components that carry timed buffs and talents. EnterBuff adds a buff or
 * refreshes one that exists. Update advances every timer and calls BuffUpdate on live buffs;
 * expired ones go through a coroutine that waits for the end of the frame while the dictionary is
 * being enumerated, then calls BuffExit and removes them. AddTalent drops any earlier set before
 * applying each TalentData entry through the abstract per-type hook.
 */
using Spine.Unity;
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;
public abstract class Buffor : MonoBehaviour, ITalent
{
    public Dictionary<BuffType, BaseBuff> Buffs = new Dictionary<BuffType, BaseBuff>();

    protected Buffor buffor
    {
        get
        {
            return this;
        }
    }
    protected virtual void Start()
    {
        BuffMgr.RegisterBuffor(this);
    }
    public virtual void EnterBuff(BuffType buffType, float holdTime, params string[] args)
    {
        //刷新存在的Buff的持有时间
        if (Buffs.ContainsKey(buffType))
        {
            var buff = Buffs[buffType];
            // The buff is refreshed only if the new duration beats what remains. With hold 5 and 3
            // elapsed, 2 remain: holdTime 4 resets the timer to 0 and the hold to 4, while
            // holdTime 1 is ignored. A refresh does not call BuffEnter again.
            if (buff.HoldTime - buff.CurrentTimer < holdTime)
            {
                Buffs[buffType].Args = args;
                Buffs[buffType].CurrentTimer = 0;
                Buffs[buffType].HoldTime = holdTime;
            }
        }
        else
        {
            // A new buff lasting 0.01 or less is not added.
            if (holdTime <= 0.01f)
                return;
            BaseBuff datas = new BaseBuff() { Buff = buffType, HoldTime = holdTime, Args = args, CurrentTimer = 0 };
            Buffs.Add(buffType, datas);
            BuffEnter(datas);
        }
    }
    /// <summary>
    /// Set during Update's loop so DeferredRemoveBuff waits, because removing from a Dictionary
    /// during enumeration invalidates the enumerator.
    /// </summary>
    bool isEnumeratingBuffs;
    protected abstract void BuffEnter(BaseBuff buff);
    protected virtual void Update()
    {
        if (Buffs.Count > 0)
        {
            isEnumeratingBuffs = true;
            var enumerate = Buffs.GetEnumerator();
            while (enumerate.MoveNext())
            {
                enumerate.Current.Value.CurrentTimer += Time.deltaTime;
                // The comparison is strict, so a buff lives through the frame in which its timer
                // equals HoldTime.
                if (enumerate.Current.Value.CurrentTimer > enumerate.Current.Value.HoldTime)
                {
                    // The entry stays in Buffs until the end of the frame. The skipped BuffUpdate
                    // means an expired buff gets no final update.
                    RemoveBuff(enumerate.Current.Key);
                    continue;

                }
                BuffUpdate(enumerate.Current.Value);
            }
            enumerate.Dispose();
            isEnumeratingBuffs = false;
        }

        // Talent subscribers run every frame after the buffs, even when there are none.
        if (UpdateTalent != null)
            UpdateTalent();
    }
    public event Action UpdateTalent;
    /// <summary>
    /// 更新Buff
    /// </summary>
    protected abstract void BuffUpdate(BaseBuff buff);

    /// <summary>
    /// 移除Buff
    /// </summary>
    /// <param name="buffType"></param>
    public void RemoveBuff(BuffType buffType)
    {
        // Unknown types are ignored.
        if (Buffs.ContainsKey(buffType))
        {
            StartCoroutine(DeferredRemoveBuff(buffType));
        }
    }
    System.Collections.IEnumerator DeferredRemoveBuff(BuffType buffType)
    {
        // When called outside Update's loop there is no yield here, so the removal and BuffExit
        // finish within the RemoveBuff call.
        if (isEnumeratingBuffs)
            yield return waitForEndOfFrame;
        // A second RemoveBuff for the same type in one frame starts another coroutine, which finds
        // the entry already removed by the first.
        if (!Buffs.ContainsKey(buffType)) yield break;
        // BuffExit sees the entry while it is still in Buffs.
        BuffExit(Buffs[buffType]);
        Buffs.Remove(buffType);
        yield break;
    }
    /// <summary>
    /// A single cached WaitForEndOfFrame serves all deferred removals.
    /// </summary>
    private WaitForEndOfFrame waitForEndOfFrame = new WaitForEndOfFrame();

    protected abstract void BuffExit(BaseBuff buff);
    public TalentData[] Datas { get; set; }
    /// <summary>
    /// 增加天赋
    /// </summary>
    /// <param name="datas"></param>
    public virtual void AddTalent(TalentData[] datas)
    {
        // A non-null Datas means a set is applied; removing it first keeps two sets from stacking.
        if (Datas != null)
        {
            RemoveTalent();
        }
        Datas = datas;
        foreach (var item in datas)
        {
            AddTalent(item.Talents, item.Levels);
        }
    }
    /// <summary>
    /// 减少天赋
    /// </summary>
    public virtual void RemoveTalent()
    {
        // Undoes each entry with its stored level, then clears Datas so the next AddTalent finds
        // nothing applied.
        foreach (var item in Datas)
        {
            RemoveTalent(item.Talents, item.Levels);
        }
        Datas = null;
    }

    /// <summary>
    /// 添加天赋
    /// </summary>
    /// <param name="type"></param>
    protected abstract void AddTalent(TalentType type, int lv);
    /// <summary>
    /// 减少天赋
    /// </summary>
    /// <param name="type"></param>
    protected abstract void RemoveTalent(TalentType type, int lv);
}


/// <summary>
/// Buff数据结构
/// </summary>
public class BaseBuff
{
    /// <summary>
    /// Buff时间
    /// </summary>
    public float CurrentTimer;
    /// <summary>
    /// Buff类别
    /// </summary>
    public BuffType Buff;
    /// <summary>
    /// 持续时间
    /// </summary>
    public float HoldTime = 1;
    /// <summary>
    /// Arguments given to EnterBuff; they are replaced when the buff is refreshed.
    /// </summary>
    public string[] Args;
}
