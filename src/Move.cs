/*
 * Drives the player character. FixedUpdate reads the joystick axes, and MoveObj eases the body
 * velocity toward them while a decaying push from explosions is added on top. Buffs change
 * control, speed and invincibility through the Buffor hooks, and talents add damage reduction,
 * regeneration, a rebirth, a regenerating shield and a smaller size. Damage goes through Injured,
 * which lowers Player.HP; the Player singleton then decides between death and rebirth through the
 * ITalentRebirth members here.
 */
using VelroVia;
using Spine.Unity;
using UnityEngine;

public class Move : Buffor, IPitStaryIn, ITalentRecover, ITalentRebirth, ITalentShield, IByExplosion, VelroVia.IEventListner {
    private Rigidbody2D rigid;
    private SkeletonAnimation skeletonAnimation;
    private float _moveSpeed;
    private bool _invincible;
    private int _reduceDamage;
    private bool _smaller;
    private float _recovetimer;
    public GameObject ShieldObj;
    private float _shieldTimer;

    [Header("PlayerMoveData")]
    public float MoveSpeed = 6f;
    public float Sensitive = 0.5f;
    public float Offset = 1f;
    public float JumpInitialVelocity = 5f;
    public float Gravity = 9f;
    public float MoveDeltaTime = 3f;

    private Vector2 currentAxis = Vector2.zero;
    private Vector2 targetAxis = Vector2.zero;
    private Vector2 explodeOffset = Vector2.zero;
    private Vector2 _moveInput = Vector2.zero;
    /// <summary>
    /// One of these is shown at random when a pit kills the player and no rebirth is available.
    /// </summary>
    private string[] tips = new string[] { "您死于尝试在深渊中跳舞！", "深渊那么大，但最好不要尝试去看看！", "不要在深渊信仰之跃！" };
    /// <summary>
    /// Holds the current scale: x carries the facing sign, while y stays the unsigned size.
    /// </summary>
    private Vector3 _scale = Vector3.one;

    public SkeletonAnimation Anim {
        get { return skeletonAnimation ?? (skeletonAnimation = GetComponentInChildren<SkeletonAnimation>()); }
    }

    public bool OutOfControl { get; private set; }

    private float Scale {
        get { return _scale.y; }
        set {
            // Negative sizes fall back to 1, and the x sign set by MoveObj is reset to positive
            // here.
            if (value < 0f) {
                value = 1f;
            }
            _scale = new Vector3(value, value, value);
            transform.localScale = _scale;
        }
    }

    protected override void Start() {
        base.Start();
        rigid = GetComponent<Rigidbody2D>();
        skeletonAnimation = skeletonAnimation ?? GetComponentInChildren<SkeletonAnimation>();
        _moveSpeed = MoveSpeed;
        TalentMgr.RegistEvent(this);
    }

    private void OnEnable() {
        currentAxis = Vector2.zero;
        explodeOffset = Vector2.zero;
        MonoSingleton<EventMgr>.Instance.RegistEvent(this);
    }

    private void OnDisable() {
        MonoSingleton<EventMgr>.Instance.UnRegistEvent(this);
    }

    protected override void BuffEnter(BaseBuff buff) {
        switch (buff.Buff) {
        case BuffType.Dizziness:
            OutOfControl = true;
            skeletonAnimation.AnimationState.SetAnimation(3, "hurt", true);
            break;
        case BuffType.SlowDown:
            MonoSingleton<HUDMgr>.Instance.ShowAnimHud("SlowDown", transform, 2f);
            // Speed is 70% of MoveSpeed while slowed, so the default 6 becomes 4.2.
            _moveSpeed = MoveSpeed * 0.7f;
            break;
        case BuffType.Invincible:
            _invincible = true;
            if (Anim.Skeleton != null) {
                Anim.Skeleton.SetColor(new Color(1f, 1f, 1f, 0.5f));
            }
            break;
        }
    }

    protected override void BuffUpdate(BaseBuff buff) {
        if (buff.Buff == BuffType.Invincible) {
            if (skeletonAnimation.Skeleton != null) {
                // The alpha ping-pongs between 0 and 1 five times a second, making the skeleton
                // blink.
                skeletonAnimation.Skeleton.SetColor(new Color(1f, 1f, 1f, Mathf.PingPong(Time.time * 10f, 1f)));
            }
        }
    }

    protected override void BuffExit(BaseBuff buff) {
        switch (buff.Buff) {
        case BuffType.Dizziness:
            OutOfControl = false;
            skeletonAnimation.AnimationState.ClearTrack(3);
            break;
        case BuffType.SlowDown:
            _moveSpeed = MoveSpeed;
            break;
        case BuffType.Invincible:
            _invincible = false;
            if (Anim.Skeleton != null) {
                Anim.Skeleton.SetColor(Color.white);
            }
            break;
        }
    }

