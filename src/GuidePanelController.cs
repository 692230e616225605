/*
 * Registers itself with GuideMgr once its view is set, then forwards show and close requests to
 * the GuidePanel view.
 */
using VelroVia;
using UnityEngine;
public class GuidePanelController : BaseViewController
{
    public GuidePanel MyView { get { return View as GuidePanel; } }
    public override void SetView(BaseView view)
    {
        base.SetView(view);
        Singleton<GuideMgr>.Instance.RegisterController(this);
    }

    public void ShowPart(GuidePass pass)
    {
        MyView.ShowPart(pass);
    }

    public void ClosePart()
    {
        MyView.ClosePart();
    }
}
