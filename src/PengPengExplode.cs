/*
 * Explosion for the PengPeng bomb; BaseExplode supplies all behavior.
 */
using VelroVia;
using UnityEngine;

public class PengPengExplode : BaseExplode
{
    public override BombType CurrentType()
    {
        return BombType.PengPengBomb;
    }
}
