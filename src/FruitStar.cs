/*
 * Star setup that initialises the bomb and mimetic-word pools after base registration, then
 * activates the LoadIndex map. Disposal tears down the base first and then both pools.
 */
using UnityEngine;

public class FruitStar : BaseStar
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
