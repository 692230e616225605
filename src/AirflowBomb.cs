/*
 * Makes a bomb that explodes as soon as it is thrown: it ignores the given direction, passes zero
 * to the base throw, hides itself and calls Explode, with no per-frame update.
 */
using UnityEngine;
using VelroVia;


public class AirflowBomb : BaseBomb
{

    public override BombType CurrentType()
    {
        return BombType.AirflowBomb;
    }

    public override void ThrowBomb(Vector2 direction, string bombManName, IExplodeEventCallback callback, int damage, TalentData[] datas, bool isEnemy)
    {
        base.ThrowBomb(Vector2.zero, bombManName, callback, damage, datas, isEnemy);

        this.gameObject.SetActive(false);
        Explode();
    }

    protected override void Update()
    {

    }


}
