/*
 * Star setup that creates the bomb and mimetic-word pools once base Init has registered the star,
 * then activates the map at LoadIndex. Disposal runs the base teardown before releasing the pools.
 */
using UnityEngine;

public class ColorfulStar : BaseStar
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
