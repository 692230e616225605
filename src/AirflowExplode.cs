/*
 * Runs the airflow bomb's explosion. After the base explosion it shows a mimetic word two units to
 * the right. It then finds bombs on the items layer within the exploding bomb's range and sends
 * ChangDir up the hierarchy of every bomb whose owner name differs.
 */
using UnityEngine;
using VelroVia;
using UnityEngine.Events;


public class AirflowExplode : BaseExplode
{
    public override BombType CurrentType()
    {
        return BombType.AirflowBomb;
    }


    public override void Explode(BaseBomb bomb, IExplodeEventCallback callback)
    {
        base.Explode(bomb, callback);

        MonoSingleton<HUDMgr>.Instance.ShowWord(MimeticWordType.Ping, transform.position + new Vector3(2, 0, 0));


        Collider2D[] hit2ds;
        hit2ds = Physics2D.OverlapCircleAll(transform.position, bomb.ExplodeRange_P, LayerHelper.ItemsLayer);

        for (int j = 0; j < hit2ds.Length; j++)
        {
            var other = hit2ds[j].GetComponent<BaseBomb>();

            // Bombs that share the exploding bomb's BombManName are left alone.
            if (other.BombManName != bomb.BombManName)
            {
                // With DontRequireReceiver, objects that have no ChangDir method simply ignore the
                // message.
                other.SendMessageUpwards("ChangDir", BombInfo.BombManName,SendMessageOptions.DontRequireReceiver);
            }
        }

    }

}
