using UnityEngine;

/// <summary>
/// 巡逻状态
/// Walks to random points around the spawn point, resting between walks, until the hero comes
/// within SearchDistance.
/// </summary>
public class EnemyPatrolState : EnemyState {
    /// <summary>
    /// 巡逻半径
    /// </summary>
    private const float PatrolRadius = 4f;

    /// <summary>
    /// 出生点，巡逻的中心
    /// </summary>
    private Vector3 _home;
    private float _waitTimer;

    public EnemyPatrolState(SimpleMove enemy) : base(enemy) {
        stateID = StateID.Patrol;
        // SimpleMove builds its states after the enemy is placed at its spawn point.
        _home = enemy.transform.position;
    }

    public override void DoBeforeEnter() {
        _waitTimer = Random.Range(0.5f, 1.5f);
    }

    public override void DoUpdate() {
        //看到主角
        if (HeroDistance() <= enemy.SearchDistance) {
            fsm.PerFormTransition(Transition.SawPlayer);
            return;
        }

        // Still walking the last path, which may be the route of a chase that lost the hero.
        if (enemy.Path.Count > 0) {
            return;
        }

        _waitTimer -= Time.deltaTime;
        if (_waitTimer > 0) {
            return;
        }
        // The wait also covers the time the path queue takes to answer, so one walk is asked for
        // at a time.
        _waitTimer = Random.Range(1f, 3f);
        Vector3 target = _home + (Vector3)(Random.insideUnitCircle * PatrolRadius);
        enemy.FindPath(enemy.transform.position, target);
    }
}
