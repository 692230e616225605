/*
 * Explosion for the elastic bomb; BaseExplode supplies all behavior.
 */
using VelroVia;
using UnityEngine;

public class ElasticExplode : BaseExplode
{
	public override BombType CurrentType()
	{
		return BombType.ElasticBomb;
	}
}
