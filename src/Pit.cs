/*
 * Pit area in trigger mode. Anything that enters gets a ByPitEnter message, and anything that
 * stays with its position inside the box gets ByPitStaryIn.
 */
using UnityEngine;

public class Pit : BaseItem
{
    private Vector3 min = Vector3.zero;
    private Vector3 max = Vector3.zero;

    private void Start()
    {
        // This needs a BoxCollider2D and relies on OnEnable running before Start, because the
        // Collision setter fills collider. The bounds are world-space at this moment and are never
        // refreshed.
        BoxCollider2D bc = collider as BoxCollider2D;
        max = bc.bounds.max;
        min = bc.bounds.min;
    }

    protected override void OnEnable()
    {
        Collision = ItemCollisionType.OnTrigger;
    }

    protected override void OnColliderEnter(GameObject collideObj)
    {
        collideObj.SendMessage("ByPitEnter", SendMessageOptions.DontRequireReceiver);
    }

    protected override void OnColliderStary(GameObject collideObj)
    {
        if (DaltetecMath.CheckInAreaVector2(collideObj.transform.position, min, max))
            collideObj.SendMessage("ByPitStaryIn", SendMessageOptions.DontRequireReceiver);
    }
}
