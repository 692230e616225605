/*
 * A bomb that halts on walls, on Barrier-layer sprites whose names end in _h, and on a touching
 * player other than the thrower who lacks the Invincible buff.
 */
using VelroVia;
using UnityEngine;


/// <summary>
/// DizzinessBomb
/// 眩晕炸弹
/// </summary>
public class DizzinessBomb : BaseBomb
{
    public override BombType CurrentType()
    {
        return BombType.DizzinessBomb;
    }

    public void OnTriggerStay2D(Collider2D collision)
    {
        if (!canMove || !canTrigger)
        {
            return;
        }
        if (collision.CompareTag("Wall"))
        {
            canMove = false;
            return;
        }
        if (collision.gameObject.layer == LayerMask.NameToLayer("Player"))
        {
            if (BombManName != collision.name && !BuffMgr.CheckBufforHaveBuff(collision.transform.parent,BuffType.Invincible))
            {
                this.TriggerWelp = collision.transform;

                canMove = false;
                // Cuts the fuse to 0.5 seconds left: with ExplodeTime_P 2 the timer jumps to 1.5,
                // which also starts the flashing.
                currentTimer = ExplodeTime_P - .5f;
            }
        }
        else
        {
            SpriteRenderer sp = collision.GetComponent<SpriteRenderer>();
            if (sp != null && sp.sortingLayerName == "Barrier" && collision.name.EndsWith("_h"))
            {
                canMove = false;
                return;
            }
        }
    }
}
