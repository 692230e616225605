/*
 * Horizontal scroll for battle role cards. Enter has each role register with this scroll, parents
 * the cards, replaces the stored list and refreshes every card's display. Drags are ignored while
 * BaseDragRole.Dragging is set.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 水平滚动控件
/// </summary>
public class SelectStarScrollH : HorizontalScroll
{
    private List<SelectBattleRole> _roles = new List<SelectBattleRole>();

    public void Enter(List<SelectBattleRole> list)
    {
        GameObject[] gos = new GameObject[list.Count];
        for (int i = 0; i < gos.Length; i++)
        {
            list[i].Register(this);
            gos[i] = list[i].gameObject;
        }
        base.Enter(gos);
        // The list is replaced rather than extended, so UpdateSelectBattleRole only refreshes the
        // latest set.
        _roles.Clear();
        _roles.AddRange(list);
        UpdateSelectBattleRole();
    }

    public void UpdateSelectBattleRole()
    {
        foreach (SelectBattleRole item in _roles)
        {
            item.UpdateShow();
        }
    }

    public override void OnDrag(PointerEventData eventData)
    {
        if (BaseDragRole.Dragging)
        {
            // Returning early skips both the scrolling and the forwarding to the selected
            // listener.
            return;
        }
        base.OnDrag(eventData);
    }
}
