/*
 * Star setup that initialises the bomb and mimetic-word pools after the base registration and then
 * activates the map at LoadIndex. Disposal runs the base teardown first and then releases both
 * pools.
 */
using UnityEngine;

public class CatStar : BaseStar
{
    public override void Init(StarType star)
    {
        base.Init(star);

        PoolManager.Instance.InitPool("BombPoolList");
        PoolManager.Instance.InitPool("MimeticWordPool");

        //激活地图
        SwichMapAt(LoadIndex);
    }

    public override void OnDispose()
    {
        base.OnDispose();

        PoolManager.Instance.DisposePool("BombPoolList");
        PoolManager.Instance.DisposePool("MimeticWordPool");
    }
}
