/*
 * Holds the maps of one star and switches between them, loading each map once and after that only
 * suspending and resuming it. Init must run first, because it creates the map dictionary,
 * publishes the star type to StarMgr and registers with EventMgr. A SwitchingMap event sets a
 * pending flag and starts a loading fade. The next Loading event then parses the target map ID
 * from its first parameter and switches. OnDispose unregisters the star, tells every cached map it
 * is switching out and destroys the star's GameObject.
 */
using UnityEngine;
using System.Collections.Generic;
using VelroVia;

public abstract class BaseStar : MonoBehaviour, IEventListner
{
    /// <summary>
    /// 当前星球的地图字典
    /// Key是地图的ID
    /// </summary>
    protected Dictionary<int, BaseMap> Maps;
    /// <summary>
    /// 是否一个切换地图的loading界面过去了
    /// </summary>
    private bool waitForLoadingSwichMap = false;

    /// <summary>
    /// 星球
    /// </summary>
    public StarType StarName { get; private set; }
    /// <summary>
    /// 星球上的当前地图
    /// </summary>
    public BaseMap CurrentMap { get; protected set; }
    /// <summary>
    /// 星球关卡时，起始的地图ID
    /// 现阶段，为1-X，一个关卡就一个地图，则ID为1
    /// </summary>
    public int LoadIndex = 1;


    public virtual void Init(StarType star)
    {
        Maps = new Dictionary<int, BaseMap>();
        StarName = star;

        StarMgr.CurrentStarType = star;

        //添加监听
        EventMgr.Instance.RegistEvent(this);
    }


    /// <summary>
    /// 加载地图资源
    /// </summary>
    /// <param name="id">地图资源ID</param>
    /// <returns>地图资源脚本</returns>
    public BaseMap LoadMap(int id)
    {
        // The bundle name uses the star held by StarMgr, not this instance's StarName; for
        // example, star type X and id 2 give "Map_X_2".
        string bundle_name = "Map_" + StarMgr.Instance.CurrentStar.StarName + "_" + id;
        BaseMap map = null;
        map = LoadMgr.Instance.LoadStarScenes(bundle_name).GetComponent<BaseMap>();
        if (null == map)
        {
            LogDebug.LogError("加载星球： " + bundle_name + " 的地形： " + id + "失败!");
            return null;
        }

        // The map is tagged with the requested id and parented under the star, so destroying the
        // star's GameObject in OnDispose also removes it.
        map.MapID = id;
        map.transform.SetParent(transform);

        return map;
    }

    public void SwichMapAt(int id)
    {
        //是当前的地图，则不切换
        if (null != CurrentMap && CurrentMap.MapID == id)
            return;
        //切换地图
        if (null != CurrentMap)
            CurrentMap.OnSuspend();

        // A cached map is only resumed; OnSwichEnter runs just once, when the map is first loaded
        // and added under its MapID.
        BaseMap map = Maps.TryGet(id);
        if (null == map)
        {
            map = LoadMap(id);

            Maps.Add(map.MapID, map);

            map.OnSwichEnter();
        }
        else
        {
            map.OnResume();
        }
        CurrentMap = map;
    }

    public void SwichMapAt()
    {
        SwichMapAt(LoadIndex);
    }


    public virtual void OnDispose()
    {
        //释放所有地图中路径算法
        FindPathMgr.Instance.DisposeAllMap();

        EventMgr.Instance.UnRegistEvent(this);

        // Every cached map gets OnSwichOut before the dictionary is cleared, not only the current
        // one.
        foreach (var map in Maps.Values)
        {
            map.OnSwichOut();
        }

        Maps.Clear();

        Destroy(this.gameObject);
    }


    public virtual void OnLoadingToPass(string[] parms)
    {
        if (null != CurrentMap)
            CurrentMap.OnSuspend();
    }

    public virtual void OnPassToMap()
    {
        if (null != CurrentMap)
            CurrentMap.OnResume();
    }

    #region 接受事件
    public eEventType[] ListenEvts
    {
        get
        {
            return new eEventType[] { eEventType.Loading, eEventType.SwitchingMap };
        }
    }

    public void ReceiveEvent(eEventType evt, params string[] parms)
    {
        switch (evt)
        {
            //切换地图
            case eEventType.SwitchingMap:
                // The switch is deferred: the flag marks that the next Loading event should
                // perform it, and the same parameters are forwarded to the fade event.
                waitForLoadingSwichMap = true;
                EventMgr.Instance.DispatchEvent(eEventType.LoadingFadeInAOut, parms);
                break;
            //切换地图
            case eEventType.Loading:
                if (waitForLoadingSwichMap)
                {
                    // parms[0] here comes from the Loading event, not from the SwitchingMap event,
                    // and it must parse as an int map ID.
                    StarMgr.Instance.CurrentStar.SwichMapAt(int.Parse(parms[0]));
                    waitForLoadingSwichMap = false;
                }
                break;
        }
    }
    #endregion
}
