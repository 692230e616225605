/*
 * Routes the help screen's return action back to HelpPanel.ClosePanel.
 */
using VelroVia;
using UnityEngine;
using UnityEngine.UI;

public class HelpPanelController : BaseViewController
{
    public HelpPanel MyView { get { return View as HelpPanel; } }

    public void OnClickReturn()
    {
        MyView.ClosePanel();
    }
}
