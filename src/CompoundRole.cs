/*
 * Role card that can be placed into one of several showcase slots, either by a tap or by holding
 * and dragging onto a slot image. The static fields are shared by all cards and set from outside.
 * InShowID holds the OnlyID shown in each slot, with -1 marking a free slot. A press arms the
 * card, Update turns a 0.2 s hold into a drag that follows the first touch, and OnPointerUp
 * chooses between tap, drop and cancel before calling Enter.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using VelroVia;

public class CompoundRole : BaseDragRole
{
    /// <summary>
    /// One entry per showcase slot, holding the OnlyID of the role shown there or -1 when empty;
    /// Show, OnClickInShowImg and OnPointerUp all read or write it.
    /// </summary>
    public static int[] InShowID;

    static float _continuouslyStartTime = .2f;
    static Color _disPlayColor = new Color(0.2f, 0.2f, 0.2f);
    public static Image[] TargetPoints;
    public static Image[] TarShowImgs;
    public static Image Collider;
    public static Image DragImg;
    public static RectTransform DragImgParentRect;
    public Text ShowText;

    public HorizontalLayoutGroup TalentsGroup;

    TalentUi[] talents;

    /// <summary>
    /// 此次拖动操作由自己发出
    /// </summary>
    bool _selfDragging = false;
    /// <summary>
    /// 由演蒜员发出  按住右侧界面 按钮时 按住时间
    /// </summary>
    static float _pressTimer = 0;

    [HideInInspector]
    public bool CanDrag = false;//false如果本角色已在展示列表

    public override void InitRole(SaveRoleInfo role)
    {
        base.InitRole(role);
        LoadTalent();
        Show();
    }

    /// <summary>
    /// Recomputes the shown state from InShowID, so it must run again after InShowID changes; a
    /// card found in any slot is greyed and locked against dragging.
    /// </summary>
    public void Show()
    {
        IsInShow = false;
        CanDrag = true;
        for (int i = 0; i < InShowID.Length; i++)
        {
            if (InShowID[i] == OnlyID)
            {
                IsInShow = true;//展示中
                CanDrag = false;
                break;
            }
        }
        ShowText.gameObject.SetActive(false);
        RoleImg.color = (IsInShow ? _disPlayColor : Color.white);
    }

    void LoadTalent()
    {
        if (talents == null)
        {
            talents = new TalentUi[4];
            for (int i = 0; i < talents.Length; i++)
            {
                talents[i] = MonoSingleton<LoadMgr>.Instance.LoadUiGameObject<TalentUi>("talentImg");
                talents[i].transform.SetParent(TalentsGroup.transform, false);
                talents[i].transform.localScale = new Vector3(0.6f, 0.6f);
            }
        }
        Tools.InitTalentUiFromDatas(talents, Role.TalentDatas);
    }

    /// <summary>
    /// A press held for _continuouslyStartTime (0.2 s) starts a drag; each OnDrag event resets the
    /// shared timer to 0, so only a resting press gets there.
    /// </summary>
    void Update()
    {
        if (_selfDragging && !BaseDragRole.Dragging)
        {
            _pressTimer += Time.deltaTime;
            if (_pressTimer >= _continuouslyStartTime)
                OnStartDrag();
        }
        if (BaseDragRole.Dragging && _selfDragging)
        {
            if (Input.touchCount > 0)
                UpdateDragImgPos(Input.GetTouch(0).position);
            else
            {
                // With no touch left the drag ends. Dragging is cleared before OnPointerUp runs,
                // so if no OnDrag event arrived, the release is taken as a tap and fills the first
                // free slot.
                BaseDragRole.Dragging = false;
                if (_selfDragging)
                {
                    OnPointerUp(new PointerEventData(EventSystem.current));
                    _selfDragging = false;
                }
            }
        }
    }

    /// <summary>
    /// Frees every slot holding this role by setting it to -1, and makes the card white and
    /// draggable again.
    /// </summary>
    public void OnClickInShowImg()
    {
        for (int i = 0; i < InShowID.Length; i++)
        {
            if (InShowID[i] == Role.OnlyId)
            {//点击展示图片 取消展示
                RoleImg.color = Color.white;
                IsInShow = false;
                CanDrag = true;
                InShowID[i] = -1;
            }
        }
    }

    public void OnStartDrag()
    {
        if (IsInShow || !CanDrag || BaseDragRole.Dragging)
            return;

        BaseDragRole.Dragging = true;

        DragImg.gameObject.SetActive(true);
        DragImg.rectTransform.sizeDelta = RoleImg.rectTransform.sizeDelta * 1.1f;

        if (Input.touchCount > 0)
            UpdateDragImgPos(Input.GetTouch(0).position);

        DragImg.sprite = RoleImg.sprite;
    }

    /// <summary>
    /// Takes a role back out of the showcase and starts dragging it at once; _draged is set so the
    /// later release is treated as a drop, not a tap.
    /// </summary>
    public void OnClickInShowToDrag()//用于演蒜员
    {
        IsInShow = false;
        CanDrag = true;
        _selfDragging = true;
        _draged = true;
        OnClickInShowImg();//反选小真红君
        OnStartDrag();
    }

    /// <summary>
    /// 自己是否在目标上
    /// </summary>
    /// <param name="pos"></param>
    /// <returns> 是否在目标上 在</returns>
    protected override int StayInTargetUI(Vector2 pos)
    {
        // Returns the first slot index whose rect contains the point, TargetPoints.Length for the
        // separate Collider rect, or -1; for example, with three slots a hit on Collider returns
        // 3.
        for (int i = 0; i < TargetPoints.Length; i++)
        {
            if (RectTransformUtility.RectangleContainsScreenPoint(TargetPoints[i].rectTransform, pos, CameraFollow.UICamera))
                return i;
        }
        if (RectTransformUtility.RectangleContainsScreenPoint(Collider.rectTransform, pos, CameraFollow.UICamera))
            return TargetPoints.Length;//collider 位置
        return -1;
    }

    protected override void UpdateDragImgPos(Vector2 screenPoint)
    {
        RectTransformUtility.ScreenPointToLocalPointInRectangle(DragImgParentRect, screenPoint, CameraFollow.UICamera, out dragImgPos);
        DragImg.rectTransform.localPosition = dragImgPos;
    }

    public override void OnDrag(PointerEventData eventData)
    {
        _draged = true;
        if (!_selfDragging)
            return;

        // Any pointer movement restarts the hold timer, so a drag only begins after the pointer
        // rests for 0.2 s.
        _pressTimer = 0;
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        _draged = false;
        if (BaseDragRole.Dragging || IsInShow || !CanDrag)
            return;
        _selfDragging = true;
        _pressTimer = 0;

        RoleImg.color = _disPlayColor;
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        if (!_selfDragging)
            return;
        _selfDragging = false;
        _pressTimer = 0;

        RoleImg.color = Color.white;//按钮弹起

        if (IsInShow || !CanDrag)//拖动中不会被选中 which必须已加入展示列表
            return;

        DragImg.gameObject.SetActive(false);
        MonoSingleton<SoundMgr>.Instance.PlayClip("S_1", 1);
        // A tap (no drag events and no active drag) fills the first slot equal to -1, or slot 0
        // when no slot is free.
        if (!_draged && !BaseDragRole.Dragging)
        {//只是点击时
            for (int i = 0; i < InShowID.Length; i++)
            {
                if (InShowID[i] == -1)
                {
                    Enter(i);
                    return;
                }
            }
            Enter(0);
            return;
        }

        int slot = StayInTargetUI(Input.mousePosition);
        // Collider returns TargetPoints.Length and is excluded here, so dropping on it only ends
        // the drag without entering a slot.
        if (slot >= 0 && slot < TargetPoints.Length)//在目标展示图片上吧 且有空位置
        {
            Enter(slot);
        }
        BaseDragRole.Dragging = false;
    }

    void Enter(int slot)
    {
        IsInShow = true;//加入展示状态
        CanDrag = false;//不可以再拖动

        BaseDragRole.Dragging = false;

        // Copies the sprite, colour and size into the slot image, then passes the slot and this
        // card to CompoundPanel2.AddTarShow.
        TarShowImgs[slot].sprite = RoleImg.sprite;
        TarShowImgs[slot].color = Color.white;
        TarShowImgs[slot].rectTransform.sizeDelta = RoleImg.rectTransform.sizeDelta;
        CompoundPanel2.Instance.AddTarShow(slot, this);

        RoleImg.color = _disPlayColor;
    }
}
