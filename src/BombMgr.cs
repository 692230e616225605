/*
 * Holds the bomb types loaded by Init, the current bomb, and which types the player holds as skill
 * pickups. haveSkills and skills track held types and their SkillItem objects. StartGame seeds
 * haveSkills with the starting bomb, RegisterSkillItem and GetRandomSkillItem add to both, and
 * GameOver clears them. It also computes damage and shows the range marker.
 */
using System;
using System.Collections.Generic;
using VelroVia;
using UnityEngine;
using Random = UnityEngine.Random;
using LitJson;

public static class BombMgr
{
    public static BombType[] Types;
    public static event OnChangeBombEvent OnChangeBomb;
    public static BombType CurrentBomb { get; private set; }
    private static List<BombType> haveSkills = new List<BombType>();
    private static List<SkillItem> skills = new List<SkillItem>();
    private static Dictionary<BombType, BombInfo> infos = new Dictionary<BombType, BombInfo>();

    /// <summary>
    /// Types keeps the list order; a repeated type throws from Dictionary.Add.
    /// </summary>
    public static void Init(List<BombInfo> list)
    {
        foreach (var item in list)
        {
            infos.Add(item.Type, item);
        }
        Types = new BombType[list.Count];
        for (int i = 0; i < Types.Length; i++)
        {
            Types[i] = list[i].Type;
        }
        CurrentBomb = BombType.ElasticBomb;
    }

    public static BombType GetRandomType()
    {
        // The int overload of Random.Range excludes the upper bound, so every index is valid.
        return Types[Random.Range(0, Types.Length)];
    }

    public static bool HaveBomb(BombType bomb)
    {
        foreach (var item in Types)
        {
            if (item == bomb)
                return true;
        }
        return false;
    }

    public static SkillItem RegisterSkillItem(BombType bomb)
    {
        // A held type returns its existing item; the starting bomb from StartGame is held without
        // an item, so it returns null.
        if (haveSkills.Contains(bomb))
        {
            foreach (var item in skills)
            {
                if (item.Bomb == bomb)
                {
                    return item;
                }
            }
            return null;
        }

        SkillItem skill = MonoSingleton<PoolManager>.Instance.GetInstance<SkillItem>("SkillPack");
        skill.SetBomb(bomb);
        haveSkills.Add(bomb);
        skills.Add(skill);
        return skill;
    }

    /// <summary>
    /// Returns false when every type is already held. Otherwise it picks one not yet held, so
    /// candidates is never empty here.
    /// </summary>
    public static bool GetRandomSkillItem(out SkillItem skill)
    {
        skill = null;
        if (haveSkills.Count >= Types.Length)
            return false;
        List<BombType> candidates = new List<BombType>(Types);

        candidates.RemoveAll((BombType t) =>
        {
            return haveSkills.Contains(t);
        });

        skill = RegisterSkillItem(candidates[Random.Range(0, candidates.Count)]);
        return true;
    }

    public static void UnRegisterSkillItem(SkillItem skill)
    {
        if (skills.Contains(skill))
        {
            haveSkills.Remove(skill.Bomb);
            skills.Remove(skill);
        }
    }

    public static void StartGame(BombType bomb)
    {
        // Only haveSkills is cleared here; skills is emptied by GameOver.
        haveSkills.Clear();
        haveSkills.Add(bomb);
        Change(bomb);
    }

    public static void GameOver()
    {
        foreach (var item in skills)
        {
            // Objects are destroyed 0.1 seconds later, not returned to the pool.
            GameObject.Destroy(item.gameObject, 0.1f);
        }
        skills.Clear();
        haveSkills.Clear();
    }


    public static string GetCurBombName()
    {
        return infos[CurrentBomb].Name_B;
    }

    public static string GetNames(BombType bomb)
    {
        // Unknown types give the text "null", while the indexer in GetCurBombName throws instead.
        if (!infos.ContainsKey(bomb))
            return "null";

        return infos[bomb].Name_B;
    }


    public static BombInfo GetBombInfo(BombType type)
    {
        BombInfo info = null;
        if (!infos.TryGetValue(type, out info))
        {
            LogDebug.LogError("传入的炸弹类型不存在于列表中");
            return info;
        }

        return info;
    }

    public static void Change(BombType bomb)
    {
        CurrentBomb = bomb;
        if (OnChangeBomb != null)
        {
            OnChangeBomb(CurrentBomb);
        }
    }

    //计算伤害
    public static int MathDamage(int atk, int reduceDamage, bool isCrit, float critIncrease)
    {
        int damage = 0;

        // A crit multiplies attack by 1.5 times (1 + critIncrease); reduceDamage is a percent
        // taken off, and the result is rounded up. For atk 10 and reduceDamage 25, no crit gives
        // ceil(7.5) = 8, and a crit with critIncrease 0 gives ceil(11.25) = 12.
        float t_atk = atk * (isCrit ? (1.5f * (critIncrease + 1)) : 1);

        damage = Mathf.CeilToInt((100 - reduceDamage) * .01f * t_atk);

        return damage;
    }

    //显示炸弹范围
    public static void ShowBombRange(float range, Vector3 pos, float time)
    {
        // The marker is scaled to range on x and y and destroyed after time seconds rather than
        // returned to the pool.
        Transform trans = MonoSingleton<PoolManager>.Instance.GetInstance("BombRange").transform;
        trans.localScale = new Vector3(range, range);
        trans.position = pos;

        GameObject.Destroy(trans.gameObject, time);
    }
}
