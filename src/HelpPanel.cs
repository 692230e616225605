/*
 * Help screen whose return button asks its controller to close it. ClosePanel plays the shared UI
 * transition and closes the view by its key when the transition calls back.
 */
using VelroVia;
using UnityEngine;
using UnityEngine.UI;

public class HelpPanel : BaseView
{
    public Button ReturnBtn;

    public HelpPanelController MyController { get; private set; }

    protected override BaseViewController CreateController()
    {
        MyController = new HelpPanelController();
        return MyController;
    }

    protected override void Awake()
    {
        base.Awake();

        Tools.AddAnimListener(ReturnBtn, OnClickReturn, ButtonClickAnim.ButtonIdleAnimType.Normal1);
    }

    public void OnClickReturn()
    {
        MyController.OnClickReturn();
        MonoSingleton<SoundMgr>.Instance.PlayClip("S_1");
    }

    public void ClosePanel()
    {
        UiTransitionMgr.Play(() =>
        {
            MonoSingleton<UIMgr>.Instance.CloseUI(ViewKey);
        });
    }
}
