/*
 * Healing pickup like Recover, but in collision mode and without bobbing. It uses LayerHelper's
 * Root layer index and deactivates only itself.
 */
using UnityEngine;
using VelroVia;

/// <summary>
/// 血红蛋白，回血
/// </summary>
public class Recover1 : BaseItem
{
    [Tooltip("回血的百分比，如50%")]
    public int RecoverHp = 50;

    protected override void OnEnable()
    {
        Collision = ItemCollisionType.OnCollision;
    }

    protected void Start()
    {
        MonoSingleton<HUDMgr>.Instance.RegisterGameObject(gameObject, PointType.Prop);
    }

    protected override void OnColliderEnter(GameObject collideObj)
    {
        if (MonoSingleton<Player>.Instance.IsDead)
            return;

        if (collideObj.layer == LayerHelper.RootLayerIndex && collideObj.CompareTag("Player")
            && MonoSingleton<Player>.Instance.HP < MonoSingleton<Player>.Instance.MaxHp)
        {
            MonoSingleton<Player>.Instance.Recover(RecoverHp * 0.01f);
            MonoSingleton<HUDMgr>.Instance.ShowAnimHud("Recover", collideObj.transform, 2f);

            Destroy();
        }
    }

    private void OnDisable()
    {
        // Any deactivation, including the pickup path through Destroy, removes the HUD
        // registration made in Start.
        MonoSingleton<HUDMgr>.Instance.UnRegisterGameObject(gameObject);
    }

    private void Destroy()
    {
        transform.gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        Destroy();
    }
}
