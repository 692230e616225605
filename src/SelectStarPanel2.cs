/*
 * Runs a Unity star-selection screen: it shows the chosen star's name and three of its roles, a
 * grid of nine saved roles split into pages, and a slot for the role sent into battle.
 * CreateController looks up every child once and fills static fields on SelectBattleRole, which
 * all grid items share. Clicks go to SelectStarPanel2Controller, which calls back into
 * UpdateStarInfo, UpdateGroupV and ShowBattleRole. An Animator integer "Page" moves between states
 * 0 and -1, and _currentPage mirrors it. Show plays any pending star-unlock animations before
 * moving to page 0, and Update rewrites the fuel and network text every frame.
 */
using DG.Tweening;
using VelroVia;
using Spine.Unity;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SelectStarPanel2 : BaseView
{
    public SelectStarPanel2Controller MyController { get; private set; }
    /// <summary>
    /// The position of a star in this array is the index OnSwitchStar takes, so index 0 selects
    /// Fruit and index 8 selects ShaMaTe.
    /// </summary>
    public static readonly StarType[] StarArrange = new StarType[] { StarType.Fruit, StarType.Colorful, StarType.Cat
            , StarType.Flower, StarType.Gem, StarType.Strange, StarType.Dog, StarType.Cate, StarType.ShaMaTe };
    /// <summary>
    /// Filled by SwitchRolePage with the current page and the page count.
    /// </summary>
    private string _pageText = "<color=#ffffffff>{0}</color>/<color=#2A0807FF>{1}</color>";
    /// <summary>
    /// Update fills this with current power, max power and the connection text; _showStr2 is
    /// appended with minutes and seconds only while a countdown runs.
    /// </summary>
    private string _showStr = "飞船燃料：{0}/{1} \n网络状态：{2}";
    private string _showStr2 = "\n恢复倒计时：{0}:{1}";
    private SelectBattleRole[] selectBattleRoles;
    /// <summary>
    /// Pages count from 1; UpdateGroupV sets _curRolePage to 0 so its SwitchRolePage(1) call always
    /// counts as a change.
    /// </summary>
    private int _maxRolePage = 1;
    private int _curRolePage = 1;
    /// <summary>
    /// Holds the list UpdateGroupV receives, not a copy of it.
    /// </summary>
    private List<int> rolesOnlyId = new List<int>();
    private GridLayoutGroup _rolesGroup;
    private MyScroll _scrollRect;

    private Button _returnBtn;
    private Button _playBtn;
    private Button _crazyBtn;
    private Button _battleBtn;
    private Button _battleBarBtn;
    private Button[] _switchSelectRoleBtn;
    private UIStarMoveEvent _starEvent;
    private Button[] _switchRoleBtn;
    private Text _starName;
    private Text[] _levelTexts;
    private Text[] _nameTexts;
    private Image[] _iconImgs;
    /// <summary>
    /// Index in _currentRoleInfos of the role shown in the first of the three slots.
    /// </summary>
    private int _ShowRoleOffset;
    private RoleInfo[] _currentRoleInfos;
    private Button _MainCollider;
    /// <summary>
    /// Set by ClosePanel when closing must wait for the Page animation; OnAnimEvent clears it
    /// before calling the controller.
    /// </summary>
    private bool _waitForUIEvent = false;
    private SkeletonGraphic _showRoleAnim;
    private GameObject _fx_ShowWhelp2;
    private RectTransform _dragBtn;
    private Text _rolePageText;
    /// <summary>
    /// One paused scale tween per grid item, kept alive so each page change can restart it.
    /// </summary>
    private Tweener[] _showRoles;
    private Text _bombText;
    private Text _showText;
    private TalentUi[] _talents;
    /// <summary>
    /// Minutes and seconds of the energy countdown, computed in Update.
    /// </summary>
    private uint m, s;
    private Animator _selectRoleAnim;
    /// <summary>
    /// Mirrors the Animator "Page" value so clicks can tell which state is showing.
    /// </summary>
    private int _currentPage = 0;
    [HideInInspector]
    public bool IsCurrentDragRole = false;

    /// <summary>
    /// Creates the controller, then wires all child references; the handlers registered there use
    /// MyController only when they fire.
    /// </summary>
    protected override BaseViewController CreateController()
    {
        MyController = new SelectStarPanel2Controller();
        FindChildComponent();
        return MyController;
    }
    /// <summary>
    /// Every path is relative to this transform and has to match the prefab hierarchy.
    /// </summary>
    private void FindChildComponent()
    {
        _showText = GameTool.FindChild<Text>(transform, "showText");
        _fx_ShowWhelp2 = transform.FindChild("Main/base/CanvasGroup/light/fx_ShowWhelp2").gameObject;
        _showRoleAnim = GameTool.FindChild<SkeletonGraphic>(transform, "Battle/base/0/1/skerole");
        _starEvent = GameTool.FindChild<UIStarMoveEvent>(transform, "AllStars/MovePoint");

        _returnBtn = GameTool.FindChild<Button>(transform, "Btn/ReturnBtn"); ;
        _returnBtn.onClick.AddListener(OnClickReturn);

        _playBtn = GameTool.FindChild<Button>(transform, "Btn/PlayBtn"); ;
        Tools.AddAnimListener(_playBtn, OnClickStart, ButtonClickAnim.ButtonIdleAnimType.Null, ButtonClickAnim.ButtonClickAnimType.StartGame, -1f);

        _crazyBtn = GameTool.FindChild<Button>(transform, "Btn/CrazyBtn"); ;
        Tools.AddAnimListener(_crazyBtn, OnClickCrazy, ButtonClickAnim.ButtonIdleAnimType.Null, ButtonClickAnim.ButtonClickAnimType.StartGame, -1f);

        _battleBtn = GameTool.FindChild<Button>(transform, "Btn/BattleBtn"); ;
        _battleBtn.onClick.AddListener(OnClickBattle);

        _battleBarBtn = GameTool.FindChild<Button>(transform, "selectRole/barBtn"); ;
        _battleBarBtn.onClick.AddListener(OnClickBattle);
        _dragBtn = GameTool.FindChild<RectTransform>(transform, "selectRole/barBtn/img");

        _starName = GameTool.FindChild<Text>(transform, "Main/base/CanvasGroup/starName");

        _selectRoleAnim = GetComponent<Animator>();
        _MainCollider = GameTool.FindChild<Button>(transform, "Collider"); ;
        _MainCollider.onClick.AddListener(OnClickMain);

        _bombText = GameTool.FindChild<Text>(transform, "Battle/base/0/1/talentText");
        HorizontalLayoutGroup _talentGroup = GameTool.FindChild<HorizontalLayoutGroup>(transform, "Battle/base/0/1/talentGroup");
        // Four talent icons are created hidden; Tools.InitTalentUiFromDatas fills them when a
        // battle role is shown.
        _talents = new TalentUi[4];
        for (int i = 0; i < _talents.Length; i++)
        {
            _talents[i] = MonoSingleton<LoadMgr>.Instance.LoadUiGameObject<TalentUi>("talentImg");
            _talents[i].transform.SetParent(_talentGroup.transform, false);
            _talents[i].gameObject.SetActive(false);
        }
        Transform trans = transform.FindChild("Main/base/CanvasGroup/ShowWhelp");
        int num = 3;
        _levelTexts = new Text[num];
        _nameTexts = new Text[num];
        _iconImgs = new Image[num];
        // Children 1 to 3 of ShowWhelp are the three role slots; child 0 is never read as a slot.
        for (int i = 1; i <= num; i++)
        {
            _iconImgs[i - 1] = GameTool.FindChild<Image>(trans.GetChild(i), "icon");
            _levelTexts[i - 1] = GameTool.FindChild<Text>(trans.GetChild(i), "levelAndName/level");
            _nameTexts[i - 1] = GameTool.FindChild<Text>(trans.GetChild(i), "levelAndName/name");
        }

        _switchRoleBtn = new UnityEngine.UI.Button[2];
        _switchRoleBtn[0] = GameTool.FindChild<UnityEngine.UI.Button>(trans, "left_btn");
        // The arrows move the three-slot window by one role; UpdateRolesInfo clamps the result.
        _switchRoleBtn[0].onClick.AddListener(() => { UpdateRolesInfo(-1); });
        _switchRoleBtn[1] = GameTool.FindChild<UnityEngine.UI.Button>(trans, "right_btn");
        _switchRoleBtn[1].onClick.AddListener(() => { UpdateRolesInfo(1); });

        _rolesGroup = GameTool.FindChild<GridLayoutGroup>(transform, "selectRole/verticalScroll/Viewport/show");
        _scrollRect = GameTool.FindChild<MyScroll>(transform, "selectRole/verticalScroll");
        trans = transform.FindChild("selectRole/switchBtn");
        _switchSelectRoleBtn = new Button[2];
        _switchSelectRoleBtn[0] = GameTool.FindChild<Button>(trans, "leftBtn");
        _switchSelectRoleBtn[0].onClick.AddListener(() => SwitchRolePage(-1));
        _switchSelectRoleBtn[1] = GameTool.FindChild<Button>(trans, "rightBtn");
        _switchSelectRoleBtn[1].onClick.AddListener(() => SwitchRolePage(1));
        _rolePageText = GameTool.FindChild<Text>(trans, "Text");

        EventTrigger TarPointTrigger = GameTool.FindChild<EventTrigger>(transform, "Battle/base/0");
        // These statics are shared by every SelectBattleRole, so all grid items drop onto the same
        // battle slot and use one drag image.
        SelectBattleRole.TarShowRoles = GameTool.FindChild<BaseRole2>(TarPointTrigger.transform, "1");
        // Pressing the battle slot dims its role, and releasing it clears the slot.
        EventTrigger.Entry entry1 = new EventTrigger.Entry { eventID = EventTriggerType.PointerDown };
        entry1.callback.AddListener((arg0) => OnClickBattleShow());
        EventTrigger.Entry entry2 = new EventTrigger.Entry { eventID = EventTriggerType.PointerUp };
        entry2.callback.AddListener((arg0) => OnBattleShowPointUp());
        TarPointTrigger.triggers.Add(entry1);
        TarPointTrigger.triggers.Add(entry2);
        SelectBattleRole.TargetPoints = TarPointTrigger.GetComponent<RectTransform>();

        SelectBattleRole.DragImgParentRect = GetComponent<RectTransform>();
        // The drag image does not take raycasts, so it never catches the pointer events meant for
        // what lies under it.
        GameObject go = new GameObject("DragImg");
        go.transform.SetParent(transform);
        SelectBattleRole.DragImg = go.AddComponent<Image>();
        SelectBattleRole.DragImg.raycastTarget = false;
        go.SetActive(false);

        _starEvent.Init();
    }
    public override void Show()
    {
        base.Show();
        _fx_ShowWhelp2.SetActive(true);
        // Set to -1 before the unlock check; it becomes 0 only when no star is left to unlock.
        _currentPage = -1;
        TipUI.Instance.SetOutlintColor(Color.blue);
        // Fills the battle slot and the role grid before the star carousel is set.
        MyController.ShowAllBattleRole();
        SetStartStar();
        // Drops stars that are already unlocked from the waiting list; i grows only when nothing
        // was removed, so with [A, B] and A unlocked, A is removed and B, now at index 0, is
        // checked next.
        for (int i = 0; i < MonoSingleton<InfoMgr>.Instance.WaitForUnLockStar.Count;)
        {
            if (MonoSingleton<InfoMgr>.Instance.UnlockStars.Contains((int)MonoSingleton<InfoMgr>.Instance.WaitForUnLockStar[i]))
            {
                MonoSingleton<InfoMgr>.Instance.WaitForUnLockStar.RemoveAt(i);
                if (MonoSingleton<InfoMgr>.Instance.WaitForUnLockStar.Count > 0)
                    continue;
                else
                    break;
            }
            i++;
        }
        // Pending stars play their unlock animation first; otherwise the panel moves straight to
        // page 0.
        if (MonoSingleton<InfoMgr>.Instance.WaitForUnLockStar.Count > 0)
            StartCoroutine(UnlockStar());
        else
        {
            _selectRoleAnim.SetInteger("Page", 0);
            _currentPage = 0;
        }

    }
    /// <summary>
    /// For each pending star it moves the carousel there, plays the unlock animation, waits for its
    /// callback, then records the unlock and recolours the stars; the list is cleared only after
    /// all have played.
    /// </summary>
    System.Collections.IEnumerator UnlockStar()
    {
        UiTransitionMgr.ShowFade();
        _selectRoleAnim.SetInteger("Page", -1);
        _currentPage = -1;
        yield return new WaitForSeconds(0.5f);
        foreach (var v in MonoSingleton<InfoMgr>.Instance.WaitForUnLockStar)
        {
            yield return new WaitForSeconds(0.5f);
            _starEvent.SetStartStar(MonoSingleton<StarMgr>.Instance.StarIndex.GetValueByKey(v));
            bool callback = false;
            _starEvent.PlayUnlockAnim(MonoSingleton<StarMgr>.Instance.StarIndex.GetValueByKey(v), () => { callback = true; });
            // Resumes only once PlayUnlockAnim invokes the callback above.
            yield return new WaitUntil(() => { return callback; });
            MonoSingleton<InfoMgr>.Instance.UnlockStars.Add((int)v);
            _starEvent.UpdateStarImgColor();
        }
        MonoSingleton<InfoMgr>.Instance.WaitForUnLockStar.Clear();
        UiTransitionMgr.CloseFade();
    }
    private void SetStartStar()
    {
        _starEvent.UpdateStarImgColor();
        // Moves the carousel to the last saved star only when ClipState is set.
        if (_starEvent.ClipState != null)
            _starEvent.SetStartStar(MonoSingleton<StarMgr>.Instance.StarIndex.GetValueByKey(MonoSingleton<InfoMgr>.Instance.LastSelectStar));
    }

    protected override void Update()
    {
        // The grid stops scrolling while a role is being dragged, so the drag does not also scroll
        // it.
        _scrollRect.HandleDrag = !BaseDragRole.Dragging;
        // Releasing "Start" starts the game only while the star clip is nearly at rest, with an
        // absolute speed under 0.01.
        if (_starEvent.ClipState != null && CnControls.CnInputManager.GetButtonUp("Start") && Mathf.Abs(_starEvent.ClipState.speed) < 0.01f)
        {
            OnClickStart();
        }


        _showText.text = string.Format(_showStr, MonoSingleton<EnergySystemMgr>.Instance.CurrentPower, MonoSingleton<EnergySystemMgr>.Instance.MaxPower, (MonoSingleton<NetTime>.Instance.Connecting ? "已连接" : "未连接"));
        // The countdown appears only while SurplusSec is nonzero; 125 seconds gives m = 2 and s =
        // 5, shown as 2:05, because seconds under 10 get a leading zero and minutes get none.
        if (MonoSingleton<EnergySystemMgr>.Instance.SurplusSec != 0)
        {
            m = MonoSingleton<EnergySystemMgr>.Instance.SurplusSec / 60;
            s = MonoSingleton<EnergySystemMgr>.Instance.SurplusSec % 60;
            _showText.text += string.Format(_showStr2, m, s > 9 ? s.ToString() : "0" + s);
        }
    }
    public void OnSwitchStar(int index)
    {
        MyController.OnSwitchStar(StarArrange[index]);
    }
    /// <summary>
    /// Resets the offset so a new star's list starts at its first role; with no roles it hides the
    /// group and skips UpdateRolesInfo.
    /// </summary>
    public void UpdateStarInfo(StarInfo star, RoleInfo[] roles)
    {
        _starName.text = star.StarName;
        _ShowRoleOffset = 0;
        _currentRoleInfos = roles;
        if (roles.Length == 0)
        {
            _starEvent.Group.gameObject.SetActive(false);
            return;
        }
        _starEvent.Group.gameObject.SetActive(true);
        UpdateRolesInfo(0);
    }
    public void UpdateRolesInfo(int offset)
    {
        // The offset stays between 0 and role count minus 3; with 5 roles the largest offset is 2,
        // and with 3 or fewer it is 0.
        _ShowRoleOffset = Mathf.Clamp(offset + _ShowRoleOffset, 0, Mathf.Max(0, _currentRoleInfos.Length - _iconImgs.Length));
        RoleInfo info = null;
        // The loop stops at whichever ends first, the three slots or the role list.
        for (int i = 0; i < _iconImgs.Length && i < _currentRoleInfos.Length; i++)
        {
            info = _currentRoleInfos[i + _ShowRoleOffset];
            Tools.LoadRoleSprite(_iconImgs[i], info.ID, true);
            Tools.ClampImgSize(_iconImgs[i], "y");
            // Locked roles show a black icon and a masked name; the level is shown either way.
            if (MonoSingleton<InfoMgr>.Instance.UnlockWhelps.Contains(info.ID))
            {
                _iconImgs[i].color = Color.white;
                _nameTexts[i].text = info.Name;
                _nameTexts[i].alignment = TextAnchor.MiddleLeft;
            }
            else
            {
                _iconImgs[i].color = Color.black;
                _nameTexts[i].text = "******";
                _nameTexts[i].alignment = TextAnchor.LowerLeft;
            }
            _levelTexts[i].text = info.Level.ToString();
        }

    }
    /// <summary>
    /// Since the flag is cleared first, each waiting ClosePanel reaches the controller once.
    /// </summary>
    private void OnAnimEvent()
    {
        if (_waitForUIEvent)
        {
            _waitForUIEvent = false;
            MyController.OnAnimEvent();
        }
    }
    private void OnChangDragBtn(int dir)
    {
        // A negative dir turns the arrow image 180 degrees around Y to face the other way.
        _dragBtn.localEulerAngles = dir > 0 ? new Vector3(0, 0, 0) : new Vector3(0, 180, 0);
    }
    /// <summary>
    /// Saves the selected star. At page 0 it calls the controller at once; on any other page it
    /// switches to 0 and leaves that call to OnAnimEvent.
    /// </summary>
    public void ClosePanel()
    {
        SaveStayInBattle();
        TipUI.Instance.BackOutlintColor();
        _fx_ShowWhelp2.SetActive(false);
        if (_currentPage == 0)
        {
            MyController.OnAnimEvent();
        }
        else
        {
            _waitForUIEvent = true;
            _selectRoleAnim.SetInteger("Page", 0);
            _currentPage = 0;
        }
    }
    /// <summary>
    /// null hides the slot and sets CurrentShowRole to -1 but leaves InfoMgr.InBattle as it was; a
    /// role fills the slot and becomes InBattle.
    /// </summary>
    public void ShowBattleRole(SaveRoleInfo role)
    {
        if (role == null)
        {
            SelectBattleRole.TarShowRoles.gameObject.SetActive(false);
            SelectBattleRole.CurrentShowRole = -1;
        }
        else
        {
            SelectBattleRole.TarShowRoles.gameObject.SetActive(true);
            SelectBattleRole.TarShowRoles.InitRole(role);
            SelectBattleRole.CurrentShowRole = role.OnlyId;
            Tools.LoadAssetFormRoleInfo(_showRoleAnim, role.Info);
            _showRoleAnim.AnimationState.SetAnimation(0, "idle", true);
            MonoSingleton<InfoMgr>.Instance.InBattle = role.OnlyId;
            _bombText.text = "炸弹：" + BombMgr.GetNames(role.Bomb);
            Tools.InitTalentUiFromDatas(_talents, role.TalentDatas);
        }

    }
    private void SaveStayInBattle()
    {
        // SetStartStar reads LastSelectStar back on the next Show.
        MonoSingleton<InfoMgr>.Instance.LastSelectStar = MyController.CurrentSelect;
        MonoSingleton<InfoMgr>.Instance.Save();
    }
    public void UpdateGroupV(List<int> selectRoles)
    {

        // The nine grid items and their tweens are built on the first call only; later calls reuse
        // them.
        if (selectBattleRoles == null)
        {
            _scrollRect.movementType = ScrollRect.MovementType.Elastic;
            _scrollRect.ScrollEvents.Clear();
            _showRoles = new Tweener[9];
            selectBattleRoles = new SelectBattleRole[9];
            for (int i = 0; i < selectBattleRoles.Length; i++)
            {
                selectBattleRoles[i] = MonoSingleton<LoadMgr>.Instance.LoadUiGameObject<SelectBattleRole>("SelectBattleRole");
                selectBattleRoles[i].Register(_scrollRect);
                selectBattleRoles[i].transform.SetParent(_rolesGroup.transform, false);
                // Items start at scale zero and grow to full size with a 0.05 s delay per slot, so
                // slot 4 starts after 0.2 s.
                selectBattleRoles[i].transform.localScale = Vector3.zero;
                _showRoles[i] = selectBattleRoles[i].transform.DOScale(Vector3.one, 0.2f).SetDelay(i * 0.05f).SetAutoKill(false).Pause().SetEase(Ease.OutBack);
            }
        }
        rolesOnlyId = selectRoles;
        // Nine ids give one page, ten give two, and an empty list still gives one.
        _maxRolePage = (rolesOnlyId.Count - 1) / 9 + 1;
        _curRolePage = 0;
        SwitchRolePage(1);
    }

    public void UpdateShowRole()
    {
        foreach (var v in selectBattleRoles)
            if (v.gameObject.activeSelf)
                v.UpdateShow();
    }
    /// <summary>
    /// Moves by num pages, clamped to 1.._maxRolePage, and does nothing if the page stays the same.
    /// </summary>
    public void SwitchRolePage(int num)
    {
        int currentPage = _curRolePage;
        _curRolePage = Mathf.Clamp(_curRolePage + num, 1, _maxRolePage);
        if (_curRolePage == currentPage)
            return;
        _switchSelectRoleBtn[0].interactable = _curRolePage == 1 ? false : true;
        _switchSelectRoleBtn[1].interactable = _curRolePage == _maxRolePage ? false : true;
        int rangeOffset = (_curRolePage - 1) * 9;
        // Takes at most nine ids; with 20 ids, page 3 starts at 18 and takes 2.
        int[] _roles = rolesOnlyId.GetRange(rangeOffset, rangeOffset + 9 <= rolesOnlyId.Count ? 9 : rolesOnlyId.Count - rangeOffset).ToArray();

        for (int i = 0; i < selectBattleRoles.Length; i++)
        {
            if (i < _roles.Length)
            {
                selectBattleRoles[i].gameObject.SetActive(true);
                selectBattleRoles[i].InitRole(MonoSingleton<InfoMgr>.Instance.GetSaveRoleFromOnlyId(_roles[i]));
                // Replays the pop-in tween for each filled slot.
                _showRoles[i].Restart();
            }
            else
                selectBattleRoles[i].gameObject.SetActive(false);
        }

        _rolePageText.text = string.Format(_pageText, _curRolePage, _maxRolePage);
        UpdateShowRole();
    }
    public void OnClickStart()
    {
        // The difficulty is set before the controller's checks, so it stays changed even when the
        // start is refused.
        MonoSingleton<StarMgr>.Instance.Difficulty = DifficultyType.Normal;
        MyController.OnClickStart();
        MonoSingleton<SoundMgr>.Instance.PlayClip("S_1", 1f);
    }
    public void OnClickCrazy()
    {
        MonoSingleton<StarMgr>.Instance.Difficulty = DifficultyType.Crazy;
        MyController.OnClickStart();
        MonoSingleton<SoundMgr>.Instance.PlayClip("S_1", 1f);
    }
    public void OnClickReturn()
    {
        MyController.OnClickReturn();
        MonoSingleton<SoundMgr>.Instance.PlayClip("S_1", 1f);
    }
    /// <summary>
    /// At page 0 this switches to -1; on any other page it switches to 0.
    /// </summary>
    public void OnClickBattle()
    {
        if (_currentPage == 0)
            OnClickMain();
        else
        {
            _selectRoleAnim.SetInteger("Page", 0);
            _currentPage = 0;
        }
    }

    public void OnClickMain()
    {
        _selectRoleAnim.SetInteger("Page", -1);
        _currentPage = -1;
    }


    /// <summary>
    /// Ignored while the page is -1.
    /// </summary>
    public void OnClickBattleShow()
    {
        if (_currentPage == -1)
            return;
        _showRoleAnim.color = new Color(0.3f, 0.3f, 0.3f);
    }
    /// <summary>
    /// Restores the colour, empties the slot and refreshes the grid items.
    /// </summary>
    public void OnBattleShowPointUp()
    {
        if (_currentPage == -1)
            return;
        _showRoleAnim.color = Color.white;
        ShowBattleRole(null);
        UpdateShowRole();
    }
}
