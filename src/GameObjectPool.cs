/*
 * Keeps instances of one serialized prefab under a holder object named after it. Init pre-creates
 * one inactive instance. GetInstance reuses the first destroyed or inactive slot, and otherwise
 * instantiates, evicting the oldest instance once maxAmount is reached.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 单个游戏实例资源池
/// 注意：请勿在Object上挂载脚本，
/// </summary>
[System.Serializable]
public class GameObjectPool {
    private string name;

    public string Name {
        get { return name; }
    }

    [SerializeField]
    private GameObject prefab;

    [System.NonSerialized]
    private Transform parent;

    [SerializeField]
    private int maxAmount = 1;

    [System.NonSerialized]
    private List<GameObject> goList = new List<GameObject>();

    /// <summary>
    /// 初始化资源池，对资源池里面的物体进行统一管理
    /// </summary>
    public void Init(GameObject PoolParent) {
        //名称直接获取预设的
        name = prefab.name;
        //创建一个对应的父物体管理
        parent = new GameObject(Name + "Pool").transform;
        parent.SetParent(PoolParent.transform);

        // Keeps the limit at one or more, so GetInstance always has room for at least one
        // instance.
        if (maxAmount < 1) {
            maxAmount = 1;
        }

        //初始化一个实例隐藏，方便后续直接调用使用
        GetInstance().SetActive(false);
    }

    /// <summary>
    ///清空资源池
    /// </summary>
    public void Clear() {
        foreach (var go in goList) {
            GameObject.Destroy(go);
        }
        goList.Clear();
    }

    /// <summary>
    /// 获取资源池里的一个实例
    /// </summary>
    /// <returns>一个可用的实例</returns>
    public GameObject GetInstance() {
        for (int i = 0; i < goList.Count; i++) {
            // A slot whose object was destroyed elsewhere compares equal to null in Unity, so it
            // is refilled in place instead of growing the list.
            if (goList[i] == null) {
                //新实例化，创建
                goList[i] = GameObject.Instantiate(prefab);
                goList[i].transform.SetParent(parent);
                return goList[i];
            } else if (!goList[i].activeInHierarchy) {
                //发现不活跃的，直接激活复用
                goList[i].SetActive(true);
                return goList[i];
            }
        }
        //都活跃的，不够了，创建一个新的并销毁一个旧的
        if (goList.Count >= maxAmount) {
            Object.Destroy(goList[0]);
            goList.RemoveAt(0);
        }

        GameObject instance = GameObject.Instantiate(prefab);
        instance.transform.SetParent(parent);
        goList.Add(instance);
        return instance;
    }

}