    private void FixedUpdate() {
        // Clearing both vectors here means movement starts from rest when play resumes.
        if (MonoSingleton<Player>.Instance.IsDead || !MonoSingleton<Player>.Instance.Gaming) {
            currentAxis = Vector2.zero;
            explodeOffset = Vector2.zero;
            return;
        }
        _moveInput.x = CnControls.CnInputManager.GetAxis("Horizontal");
        _moveInput.y = CnControls.CnInputManager.GetAxis("Vertical");
        targetAxis = _moveInput;
        MoveObj();
    }

    private void MoveObj() {
        // With a 0.02 s fixed step, the push keeps 96% of itself each step and falls to about 13%
        // after one second.
        explodeOffset = Vector2.Lerp(explodeOffset, Vector2.zero, Time.fixedDeltaTime * 2f);
        // Steering continues without input while the body still moves at 0.8 or more; otherwise
        // the axis snaps to zero.
        if (!OutOfControl && (Mathf.Abs(rigid.velocity.magnitude) >= 0.8f || targetAxis.magnitude >= 0.1f)) {
            // Random.Range(-1, 2) picks -1, 0 or 1, so Offset jitters both axes. With Sensitive
            // 0.5 and a 0.02 s step, the axis closes 1% of the gap each step.
            currentAxis = Vector2.Lerp(currentAxis, targetAxis + Vector2.one * Random.Range(-1, 2) * Offset, Time.fixedDeltaTime * Sensitive);
            if (Mathf.Abs(currentAxis.x) >= 0.05f) {
                // Moving left gives a positive x scale and moving right a negative one, keeping
                // the size taken from Scale.
                _scale.x = (currentAxis.x < 0f ? 1 : -1) * Scale;
                transform.localScale = _scale;
            }
        } else {
            currentAxis = Vector2.zero;
        }
        // For example, axis (0.5, 0) at speed 6 with no push gives velocity (3, 0), which plays
        // "walk".
        rigid.velocity = currentAxis * _moveSpeed + explodeOffset;
        if (rigid.velocity.magnitude > 0.1f) {
            skeletonAnimation.AnimationName = "walk";
        } else {
            skeletonAnimation.AnimationName = "idle";
        }
    }

    public void ByExplosion(BaseExplode explode) {
        if (!MonoSingleton<Player>.Instance.Gaming) {
            return;
        }
        // Hits are ignored once HP is zero or while invincible, and a shield absorbs one whole
        // hit.
        if (MonoSingleton<Player>.Instance.HP > 0 && !_invincible) {
            if (HaveShield) {
                ConsumeShield();
                return;
            }
            // A hit is critical when the bomb's TriggerWelp is this character's skeleton
            // transform.
            bool isCrit = explode.BombInfo.TriggerWelp == Anim.transform;
            int damage = BombMgr.MathDamage(explode.BombInfo.Damage, _reduceDamage, isCrit, explode.BombInfo.IncreaseCritRate);
            Injured(damage);
            // Taking damage restarts the shield regeneration countdown used by UpdateShield.
            ReSetTimer();
            explode.BackInfo(damage);
            MonoSingleton<CameraFollow>.Instance.Shake();
            MonoSingleton<HUDMgr>.Instance.ShowNum((-explode.BombInfo.Damage).ToString(), transform.position, 0.8f, isCrit ? ShowNumType.Crit : ShowNumType.Damage);
            if (MonoSingleton<Player>.Instance.HP > 0) {
                // Invincibility outlasts the stun by one second, so hits do not count again as
                // soon as control returns.
                buffor.EnterBuff(BuffType.Dizziness, explode.BombInfo.DizzinessTime_P, new string[0]);
                buffor.EnterBuff(BuffType.Invincible, explode.BombInfo.DizzinessTime_P + 1f, new string[0]);
                // The push is not normalized, so it grows with the distance between the explosion
                // and the player.
                Vector2 pushDirection = transform.position - explode.transform.position;
                explodeOffset += pushDirection * explode.BombInfo.ExplodeOffset_P;
            }
        }
    }

    public void Injured(int damage) {
        // The HP setter clamps to 0..MaxHp and runs the death or rebirth check.
        MonoSingleton<Player>.Instance.HP -= damage;
        MonoSingleton<EventMgr>.Instance.DispatchEvent(eEventType.ShowBlood, new string[0]);
        MonoSingleton<EventMgr>.Instance.DispatchEvent(eEventType.BeInjured, new string[0]);
    }

