/*
 * A sticky bomb: once thrown it moves as a trigger and sticks when it overlaps a wall, a player
 * other than its thrower without invincibility, or a barrier sprite whose name ends in "_h".
 * Sticking stops its movement, physics and trail and cuts its fuse short. Sticking to a player
 * also parents the bomb to that player, so it travels with them.
 */
using BehaviorDesigner.Runtime.Tasks.Unity.UnityAnimator;
using VelroVia;
using UnityEngine;

public class ViscidityBomb : BaseBomb
{
    bool canViscidity;
    private Rigidbody2D rigid;

    /// <summary>
    /// Reset on every enable because pooled bombs are reused; sticking only becomes possible after
    /// ThrowBomb.
    /// </summary>
    public void OnEnable()
    {
        if (rigid == null)
        {
            rigid = GetComponent<Rigidbody2D>();
        }
        canViscidity = false;
    }

    public override void ThrowBomb(Vector2 direction, string bombManName, IExplodeEventCallback callback, int damage, TalentData[] datas, bool isEnemy)
    {
        base.ThrowBomb(direction, bombManName, callback, damage, datas, isEnemy);
        // Detached from any parent so it moves in world space, with physics back on and its
        // collider made a trigger.
        transform.SetParent(null);
        rigid.simulated = true;
        GetComponent<Collider2D>().isTrigger = true;
        canViscidity = true;
    }

    public override BombType CurrentType()
    {
        return BombType.ViscidityBomb;
    }
    void OnTriggerStay2D(Collider2D collision)
    {
        if (!(canViscidity && canTrigger))
        {
            return;
        }
        bool isFind = false;
        // A wall clears canViscidity first, so the player and barrier checks are skipped.
        if (collision.CompareTag("Wall"))
        {
            isFind = true;
            canViscidity = false;
        }
        if (canViscidity)
        {
            if (collision.gameObject.layer == LayerMask.NameToLayer("Player"))
            {
                if (BombManName != collision.name && !BuffMgr.CheckBufforHaveBuff(collision.transform.parent, BuffType.Invincible))
                {
                    TriggerWelp = collision.transform;
                    transform.SetParent(collision.transform);
                    isFind = true;
                }
            }
            else
            {
                SpriteRenderer sprite = collision.GetComponent<SpriteRenderer>();
                if (sprite != null && sprite.sortingLayerName == "Barrier" && collision.name.EndsWith("_h"))
                {
                    isFind = true;
                }
            }
        }
        if (isFind)
        {
            canMove = false;
            canViscidity = false;
            rigid.simulated = false;
            TrailRenderer.enabled = false;
            TrailRenderer.Clear();
            // Moves the base timer to 0.8 short of ExplodeTime_P.
            currentTimer = ExplodeTime_P - 0.8f;
            MonoSingleton<HUDMgr>.Instance.ShowWord(MimeticWordType.Pa, transform.position);

        }
    }
}
