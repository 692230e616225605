/*
 * Coin that pops out with a random diagonal impulse and scales in over one second. When the
 * AttractMoney talent is active and the player comes within range, it is pulled toward the player.
 * When it touches the Root-layer player, it credits AwardMoney, raises CatchMoney, shows the
 * amount on the HUD, plays a sound and deactivates itself. Each enable registers it with
 * MoneyItemMgr. Disabling or destroying it unregisters it and pauses the scale tween.
 */
using UnityEngine;
using VelroVia;
using DG.Tweening;

public class MoneyItem : BaseItem
{
    public int AwardMoney = 1;

    private int RootLayer;
    private Rigidbody2D rigid;

    private bool canAttract;
    private int attractDis;
    private bool IsSee;

    private Tweener showTweener;

    protected void Awake()
    {
        RootLayer = LayerMask.NameToLayer("Root");
    }

    protected override void OnEnable()
    {
        // The mode is reset to physical collision on every enable, because SeePlayer may have left
        // a reused coin in trigger mode.
        Collision = ItemCollisionType.OnCollision;

        if (null == rigid)
        {
            rigid = GetComponent<Rigidbody2D>();
        }
        rigid.velocity = Vector2.zero;
        // Each axis gets ±1 from a random sign, and exactly 0 gives -1. Normalising yields about
        // (±0.71, ±0.71), so the impulse has length 5.
        rigid.AddForce(new Vector2(Random.Range(-1f, 1f) > 0 ? 1 : -1, Random.Range(-1f, 1f) > 0 ? 1 : -1).normalized * 5f, ForceMode2D.Impulse);


        //吸引金币
        int level = 0;
        canAttract = TalentMgr.GetTalentState(TalentType.AttractMoney, out level);
        IsSee = false;
        if (canAttract)
        {
            attractDis = TalentMgr.Infos.GetAttractDistance(level);
        }

        transform.localScale = Vector3.zero;
        // Auto-kill is off, so the same tweener survives completion and is restarted when a coin
        // is enabled again; OnDestroy kills it.
        if (null != showTweener)
            showTweener.Restart();
        else
            showTweener = transform.DOScale(Vector3.one, 1f).SetAutoKill(false);

        Singleton<MoneyItemMgr>.Instance.RegisterItem(this);
    }

    private void Update()
    {
        // Attraction waits for the pop-in tween to finish. For example, with attractDis 3, a coin
        // 2.5 units from the player starts homing.
        if (showTweener.IsComplete() && canAttract && !IsSee && Vector2.Distance(transform.position, RoleMgr.Instance.CurrentPlyer.position) <= attractDis)
        {
            SeePlayer();
        }

        if (IsSee)
        {
            // Homing moves the transform straight at the player at 15 units per second, without
            // using the rigidbody.
            transform.position = Vector3.MoveTowards(transform.position, RoleMgr.Instance.CurrentPlyer.position, Time.deltaTime * 15f);
        }
    }

    protected override void OnColliderEnter(GameObject collideObj)
    {
        if (MonoSingleton<Player>.Instance.IsDead)
            return;

        if (collideObj.layer == RootLayer && collideObj.CompareTag("Player"))
        {
            MoneyMgr.Instance.Income(AwardMoney);

            EventMgr.Instance.DispatchEvent(eEventType.CatchMoney, "CatchMoney", AwardMoney.ToString());

            MonoSingleton<HUDMgr>.Instance.ShowMoney(AwardMoney);

            //金币音效
            SoundMgr.Instance.PlayClip("S_3", 1f);

            Singleton<MoneyItemMgr>.Instance.UnRegisterItem(this);
            gameObject.SetActive(false);
        }
    }

    public void SeePlayer()
    {
        if (IsSee || !gameObject.activeSelf)
            return;

        IsSee = true;
        rigid.velocity = Vector2.zero;
        // Trigger mode lets the coin pass through colliders, and the pickup then arrives through
        // OnTriggerEnter2D.
        Collision = ItemCollisionType.OnTrigger;
    }

    private void OnDisable()
    {
        DestroyMoney();
    }

    private void OnDestroy()
    {
        DestroyMoney();
        if (null != showTweener)
            showTweener.Kill();
    }

    private void DestroyMoney()
    {
        if (null != showTweener)
            showTweener.Pause();

        Singleton<MoneyItemMgr>.Instance.UnRegisterItem(this);
    }
}
