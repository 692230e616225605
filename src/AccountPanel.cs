/*
 * Shows the end-of-level reward panel, filled from the static Info. Show clears the closing flag
 * and fills the money breakdown and reward roles. It then scales the frame in, plays a flash
 * animation with a sound, and scales in the two buttons. Both buttons go through
 * AccountPanelController, which calls ClosePanel with a restart flag. ClosePanel scales the frame
 * out, destroys the spawned role entries, raises OnAccountPanelClose and closes the UI. Update
 * advances the effect's particle system by real time whenever Time.timeScale is zero.
 */
using System.Collections;
using DG.Tweening;
using VelroVia;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 升级表现UI
/// </summary>
public class AccountPanel : BaseView
{
    /// <summary>
    /// Raised with the restart flag once the close tween finishes; a null value is allowed and
    /// simply skipped.
    /// </summary>
    public static AccountPanelClose OnAccountPanelClose;
    /// <summary>
    /// Read on every Show through UpdateInfo, so it must be assigned before the panel is shown or
    /// UpdateInfo throws on the first access.
    /// </summary>
    public static AccountInfo Info;
    public AccountPanelController MyController { get; private set; }
    private Transform _frameTf;//translate骨骼
    private GameObject _fx;//骨骼粒子特效
    private GameObject _moneyObj;
    private Text _moneyText;
    private Text _moneyNumText;
    private GameObject _WhelpObj;
    private Text _WhelpText;
    private GridLayoutGroup _whelpGroup;
    private SkeletonGraphic _blingSke;//骨骼闪光动画
    private Button _restartBtn;
    private Button _backBtn;
    private ParticleSystem _particle;
    /// <summary>
    /// Real-time frame delta, used to simulate the particles while game time is stopped.
    /// </summary>
    private float _deltaTime;
    private float _timeAtLastFrame;
    /// <summary>
    /// Set by ClosePanel and cleared by Show; while true, both button handlers return at once so
    /// the close tween is not started twice.
    /// </summary>
    private bool _closing;

    protected override BaseViewController CreateController()
    {
        // Child lookups run here, next to controller creation, so button listeners are attached
        // once per panel instance rather than on every Show.
        MyController = new AccountPanelController();
        FindChildComponent();
        return MyController;
    }

    private void FindChildComponent()
    {
        // The effect is loaded as its own object and placed at z 1; Show and ClosePanel toggle its
        // active state.
        _fx = MonoSingleton<LoadMgr>.Instance.LoadGameObject("fx_ShowWhelp2");
        _fx.transform.position = new Vector3(0, 0, 1);
        _particle = _fx.GetComponent<ParticleSystem>();

        _frameTf = transform.FindChild("frame");
        _blingSke = GameTool.FindChild<SkeletonGraphic>(transform, "frame/tileSke");

        Transform contain = transform.FindChild("frame/contain");
        _moneyObj = contain.FindChild("Money").gameObject;
        _moneyNumText = GameTool.FindChild<Text>(contain, "Money/num");
        _moneyText = GameTool.FindChild<Text>(contain, "Money/MoneyText");
        _WhelpObj = contain.FindChild("Whelp").gameObject;
        _WhelpText = GameTool.FindChild<Text>(contain, "Whelp/Text");
        _whelpGroup = GameTool.FindChild<GridLayoutGroup>(contain, "Whelp/contain");
        _backBtn = GameTool.FindChild<Button>(transform, "frame/backBtn");
        _backBtn.onClick.AddListener(OnClickBack);
        _restartBtn = GameTool.FindChild<Button>(transform, "frame/reStartBtn");
        _restartBtn.onClick.AddListener(OnClickReStartBtn);
    }

    public override void Show()
    {
        base.Show();
        // Clearing the flag lets the buttons respond again when the same instance is reopened.
        _closing = false;
        UpdateInfo();
        _fx.SetActive(true);
        _blingSke.Initialize(true);
        // The frame grows from zero to 0.9 over 0.4 s; the flash animation and sound wait for that
        // tween to complete.
        _frameTf.localScale = Vector3.zero;
        _frameTf.DOScale(new Vector3(0.9f, 0.9f, 1), 0.4f).OnComplete(() =>
        {
            _blingSke.AnimationState.ClearTracks();
            _blingSke.AnimationState.SetAnimation(0, "animation", false);
            MonoSingleton<SoundMgr>.Instance.PlayClip("S_5");
        });

        _backBtn.transform.localScale = Vector3.zero;
        _restartBtn.transform.localScale = Vector3.zero;
        // Buttons pop in 1 s and 1.1 s after Show, staggered and after the frame has landed.
        _backBtn.transform.DOScale(Vector3.one, 0.3f).SetDelay(1);
        _restartBtn.transform.DOScale(Vector3.one, 0.3f).SetDelay(1.1f);
    }

