/*
 * Bomb pickup that swaps bombs with the player: touching it gives the player this item's bomb and
 * stores the player's previous bomb in its place. SetBomb must run before use, because it loads
 * the icon, registers the item with the HUD and starts the pulsing tween. After a swap the icon
 * turns grey, and once the player leaves, a two-second cooldown blocks a swap back. Falling into a
 * pit deactivates the item and unregisters it from BombMgr and the HUD.
 */
using UnityEngine;
using DG.Tweening;
using VelroVia;

public class SkillItem : BaseItem, IPitEnter
{
    public BombType Bomb = BombType.ViscidityBomb;

    private SpriteRenderer _sr;
    private Tweener doScale;
    private Rigidbody2D rigid;
    /// <summary>
    /// CD，变异后进入CD，防止二变同时进入碰撞触发器
    /// </summary>
    private float _cd = 0;
    private Color _color = new Color(0.5f, 0.5f, 0.5f);

    /// <summary>
    /// A swap sets this flag and the next exit consumes it, so the cooldown starts only after the
    /// player has left.
    /// </summary>
    private bool _change = false;

    protected override void OnEnable()
    {
        Collision = ItemCollisionType.OnCollision;
    }

    private void Update()
    {
        if (_cd > 0)
        {
            _cd -= Time.deltaTime;
            // Example: after an exit _cd is 2. It counts down each frame, and on the frame it
            // reaches 0 or below the icon turns white again.
            if (_cd <= 0)
            {
                _sr.color = Color.white;
            }
        }
    }

    public void SetBomb(BombType bomb)
    {
        Bomb = bomb;

        if (null == _sr)
        {
            _sr = GameTool.FindChild<SpriteRenderer>(transform, "icon");
        }
        _sr.sprite = Tools.LoadUiSprite("b_" + Bomb);

        // A value of -1 keeps the item out of cooldown, so a freshly set bomb can be taken at
        // once.
        _cd = -1;

        //注册中心探测
        MonoSingleton<HUDMgr>.Instance.RegisterGameObject(gameObject, PointType.Prop);

        // The infinite yoyo tween is created on the first SetBomb only; swaps keep it.
        if (null == doScale)
            doScale = _sr.transform.DOScale(Vector3.one * 4f, 0.5f).SetLoops(-1, LoopType.Yoyo);

        collider = GetComponent<Collider2D>();
    }

    public void Popup()
    {
        if (null == rigid)
        {
            rigid = GetComponent<Rigidbody2D>();
        }
        rigid.velocity = Vector2.zero;
        rigid.AddForce(new Vector2(Random.Range(-1f, 1f) > 0 ? 1 : -1, Random.Range(-1f, 1f) > 0 ? 1 : -1).normalized * 5f, ForceMode2D.Impulse);
    }

    private void CatchSkill()
    {
        //先保存现在的炸弹
        BombType temp = BombMgr.CurrentBomb;

        //获得
        EventMgr.Instance.DispatchEvent(eEventType.CatchBomb, Bomb.ToString());

        //更换炸弹
        SetBomb(temp);

        // SetBomb resets _cd and runs first, so the change flag and grey tint are applied after
        // it.
        _change = true;
        _sr.color = _color;

        SoundMgr.Instance.PlayClip("S_4", 1f);
    }

    protected override void OnColliderEnter(GameObject collideObj)
    {
        if (_cd > 0)
            return;

        // Any object whose name contains "Player" triggers the swap; layer and tag are not
        // checked.
        if (collideObj.transform.name.Contains("Player"))
        {
            CatchSkill();
        }
    }

    protected override void OnColliderExit(GameObject collideObj)
    {
        if (_change)
        {
            _cd = 2f;
            _change = false;
        }
    }

    private void Destroy()
    {
        gameObject.SetActive(false);
        BombMgr.UnRegisterSkillItem(this);

        MonoSingleton<HUDMgr>.Instance.UnRegisterGameObject(gameObject);
    }

    private void OnDestroy()
    {
        Destroy();
    }

    /// <summary>
    /// 炸弹播掉坑里，自毁
    /// </summary>
    public void ByPitEnter()
    {
        // Pit sends this message through SendMessage. The active check stops a second message from
        // unregistering the item again.
        if (gameObject.activeSelf)
            Destroy();
    }
}
