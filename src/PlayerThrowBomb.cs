/*
 * Drives bomb throwing from an attack joystick. SetTar hooks joystick drag and release, and Update
 * keeps the thrower above its target and runs one of two handler sets that Init picks by
 * difficulty. On Normal, a cooldown gates each throw on release and bullets recharge up to a cap.
 * On any other difficulty, holding the stick aims under a slow-down buff, and a full charge throws
 * on its own. Thrown bombs report back through Receive, which heals by the leeching talent, and
 * bomb changes from BombMgr close any open aim.
 */
using System;
using CnControls;
using VelroVia;
using UnityEngine;

// 玩家投掷炸弹
public class PlayerThrowBomb : MonoBehaviour, IExplodeEventCallback, ITalent, IChangeBomb
{
    /// <summary>
    /// Set in Awake to the most recently awakened instance and never cleared.
    /// </summary>
    public static PlayerThrowBomb Instance;

    public bool IsPlayer = true;
    public string JoystickKey = "Attack";
    public BombType Bomb;
    /// <summary>
    /// Charge durations in seconds, one per mode; Init turns the matching one into a per-second
    /// rate, so 2 gives 0.5 per second and a full charge of 1 takes 2 seconds.
    /// </summary>
    public float AccumulateTimeN = 2f;
    public float AccumulateTimeC = 0.5f;
    public float AttackCD = 0.5f;
    /// <summary>
    /// Added to the target position every frame and to the spawn point of each thrown bomb.
    /// </summary>
    public Vector3 Offset = new Vector3(0, 4);
    public SpriteRenderer AirflowRange;
    public SpriteRenderer ArrowSprite;

    public int BulletQuantity
    {
        get { return _bulletQuantity; }
        // Clamps to 0..BulletMax, tints both aim visuals red when empty, and raises OnBulletChange
        // on every set, even when the value is unchanged.
        private set
        {
            _bulletQuantity = Mathf.Clamp(value, 0, BulletMax);
            ArrowSprite.color = _bulletQuantity > 0 ? Color.white : Color.red;
            AirflowRange.color = _bulletQuantity > 0 ? Color.white : Color.red;
            SendBulletChangeEvent();
        }
    }

    public int BulletMax { get; private set; }
    private Vector3 input = Vector3.zero;
    private Vector3 _localEulerAngles = Vector3.zero;

    private float _accumulateTime = 1;
    /// <summary>
    /// 充能值
    /// </summary>
    public float ChargeValue { get; private set; }

    /// <summary>
    /// Mode handlers assigned in Init; they stay null until then, which is why the OnDrag and
    /// OnPointerUp wrappers test for null.
    /// </summary>
    private Action _onUpdate;
    private Action _onDrag;
    private Action _onPointerUp;
    /// <summary>
    /// Used by the Normal handlers: set after AttackCD seconds, cleared on each release that passes
    /// the guards.
    /// </summary>
    private bool _canThrow;
    private float _timer;
    private Transform _target;
    private Transform _point;//指示物
    /// <summary>
    /// Running sum of leeching talent values, added by AddTalent and subtracted by RemoveTalent.
    /// </summary>
    private int _leeching;
    private int _bulletQuantity;
    /// <summary>
    /// Accuracy mode only: true from the first drag of a hold until release.
    /// </summary>
    private bool _isAimAt;

    public static event OnBulletChangeEvent OnBulletChange;

    private void OnDisable()
    {
        // Closes any open aim before the subscriptions made in OnEnable are removed.
        OnPointerUp();
        TalentMgr.UnRegistEvent(this);
        BombMgr.OnChangeBomb -= this.ChangeBomb;
        Singleton<EnemyMgr>.Instance.OnEnemyDead -= this.OnEnemyDead;
    }

