/*
 * Joystick that hides the base stick graphic and shows a rotating arrow, NewStick, only while
 * pressed. It raises the Drag, PointerDown and PointerUp events after the base handling and
 * registers itself with JoystickMgr in Awake. Disabling the object sends a made-up pointer-up, so
 * the stick releases and the arrow hides.
 */
using System;
using CnControls;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// loading摇杆
/// </summary>
public class JoystickUI : SimpleJoystick
{
    /// <summary>
    /// 可动摇杆
    /// </summary>
    public RectTransform NewStick;
    public event Action Drag;
    public event Action PointerDown;
    public event Action PointerUp;
    public string Key = "Attack";

    public void OnDisable()
    {
        // A new event object stands in for a real release, so the base class resets its axes and
        // PointerUp listeners are notified.
        OnPointerUp(new PointerEventData(EventSystem.current));
    }

    protected override void Awake()
    {
        base.Awake();
        JoystickMgr.Register(this);
        Stick.color = Color.clear;
        NewStick.gameObject.SetActive(false);
    }

    private Vector3 _localEulerAngles = Vector3.zero;
    public override void OnDrag(PointerEventData eventData)
    {
        base.OnDrag(eventData);
       if(Drag!=null)
        {
            Drag();
        }
        // Angle in degrees minus 90, so an arrow pointing up at zero rotation follows the drag:
        // input (0,1) gives 0, and (1,0) gives -90 so it points right.
        _localEulerAngles.z = Mathf.Atan2(VerticalAxis.Value, HorizintalAxis.Value) * 180.00f / Mathf.PI - 90;
        NewStick.localEulerAngles = _localEulerAngles;
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        base.OnPointerDown(eventData);
        if (PointerDown != null) PointerDown();
        NewStick.gameObject.SetActive(true);
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        base.OnPointerUp(eventData);
        if (PointerUp != null) PointerUp();
        NewStick.gameObject.SetActive(false);
    }
}
