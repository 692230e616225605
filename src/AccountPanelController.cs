/*
 * Routes the panel's buttons to ClosePanel, with false for back and true for restart.
 */
using VelroVia;

/// <summary>
/// 升级表现ui控制器
/// </summary>
public class AccountPanelController : BaseViewController
{
    public AccountPanel MyView { get { return View as AccountPanel; } }

    public void OnClickBack()
    {
        MyView.ClosePanel(false);
    }

    public void OnClickReStartBtn()
    {
        MyView.ClosePanel(true);
    }
}
