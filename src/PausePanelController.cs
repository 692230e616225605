/*
 * Pause panel controller that either closes the panel or ends the level by dispatching GameOver.
 */
using UnityEngine;
using VelroVia;

/// <summary>
/// 暂停界面控制器
/// </summary>
public class PausePanelController : BaseViewController
{

    /// <summary>
    /// 获取换算后的视图
    /// </summary>
    public PausePanel MyView
    {
        get
        {
            return View as PausePanel;
        }
    }

    // 点击返回主界面选择
    public void OnClickReturnInitialBtn()
    {
        // GameOver makes MainPanelController end the run and open the account panel, and the pause
        // panel is then closed with no transition.
        EventMgr.Instance.DispatchEvent(eEventType.GameOver);
        UIMgr.Instance.CloseUI(this.MyView.ViewKey);
    }

    // 点击返回
    public void OnClickReturn()
    {
        // Resuming is delegated to the view's transition-based close.
        MyView.ClosePanel();
    }

}
