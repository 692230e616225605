/*
 * A bomb that explodes as soon as it stops moving, whether from a wall, an _h barrier, a player
 * other than the thrower without Invincible, or reaching its full distance.
 */
using VelroVia;
using UnityEngine;


/// <summary>
/// PengPengBomb
/// 盆盆炸弹
/// </summary>
public class PengPengBomb : BaseBomb
{
    public override BombType CurrentType()
    {
        return BombType.PengPengBomb;
    }

    protected override void Update()
    {
        // Any stop clears canMove, so this explodes on the next frame. Explode hides the bomb, so
        // base.Update is not reached again until the next throw sets canMove.
        if (!canMove)
        {
            this.Explode();
            return;
        }

        base.Update();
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
