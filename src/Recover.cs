/*
 * Healing pickup in trigger mode that bobs up and down from its start position and is registered
 * with the HUD as a prop. When the living Root-layer player touches it while below max HP, it
 * restores RecoverHp percent, shows a HUD animation and deactivates its parent object.
 */
using UnityEngine;
using VelroVia;

/// <summary>
/// 血红蛋白，回血
/// </summary>
public class Recover : BaseItem
{
    private int RootLayer;
    [Tooltip("回血的百分比，如50%")]
    public int RecoverHp = 50;

    private Vector2 sorPos = Vector2.zero;
    private Vector2 oftPos = Vector2.zero;

    protected override void OnEnable()
    {
        Collision = ItemCollisionType.OnTrigger;
    }

    protected void Start()
    {
        RootLayer = LayerMask.NameToLayer("Root");

        sorPos = transform.position;
        MonoSingleton<HUDMgr>.Instance.RegisterGameObject(gameObject, PointType.Prop);
    }

    private void Update()
    {
        // PingPong moves y between 0 and 0.5 at half speed, so one rise takes one second and a
        // full cycle takes two.
        oftPos.y = Mathf.PingPong(Time.time * 0.5f, 0.5f);
        transform.position = sorPos + oftPos;
    }

    protected override void OnColliderEnter(GameObject collideObj)
    {
        if (MonoSingleton<Player>.Instance.IsDead)
            return;

        if (collideObj.layer == RootLayer && collideObj.CompareTag("Player")
            && MonoSingleton<Player>.Instance.HP < MonoSingleton<Player>.Instance.MaxHp)
        {
            // RecoverHp is a percentage, so the default 50 becomes 0.5.
            MonoSingleton<Player>.Instance.Recover(RecoverHp * 0.01f);
            MonoSingleton<HUDMgr>.Instance.ShowAnimHud("Recover", collideObj.transform, 2f);

            Destroy();
        }
    }

    private void Destroy()
    {
        MonoSingleton<HUDMgr>.Instance.UnRegisterGameObject(gameObject);
        // The parent is deactivated, not this object.
        transform.parent.gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        Destroy();
    }
}
