/*
 * While a Player- or Enemy-tagged collider stays inside this trigger, its Buffor, if it has one,
 * gets a SlowDown buff of 0.5 on every physics step.
 */
using UnityEngine;

/// <summary>
/// 沼泽对象
/// </summary>
public class Marsh : MonoBehaviour
{
    public void OnTriggerStay2D(Collider2D collision)
    {
        if (collision.gameObject.CompareTag("Player") || collision.gameObject.CompareTag("Enemy"))
        {
            Buffor buff = collision.GetComponent<Buffor>();
            if (buff != null)
            {
                buff.EnterBuff(BuffType.SlowDown, 0.5f);
            }
        }
    }
}
