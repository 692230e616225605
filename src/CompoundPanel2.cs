/*
 * Drives a two-slot role-combining panel. The left list shows saved roles nine per page, and the
 * two target slots hold role OnlyIds in the static CompoundRole.InShowID array, where -1 means the
 * slot is empty. Each change to the slots goes through CheckCompoundBtn, which works out the coin
 * cost and the success rate. The compound, return and feed actions are passed to
 * CompoundPanel2Controller. Closing the panel may wait for the animator's Page state to go back to
 * -1 before leaving for "InitialShip".
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using VelroVia;
using DG.Tweening;

public class CompoundPanel2 : BaseView,IFindComponent
{
    public static CompoundPanel2 Instance { get; private set; }

    public CompoundPanel2Controller MyController { get; private set; }

    /// <summary>
    /// MyController is assigned before FindChildComponent runs, and Instance is set inside it, so
    /// both are available once the base view has created the controller.
    /// </summary>
    protected override BaseViewController CreateController()
    {
        MyController = new CompoundPanel2Controller();
        FindChildComponent();
        return MyController;
    }

    /// <summary>
    /// Looks up every child and attaches every listener. Each call adds more listeners, so it
    /// should run only once per view.
    /// </summary>
    public void FindChildComponent()
    {
        Instance = this;

        //碾包机
        _mianBaoJiAnim = GameTool.FindChild<MianBaoJiEvent>(transform, "mianbaojiAnim");
        _mianBaoJiObj = transform.FindChild("mianbaoji").gameObject;
        // When the combine animation reports return, the static _mianBaoJiObj layout is swapped
        // back in.
        _mianBaoJiAnim.OnClickReturn += CompoundAnimOver;
        _mianBaoJiAnim.gameObject.SetActive(false);

        //选择角色列表显示按钮
        _anim = GetComponent<Animator>();
        _barBtn = GameTool.FindChild<Button>(transform, "selectRole/bar");
        _barBtn.onClick.AddListener(OnClickShowRole);
        _colliderBtn = GameTool.FindChild<Button>(transform, "Collider");
        _colliderBtn.onClick.AddListener(OnClickCollider);
        _dragBtn = GameTool.FindChild<RectTransform>(transform, "selectRole/bar/img");

        // The collider image, drag image, drag parent and both target slots are handed to static
        // fields on CompoundRole. Every role item therefore shares these same references with this
        // panel.
        CompoundRole.Collider = _colliderBtn.image;

        //返回按钮
        _returnBtn = GameTool.FindChild<Button>(transform, "btn/returnBtn");
        _returnBtn.onClick.AddListener(OnClickReturn);

        //合成信息
        _compoundBtn = GameTool.FindChild<Button>(transform, "mianbaoji/base/compound_btn");
        _compoundBtn.onClick.AddListener(OnClickCompound);
        _compoundTxt = GameTool.FindChild<Text>(transform, "mianbaoji/compound_txt");
        _light = transform.FindChild("mianbaoji/base/light").gameObject;
        _probabilitysText = GameTool.FindChild<Text>(transform, "mianbaoji/base/light/probabilitys");
        _levelText = GameTool.FindChild<Text>(transform, "mianbaoji/base/light/probabilitys/level/Text");

        CompoundRole.DragImg = GameTool.FindChild<Image>(transform, "DragImg");
        CompoundRole.DragImgParentRect = GetComponent<RectTransform>();

        var tars = transform.FindChild("mianbaoji/collider");
        CompoundRole.TargetPoints = new Image[2];
        CompoundRole.TarShowImgs = new Image[2];
        // Both slots start empty. -1 is the empty marker that every check in this class tests for.
        CompoundRole.InShowID = new int[] { -1, -1 };
        EventTrigger[] tarTriggers = new EventTrigger[2];
        for (int i = 0; i < CompoundRole.TargetPoints.Length; i++)
        {
            CompoundRole.TargetPoints[i] = tars.GetChild(i).GetComponent<Image>();
            CompoundRole.TarShowImgs[i] = CompoundRole.TargetPoints[i].rectTransform.GetChild(0).GetComponent<Image>();

            // The pointer triggers are added at runtime to the image shown inside each slot, so
            // pressing a filled slot gives the press and release feedback below.
            tarTriggers[i] = CompoundRole.TarShowImgs[i].gameObject.AddComponent<EventTrigger>();

            EventTrigger.Entry pointDownEntry = new EventTrigger.Entry();
            pointDownEntry.eventID = EventTriggerType.PointerDown;
            // A for-loop variable is one shared variable, so the lambdas would all see its final
            // value of 2 and index past the arrays. The per-iteration copy keeps each slot's own
            // index.
            int tarIndex = i;
            pointDownEntry.callback.AddListener(delegate { OnBattleShowPointDown(tarIndex); });
            EventTrigger.Entry pointUpEntry = new EventTrigger.Entry();
            pointUpEntry.eventID = EventTriggerType.PointerUp;
            pointUpEntry.callback.AddListener(delegate { OnBattleShowPointUp(tarIndex); });
            tarTriggers[i].triggers.Add(pointDownEntry);
            tarTriggers[i].triggers.Add(pointUpEntry);
        }

        //角色与其他按钮
        _rolesGroup = GameTool.FindChild<GridLayoutGroup>(transform, "selectRole/verticalScroll/Viewport/show");
        _scrollRect = GameTool.FindChild<MyScroll>(transform, "selectRole/verticalScroll");

        var switchT = transform.FindChild("selectRole/switchBtn");

        _switchRoleBtn = new Button[2];

        _switchRoleBtn[0] = GameTool.FindChild<Button>(switchT, "leftBtn");
        _switchRoleBtn[0].onClick.AddListener(() => { SwitchRolePage(-1); });

        _switchRoleBtn[1] = GameTool.FindChild<Button>(switchT, "rightBtn");
        _switchRoleBtn[1].onClick.AddListener(() => { SwitchRolePage(1); });

        _rolePageText = GameTool.FindChild<Text>(switchT, "Text");
    }

    string probabilityStr = "成功率：<size=90>{0}%</size>";
    string compoundStr = "<color=#FF0577FF>花</color><color=#FDC942FF>{0}</color><color=#FF0577FF>金币合成</color>";

    /// <summary>
    /// Cost of the current pair, last computed by CheckCompoundBtn and passed on unchanged when the
    /// compound button is pressed.
    /// </summary>
    int spend;

    /// <summary>
    /// Coin cost indexed by role Level - 1, so only levels 1 to 9 fall inside the table.
    /// </summary>
    int[] compoundCost = { 20, 40, 100, 150, 300, 400, 270, 650, 1000 };

    /// <summary>
    /// Finishes a close that ClosePanel postponed until the panel animation got back. It does
    /// nothing if no close is pending.
    /// </summary>
    void OnAnimEvent()
    {
        if (_waitForUIEvent)
        {
            _waitForUIEvent = false;
            CloseAndShow();
        }
    }

    /// <summary>
    /// Each time the panel opens it resets to the list-hidden page, refreshes the slot state and
    /// role list, and blocks the feed button for one second.
    /// </summary>
    public override void Show()
    {
        base.Show();
        _currentPage = -1;
        _waitForUIEvent = false;
        CheckCompoundBtn();
        MyController.ShowAllRole();
        StartCoroutine(DelayGoToFeed());
    }

    bool _canGoToFeed = false;
    /// <summary>
    /// _canGoToFeed stays false for one second after Show, so OnClickGoToFeed does nothing during
    /// that time.
    /// </summary>
    IEnumerator DelayGoToFeed()
    {
        _canGoToFeed = false;
        yield return new WaitForSeconds(1);
        _canGoToFeed = true;
    }

    /// <summary>
    /// While any role is being dragged the scroll view stops handling drags, so dragging a role
    /// toward a slot does not also scroll the list.
    /// </summary>
    protected override void Update()
    {
        base.Update();
        if (BaseDragRole.Dragging)
            _scrollRect.HandleDrag = false;
        else
            _scrollRect.HandleDrag = true;
    }

    /// <summary>
    /// Puts a role's OnlyId into slot index (0 or 1) and recomputes the cost and display.
    /// </summary>
    public void AddTarShow(int index, CompoundRole role)
    {
        CompoundRole.InShowID[index] = role.Role.OnlyId;
        CheckCompoundBtn();
    }

    int _currentPage = -1;
    bool _waitForUIEvent = false;
    bool _battleShowDrag = false;
    CompoundRole _lastRole = null;
    /// <summary>
    /// Dims a filled slot while it is pressed. It is ignored on page 0 or when the slot is empty.
    /// </summary>
    public void OnBattleShowPointDown(int index)
    {
        if (_currentPage == 0 || CompoundRole.InShowID[index] == -1)
            return;
        CompoundRole.TarShowImgs[index].color = new Color(0.3f, 0.3f, 0.3f);
    }

    /// <summary>
    /// Releasing a filled slot empties it: the id goes back to -1 and the image becomes transparent
    /// with no sprite.
    /// </summary>
    public void OnBattleShowPointUp(int index)
    {
        if (_currentPage == 0 || CompoundRole.InShowID[index] == -1)
            return;
        CompoundRole.InShowID[index] = -1;
        CompoundRole.TarShowImgs[index].sprite = null;
        CompoundRole.TarShowImgs[index].color = new Color(1, 1, 1, 0);
        CheckCompoundBtn();
    }

    /// <summary>
    /// Hides the static layout and plays the combine animation with both role ids and the result
    /// OnlyId. The controller passes -1 when the combine fails.
    /// </summary>
    public void PlayCompoundAnim(int l, int r, int id)
    {
        _mianBaoJiObj.SetActive(false);
        _mianBaoJiAnim.gameObject.SetActive(true);
        _mianBaoJiAnim.Play(l, r, id);
    }

    public void CompoundAnimOver()
    {
        _mianBaoJiObj.SetActive(true);
        _mianBaoJiAnim.gameObject.SetActive(false);
    }

    string _pageText = "<color=#ffffffff>{0}</color>/<color=#2A0807FF>{1}</color>";
    /// <summary>
    /// Counts the filled slots. With 0, the light and texts are hidden. With 1, only the light is
    /// shown. With 2, the cost and success rate are shown. The role items are refreshed in every
    /// case.
    /// </summary>
    private void CheckCompoundBtn()
    {
        int comCount = 0;
        foreach (int id in CompoundRole.InShowID)
            if (id != -1)
                comCount++;
        switch (comCount)
        {
            case 0:
                _light.SetActive(false);
                _compoundTxt.gameObject.SetActive(false);
                _probabilitysText.gameObject.SetActive(false);
                break;
            case 1:
                _light.SetActive(true);
                _compoundTxt.gameObject.SetActive(false);
                _probabilitysText.gameObject.SetActive(false);
                break;
            default:
                var info1 = InfoMgr.Instance.GetSaveRoleFromOnlyId(CompoundRole.InShowID[0]);
                var info2 = InfoMgr.Instance.GetSaveRoleFromOnlyId(CompoundRole.InShowID[1]);
                // Example: levels 1 and 3 give compoundCost[0] + compoundCost[2] = 20 + 100 = 120
                // coins.
                spend = compoundCost[info1.Level - 1] + compoundCost[info2.Level - 1];

                _compoundTxt.gameObject.SetActive(true);
                _probabilitysText.gameObject.SetActive(true);
                _compoundTxt.text = string.Format(compoundStr, spend);
                
                int level;
                float probability;
                // If CompoundMgr gives no result, the level and rate texts keep whatever they
                // showed before. A probability of 0.42 is shown as 42.
                if (Singleton<CompoundMgr>.Instance.GetProbabilitys(info1.Level, info2.Level, out level, out probability))
                {
                    _levelText.text = level.ToString();
                    _probabilitysText.text = string.Format(probabilityStr, Mathf.RoundToInt(probability * 100));
                }
                break;
        }
        UpdateShowRole();
    }

    /// <summary>
    /// Empties both slots and then refreshes the display. The controller also calls it by name with
    /// a 0.5 s delay after a successful combine.
    /// </summary>
    public void ClearShowImg()
    {
        for (int i = 0; i < 2; i++)
        {
            CompoundRole.TarShowImgs[i].sprite = null;
            CompoundRole.TarShowImgs[i].color = new Color(1, 1, 1, 0);
            CompoundRole.InShowID[i] = -1;
        }
        CheckCompoundBtn();
    }

    #region 按钮事件

    public void OnClickCompound()
    {
        MonoSingleton<SoundMgr>.Instance.PlayClip("S_2",1);
        // The sound plays first, but nothing is sent to the controller unless both slots hold a
        // role.
        if (CompoundRole.InShowID[0] == -1 || CompoundRole.InShowID[1] == -1) return;
        MyController.OnClickCompound(spend, InfoMgr.Instance.GetSaveRoleFromOnlyId(CompoundRole.InShowID[0]), InfoMgr.Instance.GetSaveRoleFromOnlyId(CompoundRole.InShowID[1]));
    }

    public void OnClickReturn()
    {
        MyController.OnClickReturn();
        MonoSingleton<SoundMgr>.Instance.PlayClip("S_1",1);
    }

    public void OnClickGoToFeed()
    {
        if (_canGoToFeed)
            MyController.OnClickGoToFeed();
    }

    /// <summary>
    /// Toggles the animator Page between 0 and -1, keeping _currentPage in step with it.
    /// </summary>
    public void OnClickShowRole()
    {
        if (_currentPage == 0)
        {
            _anim.SetInteger("Page", -1);
            _currentPage = -1;
        }
        else
        {
            OnClickCollider();
        }
    }

    public void OnClickCollider()
    {
        _anim.SetInteger("Page", 0);
        _currentPage = 0;
    }

    #endregion

    private void OnChangDragBtn(int dir)
    {
        _dragBtn.localEulerAngles = dir > 0 ? new Vector3(0, 0, 0) : new Vector3(0, 180, 0);
    }

    /// <summary>
    /// If the list is already on page -1 the panel leaves at once. Otherwise it animates back to -1
    /// and sets _waitForUIEvent, so OnAnimEvent completes the close later.
    /// </summary>
    public void ClosePanel()
    {
        if (_currentPage == -1)
        {
            CloseAndShow();
        }
        else
        {
            _waitForUIEvent = true;
            _anim.SetInteger("Page", -1);
            _currentPage = -1;
        }
    }

    /// <summary>
    /// Slots are cleared before the transition. The callback then opens "InitialShip" and closes
    /// this view.
    /// </summary>
    private void CloseAndShow()
    {
        ClearShowImg();
        UiTransitionMgr.Play(() =>
        {
            MonoSingleton<UIMgr>.Instance.ShowUI("InitialShip", null);
            MonoSingleton<UIMgr>.Instance.CloseUI(ViewKey);
        });
    }

    private GridLayoutGroup _rolesGroup;
    private MyScroll _scrollRect;
    private Button _barBtn,_colliderBtn, _returnBtn, _compoundBtn;
    private Text _compoundTxt, _levelText, _probabilitysText;
    private GameObject _light;
    private MianBaoJiEvent _mianBaoJiAnim;
    private GameObject _mianBaoJiObj;
    private RectTransform _dragBtn;
    private Button[] _switchRoleBtn;
    private Text _rolePageText;

    /// <summary>
    /// The nine role items and their scale-in tweens are built only on the first call and reused
    /// afterward. Later calls just replace the id list and go back to page 1.
    /// </summary>
    public void UpdateGroupV(List<int> cRoles)
    {
        if (compoundRoles == null)
        {
            _scrollRect.movementType = ScrollRect.MovementType.Elastic;
            _scrollRect.ScrollEvents.Clear();
            _showRoles = new Tweener[9];
            compoundRoles = new CompoundRole[9];
            for (int i = 0; i < compoundRoles.Length; i++)
            {
                compoundRoles[i] = MonoSingleton<LoadMgr>.Instance.LoadUiGameObject<CompoundRole>("CompoundRole");
                compoundRoles[i].Register(_scrollRect);
                compoundRoles[i].transform.SetParent(_rolesGroup.transform, false);
                compoundRoles[i].transform.localScale = Vector3.zero;

                // Each tween is paused and not auto-killed, so Restart(true) can replay it on
                // every page change. The delay of i × 0.05 s staggers the items.
                _showRoles[i] = compoundRoles[i].transform.DOScale(Vector3.one, 0.2f).SetDelay(i * 0.05f).SetAutoKill(false).Pause();
            }
        }

        rolesOnlyId = cRoles;

        // Integer division gives 20 roles → 19/9 + 1 = 3 pages. With 0 roles, -1/9 truncates to 0,
        // giving one empty page.
        _maxRolePage = (rolesOnlyId.Count - 1) / 9 + 1;
        // Starting from 0 makes the following SwitchRolePage(1) land on page 1 as a real change,
        // so the page is always redrawn even when it was already 1.
        _curRolePage = 0;

        SwitchRolePage(1);
    }

    /// <summary>
    /// Moves by num pages, clamped to 1.._maxRolePage. If the page does not change, nothing
    /// happens. Otherwise the arrow buttons, the nine items and the page label are refreshed.
    /// </summary>
    public void SwitchRolePage(int num)
    {
        int oldPage = _curRolePage;
        _curRolePage = Mathf.Clamp(_curRolePage + num, 1, _maxRolePage);
        if (_curRolePage == oldPage)
            return;

        _switchRoleBtn[0].interactable = _curRolePage != 1;
        _switchRoleBtn[1].interactable = _curRolePage != _maxRolePage;

        int firstIndex = (_curRolePage - 1) * 9;
        // Takes at most nine ids. On page 3 of 20, firstIndex is 18 and 27 > 20, so 2 ids are
        // taken and items 2 to 8 are hidden.
        var roles = rolesOnlyId.GetRange(firstIndex, firstIndex + 9 <= rolesOnlyId.Count ? 9 : rolesOnlyId.Count - firstIndex).ToArray();
        for (int i = 0; i < compoundRoles.Length; i++)
        {
            if (i < roles.Length)
            {
                compoundRoles[i].gameObject.SetActive(true);
                compoundRoles[i].InitRole(InfoMgr.Instance.GetSaveRoleFromOnlyId(roles[i]));
                _showRoles[i].Restart(true);
            }
            else
            {
                compoundRoles[i].gameObject.SetActive(false);
            }
        }
        _rolePageText.text = string.Format(_pageText, _curRolePage, _maxRolePage);
        UpdateShowRole();
    }

    /// <summary>
    /// Does nothing before UpdateGroupV has built the items. Only active items are refreshed.
    /// </summary>
    public void UpdateShowRole()
    {
        if (compoundRoles == null)
            return;
        foreach (CompoundRole r in compoundRoles)
            if (r.gameObject.activeSelf)
                r.Show();
    }

    List<int> rolesOnlyId = new List<int>();

    CompoundRole[] compoundRoles;

    Tweener[] _showRoles;

    Animator _anim;

    /// <summary>
    /// _curRolePage is 1-based while a page is showing and is set to 0 only briefly inside
    /// UpdateGroupV.
    /// </summary>
    int _maxRolePage = 1;
    int _curRolePage = 1;
}
