/*
 * Runs the in-battle HUD: role info and HP, talents, bomb, task text, boss health bar and intro,
 * damage overlay and pause. Show subscribes to the talent, bomb and task events and refreshes
 * them, and Close unsubscribes them. OnEnable and OnDisable track player HP. Update fades the
 * damage overlay and counts down the bomb tip. Pausing stops time and opens the Pause view, and
 * ShowPauseNum counts down before resuming.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using VelroVia;
using Spine.Unity;

public class MainPanel : BaseView
{
	private Button _pauseBtn;

	private Image _roleImgs;
	private Text _roleNameTxt;
	private Slider _roleSlider;
	private Text _roleHpTxt;

	private HorizontalLayoutGroup _talentGroup;

	private Image _bombImg;
	private Text _bombTxst;
	private Text _bombTipText;

	private Text _showText;
	/// <summary>
	/// Static so other panels can use it, and InitialShipPanel.Show clears it.
	/// </summary>
	public static bool Returnning = false;
	private Image[] _lvImgs;

	Image _bloodImg;

	private GameObject _pauseFade;
	private Text _pauseText;

	private SkeletonGraphic _bossAppearAnim;

	private GameObject _cordonObj;
	/// <summary>
	/// Index 0 is the upper cordon strip and index 1 the lower one, and ShowBossCordon scrolls them
	/// in opposite directions.
	/// </summary>
	private RawImage[] _cordons = new RawImage[2];

	//boss头顶信息
	private GameObject _bossObj;
	private Text _bossNameText;
	private Text _bossHp;
	private Text _bossLv;
	private Slider _bossSlider;
	/// <summary>
	/// Boss max HP after the difficulty multiplier, which ChangeBossHp prints as the denominator.
	/// </summary>
	private int _bossMaxHp;

	private string _bossHpStr = "{0}/{1}";
	private string _showString = "通关条件：\n击败数量：<color=#F44848FF>{0}</color>/{1}\n任务奖励：<color=#FFA51EFF>{2}</color>金币";
	private string _bombNumString = "<color=#CEE649FF>{0}</color>/<color=#D33035FF>{1}</color>";
	private string _bombTipStr = "<color=#{0}>{1}：</color>{2}";

	public MainPanelController MyController
	{
		get { return Controller as MainPanelController; }
	}

	protected override BaseViewController CreateController()
	{
		FindChildComponent();
		return new MainPanelController();
	}

	private void FindChildComponent()
	{
		_bloodImg = GameTool.FindChild<Image>(transform, "blood");
		_showText = GameTool.FindChild<Text>(transform, "show");

		_pauseBtn = GameTool.FindChild<Button>(transform, "Pause_Btn");
		_pauseBtn.onClick.AddListener(OnClickPauseBtn);
		_pauseFade = transform.FindChild("PauseFade").gameObject;
		_pauseText = GameTool.FindChild<Text>(transform, "PauseFade/Text");
		_pauseFade.SetActive(false);
		_roleImgs = GameTool.FindChild<Image>(transform, "Info/Icon/mask/icon");
		_roleNameTxt = GameTool.FindChild<Text>(transform, "Info/name");
		_roleSlider = GameTool.FindChild<Slider>(transform, "Info/hp");
		_roleHpTxt = GameTool.FindChild<Text>(transform, "Info/hp/Text");

		_talentGroup = GameTool.FindChild<HorizontalLayoutGroup>(transform, "Info/Talent");

		_bombImg = GameTool.FindChild<Image>(transform, "Bomb/icon");
		_bombTxst = GameTool.FindChild<Text>(transform, "Bomb/name");
		_bombTipText = GameTool.FindChild<Text>(transform, "BombTip/Text");
		_bombTipText.text = string.Empty;
		_bombTipText.transform.parent.gameObject.SetActive(false);

		var parent = transform.FindChild("Info/Level");
		// One slot per child of Info/Level, found by the child names "0", "1" and so on, in order.
		_lvImgs = new Image[parent.childCount];
		for (int i = 0; i < _lvImgs.Length; i++)
		{
			_lvImgs[i] = GameTool.FindChild<Image>(parent, i.ToString());
		}

		_cordonObj = transform.FindChild("redFade").gameObject;
		_cordons[0] = GameTool.FindChild<RawImage>(transform, "redFade/upCordon");
		_cordons[1] = GameTool.FindChild<RawImage>(transform, "redFade/downCordon");

		_bossObj = transform.FindChild("BossSlider").gameObject;
		_bossNameText = GameTool.FindChild<Text>(transform, "BossSlider/name");
		_bossHp = GameTool.FindChild<Text>(transform, "BossSlider/hpText");
		_bossLv = GameTool.FindChild<Text>(transform, "BossSlider/Level/Text");
		_bossSlider = GameTool.FindChild<Slider>(transform, "BossSlider/Slider");
		_bossAppearAnim = GameTool.FindChild<SkeletonGraphic>(transform, "redFade/bossSke");
		_bossObj.SetActive(false);
		// The boss bar, cordon and boss animation start hidden until a boss appears.
		_cordonObj.SetActive(false);

		_bossAppearAnim.gameObject.SetActive(false);
	}

	/// <summary>
	/// 更新角色显示
	/// </summary>
	/// <param name="role"></param>
	public void UpdateAddRoleBtn(SaveRoleInfo role)
	{
		// A null role leaves the previous display as it was.
		if (role != null)
		{
			_roleImgs.sprite = LoadMgr.Instance.LoadUISpriteSync("alt_role@" + role.RoleId + ".png");
			Tools.ClampImgSize(_roleImgs, "y");
			_roleNameTxt.text = role.Nickname;
			Tools.LoadLvSprite(_lvImgs, role.Level);
			// Max and value are both set to HP so the bar starts full, and OnChangeHp later moves
			// only the value.
			_roleSlider.maxValue = role.HP;
			_roleSlider.value = role.HP;
			_roleHpTxt.text = role.HP.ToString();
		}
	}

	private void OnChangeHp(int hp)
	{
		_roleSlider.value = hp;
		_roleHpTxt.text = hp.ToString();
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		// HP changes are followed only while the panel is enabled, and OnDisable removes the
		// handler.
		Player.Instance.OnChangeHp += OnChangeHp;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		Player.Instance.OnChangeHp -= OnChangeHp;
	}

	public override void Show()
	{
		base.Show();

		_bossObj.SetActive(false);

		MyController.ShowLogic();
		Input.multiTouchEnabled = true;

		// These are added on every Show and removed in Close, so Show and Close must alternate or
		// a handler runs twice per event.
		BombMgr.OnChangeBomb += BombMgrOnOnChangeBomb;
		TalentMgr.OnChangeTalent += TalentMgrOnOnChangeTalent;
		Singleton<TaskMgr>.Instance.OnTaskChange += OnTaskChange;

		UpdateAllInfo();
		// Stops coroutines left running on this view from an earlier run, such as ShowBossCordon.
		StopAllCoroutines();
	}

	private void OnTaskChange()
	{
		UpdateShowText();
	}

	private void UpdateShowText()
	{
		_showText.text = string.Format(_showString, Singleton<TaskMgr>.Instance.Current, Singleton<TaskMgr>.Instance.MaxCount,
			Singleton<TaskMgr>.Instance.AwardMoney);
	}

	private void TalentMgrOnOnChangeTalent(TalentData[] talentDatas)
	{
		for (int i = 0; i < _talentGroup.transform.childCount; i++)
		{
			// Destroy is deferred to the end of the frame, so childCount stays the same while this
			// loop runs.
			Destroy(_talentGroup.transform.GetChild(i).gameObject);
		}

		var talents = Tools.LoadTalentUiFromDatas(talentDatas);
		// A null result leaves the group empty.
		if (talents == null)
		{
			return;
		}

		for (int i = 0; i < talents.Length; i++)
		{
			talents[i].transform.SetParent(_talentGroup.transform, false);
			talents[i].Icon.rectTransform.sizeDelta = new Vector2(120, 120);
			talents[i].Icon.rectTransform.localScale = Vector3.one;
		}
	}

	private void BombMgrOnOnChangeBomb(BombType bombType)
	{
		Tools.LoadBombSprite(_bombImg, bombType, true);
		_bombTxst.text = BombMgr.GetNames(bombType);
	}

	private void UpdateAllInfo()
	{
		// The current state is read once here, since the events only report later changes.
		TalentMgrOnOnChangeTalent(TalentMgr.TalentData);
		BombMgrOnOnChangeBomb(BombMgr.CurrentBomb);
	}

	/// <summary>
	/// 更新显示队伍
	/// </summary>
	public void UpdateShowBattleFromInfo()
	{
		if (InfoMgr.Instance.InBattle > -1)
		{
			var role = InfoMgr.Instance.GetSaveRoleFromOnlyId(InfoMgr.Instance.InBattle);
			UpdateAddRoleBtn(role);
		}
		else
		{
			// With no role chosen, nothing is displayed and only an error is logged.
			LogDebug.LogError("出战队伍为空，不能加载信息");
		}
	}

	public override void Close()
	{
		base.Close();
		BombMgr.OnChangeBomb -= BombMgrOnOnChangeBomb;
		TalentMgr.OnChangeTalent -= TalentMgrOnOnChangeTalent;
		Singleton<TaskMgr>.Instance.OnTaskChange -= OnTaskChange;
	}

	public void ShowBlood()
	{
		_bloodImg.color = Color.white;
	}

	protected override void Update()
	{
		base.Update();
		// ShowBlood sets alpha to 1, and it falls by deltaTime each frame. Once below 0.3 it snaps
		// to 0, so the overlay lasts about 0.7 s of game time and stays put while timeScale is 0.
		if (_bloodImg.color.a > 0.01f)
		{
			_bloodImg.color = new Color(1, 1, 1, _bloodImg.color.a - Time.deltaTime);
			if (_bloodImg.color.a < 0.3f)
			{
				_bloodImg.color = new Color(1, 1, 1, 0);
			}
		}

		if (Input.GetKeyDown(KeyCode.Q))
		{
			var monsters = FindObjectsOfType<SimpleMove>();
			foreach (var item in monsters)
			{
				item.Injured(9999999);
			}
		}

		// When the timer set by ShowBombTip runs out, the tip's parent panel is hidden.
		if (bombTipTimer > 0)
		{
			bombTipTimer -= Time.deltaTime;
			if (bombTipTimer <= 0)
			{
				_bombTipText.transform.parent.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// 显示Boss的血条
	/// </summary>
	/// <param name="boss"></param>
	public void ShowBossSlider(RoleInfo boss)
	{
		_bossObj.SetActive(true);
		// On any difficulty other than Normal the boss is given three times its base HP, and the
		// maximum follows it, for example 500 HP shows as 1500.
		_bossMaxHp = boss.HP * (StarMgr.Instance.Difficulty == DifficultyType.Normal ? 1 : 3);
		_bossLv.text = boss.Level.ToString();
		_bossNameText.text = boss.Name;

		_bossSlider.maxValue = _bossMaxHp;
		_bossSlider.value = _bossMaxHp;
		ChangeBossHp(_bossMaxHp);
	}

	/// <summary>
	/// 改变boss血量
	/// </summary>
	/// <param name="curHp"></param>
	public void ChangeBossHp(int curHp)
	{
		// For example, 750 of a 1500 maximum shows as "750/1500".
		_bossHp.text = string.Format(_bossHpStr, curHp, _bossMaxHp);
		_bossSlider.value = curHp;
	}

	/// <summary>
	/// 关闭boss血条
	/// </summary>
	public void CloseBossSlider()
	{
		_bossObj.SetActive(false);
	}

	private float bombTipTimer;

	public void ShowBombTip(BombInfo info)
	{
		// Each new tip restarts the 3 s timer.
		bombTipTimer = 3f;
		_bombTipText.transform.parent.gameObject.SetActive(true);
		_bombTipText.text = string.Format(_bombTipStr, info.Color_B, info.Name_B, info.Introduce_B);
	}

	public void ChangePauseBtn(bool interactable)
	{
		_pauseBtn.interactable = interactable;
	}

	/// <summary>
	/// The boss intro animation hides itself when it finishes, and the cordons scroll for the given
	/// number of unscaled seconds.
	/// </summary>
	public IEnumerator ShowBossCordon(float time, StarType star)
	{
		_cordonObj.SetActive(true);
		_bossAppearAnim.gameObject.SetActive(true);
		Tools.LoadAssetFormInfo(_bossAppearAnim, "BossAppear_" + star, "default");
		_bossAppearAnim.AnimationState.SetAnimation(0, "animation", false).Complete += (entry) =>
		{
			_bossAppearAnim.gameObject.SetActive(false);
		};
		float timer = 0;
		var t_rect = _cordons[0].uvRect;
		while (timer < time)
		{
			timer += Time.unscaledDeltaTime;
			// The UV offset is twice the elapsed time, and the lower strip gets its negation. At
			// 0.5 s the upper strip sits at 1 and the lower at -1.
			t_rect.x = timer * 2;
			_cordons[0].uvRect = t_rect;
			t_rect.x = -t_rect.x;
			_cordons[1].uvRect = t_rect;
			yield return null;
		}
		_cordonObj.SetActive(false);
		_bossAppearAnim.gameObject.SetActive(false);
	}

	public void ShowPauseNum()
	{
		_pauseFade.SetActive(true);
		int num = 3;
		_pauseText.text = num.ToString();
		// Each callback shows the next lower number, and at 0 time resumes and the overlay closes.
		TimerMgr.Instance.AddTimer(1000, 3, () =>
		{
			_pauseText.text = (--num).ToString();
			if (num <= 0)
			{
				Time.timeScale = 1f;
				_pauseFade.SetActive(false);
			}
		}, true, true);
	}

	public void OnClickPauseBtn()
	{
		// The button does nothing when no game is running.
		if (!Player.Instance.Gaming)
			return;
		// Time stops before the Pause view opens, and ShowPauseNum sets timeScale back to 1.
		Time.timeScale = 0;
		UiTransitionMgr.Play(() =>
		{
			UIMgr.Instance.ShowUI("Pause", null);
		});
	}

}
