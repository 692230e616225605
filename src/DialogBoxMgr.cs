/*
 * Stores a dialog's text in static properties for DialogBoxPanel to read, then opens the
 * "DialogBox" UI and installs the callback. It returns false and does nothing while another dialog
 * is showing.
 */
using UnityEngine;
using VelroVia;

public static class DialogBoxMgr
{
    public static string Message { get; private set; }
    public static string YesText { get; private set; }
    public static string NoText { get; private set; }

    public static bool ShowBox(string message, OnDialogBoxEvent callback, string yesText = "是", string noText = "否")
    {
        if (DialogBoxPanel.IsInShow)
            return false;
        DialogBoxPanel.IsInShow = true;
        Message = message;
        YesText = yesText;
        NoText = noText;
        MonoSingleton<UIMgr>.Instance.ShowUI("DialogBox", () => { DialogBoxPanelController.OnDialogBox = callback; });
        return true;
    }
}
