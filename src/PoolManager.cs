/*
 * Loads pool lists as ScriptableObjects through LoadMgr and indexes every pool by its prefab name,
 * so callers ask for instances by pool name alone. InitPool must run for a list before its pools
 * can be reached, and it does nothing for a list that is already known. DisposePool clears one
 * list's pools and drops them from the index, while OnDestroy clears everything.
 */
using System.Collections.Generic;
using UnityEngine;
using VelroVia;

public class PoolManager:MonoSingleton<PoolManager> {
    /// <summary>
    /// Pool names share one dictionary across all lists, so two lists containing the same prefab
    /// name make Add throw during InitPool.
    /// </summary>
    private Dictionary<string, GameObjectPool> poolDict = new Dictionary<string, GameObjectPool>(); //字典格式
    private Dictionary<string, GameObjectPoolList> gameObjectPoolLists = new Dictionary<string, GameObjectPoolList>(); //每个列表的dic
    private Dictionary<string, GameObject> poolListParents = new Dictionary<string, GameObject>(); //每个资源池list的父物体

    /// <summary>
    /// 通过传入资源池list名字直接初始化整个资源池
    /// </summary>
    /// <param name="poolListName">Pool list name.</param>
    public void InitPool(string poolListName) {
        //如果已经初始化了则不在进行
        if (gameObjectPoolLists.ContainsKey(poolListName)) {
            return;
        }

        //先加载到该poollist,小心这个bundle不要释放
        BundleInfo outinfo;
        var poolList = VelroVia.MonoSingleton<LoadMgr>.Instance.LoadScriptableObject(poolListName, out outinfo) as GameObjectPoolList;

        //创建对应的pool父物体
        GameObject go = new GameObject(poolListName);
        // The parent is recorded under the list name so DisposePool can find it and destroy it
        // later.
        poolListParents.Add(poolListName, go);

        //绑定他们记得，卸载时接触绑定
        outinfo.Retain(go);
        gameObjectPoolLists.Add(poolListName, poolList);
        //在初始化pool list下的Pool
        foreach (var pool in poolList.poolList) {
            pool.Init(go);
            poolDict.Add(pool.Name, pool);
        }
    }

    /// <summary>
    /// 获取实例
    /// </summary>
    /// <returns>对应的实例</returns>
    /// <param name="poolName">对应的资源池名</param>
    public GameObject GetInstance(string poolName) {
        GameObjectPool result;
        if (poolDict.TryGetValue(poolName, out result)) {
            if (result == null) {
                LogDebug.LogError("Pool : " + poolName + " is null!");
                return null;
            }
            return result.GetInstance();
        } else {
            Debug.LogWarning("Pool : " + poolName + " is not Exits!");
            return null;
        }
    }

    /// <summary>
    /// 获取实例
    /// </summary>
    /// <returns>对应实例的对应脚本</returns>
    /// <param name="poolName">Pool name.</param>
    /// <typeparam name="T">希望获取到的脚本，脚本必须继承于Component</typeparam>
    public T GetInstance<T>(string poolName) where T : Component {
        //获取实例
        GameObject go = GetInstance(poolName);
        if (go == null) {
            return null;
        }
        // Returns null both when the pool is missing and when the instance has no T component.
        return go.GetComponent<T>();
    }

    /// <summary>
    /// 销毁掉整个资源池里面的资源池列表list
    /// </summary>
    public void DisposePool(string poolListName) {
        // TryGet gives null for an unknown list name, which is logged and then ignored.
        GameObjectPoolList poolList = gameObjectPoolLists.TryGet(poolListName);
        if (poolList == null) {
            VelroVia.LogDebug.LogError("传入的资源池列表名： " + poolListName + " 错误，没有找到对应的GameObjectPoolList");
            return;
        }
        gameObjectPoolLists.Remove(poolListName);
        // Each pool's instances are destroyed and its name leaves poolDict, so later GetInstance
        // calls for it warn and return null.
        foreach (GameObjectPool pool in poolList.poolList) {
            pool.Clear();
            //同时所有的字典都要移除
            poolDict.Remove(pool.Name);
        }
        //父物体也要进行移除
        GameObject parent = poolListParents.TryGet(poolListName);
        poolListParents.Remove(poolListName);
        GameObject.Destroy(parent);
        //销毁物体
        Destroy(parent);
    }

    /// <summary>
    /// Clears every pool still indexed and destroys every list parent, then empties all three
    /// dictionaries.
    /// </summary>
    private void OnDestroy() {
        foreach (var pool in poolDict.Values) {
            pool.Clear();
        }
        foreach (var poolVal in poolListParents.Values) {
            Destroy(poolVal);
        }
        poolDict.Clear();
        gameObjectPoolLists.Clear();
        poolListParents.Clear();
    }
}