    public void UpdateInfo()
    {
        // For example, LevelMoney 100, CatchMoney 20 and AddtionalMoney 0 give a total of 120. The
        // num text becomes "+120" and the breakdown reads " 通关+100 掉落+20". A total of exactly 0
        // hides the money row.
        int total = Info.AddtionalMoney + Info.CatchMoney + Info.LevelMoney;
        if (total == 0)
        {
            _moneyObj.SetActive(false);
        }
        else
        {
            // Reset first because the parts below are appended with +=, and repeated Shows would
            // otherwise pile up text.
            _moneyText.text = string.Empty;
            if (Info.LevelMoney > 0)
            {
                _moneyText.text += (" 通关+" + Info.LevelMoney);
            }
            if (Info.CatchMoney > 0)
            {
                _moneyText.text += (" 掉落+" + Info.CatchMoney);
            }
            if (Info.AddtionalMoney > 0)
            {
                _moneyText.text += (" 额外奖励+" + Info.AddtionalMoney);
            }
            _moneyNumText.text = "+" + total;
            _moneyObj.SetActive(true);
        }

        if (Info.RoleList == null || Info.RoleList.Count == 0)
        {
            _WhelpObj.SetActive(false);
        }
        else
        {

            _WhelpObj.SetActive(true);
            _WhelpText.text = "奖励崽崽：" + Info.RoleList.Count;
            // One AccountRole entry is spawned under the grid per id; they stay until ClearChild
            // runs at the end of ClosePanel.
            foreach (int Id in Info.RoleList)
            {
                AccountRole role = MonoSingleton<LoadMgr>.Instance.LoadUiGameObject("AccountRole").GetComponent<AccountRole>();
                role.InitRole(MonoSingleton<InfoMgr>.Instance.GetSaveRoleFromOnlyId(Id));
                role.transform.SetParent(_whelpGroup.transform, false);
            }
        }
    }

    protected override void Update()
    {
        if (_particle == null)
        {
            return;
        }
        // realtimeSinceStartup ignores timeScale, so the delta keeps moving while the game is
        // paused.
        _deltaTime = Time.realtimeSinceStartup - _timeAtLastFrame;
        _timeAtLastFrame = Time.realtimeSinceStartup;
        //Back to normal time, manually simulate and play the ParticleSystem
        if (Mathf.Abs(Time.timeScale) < 0.000001)
        {
            // With timeScale at zero the particle system would not advance on its own; Simulate
            // moves it by the real delta without restarting, and Play keeps it running.
            _particle.Simulate(_deltaTime, false, false);
            _particle.Play();
        }
    }

    /// <summary>
    /// 延时退出
    /// </summary>
    /// <returns></returns>
    private IEnumerator DelayQuit()
    {
        // Locks both buttons for 2 real seconds; WaitForSecondsRealtime still counts down while
        // timeScale is zero.
        _restartBtn.interactable = false;
        _backBtn.interactable = false;
        yield return new WaitForSecondsRealtime(2);
        _restartBtn.interactable = true;
        _backBtn.interactable = true;
    }

    public void ClearChild()
    {
        // Destroy takes effect at the end of the frame, so childCount stays the same during the
        // loop and indexing by i reaches every child.
        if (_whelpGroup.transform.childCount > 0)
        {
            for (int i = 0; i < _whelpGroup.transform.childCount; i++)
            {
                Destroy(_whelpGroup.transform.GetChild(i).gameObject);
            }
        }
    }

    public void OnClickBack()
    {
        if (_closing)
        {
            return;
        }
        MyController.OnClickBack();
    }

    public void OnClickReStartBtn()
    {
        if (_closing)
        {
            return;
        }
        // Restart requires CurrentPower above zero; otherwise a 2-second tip is shown and the
        // panel stays open.
        if (MonoSingleton<EnergySystemMgr>.Instance.CurrentPower <= 0)
        {
            TipUI.Instance.ShowTip("飞船燃料不足！", 2.0f);
            return;
        }
        MyController.OnClickReStartBtn();
    }

    public void ClosePanel(bool reStart)
    {
        // Set before the tween so any click during the 0.3 s shrink is ignored.
        _closing = true;
        _fx.gameObject.SetActive(false);
        _frameTf.DOScale(Vector3.zero, 0.3f).OnComplete(() =>
            {
                // Order on completion: role entries are destroyed, listeners learn whether to
                // restart, and only then is the UI closed.
                ClearChild();
                if (OnAccountPanelClose != null)
                {
                    OnAccountPanelClose(reStart);
                }
                MonoSingleton<UIMgr>.Instance.CloseUI(ViewKey);
            });
    }
}
