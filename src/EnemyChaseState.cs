using UnityEngine;

/// <summary>
/// 追击状态
/// Asks for a path to the hero SearchPerSecond times a second; hands over to the attack within
/// AttackDistance and back to patrol beyond SearchDistance.
/// </summary>
public class EnemyChaseState : EnemyState {
    private float _searchTimer;

    public EnemyChaseState(SimpleMove enemy) : base(enemy) {
        stateID = StateID.Chase;
    }

    public override void DoBeforeEnter() {
        // The first path is asked for on the first update.
        _searchTimer = 0;
    }

    public override void DoUpdate() {
        float distance = HeroDistance();
        //丢失主角
        if (distance > enemy.SearchDistance) {
            fsm.PerFormTransition(Transition.LostPlayer);
            return;
        }
        //进入攻击距离
        if (distance <= enemy.AttackDistance) {
            fsm.PerFormTransition(Transition.EnterAttackDis);
            return;
        }

        _searchTimer -= Time.deltaTime;
        if (_searchTimer <= 0) {
            // InitEnemy raises SearchPerSecond to at least 1.
            _searchTimer = 1f / enemy.SearchPerSecond;
            enemy.FindPath(enemy.transform.position, Hero.position);
        }
    }
}
