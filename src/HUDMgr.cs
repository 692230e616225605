/*
 * Keeps world-space HUD elements over the game world: a single player health bar, one health bar
 * per registered enemy, edge markers for tracked objects, and floating numbers, text, money
 * counters and animations. Awake builds the world-space canvas that every element is parented
 * under, and the register and unregister methods fill or empty the enemy and marker dictionaries.
 * Update then moves and refreshes those elements each frame. Markers are placed only after
 * UpdateCameraSize has stored the camera's half extents and transform, so it must run once before
 * any marker appears.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// ShowNum gives Def and RoleBody no case of their own, so they keep the default white text.
/// </summary>
public enum ShowNumType
{
    Recover,    //治疗
    Damage,     //伤害
    Crit,       //暴击
    Bullet,      //子弹伤害
    Hide,        //隐藏
    Def,        //普通伤害
    RoleHead,   //击中头部
    RoleBody    //击中身体
}

public enum ShowTextType
{
    AddBuff, //增加buff
    Crit, //暴击
    Rebrith //重生
}

public class HUDMgr : VelroVia.MonoSingleton<HUDMgr>, VelroVia.IEventListner
{
    private HpSliderUi _playerSliders;
    /// <summary>
    /// Enemies whose health bars Update refreshes each frame from each enemy's HP and position.
    /// </summary>
    private Dictionary<SimpleMove, HpSliderUi> _enemys = new Dictionary<SimpleMove, HpSliderUi>();
    private bool _isUpdateSize = false;
    /// <summary>
    /// World offset that lifts health bars and floating numbers above the tracked position.
    /// </summary>
    public Vector3 OffsetY = new Vector3(0, 3.7f);
    private Transform _mainCameraTR;
    private AnimHudShow AnimHudShowR;

    /// <summary>
    /// Default half extents of the view; 14.4 is 8.1 * 16 / 9, the same ratio UpdateCameraSize
    /// uses.
    /// </summary>
    private float H = 8.1f;
    private float W = 14.4f;
    /// <summary>
    /// Corner sign pattern in the order top-left, top-right, bottom-right, bottom-left, so pairs i
    /// and (i + 1) % 4 form the four view edges.
    /// </summary>
    private Vector3[] _mode = new Vector3[] { new Vector3(-1, 1, 10), new Vector3(1, 1, 10), new Vector3(1, -1, 10), new Vector3(-1, -1, 10) };
    private Vector3[] _currentPos = new Vector3[4];
    private Vector3 crossPoint = Vector3.zero;
    private float size;
    /// <summary>
    /// Tracked transforms mapped to their marker images; enemies and objects added through
    /// RegisterGameObject share this map.
    /// </summary>
    private Dictionary<Transform, Image> Points = new Dictionary<Transform, Image>();

    /// <summary>
    /// Creates the HUD canvas and hands it to HpSliderUi as the shared parent before any slider is
    /// loaded, then subscribes to GameOver and GoToStar.
    /// </summary>
    void Awake()
    {
        var canvasGo = new GameObject();
        var canvas = canvasGo.AddComponent<Canvas>();
        canvas.renderMode = RenderMode.WorldSpace;
        canvas.worldCamera = Camera.main;
        canvas.sortingLayerName = "HUD";
        canvasGo.AddComponent<CanvasScaler>();
        canvasGo.AddComponent<GraphicRaycaster>();
        canvasGo.name = "HUDCanvas";
        canvasGo.transform.SetParent(transform);
        canvasGo.transform.localPosition = Vector3.zero;
        Parent = canvasGo.transform;

        // This instance is only parked hidden under the manager; ShowAnimHud loads a new instance
        // for each call.
        AnimHudShowR = VelroVia.MonoSingleton<VelroVia.LoadMgr>.Instance.LoadUiGameObject<AnimHudShow>("AnimHudShow");
        AnimHudShowR.transform.SetParent(transform);
        AnimHudShowR.gameObject.SetActive(false);

        ColorUtility.TryParseHtmlString("#c0d450", out HpSliderUi.PlayerColor);
        ColorUtility.TryParseHtmlString("#e46f3f", out HpSliderUi.EnemyColor);

        HpSliderUi.Parent = Parent;
        VelroVia.MonoSingleton<VelroVia.EventMgr>.Instance.RegistEvent(this);
    }

    private void Update()
    {
        if (_enemys.Count > 0)
        {
            foreach (var item in _enemys)
            {
                item.Value.UpdateHpSlider(item.Key.HP);
                item.Value.UpdatePosition(item.Key.transform.position + OffsetY);
            }
        }

        // Stays false until UpdateCameraSize has filled _currentPos and _mainCameraTR, which
        // MathEnemyPoint reads.
        if (_isUpdateSize)
        {
            lock (Points)
            {
                if (Points.Count > 0)
                {
                    foreach (var item in Points)
                    {
                        // A marker shows only while the line from the player to the target crosses
                        // a view edge; MathEnemyPoint has already moved it onto that edge.
                        if (MathEnemyPoint(VelroVia.MonoSingleton<RoleMgr>.Instance.CurrentPlyer,item.Key,item.Value.transform))
                        {
                            // The alpha checks set the color only when visibility actually
                            // changes, not on every frame.
                            if(item.Value.color.a < 0.9f)
                                item.Value.color = Color.white;
                            // Closer targets get larger markers: at distance 25 the size is 1.5 -
                            // 0.5 = 1.0, and at 60 it is -0.3, clamped up to 0.5.
                            size = 1.5f - Vector3.Distance(item.Key.position, VelroVia.MonoSingleton<RoleMgr>.Instance.CurrentPlyer.position) / 50;
                            size = Mathf.Clamp(size, 0.5f, 1.5f);
                            item.Value.rectTransform.sizeDelta = Vector2.one * size;
                            // A negative step makes MoveTowards move the marker away from the
                            // target, pushing it half its size back inside the view edge; going
                            // through Vector2 sets z to zero.
                            item.Value.transform.position = Vector2.MoveTowards(item.Value.transform.position, item.Key.position, -size*0.5f);
                        }
                        else
                        {
                            if(item.Value.color.a > 0.1f)
                                item.Value.color = Color.clear;
                        }
                    }
                }
            }
        }

        if (_playerSliders != null)
        {
            // Keeps the bar's visibility in step with the current player's object, so the GameOver
            // and GoToStar toggles in ReceiveEvent are undone on the next frame whenever they
            // disagree with it.
            if (VelroVia.MonoSingleton<RoleMgr>.Instance.CurrentPlyer.gameObject.activeSelf != _playerSliders.gameObject.activeSelf)
            {
                _playerSliders.gameObject.SetActive(VelroVia.MonoSingleton<RoleMgr>.Instance.CurrentPlyer.gameObject.activeSelf);
            }

            if (_playerSliders.gameObject.activeSelf)
            {
                // HP comes from the Player singleton rather than from the object passed at
                // registration.
                _playerSliders.UpdateHpSlider(VelroVia.MonoSingleton<Player>.Instance.HP);
                _playerSliders.UpdatePosition(VelroVia.MonoSingleton<RoleMgr>.Instance.CurrentPlyer.position + OffsetY);
                _playerSliders.UpdateAccumulateSlider(PlayerThrowBomb.Instance.ChargeValue, PlayerThrowBomb.Instance.BulletQuantity);
            }
        }
    }

    /// <summary>
    /// 创建主角血条, 只能创建一次
    /// </summary>
    /// <param name="player"></param>
    public void RegisterHpSlider(Player player)
    {
        // The bar is loaded only once, but every call still re-initialises it with the given
        // player's max HP and level.
        if (_playerSliders == null)
        {
            _playerSliders = VelroVia.MonoSingleton<VelroVia.LoadMgr>.Instance.LoadUiGameObject<HpSliderUi>("HpSlider");
        }

        _playerSliders.BulletText.gameObject.SetActive(VelroVia.MonoSingleton<VelroVia.StarMgr>.Instance.Difficulty == DifficultyType.Normal);
        // The third argument is minus 6% of max HP rounded up; a max HP of 100 gives -6.
        _playerSliders.InitSlider(true, player.MaxHp, -Mathf.CeilToInt(player.MaxHp * 0.06f), player.Level);
        _playerSliders.UpdatePosition(VelroVia.MonoSingleton<RoleMgr>.Instance.CurrentPlyer.position + OffsetY);
    }

    /// <summary>
    /// Gives an enemy its own health bar and an edge marker, both sized from the enemy's HP at the
    /// moment of registration.
    /// </summary>
    public void RegisterHpSlider(SimpleMove enemy)
    {
        var slid = VelroVia.MonoSingleton<VelroVia.LoadMgr>.Instance.LoadUiGameObject<HpSliderUi>("HpSlider");
        slid.InitSlider(false, enemy.HP,  -Mathf.CeilToInt(enemy.HP * 0.06f), enemy.EnemyRole.Level);
        slid.UpdatePosition(enemy.transform.position + OffsetY);
        // Dictionary.Add throws when the same enemy is registered twice.
        _enemys.Add(enemy, slid);

        Image point = GetPoint(PointType.Enemy);
        lock (Points)
        {
            Points.Add(enemy.transform, point);
        }
    }

    /// <summary>
    /// Loads a marker that starts fully transparent, so it stays hidden until Update finds its
    /// target beyond a view edge; any type other than Enemy uses the goods sprite.
    /// </summary>
    private Image GetPoint(PointType t)
    {
        var point = VelroVia.MonoSingleton<VelroVia.LoadMgr>.Instance.LoadUiGameObject<Image>("EnemyPoint");
        point.color = Color.clear;
        string pName = string.Empty;
        switch (t)
        {
            case PointType.Enemy:
                pName = "sign_enemy";
                break;
            case PointType.Prop:
                pName = "sign_goods";
                break;
            default:
                pName = "sign_goods";
                break;
        }
        point.sprite = Tools.LoadUiSprite(pName);
        point.transform.SetParent(Parent);
        return point;
    }

    public void UnRegisterHpSlider(Player player)
    {
        if (_playerSliders != null)
        {
            Destroy(_playerSliders.gameObject);
            _playerSliders = null;
        }
    }

    /// <summary>
    /// Removes the enemy from both dictionaries before destroying its bar and marker, so Update
    /// never reaches destroyed objects.
    /// </summary>
    public void UnRegisterHpSlider(SimpleMove enemy)
    {
        if (_enemys.ContainsKey(enemy))
        {
            var sliderUI = _enemys[enemy];
            Image point = null;
            lock (Points)
            {
                point = Points[enemy.transform];
                Points.Remove(enemy.transform);
            }
            _enemys.Remove(enemy);
            if (sliderUI != null)
            {
                Destroy(sliderUI.gameObject);
            }
            if (point != null)
            {
                Destroy(point.gameObject);
            }
        }
    }

    /// <summary>
    /// Unlike enemy registration, a transform that is already tracked is ignored, so it never gets
    /// a second marker.
    /// </summary>
    public void RegisterGameObject(GameObject obj,PointType pType)
    {
        lock (Points)
        {
            if (!Points.ContainsKey(obj.transform))
            {
                var point = GetPoint(pType);
                Points.Add(obj.transform, point);
            }
        }
    }
    
    public void UnRegisterGameObject(GameObject obj)
    {
        lock (Points)
        {
            if (Points.ContainsKey(obj.transform))
            {
                var point = Points[obj.transform];
                Points.Remove(obj.transform);
                Destroy(point.gameObject);
            }
        }
    }

    #region 金钱显示

    /// <summary>
    /// True while a money counter is on screen; extra rewards then raise the target of that counter
    /// instead of spawning another one.
    /// </summary>
    bool _moneyShowing = false;
    float _curMoney = 0;
    int _tarMoney = 0;
    private Vector3 _moneyOffset = new Vector3(0, 4.8f);

    /// <summary>
    /// 展示获得的金钱数
    /// </summary>
    /// <param name="num"></param>
    public void ShowMoney(int num)
    {
        //当金钱飞舞过程中, 不再创建新的预制体, 只累加目标值
        if (_moneyShowing)
        {
            _tarMoney += num;
        }
        else
        {
            var item = VelroVia.MonoSingleton<VelroVia.LoadMgr>.Instance.LoadUiGameObject("ShowNum");
            var text = item.GetComponentInChildren<Text>();
            text.color = new Color(1f, 0.68f, 0f, 1f);
            _curMoney = 0;
            _tarMoney = num;
            item.transform.SetParent(Parent);
            // The coroutine runs on a component of the spawned item, so it stops if that object is
            // destroyed.
            item.GetComponentInChildren<MonoBehaviour>().StartCoroutine(MoneyShowing(text));
        }
    }

    /// <summary>
    /// Each frame the shown value closes about deltaTime * 3 of the gap to the target, for example
    /// 0 to 100 at a deltaTime of 0.02 moves it to 6. Once within 2 it snaps to the target and
    /// fades out. New money arriving during the fade widens the gap again, so alpha returns to 1
    /// and counting resumes.
    /// </summary>
    IEnumerator MoneyShowing(Text text)
    {
        _moneyShowing = true;
        var playerTf = VelroVia.MonoSingleton<RoleMgr>.Instance.CurrentPlyer;
        var color = text.color;
        bool show = true;

        while (show)
        {
            if (Mathf.Abs(_curMoney - _tarMoney) <= 2)
            {
                _curMoney = _tarMoney;
                text.text = _tarMoney.ToString();
                // The fade lerps alpha toward zero until it reaches 0.5, then cuts it to zero and
                // ends the loop.
                if (text.color.a > 0.5f)
                {
                    color.a = Mathf.Lerp(color.a, 0, Time.deltaTime * 0.6f);
                }
                else
                {
                    color.a = 0;
                    show = false;
                }
            }
            else
            {
                color.a = 1;
                _curMoney = Mathf.Lerp(_curMoney, _tarMoney, Time.deltaTime * 3);
                text.text = Mathf.RoundToInt(_curMoney).ToString();
            }
            text.color = color;
            // The counter follows the player every frame rather than staying where it was spawned.
            text.transform.position = playerTf.position + _moneyOffset;
            yield return null;
        }
        _moneyShowing = false;
        Destroy(text.gameObject);
    }
    #endregion

    /// <summary>
    /// 显示数字
    /// </summary>
    /// <param name="txt">数值</param>
    /// <param name="pos">位置</param>
    /// <param name="time">时间</param>
    /// <param name="type">类型：Damage伤害(默认)  Recover恢复 Crit暴击</param>
    public void ShowNum(string txt, Vector3 pos, float time = 2.0f, ShowNumType type = ShowNumType.Damage)
    {
        // Each call spawns a fresh number that the Showing coroutine moves and destroys after the
        // given time.
        var item = VelroVia.MonoSingleton<VelroVia.LoadMgr>.Instance.LoadUiGameObject("ShowNum");
        var text = item.GetComponentInChildren<Text>();
        text.color = Color.white;
        switch (type)
        {
            //绿色
            case ShowNumType.Recover:
                text.color = new Color(0, 1, 0, 1);
                break;
            //红色
            case ShowNumType.Crit:
            case ShowNumType.RoleHead:  //头部受击按暴击显示
                text.color = new Color(1, 0, 0, 1);
                // Critical and head hits are drawn at twice the normal scale.
                item.transform.localScale *= 2;
                break;
            //橙色
            case ShowNumType.Bullet:
                text.color = new Color(0.88f, 0.54f, 0.1f, 1f); 
                break;
            //透明
            case ShowNumType.Hide:
                text.color = Color.clear;
                break;
            //红色
            case ShowNumType.Damage:
                text.color = new Color(1, 0, 0, 1);
                break;
            default:
                break;
        }

        text.text = txt;
        item.transform.SetParent(Parent);
        item.transform.position = pos + OffsetY;
        item.GetComponentInChildren<MonoBehaviour>().StartCoroutine(Showing(item.transform, time));
    }
    /// <summary>
    /// 显示文本信息
    /// </summary>
    /// <param name="text"></param>
    /// <param name="pos"></param>
    public void ShowText(string text,Vector3 pos, ShowTextType type,float time = 2f)
    {
        // Loading is asynchronous, so the color, text and position are applied only in the
        // callback; Rebrith keeps the default white.
        VelroVia.MonoSingleton<VelroVia.LoadMgr>.Instance.LoadUiGameObjectAsync<Text>("ShowText", t =>
        {
            t.color = Color.white;
            switch (type)
            {
                case ShowTextType.AddBuff:
                    t.color = Color.green;
                    break;
                case ShowTextType.Crit:
                    t.color = new Color(1, 0.51f, 0, 1);
                    break;
            }
            t.text = text;
            t.transform.SetParent(Parent);
            t.transform.position = pos + OffsetY;
            t.GetComponentInChildren<MonoBehaviour>().StartCoroutine(Showing(t.transform, time));
        });
    }
    /// <summary>
    /// 展示动画
    /// </summary>
    /// <param name="animName">动画名字</param>
    /// <param name="tf">要展示的物体</param>
    /// <param name="time">持续时间</param>
    public void ShowAnimHud(string animName, Transform tf, float time = 2)
    {
        var hud = VelroVia.MonoSingleton<VelroVia.LoadMgr>.Instance.LoadUiGameObject<AnimHudShow>("AnimHudShow");
        hud.Show(tf, animName, time);
        hud.transform.SetParent(Parent);
    }

    /// <summary>
    /// 播放文字动画
    /// </summary>
    /// <param name="type"></param>
    /// <param name="pos"></param>
    public void ShowWord(MimeticWordType type, Vector3 pos)
    {
        // The pool key is the enum member's name in lower case.
        var go = VelroVia.MonoSingleton<PoolManager>.Instance.GetInstance(type.ToString().ToLower());
        go.transform.position = pos;
        // The object is hidden when the animation playing on track 0 completes.
        go.GetComponent<Spine.Unity.SkeletonAnimation>().AnimationState.GetCurrent(0).Complete += delegate (Spine.TrackEntry entry)
        {
            go.SetActive(false);
        };
    }

    /// <summary>
    /// Random sideways speed of 1 to 2 units per second, with an upward speed of 1.5 that drops by
    /// 6 each second, so the item rises for 0.25 seconds and then falls. Translate moves it in its
    /// own local space. The coroutine stops quietly if the object was destroyed elsewhere, and
    /// otherwise destroys it once the time runs out.
    /// </summary>
    private IEnumerator Showing(Transform tr, float time)
    {
        Vector3 speed = new Vector3(Tools.Random(1f, 2f), 1.5f);
        while (true)
        {
            if (!tr)
            {
                yield break;
            }
            time -= Time.deltaTime;
            speed.y -= Time.deltaTime * 6;
            tr.Translate(speed * Time.deltaTime);
            if (time <= 0)
            {
                Destroy(tr.gameObject);
                yield break;
            }
            yield return null;
        }
    }

    public float S = 1, Y = 6, T = 1;
    /// <summary>
    /// Tests the segment from the player to the target against the four view edges, each taken
    /// relative to the camera position. On the first edge reported as crossed it moves the marker
    /// to the crossing point and returns true.
    /// </summary>
    private bool MathEnemyPoint(Transform player, Transform enemy, Transform point)
    {
        for (int i = 0; i < 4; i++)
        {
            if (DaltetecMath.LianZX_JD(player.position, enemy.position, _mainCameraTR.position+ _currentPos[i], _mainCameraTR.position + _currentPos[(i + 1) % 4], out crossPoint) == DaltetecMath.CrossPointType.Exist)
            {
                point.position = crossPoint;
                return true;
            }
        }
        return false;

    }

    /// <summary>
    /// 主相机缩放触发
    /// </summary>
    public void UpdateCameraSize()
    {
        H = VelroVia.MonoSingleton<CameraFollow>.Instance.MainCamera.orthographicSize;
        W = H * 16 / 9;
        for (int i = 0; i < 4; i++)
        {
            _currentPos[i].x = W * _mode[i].x;
            _currentPos[i].y = H * _mode[i].y;
        }
        _mainCameraTR = VelroVia.MonoSingleton<CameraFollow>.Instance.MainCamera.transform;
        // Marker placement in Update is enabled only from this point on.
        _isUpdateSize = true;
    }

    public Vector3 Speed = new Vector3(1.5f, 5, 1);

    /// <summary>
    /// Events this listener asks the event manager to deliver to ReceiveEvent.
    /// </summary>
    public eEventType[] ListenEvts
    {
        get
        {
            return new eEventType[]
            {
                eEventType.GameOver,
                eEventType.GoToStar,
            };
        }
    }

    public void ReceiveEvent(eEventType evt, params string[] parms)
    {
        switch (evt)
        {
            case eEventType.GameOver:
                if (_playerSliders != null) _playerSliders.gameObject.SetActive(false);
                break;
            case eEventType.GoToStar:
                if (_playerSliders != null) _playerSliders.gameObject.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// Shared world-space canvas that every HUD element is parented to; set once in Awake.
    /// </summary>
    public Transform Parent { get; private set; }
}
