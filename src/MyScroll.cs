/*
 * A ScrollRect that also forwards pointer and drag events to one registered IScrollEvent. On
 * pointer down it picks the first listener whose rect is active in the hierarchy and holds the
 * press point, testing against CameraFollow.UICamera. Later drag, up and click events go to that
 * listener until the next press. HandleDrag can turn off the ScrollRect's own drag movement while
 * forwarding keeps going.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 自定义滚动区域
/// </summary>
public class MyScroll : ScrollRect, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
{
    /// <summary>
    /// 滚动条对象的点击事件集合
    /// </summary>
    public List<IScrollEvent> ScrollEvents = new List<IScrollEvent>();
    public IScrollEvent CurrentScrollEvent;
    public bool HandleDrag = true;//是否处理拖拽事件

    public override void OnBeginDrag(PointerEventData eventData)
    {
        base.OnBeginDrag(eventData);
        HandleEvent("OnBeginDrag", eventData);
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        base.OnEndDrag(eventData);
        HandleEvent("OnEndDrag", eventData);
    }

    public override void OnDrag(PointerEventData eventData)
    {
        if (HandleDrag)
        {
            // When HandleDrag is false the content does not move, but the selected listener still
            // gets OnDrag.
            base.OnDrag(eventData);
        }
        HandleEvent("OnDrag", eventData);
    }

    public virtual void OnPointerDown(PointerEventData eventData)
    {
        // Reset on each press, so a press outside every listener forwards nothing for the rest of
        // that gesture.
        CurrentScrollEvent = null;
        foreach (IScrollEvent item in ScrollEvents)
        {
            if (!item.GetRoleImgRectTransform().gameObject.activeInHierarchy)
            {
                // Listeners hidden in the hierarchy are skipped, even when their rect would
                // contain the point.
                continue;
            }
            if (RectTransformUtility.RectangleContainsScreenPoint(item.GetRoleImgRectTransform(), eventData.position, CameraFollow.UICamera))
            {
                CurrentScrollEvent = item;
                // First match in list order wins when rects overlap.
                break;
            }
        }
        HandleEvent("OnPointerDown", eventData);
    }

    public virtual void OnPointerUp(PointerEventData eventData)
    {
        HandleEvent("OnPointerUp", eventData);
    }

    /// <summary>
    /// Dispatches by method name; an unknown name or no selected listener does nothing.
    /// </summary>
    private void HandleEvent(string methodName, PointerEventData eventData)
    {
        if (CurrentScrollEvent != null)
        {
            switch (methodName)
            {
                case "OnBeginDrag":
                    CurrentScrollEvent.OnBeginDrag(eventData);
                    break;
                case "OnEndDrag":
                    CurrentScrollEvent.OnEndDrag(eventData);
                    break;
                case "OnDrag":
                    CurrentScrollEvent.OnDrag(eventData);
                    break;
                case "OnPointerDown":
                    CurrentScrollEvent.OnPointerDown(eventData);
                    break;
                case "OnPointerUp":
                    CurrentScrollEvent.OnPointerUp(eventData);
                    break;
                case "OnPointerClick":
                    CurrentScrollEvent.OnPointerClick(eventData);
                    break;
            }
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        HandleEvent("OnPointerClick", eventData);
    }
}
