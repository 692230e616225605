/*
 * Role card in the battle selection list that can be put into a single showcase spot by a tap or
 * by hold-and-drag. Only one role is shown at a time, tracked by CurrentShowRole. Pointer down
 * arms the card, and Update turns a 0.2 s hold into a drag that follows the first touch.
 * OnPointerUp asks SelectStarPanel2Controller.AddShowBattleRole whether the card goes in and uses
 * that answer to set its shown state.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using VelroVia;
/// <summary>
/// 选角界面展示角色
/// </summary>
public class SelectBattleRole : BaseDragRole
{
    /// <summary>
    /// OnlyID of the role currently shown; UpdateShow compares each card against it.
    /// </summary>
    public static int CurrentShowRole;
    public static RectTransform TargetPoints;
    public static BaseRole2 TarShowRoles;
    public static Image DragImg;
    public static RectTransform DragImgParentRect;
    public Text ShowText;
    public HorizontalLayoutGroup TalentsGroup;

    static Color _disPlayColor = new Color(0.2f, 0.2f, 0.2f);
    static float _continuouslyStartTime = .2f;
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
        UpdateShow();
    }

    public void UpdateShow()
    {
        IsInShow = false;
        CanDrag = true;
        if (CurrentShowRole == OnlyID)
        {
            IsInShow = true;//展示中
            CanDrag = false;
        }
        ShowText.gameObject.SetActive(false);
        RoleImg.color = (IsInShow || !CanDrag) ? _disPlayColor : Color.white;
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
    /// Moving the pointer resets the shared 0.2 s hold timer, so only a resting press starts a
    /// drag.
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
                // Here OnPointerUp runs while Dragging is still true, so a finger lifted mid-drag
                // is handled as a drop at Input.mousePosition rather than as a tap.
                if (_selfDragging)
                {
                    OnPointerUp(new PointerEventData(EventSystem.current));
                    _selfDragging = false;
                }
                BaseDragRole.Dragging = false;
            }
        }
    }

    public void OnStartDrag()
    {
        if (IsInShow || BaseDragRole.Dragging || !CanDrag)
            return;

        BaseDragRole.Dragging = true;

        DragImg.gameObject.SetActive(true);
        DragImg.rectTransform.sizeDelta = RoleImg.rectTransform.sizeDelta * 1.1f;

        if (Input.touchCount > 0)
            UpdateDragImgPos(Input.GetTouch(0).position);

        DragImg.sprite = RoleImg.sprite;
    }

    /// <summary>
    /// Clears the shown flags and starts a drag at once; OnStartDrag still returns early if another
    /// drag is active.
    /// </summary>
    public void OnClickInShow()//用于演蒜员
    {
        IsInShow = false;
        CanDrag = true;
        _selfDragging = true;
        OnStartDrag();
    }

    /// <summary>
    /// 自己是否在目标上
    /// </summary>
    /// <param name="pos"></param>
    /// <returns> 是否在目标上 在</returns>
    protected override int StayInTargetUI(Vector2 pos)
    {
        // Single target rect: returns 0 on a hit and -1 otherwise.
        if (RectTransformUtility.RectangleContainsScreenPoint(TargetPoints, pos, CameraFollow.UICamera))
            return 0;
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

        _pressTimer = 0;
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        _draged = false;
        // Presses are ignored while another drag runs or while this card is already shown.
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

        RoleImg.color = Color.white;

        if (IsInShow || !CanDrag)//拖动中不会被选中 which必须已加入展示列表
            return;

        bool result = false;

        // A tap always asks to add the card; a drop asks with true only when the pointer is over
        // TargetPoints, and with false otherwise.
        if (!_draged && !BaseDragRole.Dragging)//只是点击时
            result = SelectStarPanel2Controller.Instance.AddShowBattleRole(true, this);
        else
        {
            result = SelectStarPanel2Controller.Instance.AddShowBattleRole(!(StayInTargetUI(Input.mousePosition) == -1), this);
        }

        // The controller's answer alone decides the shown flag and the colour; CanDrag is left
        // unchanged here.
        if (result)
        {
            IsInShow = true;//加入展示状态
            RoleImg.color = _disPlayColor;
        }
        else
        {
            IsInShow = false;
            RoleImg.color = Color.white;
        }

        // Whatever the outcome, the drag image is hidden and the shared drag flag is cleared.
        DragImg.gameObject.SetActive(false);
        BaseDragRole.Dragging = false;

        MonoSingleton<SoundMgr>.Instance.PlayClip("S_1", 1);
    }
}
