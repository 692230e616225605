/*
 * Explosion for the dizziness bomb; BaseExplode supplies all behavior.
 */
using VelroVia;
using UnityEngine;

public class DizzinessExplode : BaseExplode
{
    public override BombType CurrentType()
    {
        return BombType.DizzinessBomb;
    }
}
