using System.Reflection;
using UnityEngine;
using VelroVia;
using Xunit;

// J12: an enemy spawned through the portal by the map's own start patrols while the hero is out of
// sight and chases, on an A* path, once the hero comes within SearchDistance.
public class EnemyFsmTests
{
    private static StateID State(SimpleMove enemy)
    {
        FSMSystem fsm = (FSMSystem)typeof(SimpleMove).GetField("fsm", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(enemy);
        return fsm.CurrentState.ID;
    }

    [Fact]
    public void EnemyPatrolsUntilTheHeroComesIntoSightThenChases()
    {
        World.Boot();
        // The battle's hero: RoleMgr's player root (its prefab belongs to the battle scene, J10)
        // and the Player in play.
        GameObject hero = new GameObject("PlayerRoot");
        hero.transform.position = new Vector3(30, 0);
        RoleMgr roles = new GameObject("RoleMgr").AddComponent<RoleMgr>();
        typeof(RoleMgr).GetField("_BattlePlayer", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(roles, hero);
        new GameObject("Player").AddComponent<Player>();
        MonoSingleton<Player>.Instance.Gaming = true;

        // As the star loads its first map (BaseStar.Init, LoadMap, OnSwichEnter's Init).
        StarMgr.CurrentStarType = StarType.Fruit;
        BaseMap map = MonoSingleton<LoadMgr>.Instance.LoadStarScenes("Map_Fruit_1").GetComponent<BaseMap>();
        map.MapID = 1;
        map.Init();

        SimpleMove enemy = null;
        Assert.True(World.StepUntil(() => (enemy = Object.FindObjectOfType<SimpleMove>()) != null, 600));
        Assert.Same(map.EnemyPoints[0], enemy.transform.parent);
        Assert.Contains(enemy.EnemyRole.ID, InfoMgr.Instance.GetStarInfo(StarType.Fruit).WildWhelpID);
        World.Step(120);
        Assert.Equal(StateID.Patrol, State(enemy));
        Assert.True(Vector2.Distance(enemy.transform.position, map.EnemyPoints[0].position) <= 4.5f);

        hero.transform.position = enemy.transform.position + new Vector3(14.5f, 0);
        World.Step();
        Assert.Equal(StateID.Chase, State(enemy));
        // The chase asks the path queue for a route to the hero and walks it.
        Vector2 heroAt = hero.transform.position;
        Assert.True(World.StepUntil(() => enemy.Path.Count > 0 && (Vector2)enemy.Path[enemy.Path.Count - 1] == heroAt, 10));
        float before = Vector2.Distance(enemy.transform.position, hero.transform.position);
        World.Step(20);
        Assert.True(Vector2.Distance(enemy.transform.position, hero.transform.position) < before);
        Assert.Empty(StandIn.Player.Errors);
    }
}