    private void OnEnable()
    {
        TalentMgr.RegistEvent(this);
        BombMgr.OnChangeBomb += this.ChangeBomb;
        Singleton<EnemyMgr>.Instance.OnEnemyDead += this.OnEnemyDead;
        Init();
    }

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Runs on every enable, so bullets and mode reset each time. BulletMax is set first because
    /// the BulletQuantity setter clamps to it: the 5 assigned becomes 3.
    /// </summary>
    public void Init()
    {
        BombMgr.StartGame(MonoSingleton<Player>.Instance.Bomb);

        BulletMax = 3;
        BulletQuantity = 5;

        if (MonoSingleton<StarMgr>.Instance.Difficulty == DifficultyType.Normal)
        {
            _onUpdate = this.UpdatePriority;
            _onDrag = this.OnDragPriority;
            _onPointerUp = this.OnPointerUpPriority;
            _accumulateTime = 1 / AccumulateTimeN;
        }
        else
        {

            _onUpdate = this.UpdateAccuracy;
            _onDrag = this.OnDragAccuracy;
            _onPointerUp = this.OnPointerUpAccuracy;
            _accumulateTime = 1 / AccumulateTimeC;
        }

    }

    /// <summary>
    /// IsPlayer is forced true, so the joystick branch always runs. The aim handlers rely on the
    /// "point" child found here.
    /// </summary>
    public void SetTar(Transform target)
    {
        _target = target;
        IsPlayer = true;
        if (IsPlayer)
        {
            JoystickUI _joystickUI = JoystickMgr.JoystickDict.TryGet(JoystickKey);
            _joystickUI.Drag += this.OnDrag;
            _joystickUI.PointerUp += this.OnPointerUp;

            _point = transform.FindChild("point");
            _timer = 0;
        }
    }

    private void Update()
    {
        if (_target == null)
        {
            return;
        }
        // The thrower follows its target even when not player-controlled or when the player is
        // dead; only the mode logic is skipped.
        transform.position = _target.position + Offset;
        if (!IsPlayer || MonoSingleton<Player>.Instance.IsDead)
        {
            return;
        }
        if (_onUpdate != null)
        {
            _onUpdate();
        }
    }



    private void OnDrag()
    {
        if (_onDrag != null)
        {
            _onDrag();
        }
    }

    private void OnPointerUp()
    {
        if (_onPointerUp != null)
        {
            _onPointerUp();
        }
    }

    #region Priority

    /// <summary>
    /// 优先准备
    /// </summary>
    private void UpdatePriority()
    {
        // Cooldown: with AttackCD 0.5 the thrower re-arms 0.5 s after the last throw.
        if (!_canThrow)
        {
            _timer += Time.deltaTime;
            if (_timer >= AttackCD)
            {
                _timer = 0;
                _canThrow = true;
            }
        }
        else
        {
            if (_point.gameObject.activeSelf)
            {
                input.x = CnInputManager.GetAxis("Horizontal_A");
                input.y = CnInputManager.GetAxis("Vertical_A");

                // Stick angle in degrees from +x, plus 90: stick right (1,0) gives 90, stick up
                // (0,1) gives 180.
                _localEulerAngles.z = Mathf.Atan2(input.y, input.x) * 180 / Mathf.PI + 90;
                _point.localEulerAngles = _localEulerAngles;
            }

        }

        // 充能 填充子弹
        if (BulletQuantity < BulletMax)
        {
            // At rate 0.5 per second, one bullet comes back every 2 s while below BulletMax.
            // Charge is held at 0 when full, so nothing carries over.
            ChargeValue += Time.deltaTime * _accumulateTime;
            if (ChargeValue >= 1)
            {
                ChargeValue = 0;
                AddBullet(1);
            }
        }
        else
        {
            ChargeValue = 0;
        }
    }

