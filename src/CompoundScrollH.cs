/*
 * Horizontal scroll list that builds a CompoundRole card for each saved role and orders the cards
 * so that draggable ones come first and shown ones last. Its own scrolling is switched off while
 * any card is being dragged.
 */
using System.Collections.Generic;
using VelroVia;

/// <summary>
/// 图鉴界面展示该ID的角色
/// </summary>
public class CompoundScrollH : HorizontalScroll
{
    public UnityEngine.Vector2 CompoundRoleSize = new UnityEngine.Vector2(100, 100);

    List<CompoundRole> _roles = new List<CompoundRole>();
    List<CompoundRole> show = new List<CompoundRole>();
    List<CompoundRole> donShow = new List<CompoundRole>();

    /// <summary>
    /// Each card is sized, initialised and registered with this scroll before UpdateCompoundRole
    /// sorts the list and MathGroupWith runs.
    /// </summary>
    public void LoadCompoundRoleFromSaveRole(SaveRoleInfo[] roles)
    {
        CompoundRole cRole = null;
        foreach (var role in roles)
        {
            cRole = MonoSingleton<LoadMgr>.Instance.LoadUiGameObject("CompoundRole").GetComponent<CompoundRole>();
            cRole.transform.SetParent(group.transform, false);
            cRole.GetComponent<UnityEngine.RectTransform>().sizeDelta = CompoundRoleSize;
            cRole.InitRole(role);
            cRole.Register(this);
            _roles.Add(cRole);
        }
        UpdateCompoundRole();//刷新展示状态
        MathGroupWith();
    }

    /// <summary>
    /// 更新展示状态 将已展示放置最后
    /// </summary>
    public void UpdateCompoundRole()
    {
        show.Clear();
        donShow.Clear();

        foreach (var r in _roles)
        {
            r.Show();
            if (r.CanDrag)
                show.Add(r);
            else
                donShow.Add(r);
            // Detaching every card and reattaching them in two passes rebuilds the sibling order;
            // for example, cards A (shown), B, C become B, C, A, with each group keeping its
            // order.
            r.transform.SetParent(null, false);
        }

        foreach (var r in show)
            r.transform.SetParent(group.transform, false);

        foreach (var r in donShow)
            r.transform.SetParent(group.transform, false);
    }

    public override void OnDrag(UnityEngine.EventSystems.PointerEventData eventData)
    {
        if (BaseDragRole.Dragging)
            return;
        base.OnDrag(eventData);
    }
}
