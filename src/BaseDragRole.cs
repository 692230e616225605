/*
 * Shared base for role cards in horizontal lists that can be picked up and dropped onto a
 * showcase. It stores the role record, a cached image RectTransform and the shown and dragged
 * flags. Subclasses supply the drop-target hit test and the drag-image movement. Every pointer and
 * drag callback has an empty virtual body, so subclasses override only the ones they use.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
/// <summary>
/// 水平列表中的可拖动元素 抽象类 //用于卡片展示的和选角的展示卡拖动
/// SelectBattleRole    主要角色
/// CompoundRole     合成图鉴界面
/// </summary>
public abstract class BaseDragRole : BaseRole2, IScrollEvent
{
    /// <summary>
    /// Static, so one flag is shared by every card of every subclass; each card checks it before
    /// starting its own drag, which keeps drags to one at a time.
    /// </summary>
    public static bool Dragging = false;

    protected bool IsInShow = false;//是否展示中
    protected RectTransform _roleImgRectTransform = null;

    public SaveRoleInfo Role { get; protected set; }

    /// <summary>
    /// 对于匹配移动停止回调中 配合拖动时 防止 本次停止的点击事件
    /// </summary>
    protected bool _draged = false;

    /// <summary>
    /// 在目标框内点下
    /// </summary>
    /// <param name="pos"></param>
    /// <returns></returns>
    protected abstract int StayInTargetUI(Vector2 pos);

    /// <summary>
    /// 更新拖动中的图像位置
    /// </summary>
    /// <param name="screenPoint"></param>
    protected abstract void UpdateDragImgPos(Vector2 screenPoint);

    protected Vector2 dragImgPos = Vector2.zero;

    public override void InitRole(SaveRoleInfo role)
    {
        base.InitRole(role);
        Role = role;
        gameObject.SetActive(true);

        Tools.ClampImgSize(RoleImg, "y");
    }

    /// <summary>
    /// Resolved on first call and cached; IllustrationsRole overrides this to look up a child named
    /// frame instead.
    /// </summary>
    public virtual RectTransform GetRoleImgRectTransform()
    {
        if (_roleImgRectTransform == null)
        {
            _roleImgRectTransform = RoleImg.rectTransform;
        }
        return _roleImgRectTransform;
    }

    /// <summary>
    /// Adds this card to the scroll's ScrollEvents list.
    /// </summary>
    public virtual void Register(MyScroll scroll)
    {
        scroll.ScrollEvents.Add(this);
    }

    public virtual void OnBeginDrag(PointerEventData eventData)
    {
    }

    public virtual void OnEndDrag(PointerEventData eventData)
    {
    }

    public virtual void OnDrag(PointerEventData eventData)
    {
    }

    public virtual void OnPointerDown(PointerEventData eventData)
    {
    }

    public virtual void OnPointerUp(PointerEventData eventData)
    {
    }

    public virtual void OnPointerClick(PointerEventData eventData)
    {
    }
}
