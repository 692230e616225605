/*
 * A thrown bomb that flies, spins and explodes after a fuse. ThrowBomb resets the working _P
 * values from the tuned fields, applies talents and starts motion. Update then advances the fuse,
 * moves the bomb until it has covered Dictance_P, and calls Explode when time runs out. Explode
 * spawns the matching pooled explosion with this bomb and the callback, then hides the bomb.
 * Subclasses add collision handling that clears canMove or moves currentTimer forward.
 */
using System;
using VelroVia;
using UnityEngine;

public abstract class BaseBomb : MonoBehaviour, ITalent, IPitEnter, ITalentIncreaseCrit
{

    //触发的玩家
    public Transform TriggerWelp { get; set; }

    protected TrailRenderer _trail;

    //扩散的范围
    public float Dictance = 5;
    //爆炸的时间
    public float ExplodeTime = 2;
    //速度
    public float FlightSpeed = 13;
    //人类速度
    public float FlightSpeedEnemy = 6;
    //拖尾延迟
    public float DalyStartTrail = 0.1f;
    //眩晕时间
    public float DizzinessTime = 0.5f;

    //爆炸范围
    public float ExplodeRange = 3;
    //炸弹爆炸位置偏移
    public float ExplodeOffset = 1;

    public GameObject EnemyLight;

    public int Damage { get; private set; }

    //抛出炸弹的玩家
    public string BombManName { get; private set; }

    protected IExplodeEventCallback Callback;

    public float Dictance_P { get; set; }
    public float ExplodeTime_P { get; set; }
    public float FlightSpeed_P { get; set; }
    public float DalyStartTrail_P { get; set; }
    public float DizzinessTime_P { get; set; }
    public float ExplodeRange_P { get; set; }
    public float ExplodeOffset_P { get; set; }

    /// <summary>
    /// Seconds since the throw; subclasses may jump it forward to shorten the fuse.
    /// </summary>
    protected float currentTimer = 0;
    protected bool canMove = false;
    protected Vector2 temp;
    protected Vector2 moveDir = Vector2.zero;

    protected Vector2 originPos = Vector2.zero;
    protected Vector2 tarPos = Vector2.zero;

    protected float _moveDictance = 0;

    /// <summary>
    /// A missing component is not cached, so the lookup repeats and returns null each time.
    /// </summary>
    protected TrailRenderer TrailRenderer
    {
        get
        {
            if (_trail == null)
            {
                _trail = GetComponent<TrailRenderer>();
            }
            return _trail;
        }
    }


    protected SpriteRenderer sr;

    protected float currentTimeRatio = 0;

    protected virtual void Start()
    {
        TrailRenderer.sortingLayerName = "Surface";
    }

    /// <summary>
    /// Undoes changes left by talents, bounces or the enemy speed from this pooled object's last
    /// throw.
    /// </summary>
    public void ReSetValue()
    {
        Dictance_P = Dictance;
        ExplodeTime_P = ExplodeTime;
        FlightSpeed_P = FlightSpeed;
        DalyStartTrail_P = DalyStartTrail;
        DizzinessTime_P = DizzinessTime;
        ExplodeRange_P = ExplodeRange;
        ExplodeOffset_P = ExplodeOffset;
    }
    protected virtual void Update()
    {
        currentTimer += Time.deltaTime;
        // With ExplodeTime_P 2 the ratio passes 0.7 at 1.4 seconds; the sprite then flashes from
        // white to red and back every 0.2 seconds.
        currentTimeRatio = currentTimer / ExplodeTime_P;
        if (currentTimeRatio > 0.7f && sr != null)
        {
            sr.color = Color.Lerp(Color.white, Color.red, Mathf.PingPong(Time.time * 10, 1f));
        }

        if (currentTimer >= ExplodeTime_P)
        {
            Explode();
        }
        if (canMove)
        {
            DoUpdateMove();
        }
    }
    public virtual void DoUpdateMove()
    {
        transform.Translate(moveDir * Time.deltaTime * (FlightSpeed_P), Space.World);
        // Spin slows over the fuse: 1440 degrees per second at the throw, 810 at half the fuse,
        // 180 at the end.
        transform.Rotate(Vector3.forward * Time.deltaTime * Mathf.Lerp(360 * 4, 180, currentTimeRatio), Space.Self);
        // Counts speed times time, which matches the distance moved only when moveDir has length
        // 1.
        _moveDictance += Time.deltaTime * FlightSpeed_P;
        if (_moveDictance >= Dictance_P)
        {
            canMove = false;
        }
    }

    public abstract BombType CurrentType();

