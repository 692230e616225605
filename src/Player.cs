/*
 * Holds the player's stats as a singleton. SetRoleValue or ChangeRoleInfo load them from a
 * SaveRoleInfo, and every HP write is clamped, reported through OnChangeHp and checked for death.
 * At zero HP, the player's Move component is asked for a rebirth before Dead runs.
 */
using VelroVia;
using UnityEngine;

public class Player : VelroVia.MonoSingleton<Player> {
    private int _hp;
    private Move playerMove;
    private bool _init;
    private bool _gaming;

    public event OnChangeHpEvent OnChangeHp;

    public bool IsDead { get; private set; }

    public bool Gaming {
        get { return _gaming; }
        set {
            _gaming = value;
            // Listeners receive the new state as "True" or "False".
            MonoSingleton<EventMgr>.Instance.DispatchEvent(eEventType.ChangeGamingState, new string[] { value.ToString() });
        }
    }

    public int HP {
        get { return _hp; }
        set {
            _hp = value;
            // For example, with MaxHp 100 a write of 130 stores 100, and a write of -5 stores 0
            // and triggers a death.
            _hp = Mathf.Clamp(_hp, 0, MaxHp);
            if (OnChangeHp != null) {
                OnChangeHp(_hp);
            }
            CheckDead();
        }
    }

    public int ATK { get; private set; }

    public int MaxHp { get; private set; }

    public int Level { get; private set; }

    public int RoleId { get; private set; }

    public BombType Bomb { get; private set; }

    private void Start() {
        Init();
    }

    public void Init() {
        if (_init) {
            return;
        }
        _init = true;
        playerMove = MonoSingleton<RoleMgr>.Instance.CurrentPlyer.GetComponent<Move>();
        IsDead = false;
    }

    public void SetRoleValue(SaveRoleInfo role) {
        // MaxHp must be set first; otherwise the HP write would be clamped to the previous
        // maximum, possibly 0, and kill the player.
        MaxHp = role.HP;
        HP = role.HP;
        ATK = role.ATK;
        Level = role.Level;
        RoleId = role.RoleId;
        Bomb = role.Bomb;
    }

    private void CheckDead() {
        if (_hp == 0) {
            ITalentRebirth rebirth = playerMove;
            if (rebirth != null && rebirth.CanRebirth) {
                rebirth.Rebirth();
            } else {
                Dead();
            }
        }
    }

    public void Dead() {
        playerMove.Anim.state.SetAnimation(9, "hurt", true);
        IsDead = true;
        MonoSingleton<RoleMgr>.Instance.ShowDeadCamera();
        MonoSingleton<HUDMgr>.Instance.UnRegisterHpSlider(this);
    }

    public bool ChangeRoleInfo(SaveRoleInfo info) {
        if (info == null) {
            return false;
        }
        // Init finds the Move component that CheckDead needs before HP is written.
        if (!_init) {
            Init();
        }
        SetRoleValue(info);
        // IsDead is cleared even if SetRoleValue just ran a death check.
        IsDead = false;
        PlayerThrowBomb.Instance.Init();
        return true;
    }

    public void Recover(int rhp) {
        HP += rhp;
        MonoSingleton<HUDMgr>.Instance.ShowNum("+" + rhp, MonoSingleton<RoleMgr>.Instance.CurrentPlyer.position, 1f, ShowNumType.Recover);
    }

    public void Recover(float rhp) {
        rhp = Mathf.Clamp(rhp, 0f, 1f);
        // The fraction is clamped to 0..1 and rounded up, so 0.05 of 110 heals 6.
        int amount = Mathf.CeilToInt(MaxHp * rhp);
        HP += amount;
        MonoSingleton<HUDMgr>.Instance.ShowNum("+" + amount, MonoSingleton<RoleMgr>.Instance.CurrentPlyer.position, 1f, ShowNumType.Recover);
    }
}
