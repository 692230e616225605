/*
 * Settings screen view: it wires its buttons to click animations and handlers, shows the music and
 * sound mute state as icons, toggles a team info block, and opens other screens or returns to the
 * start screen through the shared screen transition. The paired SettingPanelController sends the
 * return click back into ClosePanel and pushes note updates into UpdateShowNoteImg. Each click
 * handler plays the same click clip after doing its own work.
 */
using VelroVia;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Spine.Unity;

public class SettingPanel : BaseView,IFindComponent,IReferenceViewComponent
{
	public Button ReturnBtn;               //返回按钮
	public Button IllustrationsBtn;        //图鉴    
	public Image NoteImg;				   //警告图片
	public Button TeamBtn;				   //Team按钮
	public Button HelpBtn;				   //帮助按钮
	public Button StoyBtn;				   //简介按钮
	public Button MusicBtn;				   //音乐按钮
	public Button SoundBtn;				   //声音按钮
	public GameObject TeamInfo;            //团队信息    


	private Image _musicImg;               //音乐图标
	private Image _soundImg;               //声音图标

	public SettingPanelController MyController { get; private set; }

	/// <summary>
	/// Also wires the button listeners, so the button fields must already be assigned before the
	/// controller is created; otherwise the listener setup and the icon image lookups meet null
	/// buttons.
	/// </summary>
	protected override BaseViewController CreateController()
	{
		MyController = new SettingPanelController();
		ReferenceViewComponent();
		return MyController;
	}

	public void FindChildComponent()
	{
		ReturnBtn = GameTool.FindChild<Button>(transform, "ReturnBtn");
		IllustrationsBtn = GameTool.FindChild<Button>(transform, "IllustrationsBtn");
		NoteImg = GameTool.FindChild<Image>(transform, "IllustrationsBtn/NoteImg");
		MusicBtn = GameTool.FindChild<Button>(transform, "music");
		SoundBtn = GameTool.FindChild<Button>(transform, "sound");
		TeamBtn = GameTool.FindChild<Button>( transform,"team" );
		HelpBtn = GameTool.FindChild<Button>( transform,"help" );
		StoyBtn = GameTool.FindChild<Button>( transform,"story" );

		// Unlike the lookups above, this one dereferences the result at once, so a missing
		// team/infos child throws here.
		TeamInfo = transform.FindChild( "team/infos" ).gameObject;
	}

	public void ReferenceViewComponent()
	{

		Tools.AddAnimListener(ReturnBtn, OnClickReturn, ButtonClickAnim.ButtonIdleAnimType.Normal1);
		Tools.AddAnimListener(IllustrationsBtn, OnClickIllustrations, ButtonClickAnim.ButtonIdleAnimType.Normal1);
		Tools.AddAnimListener(MusicBtn, OnClickMusicBtn,ButtonClickAnim.ButtonIdleAnimType.Normal2,ButtonClickAnim.ButtonClickAnimType.Normal,0);
		Tools.AddAnimListener(SoundBtn, OnClickSoundBtn, ButtonClickAnim.ButtonIdleAnimType.Normal2, ButtonClickAnim.ButtonClickAnimType.Normal,0.15f);
		Tools.AddAnimListener(HelpBtn, OnClickHelpBtn, ButtonClickAnim.ButtonIdleAnimType.Normal2,ButtonClickAnim.ButtonClickAnimType.Normal,0);
		Tools.AddAnimListener(StoyBtn, OnClickStroyBtn, ButtonClickAnim.ButtonIdleAnimType.Normal2, ButtonClickAnim.ButtonClickAnimType.Normal,0.15f);
		Tools.AddAnimListener(TeamBtn, OnClickTeamBtn, ButtonClickAnim.ButtonIdleAnimType.Normal2, ButtonClickAnim.ButtonClickAnimType.Normal,0.3f);

		_musicImg = MusicBtn.image;
		_soundImg = SoundBtn.image;

	}

	public override void Show()
	{
		base.Show();
		// Each time the panel opens, the team block starts hidden and the icons and note marker
		// are re-read from the managers, since their state may have changed while the panel was
		// closed.
		TeamInfo.SetActive(false);
		UpdateSoundImg();
		UpdateShowNoteImg();
	}

	public void UpdateShowNoteImg()
	{
		// The marker shows only while the warning list has at least one entry; the controller
		// calls this again whenever an UpdateShowNote event arrives.
		NoteImg.gameObject.SetActive(MonoSingleton<InfoMgr>.Instance.WarnningWhelps.Count>0);
	}

	public void OnClickMusicBtn()
	{
		// Flips the stored mute flag, then redraws both icons from the manager's state rather than
		// from a local copy.
		MonoSingleton<SoundMgr>.Instance.MusicMute=!MonoSingleton<SoundMgr>.Instance.MusicMute;
		UpdateSoundImg();
		MonoSingleton<SoundMgr>.Instance.PlayClip("S_1");
	}

	public void OnClickSoundBtn()
	{
		MonoSingleton<SoundMgr>.Instance.SoundMute=!MonoSingleton<SoundMgr>.Instance.SoundMute;
		UpdateSoundImg();
		MonoSingleton<SoundMgr>.Instance.PlayClip("S_1");

	}

	void UpdateSoundImg()
	{
		// Muted music gives the off icon and unmuted the on icon; sound follows the same rule with
		// its own pair.
		_musicImg.sprite=Tools.LoadUiSprite(MonoSingleton<SoundMgr>.Instance.MusicMute ? "icon_off_music" : "icon_on_music");
		_soundImg.sprite=Tools.LoadUiSprite(MonoSingleton<SoundMgr>.Instance.SoundMute ? "icon_off_sound" : "icon_on_sound");
	}

	public void OnClickIllustrations()
	{
		// The screen opens inside the transition's fade step, while the cover is fully white, not
		// immediately.
		UiTransitionMgr.Play(()=>MonoSingleton<UIMgr>.Instance.ShowUI("Illustrations"));
		MonoSingleton<SoundMgr>.Instance.PlayClip("S_1");

	}

	public void OnClickTeamBtn()
	{
		TeamInfo.SetActive( !TeamInfo.activeSelf );
		MonoSingleton<SoundMgr>.Instance.PlayClip("S_1");

	}

	public void OnClickReturn()
	{
		MyController.OnClickReturn();
		MonoSingleton<SoundMgr>.Instance.PlayClip("S_1");

	}

	public void OnClickHelpBtn()
	{
		// Same path as the illustrations button; the explicit nulls add no start or end callbacks.
		UiTransitionMgr.Play( ()=>MonoSingleton<UIMgr>.Instance.ShowUI("Help"),null,null);
		MonoSingleton<SoundMgr>.Instance.PlayClip("S_1");

	}

	public void OnClickStroyBtn()
	{
		// Plays only the click sound; no screen is opened.
		MonoSingleton<SoundMgr>.Instance.PlayClip("S_1");

	}

	public void ClosePanel()
	{
		// Inside the fade step the start screen is shown first and this panel is closed
		// afterwards, both while the transition cover hides the change.
		UiTransitionMgr.Play(()=>
		{
			MonoSingleton<UIMgr>.Instance.ShowUI("InitialShip");
			MonoSingleton<UIMgr>.Instance.CloseUI(ViewKey);
		});
	}
}
