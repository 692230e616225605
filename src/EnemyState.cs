using VelroVia;
using UnityEngine;

/// <summary>
/// 敌人状态基类
/// Holds the enemy that the state drives and measures how far away the hero is.
/// </summary>
public abstract class EnemyState : FSMState {
    protected SimpleMove enemy;

    protected EnemyState(SimpleMove enemy) {
        this.enemy = enemy;
    }

    /// <summary>
    /// 主角
    /// </summary>
    protected Transform Hero {
        get { return MonoSingleton<RoleMgr>.Instance.CurrentPlyer; }
    }

    /// <summary>
    /// Distance in the x-y plane from the enemy to the hero. A hero that is dead, out of play
    /// (Gaming off) or hidden is never in sight, so this gives float.MaxValue.
    /// </summary>
    protected float HeroDistance() {
        if (MonoSingleton<Player>.Instance.IsDead || !MonoSingleton<Player>.Instance.Gaming) {
            return float.MaxValue;
        }
        Transform hero = Hero;
        if (hero == null || !hero.gameObject.activeInHierarchy) {
            return float.MaxValue;
        }
        return Vector2.Distance(enemy.transform.position, hero.position);
    }
}
