/*
 * Base class for a playable map. Init sets depth sorting, entry and enemy points, pooled recover
 * items and drifting clouds, then starts tasks and enemies and listens for LoadingEnd.
 * OnSwichEnter runs Init lazily on first entry and places the player. OnSuspend and OnResume
 * toggle the map without rebuilding it, and OnSwichOut saves, frees the "Items" pool created in
 * Init and destroys the map.
 */
using DG.Tweening;
using VelroVia;
using UnityEngine;

public abstract class BaseMap : UnityEngine.MonoBehaviour, VelroVia.IEventListner {
    public StarType Type;
    public bool IsSuspend;
    private bool isInitialize;
    protected Transform[] EnterPoints;
    protected SweetPathFinder spf;
    public int MapID = -1;

    public Transform[] EnemyPoints { get; private set; }

    public virtual void Init() {
        // A map left at StarType.Def logs an error and stays uninitialized, so the next
        // OnSwichEnter calls Init again.
        if (Type == StarType.Def) {
            LogDebug.LogError("场景设置为空，不能初始化地图 " + Type);
            return;
        }
        isInitialize = true;
        SpriteRenderer[] sprites = GetComponentsInChildren<SpriteRenderer>();
        foreach (SpriteRenderer sprite in sprites) {
            if (sprite.sortingLayerName == "Barrier") {
                // Lower objects draw in front: y = 2.5 gives order -250, while y = -1 gives 100.
                sprite.sortingOrder = -(int)(sprite.transform.position.y * 100f);
            }
        }
        MeshRenderer[] meshes = GetComponentsInChildren<MeshRenderer>();
        foreach (MeshRenderer mesh in meshes) {
            if (mesh.sortingLayerName == "Barrier") {
                mesh.sortingOrder = -(int)(mesh.transform.position.y * 100f);
            }
        }
        Transform parent = transform.FindChild("EnterPoint");
        EnterPoints = new Transform[parent.childCount];
        for (int i = 0; i < EnterPoints.Length; i++) {
            EnterPoints[i] = parent.GetChild(i);
        }
        spf = GetComponentInChildren<SweetPathFinder>();
        if (spf != null) {
            spf.MapID = MapID;
        }
        // Enemy points get the reciprocal of the map's scale to cancel it, so a map scaled 2 gives
        // them 0.5.
        Vector2 inverseScale = Vector2.one;
        inverseScale.x = 1f / transform.localScale.x;
        inverseScale.y = 1f / transform.localScale.y;
        Transform enemyRoot = transform.FindChild("Enemy");
        EnemyPoints = new Transform[enemyRoot.childCount];
        for (int i = 0; i < enemyRoot.childCount; i++) {
            enemyRoot.GetChild(i).localScale = inverseScale;
            EnemyPoints[i] = enemyRoot.GetChild(i);
        }
        // The pool must exist before the recover items below are taken from it; OnSwichOut
        // disposes it again.
        MonoSingleton<PoolManager>.Instance.InitPool("Items");
        parent = transform.FindChild("Recover");
        for (int i = 0; i < parent.childCount; i++) {
            MonoSingleton<PoolManager>.Instance.GetInstance("RecoverItem").transform.position = parent.GetChild(i).position;
        }
        parent = transform.FindChild("clouds");
        Transform cloud = null;
        for (int i = 0; i < parent.childCount; i++) {
            cloud = parent.GetChild(i);
            // Each cloud starts near (-30, 30) and drifts to near (30, -30). The duration is
            // localScale.x * 30, so a cloud of scale 0.5 takes 15 seconds. It starts after an
            // integer delay of 0 to 4 seconds and then restarts forever.
            cloud.position = new Vector3(Random.Range(-5f, 5f), Random.Range(-10f, 10f)) + new Vector3(-30f, 30f);
            cloud.DOMove(new Vector3(Random.Range(-5f, 5f), Random.Range(-10f, 10f)) + new Vector3(30f, -30f), cloud.localScale.x * 30f, false)
                .SetLoops(-1, LoopType.Restart)
                .SetDelay(Random.Range(0, 5));
        }
        Singleton<TaskMgr>.Instance.StartTask(Type);
        Singleton<EnemyMgr>.Instance.StartStar(this);
        MonoSingleton<EventMgr>.Instance.RegistEvent(this);
    }

    public virtual void OnSwichEnter() {
        if (!isInitialize) {
            Init();
        }
        // Random.Range with int bounds excludes the upper bound, so any entry point can be picked.
        MonoSingleton<RoleMgr>.Instance.CurrentPlyer.position = EnterPoints[Random.Range(0, EnterPoints.Length)].position;
        gameObject.SetActive(true);
        IsSuspend = false;
        MonoSingleton<CameraFollow>.Instance.SetTarget(MonoSingleton<RoleMgr>.Instance.CurrentPlyer);
    }

    public virtual void OnSuspend() {
        // Repeated suspend or resume calls are ignored, which keeps IsSuspend in step with the
        // object's active state.
        if (IsSuspend) {
            return;
        }
        IsSuspend = true;
        gameObject.SetActive(false);
    }

    public virtual void OnResume() {
        if (!IsSuspend) {
            return;
        }
        IsSuspend = false;
        gameObject.SetActive(true);
        MonoSingleton<CameraFollow>.Instance.SetTarget(MonoSingleton<RoleMgr>.Instance.CurrentPlyer);
    }

    public virtual void OnSwichOut() {
        MonoSingleton<InfoMgr>.Instance.Save();
        MonoSingleton<RoleMgr>.Instance.HideRole();
        MonoSingleton<EventMgr>.Instance.UnRegistEvent(this);
        MonoSingleton<PoolManager>.Instance.DisposePool("Items");
        Destroy(gameObject);
    }

    public virtual void OnTriggerExitPoint(string[] strs) {
    }

    public SimpleMove InstantiateEnemy() {
        return MonoSingleton<LoadMgr>.Instance.LoadGameObject("Enemy").GetComponentInChildren<SimpleMove>();
    }

    public virtual BaseBoss GenerateBoss() {
        return null;
    }

    public eEventType[] ListenEvts {
        get { return new eEventType[] { eEventType.LoadingEnd }; }
    }

    /// <summary>
    /// The player skin is applied once loading ends, the only event this map lists.
    /// </summary>
    public void ReceiveEvent(eEventType evt, params string[] parms) {
        if (evt == eEventType.LoadingEnd) {
            MonoSingleton<RoleMgr>.Instance.InitPlayerSkin();
        }
    }
}
