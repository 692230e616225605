/*
 * Displays the dialog text saved by DialogBoxMgr. When TimeStop is set it pauses game time for
 * that one dialog and then resets the flag. Its animator runs on unscaled time, so it still
 * animates while paused. After the hide animation it closes the UI and clears IsInShow, which lets
 * the next ShowBox call through.
 */
using UnityEngine;
using UnityEngine.UI;
using VelroVia;

public class DialogBoxPanel : BaseView {

    public static bool IsInShow = false;
    public static bool TimeStop;

    private Text _message, _yesText, _noText;
    private Button _yesBtn, _noBtn;
    private bool _closing;

    public DialogBoxPanelController MyController
    {
        get { return Controller as DialogBoxPanelController; }
    }
    
    protected override BaseViewController CreateController()
    {
        FindChildComponent();
        return new DialogBoxPanelController();
    }

    float _lastTimeScale = 1;
    private void FindChildComponent()
    {
        _message = GameTool.FindChild<Text>(transform, "frame/message");
        _yesText = GameTool.FindChild<Text>(transform, "frame/yesBtn/Text");
        _noText = GameTool.FindChild<Text>(transform, "frame/noBtn/Text");

        _yesBtn = GameTool.FindChild<Button>(transform, "frame/yesBtn");
        _yesBtn.onClick.AddListener(OnClickYesBtn);
        _noBtn = GameTool.FindChild<Button>(transform, "frame/noBtn");
        _noBtn.onClick.AddListener(OnClickNoBtn);

        m_anim.updateMode = AnimatorUpdateMode.UnscaledTime;
    }


    public override void Show()
    {
        base.Show();
        if (TimeStop)
        {
            // The previous time scale is kept so ClosePanel can restore it.
            _lastTimeScale = Time.timeScale;
            Time.timeScale = 0;
        }

        _message.text = DialogBoxMgr.Message;
        _yesText.text = DialogBoxMgr.YesText;
        _noText.text = DialogBoxMgr.NoText;

        _closing = false;

        m_anim.SetBool("show",true);
    }

    public void ClosePanel()
    {
        m_anim.SetBool("show",false);
        if (TimeStop)
        {
            TimeStop = false;
            Time.timeScale = _lastTimeScale;
        }
        // _closing blocks further button clicks once a choice has been made.
        _closing = true;
    }

    public void OnAnimEvent()
    {
        // Closes the UI only when "show" is false, meaning the hide animation was the one that
        // reported.
        if(!m_anim.GetBool("show"))
        {
            MonoSingleton<UIMgr>.Instance.CloseUI(ViewKey);
            IsInShow = false;
        }
    }

    public void OnClickYesBtn()
    {
        if (_closing)
            return;
        MyController.OnClickYesBtn();
        MonoSingleton<SoundMgr>.Instance.PlayClip("S_1", 1);
    }

    public void OnClickNoBtn()
    {
        if (_closing)
            return;
        MyController.OnClickNoBtn();
        MonoSingleton<SoundMgr>.Instance.PlayClip("S_1", 1);
    }
}
