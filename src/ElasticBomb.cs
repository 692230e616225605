/*
 * A bomb that bounces off walls and _h barriers, slowing each time, and cuts its fuse short on
 * hitting another player.
 */
using System;
using DG.Tweening;
using VelroVia;
using UnityEngine;


/// <summary>
/// ElasticBomb
/// 弹射炸弹
/// </summary>
public class ElasticBomb : BaseBomb
{
    private Rigidbody2D rigid;

    public override BombType CurrentType()
    {
        return BombType.ElasticBomb;
    }

    private Vector3 _posO = Vector3.zero;
    public override void ThrowBomb(Vector2 direction, string bombManName, IExplodeEventCallback callback, int damage, TalentData[] datas, bool isEnemy)
    {
        base.ThrowBomb(direction, bombManName, callback, damage, datas, isEnemy);
        // The throw position, used by Rebound as the mirror reference; it is not updated after a
        // bounce.
        _posO = this.transform.position;
        if (rigid == null)
        {
            rigid = GetComponent<Rigidbody2D>();
        }
    }


    public void OnTriggerEnter2D(Collider2D collision)
    {
        if (!canMove)
        {
            return;
        }
        if (collision.CompareTag("Wall"))
        {
            this.Rebound(this.transform.position, collision);

           
            return;
        }
        // Unlike the other bombs, this has no canTrigger or Invincible check and no return, so the
        // barrier test below still runs.
        if (collision.gameObject.layer == LayerMask.NameToLayer("Player"))
        {
            if (BombManName != collision.name)
            {
                canMove = false;
                currentTimer = ExplodeTime_P - .5f;

                this.TriggerWelp = collision.transform;
            }
        }


        SpriteRenderer sp = collision.GetComponent<SpriteRenderer>();
        if (sp != null && sp.sortingLayerName == "Barrier" && collision.name.EndsWith("_h"))
        {
            this.Rebound(this.transform.position, collision);
            
            return;
        }
    }

    private void Rebound(Vector3 pos, Collider2D collision)
    {
        Vector3 curPos = this.transform.position;
        Vector3 tarPos = Vector3.zero;

        Vector3 max = collision.bounds.max;
        Vector3 min = collision.bounds.min;

        // If the bomb is within the collider's x span, it hit a top or bottom face, so y heads
        // back toward the throw y while x keeps going: thrown from (0,0) and now at (2,3), the
        // target is (4,0).
        if (pos.x > min.x && pos.x < max.x)
        {
            tarPos = new Vector3(curPos.x + (curPos.x - _posO.x), _posO.y);
        }
        else if (pos.y > min.y && pos.y < max.y)
        {
            tarPos = new Vector3(_posO.x, curPos.y + (curPos.y - _posO.y));
        }
        this.moveDir = (tarPos- this.transform.position).normalized;
        // Each bounce keeps 60% of the speed: 13 becomes 7.8, then 4.68.
        FlightSpeed_P= FlightSpeed_P * 0.6f;
    }


}
