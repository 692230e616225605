/*
 * Shows a bomb's explosion and applies it. Explode scales the object by the bomb's range rate,
 * starts the one-shot explode animation, and sends ByExplosion to everything in range except the
 * thrower. It then reports the gathered damage to the callback. AfterExplode runs when the
 * animation ends; it hides the object and restores its scale.
 */
using DG.Tweening;
using VelroVia;
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;

public abstract class BaseExplode : MonoBehaviour
{
    private SkeletonAnimation sa;
    private IExplodeEventCallback callbackObj;

    public BaseBomb BombInfo { get; private set; }

    private ExplodeCallBackInfo info = new ExplodeCallBackInfo();

    private Vector3 _scale = Vector3.one;

    public virtual void Explode( BaseBomb bomb, IExplodeEventCallback callback)
    {

        // The scale is saved so AfterExplode can undo the range multiplier on this pooled object.
        this._scale = this.transform.localScale;

        this.transform.localScale = this._scale * bomb.TalentExplodeRangeRate;

        this.info = new ExplodeCallBackInfo();
        this.info.Damages = new List<int>();

        this.BombInfo = bomb;
        this.callbackObj = callback;

        sa = this.GetComponent<SkeletonAnimation>();
        sa.Initialize(true);
        sa.AnimationState.SetAnimation(0, "explode", false).Complete += (entry) => {
            this.AfterExplode();
        };


        Collider2D[] hitColliders = Physics2D.OverlapCircleAll(this.transform.position, bomb.ExplodeRange_P, LayerMask.GetMask("Player", "Floor"));
        SpriteRenderer sp = null;

        foreach (Collider2D collider in hitColliders)
        {
            if (collider.name != this.BombInfo.BombManName)
                collider.SendMessageUpwards("ByExplosion", this, SendMessageOptions.DontRequireReceiver);
            
        }
        //显示一圈AOE
        BombMgr.ShowBombRange(bomb.ExplodeRange_P, this.transform.position, 0.3f);
        MonoSingleton<SoundMgr>.Instance.PlayClip("clip_explod", 1f);

        // SendMessageUpwards calls receivers at once, so any BackInfo calls they make are already
        // in info.Damages when Receive sees it.
        if (this.callbackObj != null)
        {
            this.callbackObj.Receive(this.info);
        }
    }

    public virtual void AfterExplode()
    {
        this.gameObject.SetActive(false);

        this.transform.localScale = _scale;
    }
    public abstract BombType CurrentType();

    public void BackInfo(int damage)
    {
        this.info.Damages.Add(damage);
    }
}
