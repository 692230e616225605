/*
 * Drives the starting ship screen. It finds its buttons and Spine skeletons by path under the
 * panel and routes each click to InitialShipPanelController, playing a click sound.
 * CreateController creates the controller before the listeners are wired. Show then finds the ship
 * bone, refreshes the new-role badge and loads the selected role's art. From then on, Update moves
 * the ship button with that bone every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using VelroVia;
using Spine;
using Spine.Unity;

/// <summary>
/// 出发飞船面板
/// </summary>
public class InitialShipPanel : BaseView
{
	/// <summary>
	/// The Update loop pins the Ship transform to the "dian" bone of
	/// the ship skeleton each frame, so the ship button and role art move with the ship animation.
	/// </summary>
	private Button _CompoundBtn;
	private Button _BattleBtn;
	private Button _AboutBtn;
	private Button _QuitBtn;
	private Button _ShipBtn;
	private SkeletonGraphic _SkeRole;
	private SkeletonGraphic _SkeShip;
	private Image _ShowNewRoleImg;
	private Transform _Ship;
	private Button _IllustrationsBtn;
	private Button _SettingBtn;

	/// <summary>
	/// Set in CreateController before FindChildComponent runs, so the click handlers wired there
	/// already have a controller to call.
	/// </summary>
	public InitialShipPanelController MyController { get; private set; }

	protected override BaseViewController CreateController()
	{
		MyController = new InitialShipPanelController();
		FindChildComponent();
		return MyController;
	}

	/// <summary>
	/// The About button is wired to OnClickSettingBtn and the Ship button to OnClickBattleBtn, so
	/// handler names differ from the buttons that fire them.
	/// </summary>
	private void FindChildComponent()
	{
		_CompoundBtn = GameTool.FindChild<Button>(transform, "Btn/CompoundBtn");
		_BattleBtn = GameTool.FindChild<Button>(transform, "Btn/PlayBtn");
		_QuitBtn = GameTool.FindChild<Button>(transform, "Btn/QuitBtn");
		_AboutBtn = GameTool.FindChild<Button>(transform, "Btn/AboutBtn");
		_ShipBtn = GameTool.FindChild<Button>(transform, "Ship");
		_ShowNewRoleImg = GameTool.FindChild<Image>(transform, "Btn/AboutBtn/ShowNewRole");
		_SkeRole = GameTool.FindChild<SkeletonGraphic>(transform, "Ship/frame_bg/SkeRole");
		_SkeShip = GameTool.FindChild<SkeletonGraphic>(transform, "SkeShip");
		_Ship = transform.FindChild("Ship");

		Tools.AddAnimListener(_BattleBtn, QuickBattle, ButtonClickAnim.ButtonIdleAnimType.Normal1, ButtonClickAnim.ButtonClickAnimType.Normal, 0f);
		Tools.AddAnimListener(_CompoundBtn, OnClickCompoundBtn, ButtonClickAnim.ButtonIdleAnimType.Normal1, ButtonClickAnim.ButtonClickAnimType.Normal, 0.15f);
		Tools.AddAnimListener(_AboutBtn, OnClickSettingBtn, ButtonClickAnim.ButtonIdleAnimType.Normal1, ButtonClickAnim.ButtonClickAnimType.Normal, 0.3f);
		_QuitBtn.onClick.AddListener(OnClickQuitBtn);
		_ShipBtn.onClick.AddListener(OnClickBattleBtn);
		Tools.LoadMoneyUI(this);
	}
	/// <summary>
	/// Found in Show and read by Update every frame, so Update relies on Show having run first.
	/// </summary>
	private Bone _dian;

	public override void Show()
	{
		base.Show();

		// Returnning is a static flag on MainPanel, and showing this panel clears it.
		MainPanel.Returnning = false;
		_dian = _SkeShip.Skeleton.FindBone("dian");
		UpdateNewRoleImg();
		CheckSkeRoleShow();
	}

	/// <summary>
	/// Bone WorldX and WorldY are in the skeleton's own space, so the ship skeleton's world
	/// position is added to them. For example, a bone at (10, 5) with the skeleton at (100, 200)
	/// puts Ship at (110, 205).
	/// </summary>
	protected override void Update()
	{
		//position
		_Ship.position = new Vector3(_dian.WorldX, _dian.WorldY) + _SkeShip.transform.position;
	}

	/// <summary>
	/// 检查是否有新幼崽未阅读介绍
	/// </summary>
	public void UpdateNewRoleImg()
	{
		// The badge shows while WarnningWhelps has at least one entry and is hidden when it is
		// empty.
		_ShowNewRoleImg.gameObject.SetActive(InfoMgr.Instance.WarnningWhelps.Count > 0);
	}

	/// <summary>
	/// 检查是否显示人物动画
	/// </summary>
	public void CheckSkeRoleShow()
	{
		// InBattle holds the chosen role's id, and a negative value means no role is picked, so
		// the role art is hidden.
		if (InfoMgr.Instance.InBattle > -1)
		{
			_SkeRole.gameObject.SetActive(true);
			Tools.LoadAssetFormRoleInfo(_SkeRole, InfoMgr.Instance.GetSaveRoleFromOnlyId(InfoMgr.Instance.InBattle).Info);
			// Once the role's assets are on the skeleton, the "idle" clip loops on track 0.
			_SkeRole.AnimationState.SetAnimation(0, "idle", true);
		}
		else
		{
			_SkeRole.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// 点击退出
	/// </summary>
	public void OnClickQuitBtn()
	{
		MyController.OnClickQuitBtn();
		SoundMgr.Instance.PlayClip("S_1");
	}

	/// <summary>
	/// 快速开始
	/// </summary>
	public void QuickBattle()
	{
		MyController.QuickBattle();
		SoundMgr.Instance.PlayClip("S_1");
	}

	/// <summary>
	/// 点击设置界面
	/// </summary>
	public void OnClickSettingBtn()
	{
		// The view switch runs in the transition callback, while the click sound plays at once.
		UiTransitionMgr.Play(() =>
		{
			MyController.OnClickRoomBtn("Setting");
		});
		SoundMgr.Instance.PlayClip("S_1");
	}

	/// <summary>
	/// 点击房间界面
	/// </summary>
	public void OnClickCompoundBtn()
	{
		UiTransitionMgr.Play(() =>
		{
			MyController.OnClickRoomBtn("Compound2");
		});
		SoundMgr.Instance.PlayClip("S_1");
	}

	/// <summary>
	/// 点击选择星球界面
	/// </summary>
	public void OnClickBattleBtn()
	{
		UiTransitionMgr.Play(() =>
		{
			// The ship button leads to the star selection view rather than straight into battle.
			MyController.OnClickRoomBtn("SelectStar2");
		});
		SoundMgr.Instance.PlayClip("S_1");
	}

	/// <summary>
	/// 关闭界面
	/// </summary>
	public void ClosePanel()
	{
		// Called by the controller after the next view has been shown.
		UIMgr.Instance.CloseUI(ViewKey);
	}
}