    /// <summary>
    /// 优先投掷
    /// </summary>
    private void OnDragPriority()
    {
        if (!_canThrow
            || MonoSingleton<Player>.Instance.IsDead
            || !MonoSingleton<Player>.Instance.Gaming)
        {
            return;
        }

        // Dragging only shows an aim visual: the range circle for airflow bombs, otherwise the
        // pointer. The throw waits for release.
        if (Bomb == BombType.AirflowBomb)
        {
            if (!AirflowRange.gameObject.activeSelf)
            {
                AirflowRange.gameObject.SetActive(true);
            }
        }
        else if (!_point.gameObject.activeSelf)
        {
            _point.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// 优先投掷
    /// </summary>
    private void OnPointerUpPriority()
    {
        // Visuals are hidden before any guard, so aiming always ends on release even when no throw
        // follows.
        if (_point != null && _point.gameObject.activeSelf)
        {
            _point.gameObject.SetActive(false);
        }
        if (AirflowRange != null && AirflowRange.gameObject.activeSelf)
        {
            AirflowRange.gameObject.SetActive(false);
        }

        if (!_canThrow
            || MonoSingleton<Player>.Instance.IsDead
            || !MonoSingleton<Player>.Instance.Gaming)
        {
            return;
        }

        // A release while paused (timeScale near 0) or while the main panel is returning is
        // dropped and keeps the cooldown armed.
        if (Math.Abs(Time.timeScale) < 0.001f || MonoSingleton<Player>.Instance.IsDead)
        {
            return;
        }

        if (MainPanel.Returnning)
        {
            return;
        }

        if (_canThrow)
        {
            // The cooldown is spent even with no bullets, so an empty release restarts the
            // AttackCD wait.
            _canThrow = false;

            if (BulletQuantity > 0)
            {
                ThrowBomb();

                BulletQuantity--;
            }
        }
    }

    #endregion

    #region Accuracy
    /// <summary>
    /// 优先精准
    /// </summary>
    private void UpdateAccuracy()
    {
        // 指针
        if (_point.gameObject.activeSelf)
        {
            input.x = CnInputManager.GetAxis("Horizontal_A");
            input.y = CnInputManager.GetAxis("Vertical_A");

            _localEulerAngles.z = Mathf.Atan2(input.y, input.x) * 180 / Mathf.PI + 90;
            _point.localEulerAngles = _localEulerAngles;
        }
        // Charge stops growing once it reaches 1 and throws on the first frame the stick is held.
        // At rate 2 per second (AccumulateTimeC 0.5), a full charge takes 0.5 s.
        if (ChargeValue >= 1)
        {
            if (_isAimAt)
            {
                ChargeValue = 0;
                ThrowBomb();
            }
        }
        else
        {
            ChargeValue += Time.deltaTime * _accumulateTime;
        }
    }
    /// <summary>
    /// 优先精准
    /// </summary>
    private void OnDragAccuracy()
    {
        if (MonoSingleton<Player>.Instance.IsDead
            || !MonoSingleton<Player>.Instance.Gaming)
        {
            return;
        }
        if (Bomb == BombType.AirflowBomb)
        {
            if (!AirflowRange.gameObject.activeSelf)
            {
                AirflowRange.gameObject.SetActive(true);
            }
        }
        else if (!_point.gameObject.activeSelf)
        {
            _point.gameObject.SetActive(true);
        }

        // The first drag of a hold costs 0.15 charge and applies the slow-down; the flag keeps
        // later drag events in the same hold from repeating it. Charge is not clamped, so 0.1 −
        // 0.15 = −0.05 lengthens the next wait.
        if (!_isAimAt)
        {
            _isAimAt = true;
            ChargeValue -= 0.15f;
            MonoSingleton<EventMgr>.Instance.DispatchEvent(eEventType.EnterBuff4Player, BuffType.SlowDown.ToString(), "99");
        }
    }

    /// <summary>
    /// 优先精准
    /// </summary>
    private void OnPointerUpAccuracy()
    {
        // The buff is removed only if the drag applied it, so apply and remove stay paired.
        if (_isAimAt)
        {
            _isAimAt = false;
            MonoSingleton<EventMgr>.Instance.DispatchEvent(eEventType.RemoveBuff4Player, BuffType.SlowDown.ToString());
        }

        if (_point != null && _point.gameObject.activeSelf)
        {
            _point.gameObject.SetActive(false);
        }

        if (AirflowRange != null && AirflowRange.gameObject.activeSelf)
        {
            AirflowRange.gameObject.SetActive(false);
        }

    }

    #endregion

    private void OnDrawGizmos()
    {
        Gizmos.DrawWireSphere(transform.position, 4f);
    }

    /// <summary>
    /// 投掷炸弹
    /// </summary>
    public void ThrowBomb()
    {
        // The pool key is the enum name of Bomb, and the bomb spawns at the current player plus
        // Offset, not at this transform.
        GameObject go = MonoSingleton<PoolManager>.Instance.GetInstance(Bomb.ToString());
        if (go == null)
        {
            LogDebug.Log("没有从对象池中取出炸弹 Bomb： " + Bomb);
            return;
        }
        go.transform.position = MonoSingleton<RoleMgr>.Instance.CurrentPlyer.position + Offset;

        BaseBomb baseBomb = go.GetComponent<BaseBomb>();
        // Uses the last stick input as the direction, so a zero input stays zero. Passes this as
        // the callback so the explosion reaches Receive, and Datas so the talents travel with the
        // bomb.
        baseBomb.ThrowBomb(input.normalized, _target.name, this, MonoSingleton<Player>.Instance.ATK, Datas, false);
        // Checks BombMgr's current bomb rather than Bomb when deciding to skip the word effect for
        // airflow.
        if (BombMgr.CurrentBomb != BombType.AirflowBomb)
        {
            MonoSingleton<HUDMgr>.Instance.ShowWord(MimeticWordType.Sou, transform.position + new Vector3(-1, Offset.y));
        }
    }

    /// <summary>
    /// 添加子弹
    /// </summary>
    /// <param name="num"></param>
    public void AddBullet(int num)
    {
        if (num <= 0)
        {
            return;
        }

        // Counts of zero or less are ignored, and the sum is capped at BulletMax: 2 + 3 with a max
        // of 3 gives 3.
        BulletQuantity = BulletQuantity + num > BulletMax ? BulletMax : BulletQuantity + num;
    }

    private void SendBulletChangeEvent()
    {
        if (OnBulletChange != null)
        {
            OnBulletChange(BulletQuantity, BulletMax);
        }
    }

    private void OnEnemyDead()
    {

    }

    public TalentData[] Datas { get; set; }

    void ITalent.AddTalent(TalentData[] datas)
    {
        // Earlier talents are removed first, so leeching does not stack over repeated calls; only
        // Leeching is handled.
        if (Datas != null)
        {
            RemoveTalent();
        }
        Datas = datas;
        foreach (TalentData item in datas)
        {
            switch (item.Talents)
            {
                case TalentType.Leeching:
                    _leeching += TalentMgr.Infos.GetLeeching(item.Levels);
                    break;
            }
        }
    }

    /// <summary>
    /// Subtracts exactly what AddTalent added for the same Datas, then clears it. It needs Datas
    /// set.
    /// </summary>
    public void RemoveTalent()
    {
        foreach (TalentData item in Datas)
        {
            switch (item.Talents)
            {
                case TalentType.Leeching:
                    _leeching -= TalentMgr.Infos.GetLeeching(item.Levels);
                    break;
            }
        }
        Datas = null;
    }
    public event System.Action UpdateTalent;


    public void Receive(ExplodeCallBackInfo info)
    {
        if (MonoSingleton<Player>.Instance.IsDead)
        {
            return;
        }
        if (info.Damages.Count > 0)
        {
            if (_leeching > 0)
            {
                int num = 0;
                foreach (int item in info.Damages)
                {
                    num += item;
                }
                // A total of zero or less heals nothing.
                if (num <= 0)
                {
                    return;
                }
                // Heals a percent of the total damage, plus 1: damages 30 and 20 with leeching 10
                // give (int)(50 × 10 × 0.01) + 1 = 6.
                int recover = (int)(num * _leeching * 0.01f) + 1;
                MonoSingleton<Player>.Instance.Recover(recover);
            }
        }
    }

    public void ChangeBomb(BombType bomb)
    {
        Bomb = bomb;
        if (bomb == BombType.AirflowBomb)
        {
            int level = 0;
            float range = 1;
            // For airflow bombs, a pooled bomb is taken only to read its ExplodeRange and is then
            // deactivated. The indicator scale is range × (talent bonus + 1): range 2 with bonus
            // 0.5 gives 3.
            BaseBomb baseBomb = PoolManager.Instance.GetInstance<BaseBomb>(bomb.ToString());
            range = baseBomb.ExplodeRange;
            baseBomb.gameObject.SetActive(false);
            if (TalentMgr.GetTalentState(TalentType.ExplodeRange, out level))
            {
                range *= TalentMgr.Infos.GetExplodeRange(level) + 1;
            }
            AirflowRange.transform.localScale = Vector3.one * range;
        }
        // OnPointerUp runs with _canThrow cleared, so the switch only closes aiming and cannot
        // throw in Normal mode; the armed state is then restored.
        if (_canThrow)
        {
            _canThrow = false;
            OnPointerUp();
            _canThrow = true;
        }
        else
        {
            OnPointerUp();
        }
    }
}
