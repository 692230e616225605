/*
 * Handles the two buttons: each closes the panel first, then passes true (yes) or false (no) to
 * the static callback installed by DialogBoxMgr.
 */
using VelroVia;

public class DialogBoxPanelController : BaseViewController
{
    public static OnDialogBoxEvent OnDialogBox;

    public DialogBoxPanel MyView
    {
        get { return View as DialogBoxPanel; }
    }

    public void OnClickYesBtn()
    {
        MyView.ClosePanel();
        if (OnDialogBox != null)
            OnDialogBox(true);
    }

    public void OnClickNoBtn()
    {
        MyView.ClosePanel();
        if (OnDialogBox != null)
            OnDialogBox(false);
    }
}
