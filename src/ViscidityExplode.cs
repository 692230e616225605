/*
 * Explosion that reports the viscidity bomb as its type.
 */
using BehaviorDesigner.Runtime;
using VelroVia;
using UnityEngine;
public class ViscidityExplode : BaseExplode
{
    public override BombType CurrentType()
    {
        return BombType.ViscidityBomb;
    }
}
