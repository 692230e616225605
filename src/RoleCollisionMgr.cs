/*
 * Reads the CollisionInfo JSON once, when the singleton is created, and applies it to any
 * transform passed to InitFromInfo through Tools.AddCollisionInfo.
 */
using UnityEngine;
using Spine.Unity;
using VelroVia;

public class RoleCollisionMgr : Singleton<RoleCollisionMgr>
{
    CollisionInfoJson jsonObj;
    private RoleCollisionMgr()
    {
        BundleInfo bundleInfo;
        jsonObj = MonoSingleton<LoadMgr>.Instance.LoadJson<CollisionInfoJson>("CollisionInfo",out bundleInfo,false);
    }

    public void InitFromInfo(Transform transform)
    {
        Tools.AddCollisionInfo(transform, jsonObj);
    }
}
