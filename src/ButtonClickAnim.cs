/*
 * Gives a button an optional looping idle squash and a press squash, and runs the listener once
 * the press animation plays back on release. Pressing pauses the idle tween and plays the click
 * tween forward. Releasing resumes the idle tween, skipped ahead by the hold time, and plays the
 * click tween backwards; its rewind callback then invokes the listener. AddListener must run
 * first, since it sets the listener, the click style and the idle tween.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;
using System;

[RequireComponent(typeof(EventTrigger))]
public class ButtonClickAnim : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    EventTrigger trigger;
    Action callback;

    Tweener tweener_click;
    Tweener tweener_idle;
    ButtonIdleAnimType idleAnim;
    ButtonClickAnimType clickAnim;

    DateTime pressTime = DateTime.Now;

    public enum ButtonIdleAnimType
    {
        Null = 0,
        Normal1 = 1,
        Normal2 = 2,
    }

    public enum ButtonClickAnimType
    {
        Normal,
        StartGame,
    }

    public void AddListener(Action listener, ButtonIdleAnimType idle, ButtonClickAnimType click,float delayTime=-1)
    {
        callback = listener;
        clickAnim = click;

        SetIdle(idle);
        // A negative delay (the default -1) staggers the idle start randomly between 0.05 and 0.5
        // s; a delay from 0 up to 0.01 s adds none.
        if(delayTime<0)
            tweener_idle.SetDelay(UnityEngine.Random.Range(0.05f, 0.5f));
        else if(Math.Abs(delayTime)>0.01f)
        {
            tweener_idle.SetDelay(delayTime);
        }
    }

    public void SetIdle(ButtonIdleAnimType idle)
    {
        idleAnim = idle;

        // Kill(true) completes the old tween before it is replaced, so switching styles does not
        // leave two loops scaling the same transform.
        if (tweener_idle != null)
            tweener_idle.Kill(true);

        switch (idleAnim)
        {
            case ButtonIdleAnimType.Normal1:
                tweener_idle = transform.DOScale(new Vector3(1.07f, 0.98f, 1), .75f).SetLoops(-1, LoopType.Yoyo);
                break;
            case ButtonIdleAnimType.Normal2:
                tweener_idle = transform.DOScale(new Vector3(0.95f, 1.05f, 1), .75f).SetLoops(-1, LoopType.Yoyo);
                break;
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (tweener_idle != null)
        {
            tweener_idle.Pause();
            pressTime = DateTime.Now;
        }

        // Built once and kept alive with SetAutoKill(false), so later presses can Restart it and
        // each release can play it backwards.
        if (tweener_click == null)
        {
            switch (clickAnim)
            {
                case ButtonClickAnimType.Normal:
                    tweener_click = transform.DOScale(Vector3.one * .8f, 0.1f);
                    break;
                case ButtonClickAnimType.StartGame:
                    tweener_click = transform.DOScale(new Vector3(0.8f,1.1f,1), 0.1f);
                    break;
            }
            tweener_click.OnRewind(CallBack);
            tweener_click.SetAutoKill(false);
        }
        else
            tweener_click.Restart();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (tweener_idle != null)
        {
            var held = DateTime.Now - pressTime;
            // Advances the idle loop by the held time; for example, a 0.3 s press resumes the loop
            // 0.3 s further along, as if it had never paused.
            tweener_idle.fullPosition += (float)held.TotalSeconds;
            tweener_idle.Play();
        }
        tweener_click.PlayBackwards();
    }

    void CallBack()
    {
        if (callback != null)
            callback();
    }
}
