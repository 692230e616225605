/*
 * Maps Unity's 2D collision and trigger callbacks onto one set of overridable hooks
 * (OnColliderEnter, OnColliderStary, OnColliderExit) for map items. Each subclass picks a mode by
 * assigning Collision in its OnEnable, and the setter sets the Collider2D's isTrigger to match.
 * Each callback pair then checks the mode, so only the family that matches the current mode
 * reaches the hooks.
 */
using UnityEngine;

/// <summary>
/// 物体的碰撞检测类型
/// </summary>
public enum ItemCollisionType
{
    /// <summary>
    /// 碰撞，不是触发
    /// </summary>
    OnCollision,
    /// <summary>
    /// 触发，不是碰撞
    /// </summary>
    OnTrigger
}

/// <summary>
/// 地图上各种物体的共同基类
/// 实现了碰撞检测
/// 在Inspector窗口中可指定碰撞检测类型
/// </summary>
public abstract class BaseItem : MonoBehaviour
{
    /// <summary>
    /// Defaults to OnCollision, but the collider's isTrigger keeps its authored value until the
    /// setter first runs.
    /// </summary>
    private ItemCollisionType _Collision = ItemCollisionType.OnCollision;

    /// <summary>
    /// 碰撞检测类型
    /// 重写了OnCollisionEnter, OnCollisionExit, OnCollisionStay方法
    /// 重写了OnTriggerEnter, OnTriggerExit, OnTriggerStay方法
    /// </summary>
    protected ItemCollisionType Collision
    {
        get { return _Collision; }
        set
        {
            // The collider is fetched lazily here, so assigning Collision also fills the shared
            // collider field that subclasses such as Pit read later.
            if (null == collider)
            {
                collider = GetComponent<Collider2D>();
            }
            _Collision = value;
            // Example: assigning OnTrigger sets isTrigger to true, and assigning OnCollision sets
            // it to false.
            collider.isTrigger = _Collision == ItemCollisionType.OnTrigger ? true : false;
        }
    }

    protected Collider2D collider;

    protected abstract void OnEnable();

    protected void OnCollisionEnter2D(Collision2D collision)
    {
        // A callback from the family that does not match the mode is dropped, for example a
        // collision callback while the item is in trigger mode.
        if (Collision == ItemCollisionType.OnCollision)
        {
            OnColliderEnter(collision.gameObject);
        }
    }

    protected void OnTriggerEnter2D(Collider2D collision)
    {
        if (Collision == ItemCollisionType.OnTrigger)
        {
            OnColliderEnter(collision.gameObject);
        }
    }

    protected void OnCollisionStay2D(Collision2D collision)
    {
        if (Collision == ItemCollisionType.OnCollision)
        {
            OnColliderStary(collision.gameObject);
        }
    }

    protected void OnTriggerStay2D(Collider2D collision)
    {
        if (Collision == ItemCollisionType.OnTrigger)
        {
            OnColliderStary(collision.gameObject);
        }
    }

    protected void OnCollisionExit2D(Collision2D collision)
    {
        if (Collision == ItemCollisionType.OnCollision)
        {
            OnColliderExit(collision.gameObject);
        }
    }

    protected void OnTriggerExit2D(Collider2D collision)
    {
        if (Collision == ItemCollisionType.OnTrigger)
        {
            OnColliderExit(collision.gameObject);
        }
    }

    /// <summary>
    /// The hooks receive only the other GameObject, and their default bodies do nothing, so a
    /// subclass overrides only the events it needs.
    /// </summary>
    protected virtual void OnColliderEnter(GameObject collideObj) { }
    protected virtual void OnColliderStary(GameObject collideObj) { }
    protected virtual void OnColliderExit(GameObject collideObj) { }
}
