/*
 * Pause overlay that wires its buttons with click animations, toggles music and sound mute with
 * matching icons, opens the illustrations view, and asks for confirmation before quitting the
 * level through its controller. Listener wiring happens in CreateController and reads the button
 * fields, so those buttons must already be assigned by then. Closing plays a UI transition and
 * dispatches ShowPauseNum before removing the panel.
 */
using UnityEngine;
using VelroVia;
using UnityEngine.UI;

/// <summary>
/// 暂停界面
/// </summary>
public class PausePanel : BaseView, IFindComponent, IReferenceViewComponent
{
    // 继续游戏按钮
    public Button ReturnBtn;
    // 图鉴按钮
    public Button IllustrationsBtn;
    // 退出按钮
    public Button QuitBtn;

    public Button MusicBtn;
    public Button SoundBtn;

    /// <summary>
    /// Cached from the buttons in ReferenceViewComponent, and UpdateSoundImg depends on this.
    /// </summary>
    private Image _musicImg;
    private Image _soundImg;
    /// <summary>
    /// Sprite names passed to Tools.LoadUiSprite.
    /// </summary>
    private const string _musicOn = "icon_on_music";
    private const string _musicOff = "icon_off_music";
    private const string _soundOn = "icon_on_sound";
    private const string _soundOff = "icon_off_sound";

    /// <summary>
    /// 创建视图的控制器
    /// </summary>
    protected override BaseViewController CreateController()
    {
        // The controller is stored before listeners are added, so the click handlers can reach it.
        this.MyController = new PausePanelController();
        this.ReferenceViewComponent();
        return this.MyController;
    }

    /// <summary>
    /// 获取视图控制器
    /// </summary>
    public PausePanelController MyController { get; private set; }

    /// <summary>
    /// 查找组件
    /// </summary>
    public void FindChildComponent()
    {
        ReturnBtn = GameTool.FindChild<Button>(transform, "ReturnBtn");
        IllustrationsBtn = GameTool.FindChild<Button>(transform, "IllustrationsBtn");
        // Child names differ from field names for the music, sound and quit buttons.
        MusicBtn = GameTool.FindChild<Button>(transform, "music");
        SoundBtn = GameTool.FindChild<Button>(transform, "sound");
        QuitBtn = GameTool.FindChild<Button>(transform, "quitBtn");
    }

    /// <summary>
    /// 按钮监听
    /// </summary>
    public void ReferenceViewComponent()
    {
        Tools.AddAnimListener(ReturnBtn, OnClickReturn, ButtonClickAnim.ButtonIdleAnimType.Normal1);
        Tools.AddAnimListener(IllustrationsBtn, OnClickIllustrations, ButtonClickAnim.ButtonIdleAnimType.Normal1);
        Tools.AddAnimListener(QuitBtn, OnClickQuitBtn, ButtonClickAnim.ButtonIdleAnimType.Normal2);

        Tools.AddAnimListener(MusicBtn, OnClickMusicBtn, ButtonClickAnim.ButtonIdleAnimType.Normal2);
        Tools.AddAnimListener(SoundBtn, OnClickSoundBtn, ButtonClickAnim.ButtonIdleAnimType.Normal2);
        _musicImg = MusicBtn.image;
        _soundImg = SoundBtn.image;
    }
    /// <summary>
    /// Refreshes icons on every show so they match SoundMgr's current mute flags.
    /// </summary>
    public override void Show()
    {
        base.Show();
        UpdateSoundImg();
    }
    public void OnClickMusicBtn()
    {
        // Flips the flag, redraws both icons, then plays the click clip.
        SoundMgr.Instance.MusicMute = !SoundMgr.Instance.MusicMute;
        UpdateSoundImg();
        SoundMgr.Instance.PlayClip("S_1", 1f);
    }
    public void OnClickSoundBtn()
    {
        SoundMgr.Instance.SoundMute = !SoundMgr.Instance.SoundMute;
        UpdateSoundImg();
        SoundMgr.Instance.PlayClip("S_1", 1f);
    }
    private void UpdateSoundImg()
    {
        // A muted channel shows its off icon, and an unmuted one shows its on icon.
        _musicImg.sprite = Tools.LoadUiSprite(SoundMgr.Instance.MusicMute ? _musicOff : _musicOn);
        _soundImg.sprite = Tools.LoadUiSprite(SoundMgr.Instance.SoundMute ? _soundOff : _soundOn);
    }
    public void OnClickIllustrations()
    {
        // The illustrations view opens inside the transition callback without closing this panel.
        UiTransitionMgr.Play(() =>
        {
            UIMgr.Instance.ShowUI("Illustrations");
        });
    }
    /// <summary>
    /// 退出游戏
    /// </summary>
    public void OnClickQuitBtn()
    {
        DialogBoxMgr.ShowBox("是否退出关卡并返回主界面", (bool click) =>
        {
            // Only a true result from the dialog, its first option, quits the level.
            if (click == true)
            {
                this.MyController.OnClickReturnInitialBtn();
            }
        }, "是", "否");
    }
    public void OnClickReturn()
    {
        this.MyController.OnClickReturn();
        SoundMgr.Instance.PlayClip("S_1", 1f);
    }
    /// <summary>
    /// 关闭界面
    /// </summary>
    public void ClosePanel()
    {
        // Inside the transition, ShowPauseNum is sent before the panel closes itself by its
        // ViewKey.
        UiTransitionMgr.Play(() =>
        {
            EventMgr.Instance.DispatchEvent(eEventType.ShowPauseNum);
            UIMgr.Instance.CloseUI(this.ViewKey);
        });
    }
}
