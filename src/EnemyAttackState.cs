using UnityEngine;

/// <summary>
/// 攻击状态
/// Stands still and throws a bomb at the hero every AttackCD seconds while the hero stays within
/// AttackDistance.
/// </summary>
public class EnemyAttackState : EnemyState {
    /// <summary>
    /// 上次扔炸弹的时间
    /// Kept across visits, so leaving and re-entering the attack range does not skip the cooldown.
    /// </summary>
    private float _lastThrowTime = float.MinValue;

    public EnemyAttackState(SimpleMove enemy) : base(enemy) {
        stateID = StateID.Attack;
    }

    public override void DoBeforeEnter() {
        enemy.Path.Clear();
    }

    public override void DoUpdate() {
        //离开攻击距离
        if (HeroDistance() > enemy.AttackDistance) {
            fsm.PerFormTransition(Transition.ExitAttackDis);
            return;
        }

        // A path asked for while chasing can still arrive; it is dropped so the enemy holds its
        // ground.
        if (enemy.Path.Count > 0) {
            enemy.Path.Clear();
        }

        if (Time.time - _lastThrowTime >= enemy.AttackCD) {
            _lastThrowTime = Time.time;
            enemy.ThrowBomb();
        }
    }
}
