/*
 * Holds one tutorial step's settings, set in the inspector and read by other code. Enter applies
 * the step's enter events, where only TimeStop has an effect: it sets timeScale to 0. Exit applies
 * the exit events, either dispatching PartOver or resetting timeScale to 1. A step that stops time
 * needs a TimeRecover exit somewhere for play to resume.
 */
using VelroVia;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 新手引导分步类完整的描述了新手引导的每一步
/// </summary>
public class GuideItem : MonoBehaviour
{
    /// <summary>
    /// 被挖空的区块
    /// </summary>
    public GuidePass Parts;
    /// <summary>
    /// 框外点击是否跳到下一步
    /// </summary>
    public bool SkipBtn;
    /// <summary>
    /// 指向
    /// </summary>
    public Image GuidePoint;
    /// <summary>
    /// 是否显示操控提示
    /// </summary>
    public bool ShowCtrlTip;
    /// <summary>
    /// 是否显示背景图片
    /// </summary>
    public bool Bg = true;
    /// <summary>
    /// 进入时延时
    /// </summary>
    public float EnterDelay;
    /// <summary>
    /// 点击动画播放后延时
    /// </summary>
    public float ClickDelay;
    /// <summary>
    /// 触发事件集合 对于复杂操作需要Part自己取得控制权
    /// </summary>
    public GuideItemEnterEvent[] EnterEvent;
    public GuideItemExitEvent[] ExitEvent;
    /// <summary>
    /// 对应的对话
    /// </summary>
    public string Dialog = string.Empty;

    public void Enter()
    {
        if (EnterEvent != null && EnterEvent.Length != 0)
        {
            foreach (var item in EnterEvent)
            {
                // Only TimeStop is acted on here; any other enter value passes through without
                // effect.
                if (item == GuideItemEnterEvent.TimeStop)
                {
                    Time.timeScale = 0;
                    continue;
                }
            }
        }
    }
    public void Exit()
    {
        if (ExitEvent != null && ExitEvent.Length != 0)
        {
            foreach (var item in ExitEvent)
            {
                // Exit events run in array order, and each PartOver entry dispatches its own
                // event.
                switch (item)
                {
                    case GuideItemExitEvent.PartOver:
                        MonoSingleton<EventMgr>.Instance.DispatchEvent(eEventType.PartOver);
                        break;
                    case GuideItemExitEvent.TimeRecover:
                        Time.timeScale = 1;
                        break;
                    default:
                        break;
                }
            }
        }
    }
}