    /// <param name="direction">方向</param>
    /// <param name="bombManName">发出炸弹的人</param>
    /// <param name="callback">回调</param>
    /// /// <param name="isEnemy"> 是否是人类 </param>
    public virtual void ThrowBomb(Vector2 direction, string bombManName, IExplodeEventCallback callback, int damage, TalentData[] datas = null, bool isEnemy = true)
    {
        // The reset comes first because AddTalent then writes ExplodeRange_P and the line choosing
        // the speed overrides FlightSpeed_P.
        ReSetValue();
        if (datas != null)
        {
            AddTalent(datas);
        }
        else if (Datas != null)
        {
            // A throw without talents drops those of the pooled bomb's last throw.
            RemoveTalent();
            Datas = null;
        }
        TriggerWelp = null;

        if (sr == null) { sr = GetComponent<SpriteRenderer>(); }

        if (sr != null) { sr.color = Color.white; }
        if (this.EnemyLight != null)
        {
            this.EnemyLight.SetActive(isEnemy);
        }
        this.FlightSpeed_P = isEnemy ? FlightSpeedEnemy : FlightSpeed;
        BombManName = bombManName;
        Callback = callback;
        gameObject.SetActive(true);
        currentTimer = 0;
        _moveDictance = 0;
        canMove = true;
        Damage = damage;
        // Detached so the world-space movement is not carried along by a parent.
        if (transform.parent != null)
        {
            transform.SetParent(null);
        }

        moveDir = direction;
        // Hit triggers stay off until the trail delay runs out, so a bomb cannot hit someone at
        // the moment it is thrown. With a delay under 0.01, or no trail, they are on at once.
        canTrigger = TrailRenderer == null || DalyStartTrail_P < 0.01f;

        if (TrailRenderer != null)
        {
            if (DalyStartTrail_P >= 0.01f)
            {
                TrailRenderer.enabled = false;

                // SetTrailActive enables the trail and hits together, clearing trail points left
                // from the bomb's last position.
                Invoke("SetTrailActive", DalyStartTrail_P);
            }
            else
            {
                TrailRenderer.Clear();
                TrailRenderer.enabled = true;
            }
        }
    }

    protected bool canTrigger = false;
    protected virtual void SetTrailActive()
    {
        TrailRenderer.Clear();
        TrailRenderer.enabled = true;
        canTrigger = true;
    }


    public virtual void Explode()
    {
        // A zeroed fuse and cleared canMove leave the hidden bomb idle until its next throw.
        currentTimer = 0;

        // The pool key comes from the type name, e.g. Explode_ElasticBomb.
        GameObject go = MonoSingleton<PoolManager>.Instance.GetInstance("Explode_" + CurrentType().ToString());
        go.transform.position = transform.position;
        BaseExplode explode = go.GetComponent<BaseExplode>();
        explode.Explode(this, Callback);

        canMove = false;
        DestroyBomb();
    }


    public virtual void DestroyBomb()
    {
        gameObject.SetActive(false);
        transform.SetParent(null);
    }


    /// <summary>
    /// 改变方向
    /// </summary>
    public void ChangDir(string bName)
    {
        // The new owner's colliders are now skipped, while the previous thrower can be hit.
        this.BombManName = bName;
        this.moveDir = -this.moveDir;
    }


    # region 天赋
    public TalentData[] Datas { get; set; }
    /// <summary>
    /// Earlier talents are removed first. Each ExplodeRange entry then adds its level's value to
    /// the rate and recomputes the range from the base: a rate of 1 plus 0.2 turns a range of 3
    /// into 3.6. IncreaseCrit entries add to IncreaseCritRate.
    /// </summary>
    public void AddTalent(TalentData[] datas)
    {
        if (Datas != null)
        {
            RemoveTalent();
        }
        Datas = datas;
        foreach (var item in datas)
        {
            switch (item.Talents)
            {
                case TalentType.ExplodeRange:
                    TalentExplodeRangeRate += TalentMgr.Infos.GetExplodeRange(item.Levels);
                    this.ExplodeRange_P = ExplodeRange * TalentExplodeRangeRate;
                    break;

                case TalentType.IncreaseCrit:
                    IncreaseCritRate += TalentMgr.Infos.GetIncreaseCritRate(item.Levels);
                    break;
            }
        }
    }

    /// <summary>
    /// Resets only the types present in Datas, the range rate to 1 and crit to 0; Datas must not be
    /// null.
    /// </summary>
    public void RemoveTalent()
    {
        foreach (var item in Datas)
        {
            switch (item.Talents)
            {
                case TalentType.ExplodeRange:
                    TalentExplodeRangeRate = 1;
                    ExplodeRange_P = ExplodeRange;
                    break;

                case TalentType.IncreaseCrit:
                    IncreaseCritRate = 0;
                    break;
            }
        }
    }
    public float TalentExplodeRangeRate = 1;

    public float IncreaseCritRate { get; private set; }

    public event System.Action UpdateTalent;
    #endregion

    /// <summary>
    /// A pit hides the bomb without exploding, so no explosion spawns and the callback is not
    /// called.
    /// </summary>
    public virtual void ByPitEnter()
    {
        DestroyBomb();
    }
}
