/*
 * Plays a shake on this transform whenever an explosion reports hitting it.
 */
using UnityEngine;

public class ShakeItem : MonoBehaviour, IByExplosion
{
    public void ByExplosion(BaseExplode info)
    {
        ShakeObj.PlayShake(transform);
    }
}