    protected override void AddTalent(TalentType type, int lv) {
        switch (type) {
        case TalentType.Smaller:
            // Shrinking applies only once, however many times the talent is added.
            if (!_smaller) {
                _smaller = true;
                Scale *= TalentMgr.Infos.GetSmaller();
            }
            break;
        case TalentType.ReduceDamage:
            // Reductions accumulate across levels and are capped at 100.
            _reduceDamage += TalentMgr.Infos.GetReduceDamage(lv);
            _reduceDamage = Mathf.Clamp(_reduceDamage, 0, 100);
            break;
        case TalentType.Recover:
            RecovePerSec += TalentMgr.Infos.GetRecoverRate(lv);
            // RemoveTalent unsubscribes the same handler and resets the rate to 0.
            UpdateTalent += UpdateRecover;
            break;
        case TalentType.Rebirth:
            CanRebirth = true;
            break;
        case TalentType.Shield:
            ShieldTimer = TalentMgr.Infos.GetShieldTime(lv);
            GetShield();
            UpdateTalent += UpdateShield;
            break;
        }
    }

    protected override void RemoveTalent(TalentType type, int lv) {
        switch (type) {
        case TalentType.Smaller:
            _smaller = false;
            Scale = 1f;
            break;
        case TalentType.ReduceDamage:
            _reduceDamage = 0;
            break;
        case TalentType.Recover:
            RecovePerSec = 0f;
            UpdateTalent -= UpdateRecover;
            break;
        case TalentType.Rebirth:
            CanRebirth = false;
            break;
        case TalentType.Shield:
            HaveShield = false;
            ShieldObj.SetActive(HaveShield);
            ShieldTimer = 0f;
            UpdateTalent -= UpdateShield;
            break;
        }
    }

    public float RecovePerSec { get; private set; }

    public void UpdateRecover() {
        if (MonoSingleton<Player>.Instance.IsDead || !MonoSingleton<Player>.Instance.Gaming) {
            return;
        }
        // The timer advances only while HP is below MaxHp. Every 3 seconds it heals the
        // RecovePerSec fraction of MaxHp; for example, 0.05 of 200 heals 10.
        if (RecovePerSec > 0f && MonoSingleton<Player>.Instance.HP < MonoSingleton<Player>.Instance.MaxHp) {
            _recovetimer += Time.deltaTime;
            if (_recovetimer > 3f) {
                _recovetimer = 0f;
                MonoSingleton<Player>.Instance.Recover(RecovePerSec);
                MonoSingleton<HUDMgr>.Instance.ShowAnimHud("Recover", transform, 2f);
            }
        }
    }

    public bool CanRebirth { get; private set; }

    public void Rebirth() {
        CanRebirth = false;
        // Restores half of MaxHp, rounded up (150 gives 75), followed by three seconds of
        // invincibility.
        MonoSingleton<Player>.Instance.Recover(0.5f);
        buffor.EnterBuff(BuffType.Invincible, 3f, new string[0]);
        MonoSingleton<HUDMgr>.Instance.ShowText("重生", transform.position, ShowTextType.Rebrith, 2f);
    }

    public bool HaveShield { get; private set; }

    public float ShieldTimer { get; private set; }

    public void ReSetTimer() {
        _shieldTimer = 0f;
    }

    public void ConsumeShield() {
        HaveShield = false;
        _shieldTimer = 0f;
        ShieldObj.SetActive(HaveShield);
    }

    public void GetShield() {
        HaveShield = true;
        _shieldTimer = 0f;
        ShieldObj.SetActive(HaveShield);
    }

    public void UpdateShield() {
        if (MonoSingleton<Player>.Instance.IsDead || !MonoSingleton<Player>.Instance.Gaming) {
            return;
        }
        if (HaveShield) {
            return;
        }
        // The countdown runs only while the shield is gone. It regrants the shield once
        // ShieldTimer seconds pass without a hit resetting it.
        _shieldTimer += Time.deltaTime;
        if (_shieldTimer > ShieldTimer) {
            GetShield();
        }
    }

    public void ByPitStaryIn() {
        // An invincible player is not affected by the pit.
        if (MonoSingleton<Player>.Instance.IsDead || Buffs.ContainsKey(BuffType.Invincible)) {
            return;
        }
        if (!CanRebirth) {
            TipUI.Instance.ShowTip(tips[Random.Range(0, tips.Length)], 2f);
        }
        // Subtracting int.MaxValue from a non-negative HP cannot overflow and always clamps to 0.
        // The fall therefore kills unless CanRebirth lets Player trigger a rebirth instead.
        Injured(int.MaxValue);
        rigid.velocity = Vector2.zero;
    }

    public eEventType[] ListenEvts {
        get { return new eEventType[] { eEventType.EnterBuff4Player, eEventType.RemoveBuff4Player }; }
    }

    public void ReceiveEvent(eEventType evt, params string[] parms) {
        switch (evt) {
        case eEventType.EnterBuff4Player:
            // parms[0] is a BuffType name and parms[1] the duration in seconds.
            buffor.EnterBuff(Tools.EnumParse<BuffType>(parms[0]), float.Parse(parms[1]), new string[0]);
            break;
        case eEventType.RemoveBuff4Player:
            buffor.RemoveBuff(Tools.EnumParse<BuffType>(parms[0]));
            break;
        }
    }
}
