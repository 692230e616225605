/*
 * ScriptableObject asset that stores a serialized list of GameObjectPool entries.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 游戏对象资源池列表
/// </summary>
public class GameObjectPoolList : ScriptableObject {
    public List<GameObjectPool> poolList = new List<GameObjectPool>();
}
