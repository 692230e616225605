/*
 * Popup that shows one role's portrait, attack, HP, home star, level and introduction, opened and
 * closed through an animator bool. The role is read from ShowRoleInfoPanelController.ShowRoleID
 * when the panel is shown; closing clears the bool, and the animation event that follows removes
 * the view and clears the static Showing flag so another popup can open.
 */
using VelroVia;
using UnityEngine;
using Spine.Unity;
using UnityEngine.UI;

public class ShowRoleInfoPanel : BaseView, IFindComponent, IReferenceViewComponent
{
	public SkeletonGraphic SkeRole;
	public Text NameText;
	public Text AtkText;
	public Text HpText;
	public Image StarImg;
	public Text StarNameText;
	public Text Introduce;
	public Button CloseBtn;
	public Text LvText;
	public Transform Frame;
	
	/// <summary>
	/// Format templates; {0} receives the role's attack or HP value.
	/// </summary>
	private string _atkString="攻击：{0}";
	private string _hpString="血量：{0}";

	public ShowRoleInfoPanelController MyController { get; private set; }

	protected override BaseViewController CreateController()
	{
		MyController = new ShowRoleInfoPanelController();
		ReferenceViewComponent();
		return MyController;
	}

	public void FindChildComponent()
	{
		SkeRole = GameTool.FindChild<SkeletonGraphic>(transform, "frame/skeRole");
		NameText = GameTool.FindChild<Text>(transform, "frame/infos/name");
		AtkText = GameTool.FindChild<Text>(transform, "frame/infos/atk");
		HpText = GameTool.FindChild<Text>(transform, "frame/infos/hp");
		StarNameText = GameTool.FindChild<Text>( transform, "frame/infos/starImg/Text" );
		StarImg = GameTool.FindChild<Image>(transform, "frame/infos/starImg");
		Introduce = GameTool.FindChild<Text>(transform, "frame/infos/introduce");
		CloseBtn = GameTool.FindChild<Button>(transform, "frame/closeBtn");
		LvText = GameTool.FindChild<Text>(transform, "frame/infos/lv/lv/Text");
		Frame = transform.FindChild( "frame" );
	}

	public void ReferenceViewComponent()
	{
		CloseBtn.onClick.AddListener(OnClickClose);
		// Unscaled time lets the open and close animations play even while the game's time scale
		// is zero.
		m_anim.updateMode = AnimatorUpdateMode.UnscaledTime;
	}

	public override void Show()
	{
		base.Show();
		ShowInfo();
		m_anim.SetBool("show",true);
	}

	public void ShowInfo()
	{
		// ShowRoleID must name an existing role, because the lines below dereference the result
		// without a null check.
		RoleInfo roleInfo= MonoSingleton<InfoMgr>.Instance.GetRoleInfo(ShowRoleInfoPanelController.ShowRoleID);
		Tools.LoadAssetFormRoleInfo(SkeRole, roleInfo);
		SkeRole.AnimationState.SetAnimation(0, "idle", true);
		NameText.text = roleInfo.Name;
		AtkText.text = string.Format(_atkString,roleInfo.Attack);
		HpText.text = string.Format(_hpString,roleInfo.HP);
		Tools.LoadStarSprite(StarImg,roleInfo.FromStar);
		StarNameText.text=MonoSingleton<InfoMgr>.Instance.GetStarInfo(roleInfo.FromStar).StarName;
		LvText.text=roleInfo.Level.ToString();
		Introduce.text = roleInfo.Introduce;
	}

	public void OnClickClose()
	{
		MyController.OnClickClose();
		MonoSingleton<SoundMgr>.Instance.PlayClip("S_1");
	}

	public void ClosePanel()
	{
		// Only starts the closing animation; the view is actually removed later in OnAnimEvent.
		m_anim.SetBool("show",false);
	}

	public void OnAnimEvent()
	{
		// Called from an animation event; it acts only once the bool is false, that is after
		// ClosePanel, so while the popup is open it does nothing.
		if (!m_anim.GetBool("show"))
		{
			MonoSingleton<UIMgr>.Instance.CloseUI(ViewKey);
			ShowRoleInfoPanelController.Showing = false;
		}
	}
}
