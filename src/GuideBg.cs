/*
 * Catches pointer down, up and click on the guide background and hands each to the GuidePanel's
 * PassEvent, together with the matching ExecuteEvents handler and that handler's method name.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
public class GuideBg : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
{
    public GuidePanel Guide;
    public void OnPointerDown(PointerEventData eventData)
    {
        Guide.PassEvent(eventData, ExecuteEvents.pointerDownHandler, "OnPointerDown");
    }
    public void OnPointerUp(PointerEventData eventData)
    {
        Guide.PassEvent(eventData, ExecuteEvents.pointerUpHandler, "OnPointerUp");
    }
    public void OnPointerClick(PointerEventData eventData)
    {
        Guide.PassEvent(eventData, ExecuteEvents.pointerClickHandler, "OnPointerClick");
    }
}
